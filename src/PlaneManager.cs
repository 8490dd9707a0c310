using UnityEngine;

using Unity.Jobs;
using Unity.Collections;
using Unity.Burst;
using Unity.Mathematics;

/// <summary>
/// Shapes a plane's vertices with simplex noise in a job started in Update and finished in
/// LateUpdate of the same frame.
/// </summary>
public class PlaneManager : MonoBehaviour
{
    [SerializeField]
    float height = 1;
    [SerializeField]
    float scale = 1;

    NativeArray<Vector3> planeVertices;
    Mesh planeMesh;

    GenerateNoise2DJob noiseJob;
    JobHandle noiseJobHandle;

    float oldHeight;
    float oldScale;
    bool needsUpdate = false;

    private void Start()
    {
        Initialise();
    }

    void Initialise()
    {
        planeMesh = GetComponent<MeshFilter>().mesh;
        planeMesh.MarkDynamic(); //tell driver this mesh is going to get changed a lot
        // Persistent copy of the starting vertices, kept until OnDestroy; each job writes its
        // output back into this array.
        planeVertices = new NativeArray<Vector3>(planeMesh.vertices, Allocator.Persistent); //init
    }

    private void StartUpdateMesh() //this is the prepwork for the update cycle
    {
        noiseJob = new GenerateNoise2DJob() //init new struct
        {
            vertices = planeVertices,
            scale = scale,
            height = height,
        };

        //by calling schedule, we create a ton of "slim threads" that don't get carried over to the next frame 
        noiseJobHandle = noiseJob.Schedule(planeVertices.Length, 1); //first param is count (how much do you want to do) second is batchcount (how much per divided execution of count)
        //multithreading works by giving the scheduler a big batch of commands and it manages the threads itself
    }

    private void FinishUpdateMesh() //execution of StartUpdate
    {
        // Complete must run before the vertices are read on the main thread; this is also why the
        // job is scheduled in Update and collected in LateUpdate.
        noiseJobHandle.Complete(); //rendevous with the jobs, finish calculations

        planeMesh.SetVertices(noiseJob.vertices);
        planeMesh.RecalculateNormals();

        GetComponent<MeshCollider>().sharedMesh = planeMesh;
    }

    void Update()
    {

        if (height != oldHeight || scale != oldScale) // if we detect a change in either, start an update cycle.
        {
            needsUpdate = true;
        }

        if (needsUpdate)
        {
            StartUpdateMesh(); //we need to finish it later during the update frame, otherwise you end up with race conditions and what not. the way you defend against that is by having it prepare, then execute later on.
            //sets up new threads each frame, doesnt keep it persistent
        }
    }

    private void LateUpdate() //LateUpdate for FinishUpdateMesh is REQUIRED
    {
        if (needsUpdate)
        {
            FinishUpdateMesh();
            oldHeight = height;
            oldScale = scale;
            needsUpdate = false;
        }
    }

    private void OnDestroy()
    {
        planeVertices.Dispose();
    }

    [BurstCompile] //attribute for burst compilers custom compiler shit
    struct GenerateNoise2DJob : IJobParallelFor //job that uses multiple cores, en MASSE
    {
        public NativeArray<Vector3> vertices; //nativearray is a block of memory that's only allocated to the job, often like pointers
        [ReadOnly]
        public float scale; //these are struct vars, not class vars, their copies are made for this execution
        [ReadOnly]
        public float height;

        //like small functions that we're going to schedule for execution in parallel iteration
        //Execute is kind of like a "thread main".
        //i = current index of thread (THIS IS THE OUTER LOOP)
        public void Execute(int i)
        {

            //for this one it's obviously x and z, but what if it was the top half then the bottom half, we need to use the index to calculate the position
            Vector3 vertex = vertices[i]; //local 
            float noise = Noise(vertex.x * scale, vertex.z * scale);
            // The new height comes only from x and z, so rerunning on already moved vertices gives
            // the same result for the same scale and height.
            vertices[i] = new Vector3(vertex.x, noise * height, vertex.z); //back

            //multiple cores
            //if we have 4 cores, we at least want 4 job batches going at once
            //account for the overhead
            //overhead might eat up all the performance gains
            //Execute() needs to do most of the work, don't leave too much work to main thread
        }

        private float Noise(float x, float y)
        {
            // snoise returns about -1..1, so heights span roughly -height to +height.
            return noise.snoise(math.float2(x, y));
        }
    }
}
