/*
 * Acid drop that picks Rigidbody constraints from the flip state: flipped locks X and Z so the
 * drop falls straight, and rotation stays frozen in both states. It disappears after 5 seconds, on
 * touching a Wall, or on any flip. On touching a Floor it first leaves a splash at its position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Drop : ObjectBase
{
    Rigidbody rb;
    RigidbodyConstraints flippedConstraints;
    RigidbodyConstraints normalConstraints;

    [SerializeField] GameObject dropSplashPrefab;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        flippedConstraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        normalConstraints = RigidbodyConstraints.FreezeRotation;


        if (FlipManager.flipped) {
            rb.constraints = flippedConstraints;
        }
        else {
            rb.constraints = normalConstraints;
        }

        StartCoroutine(DeleteDrop());
    }

    IEnumerator DeleteDrop() {
        yield return new WaitForSeconds(5f);

        // Guards against the drop having been destroyed already by a wall, floor or flip.
        if (gameObject != null) Destroy(gameObject);
    }

    protected override void FlipObject(bool flipped)
    {
        // Replaces the base move, so any perspective change removes the drop.
        Destroy(this.gameObject);
    }

    void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Wall")) {
            Destroy(this.gameObject);
        }
        if (other.CompareTag("Floor")) {

            // The splash goes under the same parent and at the drop's last position.
            GameObject dropSplash = Instantiate(dropSplashPrefab, transform.parent, instantiateInWorldSpace: true);
            dropSplash.transform.position = transform.position;

            Destroy(this.gameObject);
        }
    }
}
