/// <summary>
/// The vertex indices of a cube's shared edges, kept so that the next cubes can reuse them;
/// -1 means no vertex yet.
/// </summary>
public class VertexCache
{
    public int index;
    public int A = -1;
    public int B = -1;
    public int C = -1;
    public int D = -1;

    public VertexCache(int index)
    {
        this.index = index;
    }
}
