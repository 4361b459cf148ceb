/*
 * Grid path finding by A*: each step costs 1, and the Manhattan distance to the target is the
 * estimate. Nodes come from the play scene's MapManager, which is found once by the "PlayManager"
 * tag and then cached. Its Heap serves as the open set and a HashSet as the closed set. Cost and
 * parent links are written straight onto the shared Node objects. The callback runs before
 * RequestPath returns and receives the path in walking order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public static class PathRequestManager
    {
        static MapManager mapManager;

        public static void RequestPath(MapNode start, MapNode end, Action<MapNode[], bool> callback, bool isFloating)
        {
            if (mapManager == null)
            {
                // Looked up on the first request only. If the tagged object changes later, the old
                // MapManager is still used.
                mapManager = GameObject.FindGameObjectWithTag("PlayManager").GetComponent<PlayManager>().mm;
            }

            Node startNode = mapManager.NodeFromMapNode(start);
            Node targetNode = mapManager.NodeFromMapNode(end);
            Heap<Node> openSet = new Heap<Node>(mapManager.MaxSize);
            HashSet<Node> closedSet = new HashSet<Node>();
            bool pathSuccess = false;

            startNode.gCost = 0;
            startNode.hCost = GetDistance(startNode, targetNode);
            openSet.Add(startNode);

            while (openSet.Count > 0)
            {
                Node currentNode = openSet.RemoveFirst();
                closedSet.Add(currentNode);

                if (currentNode == targetNode)
                {
                    pathSuccess = true;
                    break;
                }

                foreach (Node neighbour in mapManager.GetNeighbours(currentNode))
                {
                    // Floating movers check flyable and others check walkable, as set by
                    // Map.UpdateGridValues.
                    bool passable = isFloating ? neighbour.flyable : neighbour.walkable;
                    // The target is accepted even when it is impassable, so a path can end on an
                    // occupied cell such as the one being attacked.
                    if ((!passable && neighbour != targetNode) || closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    int newCost = currentNode.gCost + 1;
                    // A node not yet in the open set takes the new cost whatever gCost it holds
                    // from earlier searches. A node already in it is updated only when it gets
                    // cheaper.
                    if (newCost < neighbour.gCost || !openSet.Contains(neighbour))
                    {
                        neighbour.gCost = newCost;
                        neighbour.hCost = GetDistance(neighbour, targetNode);
                        neighbour.parent = currentNode;

                        if (!openSet.Contains(neighbour))
                        {
                            openSet.Add(neighbour);
                        }
                        else
                        {
                            // The node is already queued with a higher cost. UpdateItem lets it
                            // rise now that its cost has dropped.
                            openSet.UpdateItem(neighbour);
                        }
                    }
                }
            }

            List<MapNode> path = new List<MapNode>();
            // The path is followed back along parent links from the target. It stops before the
            // start, so the start is left out and the target is included. On failure the loop does
            // not run and the callback receives an empty array.
            for (Node node = targetNode; pathSuccess && node != startNode; node = node.parent)
            {
                path.Add(node.mapNode);
            }
            path.Reverse();
            callback(path.ToArray(), pathSuccess);
        }

        static int GetDistance(Node nodeA, Node nodeB)
        {
            // For example, from (2,3) to (5,1) this gives |2-5| + |3-1| = 3 + 2 = 5.
            return Mathf.Abs(nodeA.gridX - nodeB.gridX) + Mathf.Abs(nodeA.gridY - nodeB.gridY);
        }
    }
}
