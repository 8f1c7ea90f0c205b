/*
 * Drops acid repeatedly: Start picks one random delay of 0.8 to 2.5 seconds, and every cycle waits
 * that long and then spawns a drop at the machine. When not flipped, each drop is pushed upward
 * with a random tilt. On a flip the machine takes the base move, and after an unflip it is also
 * raised.
 */
using System.Collections;
using UnityEngine;

public class AcidMachine : StationaryObjectBase
{
    [SerializeField] GameObject dropPrefab;

    private void Start() {
        float rndWait = Random.Range(0.8f, 2.5f);
        StartCoroutine(DropAcid(rndWait));
    }
    private IEnumerator DropAcid(float rndWait) {
      
        yield return new WaitForSeconds(rndWait);

        // The drop shares the machine's parent, so it sits beside the machine rather than under
        // it.
        GameObject drop = Instantiate(dropPrefab, transform.parent, instantiateInWorldSpace: true);
        drop.transform.position = transform.position;

        if (!FlipManager.flipped) {
            float outerOffsetX = UnityEngine.Random.Range(-1f, 1f);
            float outerOffsetY = UnityEngine.Random.Range(-1f, 1f);
            // With offsets X=0.5 and Y=-1, the sum (0.5,1,-1) has length 1.5, so it normalizes to
            // about (0.33,0.67,-0.67).
            Vector3 shootVector = (Vector3.up + outerOffsetX*Vector3.right + outerOffsetY*Vector3.forward).normalized;
            float shootPower = 300f;

            drop.GetComponent<Rigidbody>().AddForce(shootPower*shootVector, ForceMode.Force);
        }

        // Restarting with the same delay keeps the drop rhythm fixed for this machine.
        StartCoroutine(DropAcid(rndWait));
    }

    protected override void FlipObject(bool flipped)
    {
        base.FlipObject(flipped);
        // Runs after the base move, so the 0.4 lift is added to the base's unflipped position.
        if (!flipped) transform.position += 0.4f*Vector3.up;
    }
}
