using System.Collections.Generic;
using UnityEngine;

public class Barrel : ObjectBase
{
    // Item prefabs (an Item tagged Item), one of which comes out of the barrel.
    [SerializeField] private List<GameObject> items;

    public void Interact()
    {
        int itemIndex = Random.Range(0, items.Count);
        GameObject item = Instantiate(items[itemIndex], transform.parent);
        item.transform.position = transform.position;

        Destroy(gameObject);
    }
}
