// Stand-in for UnityEngine.Camera: projection between world and screen (720x1280) from its transform, for a
// perspective (vertical fieldOfView) or orthographic (orthographicSize = half the view height) camera.
// Nothing is drawn: Render only sends OnPostRender to the camera's behaviours.

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => (Camera)Engine.sBehaviours.Find(b => b is Camera && b.mOn && b.gameObject.tag == "MainCamera");

        public void Render()
        {
            foreach (Component c in gameObject.mComponents.ToArray())
            {
                if (c is Behaviour b && b.mOn)
                {
                    Engine.Send(b, Engine.Msg.OnPostRender);
                }
            }
        }

        /// <summary>Half the view height, in world units, at distance depth along the camera's forward.</summary>
        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Screen pixels (origin bottom left); z is the distance along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float pixels = Screen.height * 0.5f / HalfHeight(v.z);
            return new Vector3(Screen.width * 0.5f + v.x * pixels, Screen.height * 0.5f + v.y * pixels, v.z);
        }

        /// <summary>The world point at screen x,y and distance z along the camera's forward.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float units = HalfHeight(position.z) / (Screen.height * 0.5f);
            var v = new Vector3((position.x - Screen.width * 0.5f) * units, (position.y - Screen.height * 0.5f) * units, position.z);
            return transform.position + transform.rotation * v;
        }
    }
}
