// Stand-in for the Best HTTP asset's example base class (BestHTTP.Examples.Helpers.SampleBase): the
// MonoBehaviour the sample scripts derive from.
using UnityEngine;

namespace BestHTTP.Examples.Helpers
{
    public abstract class SampleBase : MonoBehaviour { }
}
