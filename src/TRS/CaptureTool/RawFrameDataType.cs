/*
 * Explicit numbers keep stored integer values stable if members are reordered.
 */
using UnityEngine;

namespace TRS.CaptureTool
{
    [System.Serializable]
    public enum RawFrameDataType
    {
        RawTexture = 0,
        ColorArray = 1,
        RenderTexture = 2
    };
}
