// Stand-in for the Unity engine's physics: Rigidbody and Collider hold their settings, but no
// physics is simulated; Physics.Raycast tests the ray against the colliders' world boxes. LayerMask
// knows Unity's built-in layer names and the one project layer its scripts name.
// Unity is not on this machine.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool freezeRotation { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>The world box of the object's mesh (as a mesh collider has), else a point at its position.</summary>
        public Bounds bounds
        {
            get
            {
                MeshRenderer r = GetComponent<MeshRenderer>();
                return r != null ? r.bounds : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>The nearest enabled collider on the mask's layers whose world box the ray enters within maxDistance (no other physics runs).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !Enter(ray, c.bounds, out float d) || d > best) continue;
                best = d;
                hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
            }
            return hitInfo.collider != null;
        }

        /// <summary>Where the ray enters the box (slab test), 0 when it starts inside.</summary>
        static bool Enter(Ray ray, Bounds b, out float t)
        {
            float near = 0f, far = Mathf.Infinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) { t = 0; return false; } continue; }
                float t0 = (lo - o) / d, t1 = (hi - o) / d;
                near = Mathf.Max(near, Mathf.Min(t0, t1));
                far = Mathf.Min(far, Mathf.Max(t0, t1));
            }
            t = near;
            return near <= far;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the project's own that its scripts name (the gizmo's layer).
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "DirectAxis" };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
        /// <summary>The index of a built-in layer, or -1 for a name that is not known here.</summary>
        public static int NameToLayer(string layerName) => layerName == null ? -1 : System.Array.IndexOf(s_Names, layerName);
    }
}
