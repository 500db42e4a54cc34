using UnityEngine;

/// <summary>
/// Free-fly camera controller. Its target state is shared, so DirectAxisControl can point it at
/// the camera's new yaw and pitch while an axis-view rotation plays, and the controller does not
/// swing back once the rotation ends.
/// </summary>
public class CameraWASDController : MonoBehaviour
{
    public class CameraState
    {
        public float yaw;       // degrees about the world y axis (transform.eulerAngles.y)
        public float pitch;     // degrees about the local x axis (transform.eulerAngles.x)
    }

    public static CameraState m_TargetCameraState = new CameraState();
}
