/*
 * Projectile that destroys itself after 150 physics steps or on touching a Wall-tagged trigger.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    public float damage;
    private float ttl = 150;

    private void FixedUpdate() {
        if (ttl <= 0f) {
            Destroy(gameObject);
        }
        ttl -= 1;
    }

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Wall")) {
            Destroy(gameObject);
        }
    }
}
