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

        Assert.Same(mesh, chunk.GetComponent<MeshCollider>().sharedMesh);
        Assert.Equal(3, mesh.subMeshCount);
        Assert.Equal(728, mesh.vertices.Length);
        Assert.Equal(mesh.vertices.Length, mesh.normals.Length);
        Assert.Equal(mesh.vertices.Length, mesh.uv.Length);
        Assert.Equal(mesh.vertices.Length, mesh.vertices.Select(v => (v.x, v.y, v.z)).Distinct().Count());

        int[] triangles = Enumerable.Range(0, mesh.subMeshCount).SelectMany(mesh.GetTriangles).ToArray();
        Assert.Equal(1452, triangles.Length / 3);
        HashSet<(int, int)> edges = new HashSet<(int, int)>();
        float volume = 0;
        for (int i = 0; i < triangles.Length; i += 3)
        {
            for (int k = 0; k < 3; k++)
            {
                Assert.True(edges.Add((triangles[i + k], triangles[i + (k + 1) % 3])));
            }
            Vector3 a = mesh.vertices[triangles[i]];
            Vector3 cross = Vector3.Cross(mesh.vertices[triangles[i + 1]], mesh.vertices[triangles[i + 2]]);
            volume += a.x * cross.x + a.y * cross.y + a.z * cross.z;
        }
        Assert.All(edges, e => Assert.Contains((e.Item2, e.Item1), edges));
        Assert.True(volume > 0, "signed volume " + volume);
    }
}
