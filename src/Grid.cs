/*
 * Builds a grid of nodes over a gridWidth by gridHeight rectangle centred on the world origin and
 * marks each node walkable or not for a normal and a flipped layer mask. The
 * ObjectSpawner.ObjectsSpawned event drives it: the first event creates the array, and later ones
 * only refresh the walkable flags, each after a physics step. NodeFromPosition turns a world
 * position into a node and GetNeighbours returns the nodes around one; the pathfinding uses both.
 * Gizmos show either flag as green or red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grid : MonoBehaviour
{
    [SerializeField] private LayerMask notWalkableMask;
    [SerializeField] private LayerMask notWalkableFlippedMask;
    [SerializeField] private float gridWidth;   //x
    [SerializeField] private float gridHeight;  //z
    [SerializeField] private float nodeSize;
    /// <summary>
    /// Indexed [x, z], sized by gridWidth / nodeSize and gridHeight / nodeSize rounded, and null
    /// until the first spawn event has been handled.
    /// </summary>
    private Node[,] grid;
    public bool drawGizmos = false;
    public bool flippedGizmos = false;

    private void OnEnable()
    {
        ObjectSpawner.ObjectsSpawned += GenerateGrid;
    }
    
    private void OnDisable()
    {
        ObjectSpawner.ObjectsSpawned -= GenerateGrid;
    }

    private void GenerateGrid(MapData mapData){
        // Later events keep every node's position and index and only update its two walkable
        // flags.
        if (grid == null){
            StartCoroutine(CreateGrid());
        }
        else {
            StartCoroutine(RecalculateWalkableNodes());
        }
    }

    private IEnumerator CreateGrid()
    {
        // Waiting for the physics step lets freshly spawned objects be part of the collision
        // checks below.
        yield return new WaitForFixedUpdate();
        Vector2Int dimensions = new Vector2Int(Mathf.RoundToInt(gridWidth / nodeSize), Mathf.RoundToInt(gridHeight / nodeSize));
        grid = new Node[dimensions.x, dimensions.y];

        for (int x = 0; x < dimensions.x; x++)
        {
            for (int z = 0; z < dimensions.y; z++)
            {
                // Node centres sit half a node in from the rectangle's edge: gridWidth 10 and
                // nodeSize 1 give 10 columns, with x 0 at -4.5 and x 9 at 4.5.
                float posX = nodeSize * x + nodeSize / 2f - gridWidth / 2f;
                float posZ = nodeSize * z + nodeSize / 2f - gridHeight / 2f;
                Vector3 nodePosition = new Vector3(posX, -5, posZ);
                // A node is marked blocked when the check between 10 units above and 10 below its
                // centre reports a hit on the mask; each mask sets its own flag.
                bool isWalkable = !Utils.CheckForCollision(nodePosition + 10 * Vector3.up, nodePosition + 10 * Vector3.down, notWalkableMask);
                bool isWalkableFlipped = !Utils.CheckForCollision(nodePosition + 10 * Vector3.up, nodePosition + 10 * Vector3.down, notWalkableFlippedMask);
                grid[x, z] = new Node(nodePosition, isWalkable, isWalkableFlipped, new Vector2Int(x, z));
            }
        }
    }

    private IEnumerator RecalculateWalkableNodes()
    {
        yield return new WaitForFixedUpdate();
        for (int x = 0; x < grid.GetLength(0); x++)
        {
            for (int y = 0; y < grid.GetLength(1); y++)
            {
                grid[x, y].walkable = !Utils.CheckForCollision(grid[x, y].position + Vector3.up * 10, grid[x, y].position + Vector3.down * 10, notWalkableMask);
                grid[x, y].walkableFlipped = !Utils.CheckForCollision(grid[x, y].position + Vector3.up * 10, grid[x, y].position + Vector3.down * 10, notWalkableFlippedMask);
            }
        }
    }

    public Node NodeFromPosition(Vector3 position)
    {
        if (FlipManager.flipped)
        {
            position = Utils.NormalizePosition(position, -5);
        }
        float percentX = (position.x + gridWidth / 2f) / gridWidth;
        float percentZ = (position.z + gridHeight / 2f) / gridHeight;

        // Clamping snaps positions outside the rectangle to the edge nodes. Example: gridWidth 10,
        // nodeSize 1, x 3 gives 0.8, times 9 gives 7.2, so index 7.
        percentX = Mathf.Clamp01(percentX);
        percentZ = Mathf.Clamp01(percentZ);

        int xIndex = Mathf.RoundToInt((Mathf.RoundToInt(gridWidth / nodeSize) - 1) * percentX);
        int zIndex = Mathf.RoundToInt((Mathf.RoundToInt(gridHeight / nodeSize) - 1) * percentZ);

        return grid[xIndex, zIndex];
    }

    public List<Node> GetNeighbours(Node centerNode)
    {
        List<Node> neighbours = new List<Node>();

        for (int x = -1; x <= 1; x++)
        {
            for (int z = -1; z <= 1; z++)
            {
                // Only the centre cell is skipped; all eight surrounding cells, diagonals
                // included, are added when in range, so a corner node gets three. Walkability is
                // left for the caller to check.
                if (x == 0 && z == 0) continue;
                int checkX = centerNode.gridPosition.x + x;
                int checkY = centerNode.gridPosition.y + z;

                if (Utils.IsValidIndex2D(grid, new Vector2Int(checkX, checkY)))
                {
                    neighbours.Add(grid[centerNode.gridPosition.x + x, centerNode.gridPosition.y + z]);
                }
            }
        }
        return neighbours;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, new Vector3(gridWidth, 1, gridHeight));
        if (grid != null && drawGizmos)
        {
            foreach (Node n in grid)
            {
                Gizmos.color = (n.walkable) ? Color.green : Color.red; 
                if(flippedGizmos){Gizmos.color = (n.walkableFlipped) ? Color.green : Color.red;}
                Gizmos.DrawCube(n.position, nodeSize / 2 * Vector3.one);
            }
        }
    }
}
