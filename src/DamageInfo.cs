/*
 * Inspector-set damage amount and object name.
 */
using UnityEngine;

public class DamageInfo : MonoBehaviour
{
    public float damage;
    public string objectName;
}
