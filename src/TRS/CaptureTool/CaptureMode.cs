/*
 * Serializable three-way choice; default(CaptureMode) is Async, its first member, value zero.
 */
using UnityEngine;

namespace TRS.CaptureTool
{
    [System.Serializable]
    public enum CaptureMode
    {
        Async,
        ScreenCapture,
        Camera
    }
}
