/*
 * Makes a width × height grid of layered Perlin noise. Each cell sums octaves of
 * Mathf.PerlinNoise, each octave read at its own seeded offset; frequency is multiplied by
 * lacunarity and amplitude by persistence from one octave to the next. The grid is then rescaled
 * so that its lowest value becomes 0 and its highest 1.
 */
using UnityEngine;

public static class PerlinMapGenerator
{
    public static float[,] GenerateMap(int seed, int width, int height, float perlinScale, int octaves, float persistence, float lacunarity)
    {
        float[,] map = new float[width, height];

        // Set seed for the octave offsets. If Seed == 0 the current time is used as seed - different values for each run so different maps.
        System.Random random = (seed == 0) ? new System.Random() : new System.Random(seed);
        Vector2[] octaveOffsets = new Vector2[octaves];
        for (int octave = 0; octave < octaves; octave++)
        {
            // The upper bound of Next is exclusive, so offsets lie in -10000..9999; the same seed
            // gives the same offsets and so the same map.
            octaveOffsets[octave] = new Vector2(random.Next(-10000, 10000), random.Next(-10000, 10000));
        }

        float minValue = float.MaxValue;
        float maxValue = float.MinValue;

        for (int positionX = 0; positionX < width; positionX++)
        {
            for (int positionY = 0; positionY < height; positionY++)
            {
                float amplitude = 1;
                float frequency = 1;
                float value = 0;

                // Sample each tile at its centre, with the octaves' growing frequency and shrinking amplitude.
                for (int octave = 0; octave < octaves; octave++)
                {
                    // E.g. perlinScale 20, frequency 1: tile 3 samples at 3.5 / 20 = 0.175, plus
                    // the octave offset.
                    float sampleX = (positionX + 0.5f) / perlinScale * frequency + octaveOffsets[octave].x;
                    float sampleY = (positionY + 0.5f) / perlinScale * frequency + octaveOffsets[octave].y;
                    value += Mathf.PerlinNoise(sampleX, sampleY) * amplitude;

                    // With persistence 0.5 and lacunarity 2, the octaves weigh 1, 0.5 and 0.25 at
                    // frequencies 1, 2 and 4.
                    amplitude *= persistence;
                    frequency *= lacunarity;
                }

                map[positionX, positionY] = value;
                minValue = Mathf.Min(minValue, value);
                maxValue = Mathf.Max(maxValue, value);
            }
        }

        // Normalise to 0..1.
        for (int positionX = 0; positionX < width; positionX++)
        {
            for (int positionY = 0; positionY < height; positionY++)
            {
                // If every value is equal, minValue equals maxValue and InverseLerp gives 0 for
                // each tile.
                map[positionX, positionY] = Mathf.InverseLerp(minValue, maxValue, map[positionX, positionY]);
            }
        }

        return map;
    }
}
