/*
 * Drives a chunk and one cursor through frames of held keys, as the example does. The tests check
 * how the cursors move and clamp at the chunk's bounds, and compare every density before and after
 * to find which points each key changes and by how much. They also check that the block cursor
 * repaints cells and rebuilds the mesh. Each test builds its own scene, and each Press call runs
 * the given number of frames with the same keys held.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CursorTests
{
    // The chunk and one cursor, built and started as the example does.
    private static GameObject[] StartScene(bool pointCursor)
    {
        GameObject chunk = Program.BuildChunk();
        GameObject[] scene = { chunk, Program.BuildCursor(chunk, pointCursor) };
        Program.Send(scene, "Start");
        return scene;
    }

    private static void Press(GameObject[] scene, int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Program.RunFrame(scene, keys);
        }
    }

    private static float[] Densities(GameObject[] scene)
    {
        MCChunk mcChunk = scene[0].GetComponent<MCChunk>();
        // Reads all 16 × 8 × 16 = 2048 points in x-fastest order, matching Utils.XYZtoIndex with
        // sizeX 16 and sizeY 8: index 130 is x 2, y 0, z 1.
        return Enumerable.Range(0, 16 * 8 * 16).Select(i => mcChunk.GetVoxelValue(new Vector3Int(i % 16, i / 16 % 8, i / 128))).ToArray();
    }

    // Every point from low to high has changed by step (clamped into 0..1), every other is as it was.
    private static void AssertChanged(float[] before, float[] after, Vector3Int low, Vector3Int high, float step)
    {
        for (int i = 0; i < before.Length; i++)
        {
            int x = i % 16, y = i / 16 % 8, z = i / 128;
            bool inside = x >= low.x && y >= low.y && z >= low.z && x <= high.x && y <= high.y && z <= high.z;
            // Compares to five decimal places, since adding 0.1 in float is not exact.
            Assert.Equal(inside ? Math.Clamp(before[i] + step, 0, 1) : before[i], after[i], 5);
        }
    }

    /// <summary>
    /// low is the cursor's lowest coordinate: the block cursor starts on cell centres at 0.5 and
    /// the point cursor at 0. After 20 upward frames each axis is clamped at its top (x and z at 15
    /// + low, y at 7 + low), and one LeftArrow takes x back to 14 + low.
    /// </summary>
    [Theory]
    [InlineData(false, 0.5f)]
    [InlineData(true, 0f)]
    public void CursorsMoveOneStepAKeyAndStayInTheChunk(bool pointCursor, float low)
    {
        GameObject[] scene = StartScene(pointCursor);
        Transform cursor = scene[1].transform;

        // A frame toward the low ends leaves all three coordinates where they started, because
        // they are already at the bound.
        Press(scene, 1, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.PageDown);
        Assert.Equal((low, low, low), (cursor.position.x, cursor.position.y, cursor.position.z));
        Press(scene, 20, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.PageUp);
        Press(scene, 1, KeyCode.LeftArrow);
        Assert.Equal((14 + low, 7 + low, 15 + low), (cursor.position.x, cursor.position.y, cursor.position.z));
    }

    [Fact]
    public void BlockCursorChangesTheEightCellsFromItsFloorAndRemeshes()
    {
        GameObject[] scene = StartScene(false);
        Mesh mesh = scene[0].GetComponent<MeshFilter>().sharedMesh;

        float[] before = Densities(scene);
        // One Plus frame adds 0.1 to the eight points from the cursor's floor (0, 0, 0) to (1, 1,
        // 1), and the mesh is rebuilt into a new Mesh object.
        Press(scene, 1, KeyCode.Plus);
        AssertChanged(before, Densities(scene), new Vector3Int(0, 0, 0), new Vector3Int(1, 1, 1), 0.1f);
        Assert.NotSame(mesh, scene[0].GetComponent<MeshFilter>().sharedMesh);

        before = Densities(scene);
        // KeypadMinus takes the same eight points down by 0.1.
        Press(scene, 1, KeyCode.KeypadMinus);
        AssertChanged(before, Densities(scene), new Vector3Int(0, 0, 0), new Vector3Int(1, 1, 1), -0.1f);
    }

    [Fact]
    public void BlockCursorPaintsTheCellAtItsFloorPosition()
    {
        GameObject[] scene = StartScene(false);

        // Empty the cells from 0 to 1, which opens the cube from (1, 1, 1), then step onto it.
        Press(scene, 10, KeyCode.Minus);
        // Ten Minus frames of -0.1 each have brought the points from 0 to 1 down to 0 from any
        // start up to 1. One step on each axis then puts the cursor at (1.5, 1.5, 1.5), whose
        // floor is the cell (1, 1, 1).
        Press(scene, 1, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.PageUp);
        Press(scene, 1, KeyCode.Alpha1);

        Mesh mesh = scene[0].GetComponent<MeshFilter>().sharedMesh;
        // Alpha1 has put triangles of the cube from (1, 1, 1) to (2, 2, 2) into submesh 1 and left
        // none of them in submesh 0.
        Assert.True(ChunkEditTests.CountIn(mesh, 1, new Vector3(1, 1, 1), new Vector3(2, 2, 2)) > 0);
        Assert.Equal(0, ChunkEditTests.CountIn(mesh, 0, new Vector3(1, 1, 1), new Vector3(2, 2, 2)));
    }

    [Fact]
    public void PointCursorChangesItsPointOrTheTwentySevenAroundIt()
    {
        GameObject[] scene = StartScene(true);
        // The point cursor starts at 0, so one step puts it on the point (1, 1, 1).
        Press(scene, 1, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.PageUp);
        Vector3Int point = new Vector3Int(1, 1, 1);

        float[] before = Densities(scene);
        Press(scene, 1, KeyCode.Minus);
        AssertChanged(before, Densities(scene), point, point, -0.1f);

        before = Densities(scene);
        Press(scene, 1, KeyCode.Plus);
        AssertChanged(before, Densities(scene), point, point, 0.1f);

        before = Densities(scene);
        // Home changes the 27 points from (0, 0, 0) to (2, 2, 2): the point and all its
        // neighbours.
        Press(scene, 1, KeyCode.Home);
        AssertChanged(before, Densities(scene), new Vector3Int(0, 0, 0), new Vector3Int(2, 2, 2), 0.1f);
    }
}
