/*
 * Grid cell for a path search that holds walkability, flyability, world position, grid
 * coordinates, path costs and a parent link, and ranks itself in a heap by total cost.
 */
using UnityEngine;

public class Node : IHeapItem<Node>
{
    public bool walkable;
    public bool flyable;
    public Vector3 worldPosition;

    public int gridX;
    public int gridY;

    public int gCost;
    public int hCost;

    public Node parent;

    int heapIndex;

    public Node(bool _walkable, bool _flyable, Vector3 _worldPos, int _gridX, int _gridY)
    {
        walkable = _walkable;
        flyable = _flyable;
        worldPosition = _worldPos;
        gridX = _gridX;
        gridY = _gridY;
    }

    public MapNode mapNode
    {
        get { return new MapNode(gridX, gridY); }
    }

    public int fCost
    {
        get
        {
            return gCost + hCost;
        }
    }

    public int HeapIndex
    {
        get
        {
            return heapIndex;
        }
        set
        {
            heapIndex = value;
        }
    }

    /// <summary>
    /// Returns a positive value when this node has the lower fCost, or an equal fCost and a lower
    /// hCost. For example, f 10/h 4 against f 10/h 6 gives 4.CompareTo(6) = -1, which is negated to
    /// 1.
    /// </summary>
    public int CompareTo(Node nodeToCompare)
    {
        int compare = fCost.CompareTo(nodeToCompare.fCost);
        if(compare == 0)
        {
            compare = hCost.CompareTo(nodeToCompare.hCost);
        }
        return -compare;
    }

    public override string ToString()
    {
        return "(" + gridX.ToString() + "," + gridY.ToString() + ")";
    }
}
