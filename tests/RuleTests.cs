using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    private static MapData Map(int[,] heightMap) => new MapData(heightMap, new float[heightMap.GetLength(0), heightMap.GetLength(1)], 1, 1, 0);

    // Triangles of the mesh as (centre, normal).
    private static (Vector3 centre, Vector3 normal)[] Faces(Mesh mesh) => Enumerable.Range(0, mesh.triangles.Length / 3).Select(i =>
    {
        Vector3 a = mesh.vertices[mesh.triangles[3 * i]], b = mesh.vertices[mesh.triangles[3 * i + 1]], c = mesh.vertices[mesh.triangles[3 * i + 2]];
        return ((a + b + c) / 3, Vector3.Cross(b - a, c - a).normalized);
    }).ToArray();

    [Fact]
    public void AWallTileIsABlockWhoseFacesLookOutIntoTheRooms()
    {
        Mesh mesh = MeshGenerator.GenerateMesh(Map(new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } }), 2, 10, 5).CreateMesh();
        var faces = Faces(mesh);

        Assert.Equal(10, faces.Length);
        Assert.Equal(2, faces.Count(f => f.normal == Vector3.up));
        // Tile (1, 1) of the 3 x 3 map is centred on x = z = 1 - 3 / 2, times the scale 2; the block goes down to -5.
        Assert.All(faces, f => Assert.True(Vector3.Dot(f.normal, f.centre - new Vector3(-1, -2.5f, -1)) > 0));
        Assert.Equal(new[] { -5f, 0f }, mesh.vertices.Select(v => v.y).Distinct().OrderBy(y => y));
        Assert.Equal(new[] { -2f, 0f }, mesh.vertices.Select(v => v.x).Distinct().OrderBy(x => x));
    }

    [Fact]
    public void WallTilesSideBySideShareNoFaceAndRoomTilesStayOpen()
    {
        Mesh mesh = MeshGenerator.GenerateMesh(Map(new int[,] { { 1, 1 }, { 0, 0 } }), 1, 10, 5).CreateMesh();
        var faces = Faces(mesh);

        // Two tops, and only the sides towards the room tiles: no face between the walls, none over the rooms.
        Assert.Equal(2 * 2 + 2 * 2, faces.Length);
        Assert.All(faces.Where(f => f.normal != Vector3.up), f => Assert.Equal(Vector3.right, f.normal));
        Assert.All(faces, f => Assert.True(f.centre.x <= 0));
    }

    [Fact]
    public void ThePerlinMapIsNormalisedAndItsSeedRepeatsIt()
    {
        float[,] map = PerlinMapGenerator.GenerateMap(7, 30, 20, 10, 3, 0.5f, 2);
        float[] values = map.Cast<float>().ToArray();

        Assert.Equal(0, values.Min());
        Assert.Equal(1, values.Max());
        Assert.Equal(values, PerlinMapGenerator.GenerateMap(7, 30, 20, 10, 3, 0.5f, 2).Cast<float>());
        Assert.NotEqual(values, PerlinMapGenerator.GenerateMap(8, 30, 20, 10, 3, 0.5f, 2).Cast<float>());
    }

    [Fact]
    public void LevelsAboveTheFirstMakeEnemiesAndWeaponsStronger()
    {
        LevelManager.levelNumber = 1;
        LevelManager.WeaponMultiplier(out float damage, out float speed, out float projectile);
        Assert.Equal((1f, 1f, 1f, 1f), (LevelManager.EnemyDamageMultiplier(), damage, speed, projectile));

        LevelManager.levelNumber = 3;
        LevelManager.WeaponMultiplier(out damage, out speed, out projectile);
        Assert.Equal(1.2f, LevelManager.EnemyDamageMultiplier(), 4);
        Assert.Equal((1.2f, 1.1f, 1.1f), (damage, speed, projectile), new ApproximateComparer());
    }

    private class ApproximateComparer : System.Collections.Generic.IEqualityComparer<(float, float, float)>
    {
        public bool Equals((float, float, float) a, (float, float, float) b) => System.Math.Abs(a.Item1 - b.Item1) + System.Math.Abs(a.Item2 - b.Item2) + System.Math.Abs(a.Item3 - b.Item3) < 1e-4;
        public int GetHashCode((float, float, float) value) => 0;
    }
}
