// Stand-in for the Unity engine's physics: Rigidbody and Collider hold their settings, but no
// physics is simulated, so Physics.Raycast hits nothing (false, an empty RaycastHit). LayerMask
// knows Unity's built-in layer names; the project's own layer names (its TagManager) are not here.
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
        /// <summary>No colliders are simulated: nothing is hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
        /// <summary>The index of a built-in layer, or -1 for a name that is not known here.</summary>
        public static int NameToLayer(string layerName) => layerName == null ? -1 : System.Array.IndexOf(s_Names, layerName);
    }
}
