/*
 * Gives a scene object a PrimaryStats asset holding its item stats.
 */
using UnityEngine;

public class Item : MonoBehaviour {
    public PrimaryStats itemStats;
}
