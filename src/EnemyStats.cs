/*
 * An asset type of enemy settings: damage, a normal and a flipped name, and a ranged flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyStats", menuName = "ScriptableObjects/EnemyStats")]
public class EnemyStats : ScriptableObject
{
    public float damage;
    public string normalEnemyName;
    public string flippedEnemyName;
    public bool ranged;
}
