/*
 * Editor-creatable asset holding an item's name, weapon flag, damage, attack speed and projectile
 * speed.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "PrimaryStats", menuName = "ScriptableObjects/PrimaryStats")]
public class PrimaryStats : ScriptableObject
{
    public bool hasWeapon;
    public String itemName;
    public float damage;
    public float attackSpeed;
    public float projectileSpeed;
}
