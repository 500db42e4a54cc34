// Stand-in for the LeTai "Translucent Image" asset (namespace LeTai.Asset.TranslucentImage): the
// camera component that renders the blurred background for translucent UI images. Nothing is drawn
// here; the project only switches it on and off (enabled). Unity is not on this machine.
using UnityEngine;

namespace LeTai.Asset.TranslucentImage
{
    public class TranslucentImageSource : MonoBehaviour { }
}
