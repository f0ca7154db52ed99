// Stands in for UnityEngine.Camera: real orthographic and perspective projection onto the simulated screen.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float depth;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        private float fixedAspect = -1f;

        public static Camera main
        {
            get
            {
                // If no enabled camera is tagged MainCamera, this stub falls back to the
                // lowest-depth enabled camera of any tag, where Unity's Camera.main gives null.
                // For example, a scene whose only camera is untagged gets that camera here.
                Camera first = null;
                foreach (Camera c in allCameras)
                {
                    if (c.gameObject.tag == "MainCamera")
                        return c;
                    if (first == null)
                        first = c;
                }
                return first;
            }
        }

        // Enabled cameras on active objects, by depth (a stable order: creation order among equals).
        public static Camera[] allCameras
        {
            get
            {
                return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
            }
        }

        private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get
            {
                return new Rect(rect.x * TargetWidth, rect.y * TargetHeight,
                    rect.width * TargetWidth, rect.height * TargetHeight);
            }
            set
            {
                rect = new Rect(value.x / TargetWidth, value.y / TargetHeight,
                    value.width / TargetWidth, value.height / TargetHeight);
            }
        }

        public float aspect
        {
            get
            {
                if (fixedAspect > 0f)
                    return fixedAspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { fixedAspect = value; }
        }

        // Half extents of the view at distance z along the camera's forward axis.
        private Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            if (half.y == 0f)
                return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            position.z = nearClipPlane;
            Vector3 origin = ViewportToWorldPoint(position);
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
