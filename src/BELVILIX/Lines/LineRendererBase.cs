using UnityEngine;

namespace BELVILIX.Lines {
    /// <summary>
    /// A renderer the LineRendererCamera lets draw after its camera renders.
    /// </summary>
    public abstract class LineRendererBase : MonoBehaviour {
        public virtual void OnLineRendererCameraPostRender() {}

        protected abstract void DrawLine(Vector3 from, Vector3 to, Color color);

        /// <summary>
        /// Draws each edge between neighbouring points, and the last back to the first when closed.
        /// </summary>
        protected void DrawPoints(Vector2[] points, Color color, bool closed) {
            for (int i = 0; i < points.Length - 1; i++) {
                DrawLine(points[i], points[i + 1], color);
            }
            if (closed && points.Length > 2) {
                DrawLine(points[points.Length - 1], points[0], color);
            }
        }
    }
}
