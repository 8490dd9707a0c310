using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the scene in code, sends Start, then runs one frame for each
/// line of standard input, its words the KeyCode names held down in that frame.
/// Arguments: cursor (b or v, default b), then the plane's height and scale.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameObject chunk = BuildChunk();
        GameObject cursor = BuildCursor(chunk, args.Length > 0 && args[0] == "v");
        GameObject plane = BuildPlane();
        PlaneManager planeManager = plane.GetComponent<PlaneManager>();
        if (args.Length > 1)
        {
            SetSerialized(planeManager, "height", float.Parse(args[1], CultureInfo.InvariantCulture));
        }
        if (args.Length > 2)
        {
            SetSerialized(planeManager, "scale", float.Parse(args[2], CultureInfo.InvariantCulture));
        }

        GameObject[] scene = { chunk, cursor, plane };
        Send(scene, "Start");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            List<KeyCode> keys = new List<KeyCode>();
            foreach (string word in line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Enum.TryParse(word, out KeyCode key) && Enum.IsDefined(key))
                {
                    keys.Add(key);
                }
                else
                {
                    Console.WriteLine("Not a KeyCode, skipped: " + word);
                }
            }
            RunFrame(scene, keys);
            Console.WriteLine("Cursor: " + cursor.transform.position);
        }

        Mesh chunkMesh = chunk.GetComponent<MeshFilter>().sharedMesh;
        for (int i = 0; i < chunkMesh.subMeshCount; i++)
        {
            Console.WriteLine("Submesh " + i + " triangles: " + chunkMesh.GetTriangles(i).Length / 3);
        }
        Vector3[] planeVertices = plane.GetComponent<MeshFilter>().sharedMesh.vertices;
        Console.WriteLine("Plane y: lowest " + planeVertices.Min(v => v.y) + ", highest " + planeVertices.Max(v => v.y));

        Send(scene, "OnDestroy");
    }

    public static GameObject BuildChunk()
    {
        GameObject chunk = new GameObject();
        chunk.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material(), new Material() };
        chunk.AddComponent<MeshCollider>();
        chunk.AddComponent<MCChunk>();
        return chunk;
    }

    public static GameObject BuildCursor(GameObject chunk, bool pointCursor)
    {
        GameObject cursor = new GameObject();
        if (pointCursor)
        {
            cursor.AddComponent<vCursor>().mcGameObject = chunk;
        }
        else
        {
            // The block cursor is placed on the first cell centre; it moves in whole steps from there.
            cursor.transform.position = new Vector3(0.5f, 0.5f, 0.5f);
            cursor.AddComponent<bCursor>().mcGameObject = chunk;
        }
        return cursor;
    }

    // The engine's plane: 11 x 11 vertices from -5 to 5 in x and z, two triangles facing up a square.
    public static GameObject BuildPlane()
    {
        Vector3[] vertices = new Vector3[11 * 11];
        List<int> triangles = new List<int>();
        for (int z = 0; z <= 10; z++)
        {
            for (int x = 0; x <= 10; x++)
            {
                int i = z * 11 + x;
                vertices[i] = new Vector3(x - 5, 0, z - 5);
                if (x < 10 && z < 10)
                {
                    triangles.AddRange(new[] { i, i + 11, i + 1, i + 1, i + 11, i + 12 });
                }
            }
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.SetTriangles(triangles.ToArray(), 0);

        GameObject plane = new GameObject();
        plane.AddComponent<MeshFilter>().sharedMesh = mesh;
        plane.AddComponent<MeshCollider>();
        plane.AddComponent<PlaneManager>();
        return plane;
    }

    // Sets a serialized field as the engine's inspector would.
    public static void SetSerialized(object component, string field, object value)
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }

    public static void RunFrame(GameObject[] scene, IEnumerable<KeyCode> keys)
    {
        Input.SetKeysDown(keys);
        Send(scene, "Update");
        Send(scene, "LateUpdate");
    }

    public static void Send(GameObject[] scene, string message)
    {
        foreach (GameObject gameObject in scene)
        {
            gameObject.SendMessage(message);
        }
    }
}
