/*
 * Plain serializable record holding integer sizes, path strings and a string-to-string color map.
 */
using System.Collections.Generic;
[System.Serializable]
public class PolyData
{
    public List<int> size;
    public List<string> path;
    public Dictionary<string, string> color;
}
