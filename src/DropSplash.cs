/*
 * Splash carrying a damage value. It removes itself after 15 seconds or on any perspective flip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropSplash : ObjectBase
{   
    public float damage;

    private void Start() {
        StartCoroutine(DespawnDropSplash());
    }

    IEnumerator DespawnDropSplash() {
        yield return new WaitForSeconds(15);

        if (gameObject != null) Destroy(gameObject);
    }

    protected override void FlipObject(bool flipped)
    {
        Destroy(this.gameObject);
    }
}
