/*
 * Serializable pair of ints, from and to, forming one edge.
 */
using System;

[Serializable]
public class PeoplePathEdge
{
    public int from;
    public int to;
}
