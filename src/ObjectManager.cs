/*
 * On Start, creates one instance for each ObjectStats entry, in list order, lined up along X and
 * parented to this manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : MonoBehaviour
{
    public List<ObjectStats> objects;

    void Start()
    {
        SpawnObjects();
    }

    void SpawnObjects()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            GameObject prefabInstance = Instantiate(objects[i].objectPrefab);

            // Index 2 is placed at (10,-5,0).
            prefabInstance.transform.position = new Vector3(i * 5f, -5f, 0f);
            prefabInstance.transform.parent = transform;
        }
    }
}
