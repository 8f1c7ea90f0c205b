/// <summary>
/// Immutable bundle of generated map data: an integer height grid, a float grid and their width,
/// height and border size, all set once by the constructor, which stores the array references
/// without copying them.
/// </summary>
public struct MapData
{
    public readonly int[,] heightMap;
    public readonly float[,] perlinMap;
    public readonly int width;
    public readonly int height;
    public readonly int borderSize;


    public MapData(int[,] heightMap, float[,] perlinMap, int width, int height, int borderSize)
    {
        this.heightMap = heightMap;
        this.perlinMap = perlinMap;
        this.width = width;
        this.height = height;
        this.borderSize = borderSize;
    }
}
