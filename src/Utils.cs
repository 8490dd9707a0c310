public static class Utils
{
    // Flat index of a cell in a grid sizeX wide and sizeY high, as MCChunk stores its densities.
    public static int XYZtoIndex(int x, int y, int z, int sizeX, int sizeY)
    {
        return x + (y * sizeX) + (z * sizeX * sizeY);
    }
}
