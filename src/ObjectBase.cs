/*
 * While enabled, each object subscribes its FlipObject to FlipManager's perspective event. By
 * default FlipObject moves the position through Utils, and subclasses override it.
 */
using UnityEngine;

public class ObjectBase : MonoBehaviour
{
    // Flip Events

    void OnEnable()
    {
        FlipManager.OnPerspectiveChanged += FlipObject;
    }

    /// <summary>
    /// Unsubscribing stops disabled or destroyed objects from receiving flips.
    /// </summary>
    void OnDisable()
    {
        FlipManager.OnPerspectiveChanged -= FlipObject;
    }

    protected virtual void FlipObject(bool flipped)
    {
        if (flipped)
            transform.position = Utils.FlipPosition(transform.position, false);
        else
            transform.position = Utils.NormalizePosition(transform.position, -5f);
    }
}
