// Stand-in for the Michsky "Heat" UI asset (namespace Michsky.UI.Heat): LiDARController.cs imports
// the namespace but uses none of its types, so it holds nothing. Unity is not on this machine.
namespace Michsky.UI.Heat
{
    internal static class HeatNamespace { }
}
