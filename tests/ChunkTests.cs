/*
 * Starts the example's chunk and checks the mesh that Start and DrawCubes produce. ChunkTests
 * checks the default chunk's counts and that its triangles form one closed, consistently wound
 * surface. ChunkEditTests edits densities and a material through MCChunk, rebuilds, and counts the
 * triangles that land in each submesh around the edit. StartChunk is shared by both classes, and
 * CountIn is also used by the cursor tests. Parallel test runs are turned off because the stub's
 * Input keeps the pressed keys in one static set that every scene reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ChunkTests
{
    // Builds the chunk as the example does and sends it Start.
    internal static GameObject StartChunk()
    {
        GameObject chunk = Program.BuildChunk();
        chunk.SendMessage("Start");
        return chunk;
    }

    [Fact]
    public void StartMeshesTheDefaultChunkAsOneClosedOutwardSurface()
    {
        GameObject chunk = StartChunk();
        Mesh mesh = chunk.GetComponent<MeshFilter>().sharedMesh;

        // The renderer and the collider must hold the very same Mesh object, not an equal copy.
        Assert.Same(mesh, chunk.GetComponent<MeshCollider>().sharedMesh);
        Assert.Equal(3, mesh.subMeshCount);
        Assert.Equal(728, mesh.vertices.Length);
        Assert.Equal(mesh.vertices.Length, mesh.normals.Length);
        Assert.Equal(mesh.vertices.Length, mesh.uv.Length);
        // Distinct positions mean no vertex is emitted twice: a vertex on an edge shared by
        // neighbouring cubes is reused.
        Assert.Equal(mesh.vertices.Length, mesh.vertices.Select(v => (v.x, v.y, v.z)).Distinct().Count());

        // Joins the index lists of all three submeshes, so the edge and volume checks see the
        // whole surface whatever the material.
        int[] triangles = Enumerable.Range(0, mesh.subMeshCount).SelectMany(mesh.GetTriangles).ToArray();
        Assert.Equal(1452, triangles.Length / 3);
        HashSet<(int, int)> edges = new HashSet<(int, int)>();
        float volume = 0;
        for (int i = 0; i < triangles.Length; i += 3)
        {
            for (int k = 0; k < 3; k++)
            {
                // Each directed edge may appear only once; a second triangle running the same edge
                // the same way would make HashSet.Add return false.
                Assert.True(edges.Add((triangles[i + k], triangles[i + (k + 1) % 3])));
            }
            Vector3 a = mesh.vertices[triangles[i]];
            // a·(b×c) is six times the signed volume of the tetrahedron from the origin to the
            // triangle. Summed over a closed surface, it gives six times the enclosed volume,
            // which is positive when each face's a→b→c order turns its cross-product normal
            // outward.
            Vector3 cross = Vector3.Cross(mesh.vertices[triangles[i + 1]], mesh.vertices[triangles[i + 2]]);
            volume += a.x * cross.x + a.y * cross.y + a.z * cross.z;
        }
        // With every directed edge's reverse also present, each edge joins exactly two triangles
        // that run it in opposite directions, so the surface has no holes and one consistent
        // winding.
        Assert.All(edges, e => Assert.Contains((e.Item2, e.Item1), edges));
        Assert.True(volume > 0, "signed volume " + volume);
    }
}

public class ChunkEditTests
{
    [Fact]
    public void DrawCubesRebuildsFromEditedValuesAndMaterials()
    {
        GameObject chunk = ChunkTests.StartChunk();
        MCChunk mcChunk = chunk.GetComponent<MCChunk>();
        Mesh first = chunk.GetComponent<MeshFilter>().sharedMesh;

        // Emptying one interior point opens a small closed hole: 8 cubes with one triangle each.
        mcChunk.ChangeVoxelValue(new Vector3Int(8, 4, 8), -1f);
        mcChunk.SetBlockMaterial(new Vector3Int(8, 4, 8), 0);
        mcChunk.DrawCubes();

        Mesh mesh = chunk.GetComponent<MeshFilter>().sharedMesh;
        // The stub's == reports a destroyed Object as null, so this passes only if DrawCubes
        // destroyed the mesh it replaced.
        Assert.True(first == null, "the previous mesh is destroyed");
        Assert.Same(mesh, chunk.GetComponent<MeshCollider>().sharedMesh);
        // Six new vertices, one on each grid edge from (8, 4, 8) to its six neighbours, and eight
        // new triangles, one in each cube that has that point as a corner.
        Assert.Equal(728 + 6, mesh.vertices.Length);
        Assert.Equal(1452 + 8, Enumerable.Range(0, 3).Sum(i => mesh.GetTriangles(i).Length / 3));
        // Only the cube whose minimum corner is the painted cell goes to submesh 0; the 7 others
        // keep their interior materials.
        Vector3 low = new Vector3(7, 3, 7);
        Vector3 high = new Vector3(9, 5, 9);
        // (8, 4, 8) to (9, 5, 9) is the cube whose minimum corner is the painted cell; the next
        // line shows its one triangle is the only triangle of submesh 0 in the whole 7..9 box.
        Assert.Equal(1, CountIn(mesh, 0, new Vector3(8, 4, 8), high));
        Assert.Equal(1, CountIn(mesh, 0, low, high));
        Assert.Equal(7, CountIn(mesh, 1, low, high) + CountIn(mesh, 2, low, high));
    }

    [Fact]
    public void EditsClampTheValueIntoZeroToOneAndThePositionIntoTheChunk()
    {
        MCChunk mcChunk = ChunkTests.StartChunk().GetComponent<MCChunk>();

        // 5 is clamped to 1 on write, and a change of -5 from 1 ends at 0, not at -4.
        mcChunk.SetVoxelValue(new Vector3Int(3, 3, 3), 5f);
        Assert.Equal(1f, mcChunk.GetVoxelValue(new Vector3Int(3, 3, 3)));
        mcChunk.ChangeVoxelValue(new Vector3Int(3, 3, 3), -5f);
        Assert.Equal(0f, mcChunk.GetVoxelValue(new Vector3Int(3, 3, 3)));

        // (-3, 4, 20) clamps to (0, 4, 15), and a read at (-1, 4, 99) clamps to the same point, so
        // x and z run from 0 to 15.
        mcChunk.SetVoxelValue(new Vector3Int(-3, 4, 20), 0.7f);
        Assert.Equal(0.7f, mcChunk.GetVoxelValue(new Vector3Int(0, 4, 15)));
        Assert.Equal(0.7f, mcChunk.GetVoxelValue(new Vector3Int(-1, 4, 99)));
    }

    // Triangles of a submesh whose centre lies strictly between min and max.
    internal static int CountIn(Mesh mesh, int submesh, Vector3 min, Vector3 max)
    {
        // The centre is the mean of the three vertices; the strict comparisons leave out triangles
        // centred exactly on a boundary plane.
        int[] t = mesh.GetTriangles(submesh);
        int count = 0;
        for (int i = 0; i < t.Length; i += 3)
        {
            Vector3 c = (mesh.vertices[t[i]] + mesh.vertices[t[i + 1]] + mesh.vertices[t[i + 2]]) * (1f / 3);
            if (c.x > min.x && c.y > min.y && c.z > min.z && c.x < max.x && c.y < max.y && c.z < max.z)
            {
                count++;
            }
        }
        return count;
    }
}
