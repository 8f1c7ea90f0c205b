/*
 * Places an entry portal and an exit portal on the room tiles (value 0) of a height map. The
 * previous pair is destroyed, the entry goes on a random room tile and the exit on the tile
 * farthest from it, and OnEntryPortalCreated gets the entry. The static fields keep the current
 * pair, while the prefabs and parent come from the last awoken instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PortalSpawner : MonoBehaviour
{
    [SerializeField] private GameObject entryPortalPrefab;
    [SerializeField] private GameObject exitPortalPrefab;

    public static Portal entryPortal;
    public static Portal exitPortal;

    // Portals created event
    public static Action<Portal> OnEntryPortalCreated;

    private static PortalSpawner instance;

    private void Awake()
    {
        instance = this;
    }

    public static void SpawnPortals(MapData mapData)
    {
        Debug.Log("Spawning portals ...");

        // Remove the last level's portals
        if (entryPortal != null) Destroy(entryPortal.portalObject);
        if (exitPortal != null) Destroy(exitPortal.portalObject);

        // The map needs at least one room tile: with none, Random.Range(0, 0) gives 0 and indexing
        // the empty list throws.
        List<Vector2Int> roomTiles = new List<Vector2Int>();
        for (int x = 0; x < mapData.heightMap.GetLength(0); x++)
        {
            for (int y = 0; y < mapData.heightMap.GetLength(1); y++)
            {
                if (mapData.heightMap[x, y] == 0) roomTiles.Add(new Vector2Int(x, y));
            }
        }

        // Entry on a random room tile, exit on the room tile farthest from it.
        Vector2Int entryTile = roomTiles[UnityEngine.Random.Range(0, roomTiles.Count)];
        // Because the comparison is a strict >, ties keep the first farthest tile in x-then-y
        // order.
        Vector2Int exitTile = entryTile;
        foreach (Vector2Int tile in roomTiles)
        {
            if (TileDistance(tile, entryTile) > TileDistance(exitTile, entryTile)) exitTile = tile;
        }

        entryPortal = new Portal(instance.entryPortalPrefab, TilePosition(entryTile, mapData), instance.transform);
        exitPortal = new Portal(instance.exitPortalPrefab, TilePosition(exitTile, mapData), instance.transform);

        OnEntryPortalCreated?.Invoke(entryPortal);
    }

    private static int TileDistance(Vector2Int tileA, Vector2Int tileB)
    {
        // This is the squared distance, which is enough for comparing: (0, 0) to (3, 4) gives 25.
        return (tileA.x - tileB.x) * (tileA.x - tileB.x) + (tileA.y - tileB.y) * (tileA.y - tileB.y);
    }

    // Tile (x, y) of the bordered map at floor height, as the mesh places it.
    private static Vector3 TilePosition(Vector2Int tile, MapData mapData)
    {
        // E.g. tile (0, 0) of a 10 × 8 map lands at (-5, -5, -4); no scale factor is applied.
        return new Vector3(tile.x - mapData.heightMap.GetLength(0) / 2f, -5f, tile.y - mapData.heightMap.GetLength(1) / 2f);
    }

    public class Portal
    {
        public readonly Vector3 position;
        public readonly GameObject portalObject;

        public Portal(GameObject prefab, Vector3 position, Transform parent)
        {
            this.position = position;
            // The world position is set after parenting, so the parent's transform does not shift
            // the portal.
            portalObject = Instantiate(prefab, parent);
            portalObject.transform.position = position;
        }
    }
}
