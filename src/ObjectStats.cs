/*
 * Asset pairing an ObjectType with the prefab that ObjectManager spawns.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ObjectStats", menuName = "ScriptableObjects/ObjectStats")]
public class ObjectStats: ScriptableObject {
    public ObjectType objectType;
    public GameObject objectPrefab;
}
