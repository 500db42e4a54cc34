/*
 * Serializable rotation choice; None comes first, so default(RotationType) means None.
 */
namespace TRS.CaptureTool
{
    [System.Serializable]
    public enum RotationType
    {
        None,
        Clockwise,
        CounterClockwise,
        Flip
    }
}
