/*
 * Draws a MapData as a texture, one pixel per tile: tiles of height 1 are black and the others
 * grey at their perlinMap value. Apply uploads the pixels.
 */
using UnityEngine;

public static class TextureGenerator
{
    // One pixel a tile: wall tiles black, room tiles grey by their perlin value.
    public static Texture2D GenerateTexture(MapData mapData)
    {
        int width = mapData.heightMap.GetLength(0);
        int height = mapData.heightMap.GetLength(1);

        Texture2D texture = new Texture2D(width, height);
        Color[] colourMap = new Color[width * height];
        for (int positionY = 0; positionY < height; positionY++)
        {
            for (int positionX = 0; positionX < width; positionX++)
            {
                float value = mapData.perlinMap[positionX, positionY];
                // Rows go from the bottom, as SetPixels reads them: in a 4-wide texture, tile (1,
                // 2) is index 2 × 4 + 1 = 9.
                colourMap[positionY * width + positionX] = (mapData.heightMap[positionX, positionY] == 1) ? Color.black : new Color(value, value, value);
            }
        }

        texture.SetPixels(colourMap);
        texture.Apply();
        return texture;
    }
}
