/*
 * Overrides ObjectBase's flip reaction for props that stay put: on flip it optionally disables the
 * collider, moves to the flipped position and tips over by -90 degrees on x, keeping its yaw.
 */
using UnityEngine;


public class StationaryObjectBase : ObjectBase
{

    [SerializeField] bool changeCollider;
    [SerializeField] bool inForground;

    protected override void FlipObject(bool flipped)
    {
        // If has collider, shutoff
        if (changeCollider)
            GetComponent<Collider>().enabled = !flipped;

        if (flipped) {
            transform.SetPositionAndRotation(
                Utils.FlipPosition(transform.position, !inForground),
                Quaternion.Euler(-90, transform.eulerAngles.y, 0)
             );
        }
        else {
            // The -5 matches the height at which ObjectSpawner's grid places its nodes.
            transform.SetPositionAndRotation(
                Utils.NormalizePosition(transform.position, -5f),
                Quaternion.Euler(0, transform.eulerAngles.y, 0)
            );
        }
    }
}
