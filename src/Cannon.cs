/*
 * Fires projectiles in an endless loop, waiting projectileCooldown plus up to 0.5 seconds between
 * shots. Each ball spawns at the cannon as a child and is pushed along the cannon's forward with
 * random spread. On a flip, FlipObject replaces the base behaviour: it moves the cannon with Utils
 * and turns its facing 90 degrees about X, one way to flip and back the other way to unflip.
 */
using System.Collections;
using UnityEngine;

public class Cannon : ObjectBase
{
    [SerializeField] private float projectileCooldown;
    [SerializeField] private GameObject projectilePrefab;
    [SerializeField] private float shootPower;

    private void Start()
    {
        StartCoroutine(Shoot());
    }

    void FixedUpdate() 
    {   
        // Shows the facing direction in the Scene view only.
        Debug.DrawRay(transform.position, transform.forward, Color.red);
    }

    IEnumerator Shoot() {

        yield return new WaitForSeconds(projectileCooldown + UnityEngine.Random.Range(0f, 0.5f));

        GameObject cannonBallInstance = Instantiate(projectilePrefab, parent:this.transform, instantiateInWorldSpace:true);
        cannonBallInstance.transform.position = transform.position;

        float outerOffset = UnityEngine.Random.Range(-0.5f, 0.5f);
        float extraOuterOffset = UnityEngine.Random.Range(-0.5f, 0.5f);
        Vector3 shootVector;
        // While flipped the spread goes along right and up, and otherwise along right and forward.
        if (FlipManager.flipped) {
            shootVector = (transform.forward + outerOffset*Vector3.right + extraOuterOffset*Vector3.up).normalized;
        }
        else {
            shootVector = (transform.forward + outerOffset*Vector3.right + extraOuterOffset*Vector3.forward).normalized;
        }
        // The factor of 100 scales the Inspector value, so a shootPower of 5 applies 500 along the
        // unit shoot vector.
        cannonBallInstance.GetComponent<Rigidbody>().AddForce(shootPower*100*shootVector, ForceMode.Force);

        StartCoroutine(Shoot());
    }

    protected override void FlipObject(bool flipped)
    {     
        // The -90 and +90 rotations about X cancel, so a flip followed by an unflip brings back
        // the original facing.
        if (flipped) {
            transform.SetPositionAndRotation(
                Utils.FlipPosition(transform.position, false),
                Quaternion.LookRotation(Quaternion.Euler(-90, 0, 0)*transform.forward)
            );
        }
        else {
            // Uses -3 as the unflipped offset instead of the -5 that the base uses.
            transform.SetPositionAndRotation(
                Utils.NormalizePosition(transform.position, -3f),
                Quaternion.LookRotation(Quaternion.Euler(90, 0, 0)*transform.forward)
            );
        }
    }
}
