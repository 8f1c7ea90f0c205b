/*
 * Collects vertices, triangle indices and UVs quad by quad, then copies them into a new Unity
 * Mesh; each quad's triangles index into the shared vertex list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshData
{
    private readonly List<Vector3> vertices = new List<Vector3>();
    private readonly List<int> triangles = new List<int>();
    private readonly List<Vector2> uvs = new List<Vector2>();

    // Adds a quad of four corners in order round its edge, its two triangles facing the outward side.
    public void AddQuad(Vector3[] corners, Vector2[] uv, Vector3 outward)
    {
        // This is the count before adding, so this quad's corners get indices index to index + 3.
        int index = vertices.Count;
        vertices.AddRange(corners);
        uvs.AddRange(uv);

        // A dot product above 0 means winding 0, 1, 2 already gives a normal pointing outward;
        // otherwise each triangle's last two corners are swapped.
        bool facesOutward = Vector3.Dot(Vector3.Cross(corners[1] - corners[0], corners[2] - corners[0]), outward) > 0;
        int[] order = facesOutward ? new int[] { 0, 1, 2, 0, 2, 3 } : new int[] { 0, 2, 1, 0, 3, 2 };
        foreach (int corner in order)
        {
            triangles.Add(index + corner);
        }
    }

    public Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
        return mesh;
    }
}
