/*
 * Door that, in Start, records its start position, spawns acid machines ahead of it along forward,
 * and places a loot object where it stands. Each physics step checks whether the door has moved
 * more than 3 units from that start, and once it has, marks the loot activated, one time only.
 * Flipping turns on gravity and leaves only vertical motion free, and unflipping freezes the door
 * fully.
 */
using System.Collections.Generic;
using UnityEngine;

public class FallDoor : StationaryObjectBase
{   
    Rigidbody rb;

    [SerializeField] private GameObject acidMachinePrefab;
    [SerializeField] private GameObject lootPrefab;

    Vector3 initialPosition;
    bool lootActivated;
    GameObject lootInstance;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        initialPosition = transform.position;

        SpawnAcidMachines();

        lootInstance = Instantiate(lootPrefab, transform.parent, instantiateInWorldSpace: true);
        lootInstance.transform.position = transform.position;
    }

    void FixedUpdate() {
        // Keeps the activation from running more than once.
        if (lootActivated) return;
        
        // Distance is measured from the position recorded in Start, not from the previous step.
        if (Vector3.Distance(initialPosition, transform.position) > 3f)
        {
            lootActivated = true;
            lootInstance.GetComponent<Loot>().activated = true;
        }
    }

    void SpawnAcidMachines() {
        // The integer Range excludes its maximum, so 1 to 3 machines are attempted.
        int numberOfDropMachines = Random.Range(1, 4);
        List<int> acidPositions = new();

        for (int i = 0; i < numberOfDropMachines; i++) {
            // 1 to 5 doubled gives even offsets from 2 to 10.
            int rndOffset = Random.Range(1, 6);
            rndOffset*=2;

            // Repeated offsets are skipped, so draws of 4, 4 and 8 give only two machines.
            if (!acidPositions.Contains(rndOffset)) {
                // The 0.4 lift matches the height that AcidMachine adds when unflipped.
                Vector3 acidPosition = transform.position + rndOffset*Vector3.forward + 0.4f*Vector3.up;
                GameObject acidMachine = Instantiate(acidMachinePrefab, transform.parent, instantiateInWorldSpace: true);
                acidMachine.transform.position = acidPosition;
                acidPositions.Add(rndOffset);
            }
        }
    }

    protected override void FlipObject(bool flipped)
    {
        base.FlipObject(flipped);
        
        if (flipped)
        {
            rb.useGravity = true;
            rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        }
        else
        {
            rb.useGravity = false;
            rb.constraints = RigidbodyConstraints.FreezeAll;
        }
    }
}
