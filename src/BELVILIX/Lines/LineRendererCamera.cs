using UnityEngine;
using System.Collections.Generic;

namespace BELVILIX.Lines {
    /// <summary>
    /// Sits on the camera that shows the lines. After that camera renders, each direct renderer
    /// batches its lines, which are then drawn with GL in world space and cleared.
    /// </summary>
    public class LineRendererCamera : MonoBehaviour {
        public static LineRendererCamera shared;

        static List<DirectLineRenderer> directRenderers = new List<DirectLineRenderer>();
        List<Line> lines = new List<Line>();

        void Awake() {
            shared = this;
        }

        public static void AddDirectRenderer(DirectLineRenderer renderer) {
            directRenderers.Add(renderer);
        }

        public void BatchLine(Line line) {
            lines.Add(line);
        }

        void OnPostRender() {
            // Destroyed renderers compare equal to null and are dropped.
            directRenderers.RemoveAll(r => r == null);
            foreach (DirectLineRenderer r in directRenderers) {
                if (r.enabled && r.gameObject.activeInHierarchy) {
                    r.OnLineRendererCameraPostRender();
                }
            }

            GL.PushMatrix();
            GL.Begin(GL.LINES);
            foreach (Line line in lines) {
                GL.Color(line.color);
                GL.Vertex(line.from);
                GL.Vertex(line.to);
            }
            GL.End();
            GL.PopMatrix();
            lines.Clear();
        }
    }
}
