/*
 * Runs an A* search over the Grid's nodes as a coroutine started by StartPath, then hands the
 * waypoints and a success flag to RequestManager.FinishedProcessing. Costs and parent links are
 * written onto the shared Node objects, so each search overwrites the values left by the one
 * before. FlipManager.flipped decides whether walkable or walkableFlipped is checked and whether
 * waypoint positions are converted. A search with no path reports an empty array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathFinding : MonoBehaviour
{
    Grid grid;
    RequestManager requestManager;

    private void Start()
    {
        grid = GetComponent<Grid>();
        requestManager = GetComponent<RequestManager>();
    }

    public void StartPath(Vector3 pathStart, Vector3 pathEnd)
    {
        StartCoroutine(FindPath(pathStart, pathEnd));
    }

    private IEnumerator FindPath(Vector3 pathStart, Vector3 pathEnd)
    {
        Vector3[] waypoints = new Vector3[0];
        bool success = false;

        Node startNode = grid.NodeFromPosition(pathStart);
        Node endNode = grid.NodeFromPosition(pathEnd);

        List<Node> openSet = new List<Node>();
        HashSet<Node> closedSet = new HashSet<Node>();

        openSet.Add(startNode);

        while (openSet.Count > 0)
        {
            // Linear scan for the open node with the lowest FCost, ties going to the lower hCost.
            Node current = openSet[0];
            for (int i = 1; i < openSet.Count; i++)
            {
                if (openSet[i].FCost < current.FCost || openSet[i].FCost == current.FCost && openSet[i].hCost < current.hCost)
                {
                    current = openSet[i];
                }
            }
            openSet.Remove(current);
            closedSet.Add(current);

            if (current == endNode)
            {
                success = true;
                break;
            }

            foreach (Node neighbour in grid.GetNeighbours(current))
            {
                if (FlipManager.flipped)
                {
                    if (!neighbour.walkableFlipped) continue;
                    if (closedSet.Contains(neighbour)) continue;
                }
                else
                {
                    if (!neighbour.walkable || closedSet.Contains(neighbour)) continue;
                }


                int newMovementCostToNeighbour = current.gCost + Distance(current, neighbour);
                // Because costs persist from earlier searches, a node not yet in the open set
                // takes the new cost whatever its old gCost holds.
                if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                {
                    neighbour.gCost = newMovementCostToNeighbour;
                    neighbour.hCost = Distance(neighbour, endNode);
                    neighbour.parent = current;

                    if (!openSet.Contains(neighbour))
                    {
                        openSet.Add(neighbour);
                    }
                }
            }
        }
        // The whole search runs inside one frame; the result is reported one frame later. An
        // emptied open set leaves success false and the waypoints empty.
        yield return null;
        if (success)
        {
            waypoints = Retrace(startNode, endNode);
        }
        requestManager.FinishedProcessing(waypoints, success);
    }

    private Vector3[] Retrace(Node startNode, Node endNode)
    {
        List<Node> nodePath = new List<Node>();
        Node currentNode = endNode;

        // Follows parent links back from the end, so nodePath is in end-first order and the start
        // node itself is never added.
        while (currentNode != startNode)
        {
            nodePath.Add(currentNode);
            currentNode = currentNode.parent;
        }
        Vector3[] waypoints = Simplify(nodePath);
        Array.Reverse(waypoints);
        return waypoints;
    }

    private Vector3[] Simplify(List<Node> path)
    {
        List<Vector3> waypoints = new List<Vector3>();
        // Starting at 1 leaves out path[0], which is the end node; when flipped, each position is
        // converted before being stored.
        for (int i = 1; i < path.Count; i++)
        {
                Vector3 position = path[i].position;
                if (FlipManager.flipped)
                {
                    position = Utils.FlipPosition(position, false);
                }
                waypoints.Add(position);
        }
        return waypoints.ToArray();
    }

    private int Distance(Node nodeA, Node nodeB)
    {
        int dstX = Mathf.Abs(nodeA.gridPosition.x - nodeB.gridPosition.x);
        int dstY = Mathf.Abs(nodeA.gridPosition.y - nodeB.gridPosition.y);

        int diagonalSteps = Mathf.Min(dstX, dstY);
        // Diagonal steps cost 14 and straight steps 10: dstX 3 and dstY 1 give 14 + 20 = 34.
        return 14 * diagonalSteps + 10 * Mathf.Abs(dstX - dstY);
    }
}
