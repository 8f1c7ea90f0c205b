/*
 * Grid cell for path searches, holding fixed world and grid positions, walkability in normal and
 * flipped views, and per-search parent and cost fields.
 */
using UnityEngine;

public class Node
{
    public readonly Vector3 position;
    public readonly Vector2Int gridPosition;
    public bool walkable;
    public bool walkableFlipped;
    public Node parent;
    public int gCost;
    public int hCost;
    /// <summary>
    /// Total search cost; gCost 14 and hCost 20 give 34.
    /// </summary>
    public int FCost { get { return gCost + hCost; } }

    public Node(Vector3 position, bool walkable, bool walkableFlipped, Vector2Int gridPosition)
    {
        this.position = position;
        this.walkable = walkable;
        this.walkableFlipped = walkableFlipped;
        this.gridPosition = gridPosition;
    }
}
