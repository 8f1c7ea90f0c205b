/*
 * Runs level generation: Start resets the level number and starts GenerateNextLevel. That
 * coroutine raises the number, has the MapGenerator build a map, and one fixed step later has the
 * ObjectSpawner place objects on the MapData that MeshGenerated handed to SetMapData.
 */
using System.Collections;
using UnityEngine;

public class GeneratorManager : MonoBehaviour
{
    [SerializeField] private MapGenerator mapGenerator;
    [SerializeField] private ObjectSpawner objectSpawner;

    private static GeneratorManager instance;
    private MapData mapData;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        MapGenerator.MeshGenerated += SetMapData;
    }

    private void OnDisable()
    {
        MapGenerator.MeshGenerated -= SetMapData;
    }

    private void Start()
    {
        // Reset to 0 so that the first GenerateNextLevel makes it 1.
        LevelManager.levelNumber = 0;
        StartCoroutine(GenerateNextLevel());
    }

    private void SetMapData(MapData mapData, int seed)
    {
        this.mapData = mapData;
    }

    public static IEnumerator GenerateNextLevel()
    {
        LevelManager.levelNumber++;
        instance.mapGenerator.GenerateMap();

        // Wait until the physics knows the new wall mesh.
        yield return new WaitForFixedUpdate();
        instance.objectSpawner.SpawnObjects(instance.mapData);
    }
}
