// Stand-in for SVGMeshUnity, not rebuilt (no mesh is made): SVGData.Path reads the points of an
// "M x,y L x,y ... Z" path; SVGMesh.Fill keeps them.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SVGMeshUnity
{
    public class SVGData
    {
        public readonly List<Vector2> Points = new List<Vector2>();

        public void Clear() { Points.Clear(); }

        public void Path(string data)
        {
            foreach (string part in data.Split('M', 'L', 'Z'))
            {
                string[] xy = part.Split(',');
                if (xy.Length == 2)
                {
                    Points.Add(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
                }
            }
        }
    }

    public class SVGMesh : MonoBehaviour
    {
        public List<Vector2> Points = new List<Vector2>();

        public void Fill(SVGData svg) { Points = new List<Vector2>(svg.Points); }
    }
}
