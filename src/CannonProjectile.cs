/*
 * Cannon ball that destroys itself 5 seconds after Start. While flipped, its Rigidbody is locked
 * on Z, and the lock is toggled on every flip after the base move.
 */
using System.Collections;
using UnityEngine;

public class CannonProjectile : ObjectBase
{   
    private Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Covers balls spawned while already flipped, since no flip event reaches them.
        if (FlipManager.flipped) rb.constraints = RigidbodyConstraints.FreezePositionZ;

        StartCoroutine(Despawn());
    }

    IEnumerator Despawn() {
        yield return new WaitForSeconds(5f);

        Destroy(gameObject);
    }

    protected override void FlipObject(bool flipped)
    {
        base.FlipObject(flipped);

        if (flipped) rb.constraints = RigidbodyConstraints.FreezePositionZ;
        else rb.constraints = RigidbodyConstraints.None;
    }
}
