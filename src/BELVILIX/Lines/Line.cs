/*
 * Serializable record of one line segment: two endpoints and a color.
 */
using UnityEngine;

namespace BELVILIX.Lines
{
    [System.Serializable]
    public class Line
    {
        public Vector3 from;
        public Vector3 to;
        public Color color;
    }
}
