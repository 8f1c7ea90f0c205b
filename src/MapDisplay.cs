/*
 * Shows generated map results in a scene: DrawTexture puts a texture on a renderer scaled to its
 * pixel size, and DrawMesh builds a mesh, assigns it, and gives the child "Mesh" a new collider.
 */
using UnityEngine;

public class MapDisplay : MonoBehaviour
{
    [SerializeField] private Renderer textureRenderer;
    [SerializeField] private MeshFilter meshFilter;
    [SerializeField] private MeshRenderer meshRenderer;
    
    public void DrawTexture(Texture2D texture)
    {
        textureRenderer.sharedMaterial.mainTexture = texture;
        textureRenderer.transform.localScale = new Vector3(texture.width, 1, texture.height);
    }

    public void DrawMesh(MeshData meshData)
    {
        Mesh mesh = meshData.CreateMesh();
        meshFilter.sharedMesh = mesh;

        // Add mesh collider
        GameObject gameObject = transform.Find("Mesh").gameObject;
        // Destroying the old collider before adding a new one stops colliders piling up on each
        // redraw.
        Destroy(gameObject.GetComponent<MeshCollider>());
        MeshCollider meshCollider = gameObject.AddComponent<MeshCollider>();
        meshCollider.sharedMesh = mesh;

        PhysicMaterial physicMaterial = new PhysicMaterial();
        physicMaterial.dynamicFriction = 0;
        physicMaterial.staticFriction = 0;
        // With Minimum combining and zero friction here, any contact with this collider gets zero
        // friction.
        physicMaterial.frictionCombine = PhysicMaterialCombine.Minimum;
        physicMaterial.bounceCombine = PhysicMaterialCombine.Minimum;
        meshCollider.sharedMaterial = physicMaterial;
    }
}
