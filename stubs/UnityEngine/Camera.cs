// Part of a plain stand-in for the Unity engine: Camera, a plain perspective/orthographic projection between screen and world.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Depth = 3 }
    public enum DepthTextureMode { Depth = 1, DepthNormals = 2 }
    public enum RenderingPath { Forward = 1 }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// fieldOfView can be set only through fov here, while Unity lets scripts set fieldOfView
        /// directly.
        /// </summary>
        public float fieldOfView { get; private set; } = 60f;
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public float near { get; set; } = 0.3f;
        public float far { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public bool isOrthoGraphic { get { return orthographic; } }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);   // viewport rectangle, 0..1
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderingPath renderingPath { get; set; }

        /// <summary>
        /// Internal here; Unity exposes pixelRect to scripts.
        /// </summary>
        internal Rect pixelRect { get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
        public float aspect { get { var p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }

        // The enabled camera tagged MainCamera.
        public static Camera main { get { return EngineHost.Components<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }
        public static Camera mainCamera { get { return main; } }

        // camera space: x right, y up, z forward (distance in front of the camera)
        Vector2 Half(float z) { float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); return new Vector2(h * aspect, h); }
        Vector3 ToWorld(Vector3 v) { return transform.position + transform.rotation * v; }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = Half(v.z);
            var p = pixelRect;
            return new Vector3(p.x + (v.x / half.x + 1f) * 0.5f * p.width, p.y + (v.y / half.y + 1f) * 0.5f * p.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = pixelRect;
            var half = Half(position.z);
            return ToWorld(new Vector3(((position.x - p.x) / p.width * 2f - 1f) * half.x, ((position.y - p.y) / p.height * 2f - 1f) * half.y, position.z));
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, near));
            var far = ScreenToWorldPoint(new Vector3(position.x, position.y, near + 1f));
            return new Ray(origin, far - origin);
        }
    }
}
