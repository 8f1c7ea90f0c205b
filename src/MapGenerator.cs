/*
 * A Unity component that assembles MapData from the integer cave grid of HeightMapGenerator and a
 * Perlin noise grid of the same bordered size, then shows it. The editor path draws either a
 * texture or a mesh according to the selected mode. GenerateMap always builds the mesh, spawns
 * portals and notifies MeshGenerated subscribers with the data and seed.
 */
using UnityEngine;

public class MapGenerator : MonoBehaviour
{
    private enum Mode { TextureMode, MeshMode }

    [SerializeField] private Mode mode;
    [SerializeField] private int seed;

    [SerializeField] private int width = 100;
    [SerializeField] private int height = 100;
    [SerializeField] private int borderSize = 5;

    [SerializeField] private int fillPercentage = 50; 
    [SerializeField] private int smoothCycles = 3;
    [SerializeField] private float scale = 1f;
    [SerializeField] private float tileAmount = 10;
    [SerializeField] private float wallHeight = 5;
    [SerializeField] private int wallTileTreshold = 40;
    [SerializeField] private int roomTileTreshold = 40;

    [SerializeField] private int perlinScale = 1;
    [SerializeField] private int octaves = 1;
    [SerializeField, Range(0, 1)] private float persistence = 0.5f;
    [SerializeField] private float lacunarity = 2;

    /// <summary>
    /// Subscribers receive the map data and the seed. It is raised only by GenerateMap, not by
    /// DrawInEditor.
    /// </summary>
    public static System.Action<MapData, int> MeshGenerated;     // static: only one instance, not one per entity. 

    public bool autoUpdate;

    public void DrawInEditor()
    {
        // Needs a MapDisplay on the same GameObject.
        MapDisplay mapDisplay = GetComponent<MapDisplay>();
        MapData mapData = GenerateMapData();

        switch (mode)
        {
            case (Mode.TextureMode):
                mapDisplay.DrawTexture(TextureGenerator.GenerateTexture(mapData)); 
                break;

            case (Mode.MeshMode):
                mapDisplay.DrawMesh(MeshGenerator.GenerateMesh(mapData, scale, tileAmount, wallHeight));
                break;
        }
    }

    public void GenerateMap()
    {
        Debug.Log("Generating map ...");

        MapDisplay mapDisplay = GetComponent<MapDisplay>();
        MapData mapData = GenerateMapData();

        mapDisplay.DrawMesh(MeshGenerator.GenerateMesh(mapData, scale, tileAmount, wallHeight));
        PortalSpawner.SpawnPortals(mapData);
        // With no subscribers the null-conditional call does nothing.
        MeshGenerated?.Invoke(mapData, seed);
    }

    private MapData GenerateMapData()
    {
        int[,] heightMap = HeightMapGenerator.GenerateMap(seed, width, height, borderSize, fillPercentage, smoothCycles, wallTileTreshold, roomTileTreshold);
        // The Perlin grid size includes the border on both sides, so it matches the array returned
        // by HeightMapGenerator.
        float[,] perlinMap = PerlinMapGenerator.GenerateMap(seed, width + (borderSize * 2), height + (borderSize * 2), perlinScale, octaves, persistence, lacunarity);
       
        return new MapData(heightMap, perlinMap, width, height, borderSize);
    }
}
