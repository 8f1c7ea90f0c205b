/*
 * Builds the wall mesh from a MapData height map. Each tile valued 1 gets a square top face, and
 * each of its edges that borders a tile valued 0 inside the map gets a face hanging down towards
 * that tile. The grid is centred on the origin and spread in x and z by scale. UVs come from
 * horizontal position only, so the texture spans the map tileAmount times.
 */
using UnityEngine;

public static class MeshGenerator
{
    private static readonly Vector2Int[] sides = { new Vector2Int(1, 0), new Vector2Int(-1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) };

    // Wall tiles as blocks: a top face at y = 0, and side faces down to -wallHeight where a wall tile meets a room tile.
    public static MeshData GenerateMesh(MapData mapData, float scale, float tileAmount, float wallHeight)
    {
        int[,] map = mapData.heightMap;
        int width = map.GetLength(0);
        int height = map.GetLength(1);
        MeshData meshData = new MeshData();

        for (int positionX = 0; positionX < width; positionX++)
        {
            for (int positionY = 0; positionY < height; positionY++)
            {
                if (map[positionX, positionY] != 1) continue;

                // With width 10, tile 0 gets x -5 and tile 9 gets x 4, so tile edges run from -5.5
                // to 4.5.
                float x = positionX - width / 2f;
                float z = positionY - height / 2f;
                // For a positive scale, the first two edges, (0, 0, 1) and (1, 0, 1), cross to (0,
                // 1, 0), the same way as Vector3.up, so AddQuad keeps winding 0, 1, 2.
                Vector3[] top = { Corner(x - 0.5f, 0, z - 0.5f, scale), Corner(x - 0.5f, 0, z + 0.5f, scale), Corner(x + 0.5f, 0, z + 0.5f, scale), Corner(x + 0.5f, 0, z - 0.5f, scale) };
                meshData.AddQuad(top, UVs(top, width, height, scale, tileAmount), Vector3.up);

                foreach (Vector2Int side in sides)
                {
                    int neighbourX = positionX + side.x;
                    int neighbourY = positionY + side.y;
                    bool isInMap = neighbourX >= 0 && neighbourX < width && neighbourY >= 0 && neighbourY < height;
                    if (!isInMap || map[neighbourX, neighbourY] != 0) continue;

                    // The edge of the tile towards the room tile, from one end to the other.
                    float edgeX = x + side.x * 0.5f;
                    float edgeZ = z + side.y * 0.5f;
                    // The edge runs at right angles to side: for side (1, 0), along is (0, 0.5)
                    // and the face spans (x + 0.5, z - 0.5) to (x + 0.5, z + 0.5).
                    float alongX = side.y * 0.5f;
                    float alongZ = side.x * 0.5f;
                    Vector3[] face = {
                        Corner(edgeX - alongX, 0, edgeZ - alongZ, scale), Corner(edgeX + alongX, 0, edgeZ + alongZ, scale),
                        Corner(edgeX + alongX, -wallHeight, edgeZ + alongZ, scale), Corner(edgeX - alongX, -wallHeight, edgeZ - alongZ, scale)
                    };
                    meshData.AddQuad(face, UVs(face, width, height, scale, tileAmount), new Vector3(side.x, 0, side.y));
                }
            }
        }

        return meshData;
    }

    private static Vector3 Corner(float x, float y, float z, float scale)
    {
        // Only x and z are scaled; wallHeight stays in world units.
        return new Vector3(x * scale, y, z * scale);
    }

    // The texture repeats tileAmount times across the map.
    private static Vector2[] UVs(Vector3[] corners, int width, int height, float scale, float tileAmount)
    {
        Vector2[] uv = new Vector2[corners.Length];
        for (int i = 0; i < corners.Length; i++)
        {
            uv[i] = new Vector2((corners[i].x / scale / width + 0.5f) * tileAmount, (corners[i].z / scale / height + 0.5f) * tileAmount);
        }
        return uv;
    }
}
