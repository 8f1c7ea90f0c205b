using UnityEngine;

/// <summary>
/// Loot whose material signals activation. On each flip, after the base move, it uses the activated
/// material only when it is both activated and flipped.
/// </summary>
public class Loot : StationaryObjectBase
{   
    private MeshRenderer meshRenderer;

    [SerializeField] Material normalMaterial;
    [SerializeField] Material activatedMaterial;

    public bool activated = false;

    private void Start() {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    protected override void FlipObject(bool flipped)
    {
        base.FlipObject(flipped);

        // Unflipping always sets the normal material back, even for activated loot.
        if (activated & flipped) {
            this.meshRenderer.material = activatedMaterial;
        }
        else {
            this.meshRenderer.material = normalMaterial;
        }
    }
    
}
