// Stand-in for the Volumetric Lines asset: a line between two points in the object's local space,
// drawn by its shader in Unity. Nothing is drawn here; the line keeps its end points. The asset is
// not on this machine.
using UnityEngine;

namespace VolumetricLines
{
    public class VolumetricLineBehavior : MonoBehaviour
    {
        public Vector3 StartPos { get; set; }
        public Vector3 EndPos { get; set; } = new Vector3(0f, 0f, 100f);
    }
}
