/*
 * Moves a cursor between voxel points with the arrow and page keys, kept within the chunk's grid,
 * and edits MCChunk densities there. Plus and minus change the single nearest voxel by 0.1 and log
 * its new value, Home and End change a 3x3x3 block around it, and the number keys set that voxel's
 * material. After each edit DrawCubes rebuilds the whole mesh.
 */
using UnityEngine;

public class vCursor : MonoBehaviour
{
    public GameObject mcGameObject;
    public MCChunk mcScript;
    // Start is called before the first frame update
    void Start()
    {
        // The MCChunk is looked up once here; Update relies on it for chunkSize and for every
        // edit.
        mcScript = mcGameObject.GetComponent<MCChunk>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = transform.position;

        //keyboard shennanigans
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            pos.x -= 1;
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            pos.x += 1;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            pos.z -= 1;
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            pos.z += 1;
        }
        if (Input.GetKeyDown(KeyCode.PageDown))
        {
            pos.y -= 1;
        }
        if (Input.GetKeyDown(KeyCode.PageUp))
        {
            pos.y += 1;
        }

        //clamp to the size of the chunk
        pos.x = Mathf.Clamp(pos.x, 0, mcScript.chunkSize.x - 1);
        // Limits are whole voxel indices, 0 to chunkSize minus 1 per axis, so the cursor stays on
        // a voxel point rather than inside a cell.
        pos.y = Mathf.Clamp(pos.y, 0, mcScript.chunkSize.y - 1);
        pos.z = Mathf.Clamp(pos.z, 0, mcScript.chunkSize.z - 1);


        //update pos
        transform.position = pos;


        if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            // RoundToInt picks the nearest voxel; MCChunk adds 0.1 and clamps the result to 0..1,
            // so repeated presses stop changing it at either end.
            mcScript.ChangeVoxelValue(Vector3Int.RoundToInt(pos), 0.1f);
            Debug.Log("Value: " + mcScript.GetVoxelValue(Vector3Int.RoundToInt(pos)));
            //init remesh
            mcScript.DrawCubes();

        }
        if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            mcScript.ChangeVoxelValue(Vector3Int.RoundToInt(pos), -0.1f);
            Debug.Log("Value: " + mcScript.GetVoxelValue(Vector3Int.RoundToInt(pos)));
            //init remesh
            mcScript.DrawCubes();

        }

        //dig up
        if (Input.GetKeyDown(KeyCode.Home))
        {
            // Offsets from -1 to 1 touch 27 voxels centered on the cursor; at (4, 2, 7) that is x
            // 3–5, y 1–3, z 6–8.
            digVertices(pos, -1, 1, 0.1f);

            //init remesh
            mcScript.DrawCubes();

        }
        if (Input.GetKeyDown(KeyCode.End))
        {
            digVertices(pos, -1, 1, -0.1f);

            //init remesh
            mcScript.DrawCubes();

        }

        //update block material
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            // DrawCubes uses the stored index to pick the submesh for triangles of the cube whose
            // lowest corner is this voxel.
            mcScript.SetBlockMaterial(Vector3Int.RoundToInt(pos), 0);
            mcScript.DrawCubes();
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            mcScript.SetBlockMaterial(Vector3Int.RoundToInt(pos), 1);
            mcScript.DrawCubes();
        }
    }

    void digVertices(Vector3 position, int startOffset, int endOffset, float value)
    {
        for (int z = startOffset; z <= endOffset; z++)
        {
            for (int y = startOffset; y <= endOffset; y++)
            {
                for (int x = startOffset; x <= endOffset; x++)
                {
                    // Coordinates past the chunk edge are clamped by MCChunk to the nearest edge
                    // voxel rather than rejected.
                    mcScript.ChangeVoxelValue(new Vector3Int((int)position.x + x, (int)position.y + y, (int)position.z + z), value);
                }
            }
        }
    }

}
