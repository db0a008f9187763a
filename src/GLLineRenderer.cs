/*
 * Stores polygons as point arrays keyed by an integer. On each draw pass, while isDraw is set, it
 * outlines every stored polygon in lineColor. AddPolygon first removes any polygon under the same
 * key, so a key always holds only the latest array.
 */
using UnityEngine;
using System.Collections.Generic;
using BELVILIX.Lines;

public class GLLineRenderer : DirectLineRenderer {
    public bool isDraw;

    public Dictionary<int, Vector2[]> polygons = new Dictionary<int, Vector2[]>();

    public Color lineColor = Color.black;
    protected override void OnDraw()
    {
        if (isDraw && polygons != null && polygons.Count>0)
        {
            foreach (var item in polygons.Values)
            {
                DrawPoints(item, lineColor, true);
            }
        }
    }

    public void AddPolygon(int index, Vector2[] points)
    {
        RemovePolygon(index);
        polygons.Add(index, points);
    }

    public void RemovePolygon(int index)
    {
        if (polygons.ContainsKey(index))
        {
            polygons.Remove(index);
        }
    }

}
