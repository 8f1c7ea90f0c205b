/*
 * Moves a stalactite between its normal and flipped-perspective placement in response to
 * FlipManager.OnPerspectiveChanged, subscribing only while enabled. On flip it remembers its
 * position, jumps to Utils.FlipPosition, then a frame later snaps down onto whatever a downward
 * raycast hits. On unflip it returns to the remembered position.
 */
using System.Collections;
using UnityEngine;

public class Stalactite : MonoBehaviour
{
    private Vector3 savedPosition;

    void OnEnable()
    {
        FlipManager.OnPerspectiveChanged += FlipObject;
    }

    void OnDisable()
    {
        FlipManager.OnPerspectiveChanged -= FlipObject;
    }

    void FlipObject(bool flipped)
    {
        if (flipped)
        {
            savedPosition = transform.position;

            transform.position = Utils.FlipPosition(transform.position, false);

            StartCoroutine(MoveToWall());
        }
        else
        {
            transform.position = savedPosition;
        }
    }

    IEnumerator MoveToWall()
    {
        // delay so physics can update
        yield return new WaitForEndOfFrame();
        if (Physics.Raycast(new Ray(transform.position, Vector3.down), out var hit))
        {
            transform.position = hit.point;
        }
    }
}
