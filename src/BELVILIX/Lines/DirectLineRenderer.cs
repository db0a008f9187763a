/*
 * Subclasses of this renderer put their drawing in OnDraw, which runs on each post-render
 * callback. While the application is playing, every DrawLine call becomes a Line added to the
 * shared camera's batch.
 */
using UnityEngine;

namespace BELVILIX.Lines {
    public class DirectLineRenderer : LineRendererBase {
        void Awake() {
            LineRendererCamera.AddDirectRenderer(this);
        }

        public override void OnLineRendererCameraPostRender() {
            OnDraw();
        }
        protected virtual void OnDraw() {}

        protected override void DrawLine(Vector3 from, Vector3 to, Color color) {
            if (Application.isPlaying) {
                Line line = new Line();
                line.from = from;
                line.to = to;
                line.color = color;
                LineRendererCamera.shared.BatchLine(line);
            }
        }
    }

}
