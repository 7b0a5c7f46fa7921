/*
 * Serializable wrapper around one list of integers named path.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PeoplePath
{
    public List<int> path;
}
