/*
 * A serializable pair of integer grid coordinates that prints itself as "(x,y)".
 */
using System;

[Serializable]
public struct MapNode
{
    public int x;
    public int y;

    public MapNode(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    public override string ToString()
    {
        return "(" + x.ToString() + "," + y.ToString() + ")";
    }
}
