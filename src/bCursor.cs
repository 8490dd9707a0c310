/*
 * Moves a cursor one cube cell at a time with the arrow and page keys and keeps it inside the
 * chunk held by MCChunk. Key presses either nudge the densities of the eight voxels around its
 * cell or set that cell's material. Every edit is followed by DrawCubes, because changing
 * densities or materials does not rebuild the mesh by itself.
 */
using UnityEngine;

public class bCursor : MonoBehaviour
{
    public GameObject mcGameObject;
    public MCChunk mcScript;


    // Start is called before the first frame update
    void Start()
    {
        // The MCChunk is looked up once here; Update uses it for every edit and for chunkSize when
        // clamping.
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
        pos.x = Mathf.Clamp(pos.x, 0.5f, mcScript.chunkSize.x - 0.5f);
        // Each axis is held half a voxel inside the chunk so the cursor sits within a cube cell;
        // with chunkSize.x of 16, x stays between 0.5 and 15.5.
        pos.y = Mathf.Clamp(pos.y, 0.5f, mcScript.chunkSize.y - 0.5f);
        pos.z = Mathf.Clamp(pos.z, 0.5f, mcScript.chunkSize.z - 0.5f);


        //update pos
        transform.position = pos;


        if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            // Offsets 0 to 1 on all three axes change a 2x2x2 block, the eight corners of the cell
            // under the cursor; at (3.5, 2.5, 4.5) that is x 3–4, y 2–3, z 4–5, each by 0.1, with
            // MCChunk clamping results to 0..1.
            digBlocks(pos, 0, 1, 0.1f);

            //init remesh
            mcScript.DrawCubes();

        }
        if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            digBlocks(pos, 0, 1, -0.1f);

            //init remesh
            mcScript.DrawCubes();

        }


        //update block material
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            // FloorToInt picks the cell's lowest corner, which is the voxel DrawCubes reads that
            // cube's material from.
            mcScript.SetBlockMaterial(Vector3Int.FloorToInt(pos), 0);
            mcScript.DrawCubes();
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            mcScript.SetBlockMaterial(Vector3Int.FloorToInt(pos), 1);
            mcScript.DrawCubes();
        }
    }

    void digBlocks(Vector3 position, int startOffset, int endOffset, float value)
    {
        for (int z = startOffset; z <= endOffset; z++)
        {
            for (int y = startOffset; y <= endOffset; y++)
            {
                for (int x = startOffset; x <= endOffset; x++)
                {
                    // Casting to int truncates, which equals flooring here because the clamped
                    // position is never negative.
                    mcScript.ChangeVoxelValue(new Vector3Int((int)position.x + x, (int)position.y + y, (int)position.z + z), value);
                }
            }
        }
    }
}
