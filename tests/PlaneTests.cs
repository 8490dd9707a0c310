/*
 * Runs the plane alone through Start, frames and OnDestroy, with height and scale set by
 * reflection. It checks that a frame gives every vertex y = snoise(x·scale, z·scale)·height and
 * that changing height recomputes the heights. It also checks that a frame with nothing changed
 * leaves the mesh untouched.
 */
using Unity.Mathematics;
using UnityEngine;
using Xunit;

public class PlaneTests
{
    [Fact]
    public void PlaneTakesNoiseHeightsWhenHeightOrScaleChangeAndOnlyThen()
    {
        GameObject plane = Program.BuildPlane();
        PlaneManager planeManager = plane.GetComponent<PlaneManager>();
        Program.SetSerialized(planeManager, "height", 2f);
        Program.SetSerialized(planeManager, "scale", 0.3f);
        GameObject[] scene = { plane };
        Program.Send(scene, "Start");
        Mesh mesh = plane.GetComponent<MeshFilter>().sharedMesh;

        Program.RunFrame(scene, new KeyCode[0]);
        AssertHeights(mesh, 2f, 0.3f);
        Assert.Contains(mesh.vertices, v => v.y != 0);
        Assert.Equal(mesh.vertices.Length, mesh.normals.Length);
        // Noise heights tilt every normal: none points straight up, and none lies flat or points
        // down.
        Assert.All(mesh.normals, n => Assert.True(n.y > 0 && n.y < 1));
        Assert.Same(mesh, plane.GetComponent<MeshCollider>().sharedMesh);

        Program.SetSerialized(planeManager, "height", 3f);
        Program.RunFrame(scene, new KeyCode[0]);
        AssertHeights(mesh, 3f, 0.3f);

        // Nothing changed: no job runs, so a vertex moved by hand stays where it was put.
        mesh.vertices[0].y = 42;
        Program.RunFrame(scene, new KeyCode[0]);
        // This relies on the stub's vertices field handing out the mesh's own array, so the write
        // above really moved the vertex.
        Assert.Equal(42, mesh.vertices[0].y);
        Program.Send(scene, "OnDestroy");
    }

    private static void AssertHeights(Mesh mesh, float height, float scale)
    {
        Assert.Equal(121, mesh.vertices.Length);
        // Exact equality: the plane must compute each height with this same float expression.
        Assert.All(mesh.vertices, v => Assert.Equal(noise.snoise(math.float2(v.x * scale, v.z * scale)) * height, v.y));
    }
}
