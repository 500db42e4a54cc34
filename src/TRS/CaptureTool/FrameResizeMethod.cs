/*
 * Serializable set of three resize options; default value is ResizeFrameToFitTexture.
 */
namespace TRS.CaptureTool
{
    [System.Serializable]
    public enum FrameResizeMethod
    {
        ResizeFrameToFitTexture,
        ResizeTextureToFitFrame,
        ResizeBothToFitOriginalResolution
    }
}
