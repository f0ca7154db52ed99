// Stands in for Unity's physics queries (Collider, BoxCollider, Physics.Raycast, RaycastHit, LayerMask): rays against the world-space boxes of enabled colliders.

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// A rotated box is tested in this stub as the axis-aligned world box around its corners,
        /// so a ray can hit the empty space around it, where Unity tests the box's own shape.
        /// </summary>
        public override Bounds bounds { get { return Physics.WorldBounds(transform, center, size); } }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the names the game asks for, on the first user layers.
        private static readonly string[] names = BuildNames();

        private static string[] BuildNames()
        {
            string[] n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[8] = "SpriteSheetFX";
            return n;
        }

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        // The nearest enabled collider on an active object of the mask's layers whose box the ray enters.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float enter;
                // A ray whose origin is inside a box hits it here at distance 0, while Unity's
                // Raycast does not detect a collider its origin is inside.
                if (!Enter(ray, c.bounds, out enter) || enter > distance || found && enter >= hitInfo.distance)
                    continue;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = enter };
            }
            return found;
        }

        private static float[] Axes(Vector3 v) { return new[] { v.x, v.y, v.z }; }

        // Slab test: where the ray enters the box (0 if it starts inside).
        private static bool Enter(Ray ray, Bounds box, out float enter)
        {
            float[] o = Axes(ray.origin), d = Axes(ray.direction), min = Axes(box.min), max = Axes(box.max);
            enter = 0f;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis])
                        return false;
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis], t2 = (max[axis] - o[axis]) / d[axis];
                enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                if (enter > exit)
                    return false;
            }
            return true;
        }

        // The world-space axis-aligned box around a local box under a transform.
        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                b.Encapsulate(t.TransformPoint(corner));
            }
            return b;
        }
    }
}
