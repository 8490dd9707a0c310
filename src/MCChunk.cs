using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one marching cubes mesh from a flat grid of densities, with one submesh per renderer
/// material picked by each cell's blockMaterials entry. Cells below isoLevel count as outside.
/// </summary>
public class MCChunk : MonoBehaviour
{
    public Vector3Int chunkSize = new Vector3Int(16, 8, 16);
    public float isoLevel = 0.5f;

    private MeshFilter meshFilter;
    private Mesh mesh;
    float[] voxelDensities; //The cached density data of our planned "chunk"
    int[] blockMaterials; //Number representing a material at a given voxel. Used for making subtris.
    private int chunkSizeXY; //for convinence 
    private int materialSize; //number of materials given to us by our mesh

    private List<Vector3> vertices = new List<Vector3>();
    private List<int> triangles = new List<int>();
    private int[] vlist = new int[12];

    //Arrays for Marching Cubes processing.
    private List<Vector3> points = new List<Vector3>();
    private List<Vector3> normals = new List<Vector3>();
    private List<Vector2> uvs = new List<Vector2>();

    //The below are used for mesh optimization.
    private List<VertexCache> yCache = new List<VertexCache>();
    private List<VertexCache> zCache = new List<VertexCache>();
    private VertexCache lastXCache;

    //Array for partitioning submeshes.
    List<int> [] subtris; 

    private void Start()
    {
        // The submesh count follows the renderer's material count at start; material indices
        // written later must stay below it or the subtris lookup throws.
        materialSize = GetComponent<MeshRenderer>().materials.Length; //get the number of materials we have in our mesh

        // Each list gathers the triangles for one submesh and is cleared after each rebuild.
        subtris = new List<int>[materialSize]; //init subtris as our array of lists.
        for (int i = 0; i < subtris.Length; i++) //for every submesh, create a list to add triangles to.
        { 
            subtris[i] = new List<int>();
        }

        chunkSizeXY = chunkSize.x * chunkSize.y;

        // Adds a new MeshFilter, so the object must not already carry one.
        meshFilter = gameObject.AddComponent<MeshFilter>();

        voxelDensities = new float[(chunkSizeXY * chunkSize.z)];
        blockMaterials = new int[(chunkSizeXY * chunkSize.z)];

        FillChunkData(); //fill our chunk with data
        DrawCubes(); //draw marching cubes
    }

    /// <summary>
    /// Must run once only: points is appended to and never cleared, and its order must match the
    /// flat density index so points[i] is the position of cell i.
    /// </summary>
    private void FillChunkData()
    {
        for (int z = 0; z < chunkSize.z; z++)
        {
            for (int y = 0; y < chunkSize.y; y++)
            {
                for (int x = 0; x < chunkSize.x; x++)
                {
                    // Flat index is x + y*sizeX + z*sizeX*sizeY; for a 16x8x16 chunk, (1,2,3) is
                    // 3*128 + 2*16 + 1 = 417.
                    int index = (z * chunkSizeXY) + (y * chunkSize.x) + x; //for readability

                    //if at the border, leave at 0. Otherwise, if next to the border, give it a random value
                    if (z == 0 || z == (chunkSize.z - 1) || y == 0 || y == (chunkSize.y - 1) || x == 0 || x == (chunkSize.x - 1) )
                    {
                        voxelDensities[index] = 0;
                    }
                    else if (z == 1 || z == (chunkSize.z - 2) || y == 1 || y == (chunkSize.y - 2) || x == 1 || x == (chunkSize.x - 2) )
                    {
                        // Cells one step in from the edge get 0.5 to 1, at or above isoLevel, so
                        // the outer zero shell always closes the surface.
                        voxelDensities[index] = 0.5f + (Random.value * 0.5f); //float between 0.5 and 1
                    }
                    else
                    {
                        voxelDensities[index] = 1;
                        // Interior cells get a material from 1 up to materialSize - 1:
                        // Random.value * (materialSize - 2) + 1.5 truncates to that range, e.g. 3
                        // materials gives 1.5..2.5, so 1 or 2. Border cells keep material 0.
                        blockMaterials[index] = (int)(Random.value * (materialSize - 2) + 1.5f); //keeps the slice on the first layer from being a material.
                    }

                    
                    //Add voxels points to our list. This is the data that marching cubes is going to use
                    points.Add(new Vector3(x, y, z));
                }
            }
        }
    }


    /// <summary>
    /// Rebuilds the whole mesh from the current densities and materials; call it after any
    /// Set/Change method so the edits show.
    /// </summary>
    public void DrawCubes()
    {

        float starttime = Time.realtimeSinceStartup; //start timer.

        if (mesh != null)
        {
            Destroy(mesh); //free the previous rebuild's mesh
        }
        mesh = new Mesh(); //instantiate new mesh
        mesh.subMeshCount = materialSize; //divide our mesh into the number of submeshes as our material array.

        float[] cornerDensities = new float[8]; //cached densities of our 8 cube coordinates.

        Vector3 newVert; //cache our created verticies
        int[] cornerIndices; //The voxel coordinates of our 8 cube coordinates. The indexes in "points" that our cube is using.
        Vector3[] cornerNormals = new Vector3[8]; //Cached normals of our corners. From density gradient.

        #region Local Methods

        // Places the vertex where the line between the two densities crosses isoLevel: densities
        // 0.2 and 0.8 with isoLevel 0.5 give scalar 0.5, the midpoint. Equal densities would
        // divide by zero, but an edge is only used when its ends lie on opposite sides of
        // isoLevel.
        Vector3 InterpolateVerts(Vector3 p1, Vector3 p2, float value0, float value1)
        {
            float scalar = (isoLevel - value0) / (value1 - value0);

            return Vector3.Lerp(p1, p2, scalar);
            
        }

        // The normal points from denser toward emptier neighbours by summing offsets weighted by
        // how far each sits from isoLevel. Out-of-range flat indices are skipped, but offsets past
        // an x or y edge wrap to the neighbouring row.
        Vector3 GetCornerNormal(Vector3 corner) //assumes that corner refers to an existing block on the map, that the voxel value has a +1 padding on all sides
        {

            Vector3 normal = Vector3.zero;

            for (int z = -1; z <= 1; z++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    for (int x = -1; x <= 1; x++)
                    {
                        int index = Utils.XYZtoIndex((int)corner.x + x, (int)corner.y + y, (int)corner.z + z, chunkSize.x, chunkSize.y);

                        if (index >= 0 && index < voxelDensities.Length)
                        {
                            normal += new Vector3(x, y, z) * -(voxelDensities[index] - isoLevel); //"IsoLevel as the Y axis" stylised as a triangle wave pointing at the point to add up to normal
                        }
                    }
                }
            }

            return normal;
        }

        //we're going to need to "save" in memory, not dump to mesh
        int GenerateVertex(int ci1, int ci2)
        {
            newVert = InterpolateVerts(points[cornerIndices[ci1]], points[cornerIndices[ci2]], cornerDensities[ci1], cornerDensities[ci2]);
            vertices.Add(newVert);
            // UVs are world-style x and z, so textures map from above and repeat once per cell.
            uvs.Add(new Vector2(newVert.x, newVert.z));

            //interpolate normals
            Vector3 n0 = cornerNormals[ci1];
            Vector3 n1 = cornerNormals[ci2];
            Vector3 newNormal = InterpolateVerts(n0, n1, cornerDensities[ci1], cornerDensities[ci2]);
            normals.Add(newNormal.normalized);
            return(vertices.Count - 1);
        }

        #endregion


        //For every voxel in our predefined area...
        for (int z = 0; z < chunkSize.z - 1; z++) 
        {
            // Loops stop one short of each size because each cube reaches +1 on every axis.
            for (int y = 0; y < chunkSize.y - 1; y++)
            {
                for (int x = 0; x < chunkSize.x - 1; x++)
                {
                    //calculate initial cubeIndex in terms of voxelIndex (bug testing)
                    int voxelIndex = (z * chunkSizeXY) + (y * chunkSize.x) + x;

                    //store voxel indicies of 8 points of our cube, as seen on the MC reference image indicies. [0] is local forward top left.
                    cornerIndices = new int[] { voxelIndex,
                        voxelIndex + 1,
                        voxelIndex + 1 + chunkSize.x,
                        voxelIndex + 0 + chunkSize.x,
                        voxelIndex + 0 + chunkSizeXY,
                        voxelIndex + 1 + chunkSizeXY,
                        voxelIndex + 1 + chunkSize.x + chunkSizeXY,
                        voxelIndex + 0 + chunkSize.x + chunkSizeXY,};



                    int cubeValue = 0; //initial value of 0

                    #region Cube Configuration
                    //Cube configuration gives meaning to the verts of the cube. 
                    //cube, byte, all values are on or off, 
                    //iterating through cube verts gets value of cube. aka get index of in the edgeTable.
                    for (int i = 0; i < 8; i++) //for every corner in the cube.
                    {

                        //Cache the cube corner densities
                        cornerDensities[i] = voxelDensities[cornerIndices[i]];

                        if (cornerDensities[i] < isoLevel)
                        {
                            // Bit i marks corner i as outside, giving a 0..255 index into the
                            // lookup tables.
                            cubeValue = cubeValue | (int)Mathf.Pow(2, i); //for every vert
                        }
                    }
                    #endregion
                    #region Optimisation reset memory/RLE

                    //for every X step on a new line, clear memory. This can't ever be used.
                    if (x == 0)
                    {
                        lastXCache = new VertexCache(-1);

                            // yCache holds cubes from the row below; at the start of each new z
                            // slice those entries belong to the previous slice and can never
                            // match, so they are dropped.
                            if (y == 0 && voxelIndex != 0) //if we're in the first Y
                            {
                                yCache.Clear(); //reset we're on a new Z 
                            }
                    }

                    //This is a value that represents a list of edges on the table based on our cubeValue. 
                    int edgeValue = MCLookupTables.EdgeTable[cubeValue];
                    if (edgeValue == 0) //We don't have to run at all for air or inside 
                    {
                        // Cubes with no edges still consume matching y and z cache entries, so the
                        // queue front stays aligned with the next cube that can match.
                        if (yCache.Count > 0 && voxelIndex == yCache[0].index + chunkSize.x)
                        {
                            yCache.RemoveAt(0);
                        }
                        if (zCache.Count > 0 && voxelIndex == zCache[0].index + chunkSizeXY)
                        {
                            zCache.RemoveAt(0);
                        }
                        continue;
                    }

                    VertexCache localVertexCache = new VertexCache(voxelIndex);
                    VertexCache yVertexCache = new VertexCache(voxelIndex);
                    VertexCache zVertexCache = new VertexCache(voxelIndex);

                    //Grab Y matches and new Z caches iteratively from our Y and Z caches.
                    VertexCache yMatch; //If we do have the verts saved, save reference them. If not... -1
                    // Both caches are FIFO queues in scan order; a cube can only reuse the front
                    // entry, from exactly one row (y) or one slice (z) back.
                    if (yCache.Count > 0 && voxelIndex == chunkSize.x + yCache[0].index) //if we have a matching y
                    {
                        yMatch = yCache[0]; //grab that axis
                        yCache.RemoveAt(0); //pop off the top as we're updating nextY here and don't want a memory leek
                    }
                    else
                    {
                        yMatch = new VertexCache(-1);
                    }

                    VertexCache zMatch;

                    if (zCache.Count > 0 && voxelIndex == chunkSizeXY + zCache[0].index) //if we have a matching z, like above.
                    {
                        zMatch = zCache[0];
                        zCache.RemoveAt(0);
                    }
                    else
                    {
                        zMatch = new VertexCache(-1);
                    }

                    // Corner normals are needed before any GenerateVertex call below, which
                    // interpolates between them.
                    for (int i = 0; i < 8; i++)
                    {
                        cornerNormals[i] = GetCornerNormal(points[cornerIndices[i]]);
                    }
                    

                    //edgeValue will be 101001010101... a 12 bit style binary mask representing the edges that this gives a shit to draw.
                    if ((edgeValue & 1) != 0)
                    {
                        //give us the value to look in the table with... We have a chain of variable storage, save as much as we can local to each other in RAM.
                        //finds whatever yMatch.A is. if yMatch doesn't exist, look at our zMatch, if that doesn't exist, generate the vertex
                        vlist[0] = (yMatch.A != -1 ? yMatch.A : (zMatch.A != -1 ? zMatch.A : GenerateVertex(0, 1)));
                    }

                    if ((edgeValue & 2) != 0)
                    {
                        vlist[1] = (zMatch.B != -1 ? zMatch.B : GenerateVertex(1, 2));
                        localVertexCache.A = vlist[1];
                    }

                    if ((edgeValue & 4) != 0)
                    {
                        vlist[2] = (zMatch.C != -1 ? zMatch.C : GenerateVertex(3, 2));
                        yVertexCache.A = vlist[2];
                    }

                    if ((edgeValue & 8) != 0)
                    {
                        vlist[3] = (lastXCache.A != -1 ? lastXCache.A : (zMatch.D != -1 ? zMatch.D : GenerateVertex(0, 3)));
                    }

                    if ((edgeValue & 16) != 0)
                    {
                        vlist[4] = (yMatch.B != -1 ? yMatch.B : GenerateVertex(4, 5));
                        zVertexCache.A = vlist[4];
                    }

                    if ((edgeValue & 32) != 0)
                    {
                        vlist[5] = GenerateVertex(5, 6);
                        localVertexCache.B = vlist[5];
                        zVertexCache.B = vlist[5];
                    }

                    if ((edgeValue & 64) != 0)
                    {
                        vlist[6] = GenerateVertex(7, 6);
                        yVertexCache.B = vlist[6];
                        zVertexCache.C = vlist[6];
                    }

                    if ((edgeValue & 128) != 0)
                    {
                        vlist[7] = (lastXCache.B != -1 ? lastXCache.B : GenerateVertex(4, 7));
                        zVertexCache.D = vlist[7];
                    }

                    if ((edgeValue & 256) != 0)
                    {
                        vlist[8] = (lastXCache.C != -1 ? lastXCache.C : (yMatch.D != -1 ? yMatch.D : GenerateVertex(0, 4)));
                    }

                    if ((edgeValue & 512) != 0)
                    {
                        vlist[9] = (yMatch.C != -1 ? yMatch.C : GenerateVertex(1, 5));
                        localVertexCache.C = vlist[9];
                    }

                    if ((edgeValue & 1024) != 0)
                    {
                        vlist[10] = GenerateVertex(2, 6);
                        localVertexCache.D = vlist[10];
                        yVertexCache.C = vlist[10];
                    }

                    if ((edgeValue & 2048) != 0)
                    {
                        vlist[11] = (lastXCache.D != -1 ? lastXCache.D : GenerateVertex(3, 7));
                        yVertexCache.D = vlist[11];
                    }


                    // Store this cube's shared edges for the next x step and for the cubes one row
                    // and one slice ahead.
                    lastXCache = localVertexCache;
                    yCache.Add(yVertexCache);
                    zCache.Add(zVertexCache);

                    //Iterate over the tris that are present for this edgeValue. 15 is the fixed # of tris we allow for per ec. CUBE. 
                    int offset = 15 * cubeValue;
                    // TriangleTable holds 15 entries per cube value, filled with -1 after the last
                    // triangle, so at most 5 triangles are read.
                    for (int m = 0; MCLookupTables.TriangleTable[offset + m] != -1 && m < 15; m += 3)
                    {

                        int v1 = MCLookupTables.TriangleTable[offset + m];
                        int v2 = MCLookupTables.TriangleTable[offset + m + 1];
                        int v3 = MCLookupTables.TriangleTable[offset + m + 2];
                            triangles.Add(vlist[v1]);
                            triangles.Add(vlist[v2]);
                            triangles.Add(vlist[v3]);




                        // The whole cube takes its minimum-corner cell's material, so painting a
                        // cell recolours the cube that starts there.
                        int materialIndex = blockMaterials[voxelIndex];
                        subtris[materialIndex].Add(vlist[v1]);
                        subtris[materialIndex].Add(vlist[v2]);
                        subtris[materialIndex].Add(vlist[v3]);
                    }

                    #endregion

                }
            }
        }


        Debug.Log("Verts: " + vertices.Count);
        Debug.Log("Tris: " + (triangles.Count / 3));
        Debug.Log("Submeshes: " + mesh.subMeshCount);

        mesh.vertices = vertices.ToArray();
        mesh.uv = uvs.ToArray();

        //one submesh for each material.
        for (int i = 0; i < materialSize; i++)
        {
            // Vertices must be assigned before SetTriangles, which rejects indices past the
            // current vertex count.
            mesh.SetTriangles(subtris[i].ToArray(), i);
            subtris[i].Clear();
        }

        mesh.normals = normals.ToArray();


        meshFilter.sharedMesh = mesh; //send our mesh data to our mesh filter component.

        // Needs an existing MeshCollider on this object.
        gameObject.GetComponent<MeshCollider>().sharedMesh = mesh; //add collider

        vertices.Clear();
        uvs.Clear();
        normals.Clear();
        triangles.Clear();
        yCache.Clear();
        zCache.Clear();


        Debug.Log("Meshing Time: " + (Time.realtimeSinceStartup - starttime));
    }


    #region Voxel Alteration Methods

    //Be sure to DrawCubes after calling this function! 
    public float GetVoxelValue(Vector3Int voxel)
    {
        //clamp to valid voxel px count
        voxel.Clamp(Vector3Int.zero, new Vector3Int(chunkSize.x - 1, chunkSize.y - 1, chunkSize.z - 1));
        // Coordinates out of range are clamped to the nearest edge cell, not rejected.
        return voxelDensities[voxel.x + (voxel.y * chunkSize.x) + (voxel.z * chunkSizeXY)];
    }
    public void SetVoxelValue(Vector3Int voxel, float value) //set voxel value by V3 position
    {
        //clamp to valid voxel px count
        voxel.Clamp(Vector3Int.zero, new Vector3Int(chunkSize.x - 1, chunkSize.y - 1, chunkSize.z - 1));
        // Densities stay in 0..1; repeated edits saturate at the ends.
        value = Mathf.Clamp01(value);
        voxelDensities[voxel.x + (voxel.y * chunkSize.x) + (voxel.z * chunkSizeXY)] = value;
    }

    public void ChangeVoxelValue(Vector3Int block, float value) //change voxel value by V3 position
    {
        //get current value and add/remove by value, then clamp. 
        SetVoxelValue(block, GetVoxelValue(block) + value);
    }

    public void SetBlockMaterial(Vector3Int block, int materialIndex) //handle switching material for a block
    {
        block.Clamp(Vector3Int.zero, new Vector3Int(chunkSize.x - 1, chunkSize.y - 1, chunkSize.z - 1));
        // materialIndex is not checked; it must be below the renderer's material count.
        blockMaterials[block.x + (block.y * chunkSize.x) + (block.z * chunkSizeXY)] = materialIndex;
    }

    #endregion

    void Update()
    {
    }
}
