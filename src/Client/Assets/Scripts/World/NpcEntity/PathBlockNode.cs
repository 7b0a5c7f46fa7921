using UnityEngine;

// One cell of a sub scene's walk grid.
public class PathBlockNode
{
    public int x;
    public int y;
    public Vector3 Pos;
    public bool IsWall;
}
