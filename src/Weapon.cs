/*
 * A component that holds only an EnemyStats asset.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public EnemyStats stats;
}
