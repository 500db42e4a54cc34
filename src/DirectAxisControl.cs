/*
 * Highlights axis handles under the mouse and, on left click, tweens the main camera to a fixed
 * view for the clicked handle. Each frame, a ray from this camera through the mouse tests the
 * given layer. A hit paints that handle yellow, and a miss restores the default colours once. A
 * click starts a 0.3 second sequence in Update that launches the tween, then copies the camera's
 * angles into CameraWASDController's target state. NeedRecoverAxisColor is static and is also set
 * by AxisCameraInCheck.
 */
using DG.Tweening;
using UnityEngine;

public class DirectAxisControl : MonoBehaviour
{
    public Transform DirectAxis;
    public Material Blue;
    public Material Green;
    public Material Yellow;
    public Material Red;
    public Material White;
    MeshRenderer x1;
    MeshRenderer x0;
    MeshRenderer y1;
    MeshRenderer y0;
    MeshRenderer z1;
    MeshRenderer z0;
    public CanvasGroup CGX;
    public CanvasGroup CGY;
    public CanvasGroup CGZ;

    /// <summary>
    /// RecoverAxisColor repaints only while this is true and then clears it, so each request resets
    /// colours once.
    /// </summary>
    public static bool NeedRecoverAxisColor;
    /// <summary>
    /// Last ray hit; on a miss its point is compared with the empty hit's to detect the change from
    /// hit to no hit.
    /// </summary>
    private RaycastHit hitRecord;
    public bool StartRotateCamera;
    /// <summary>
    /// Seconds into the current camera rotation; zero means the tween has not been started yet.
    /// </summary>
    private float RotateCameraTimer;
    public Vector3 CameraTargetAngle;
    private string CameraTargetAxis;

    void Start()
    {
        // These object names are the same strings ChangeAxisColor and ChangeCameraAxis switch on.
        x1 = GameObject.Find("X+").GetComponent<MeshRenderer>();
        x0 = GameObject.Find("X-").GetComponent<MeshRenderer>();
        y1 = GameObject.Find("Y+").GetComponent<MeshRenderer>();
        y0 = GameObject.Find("Y-").GetComponent<MeshRenderer>();
        z1 = GameObject.Find("Z+").GetComponent<MeshRenderer>();
        z0 = GameObject.Find("Z-").GetComponent<MeshRenderer>();
    }
    void Update()
    {
        // Resetting to identity every frame keeps the gizmo's world rotation fixed.
        DirectAxis.rotation = Quaternion.identity;
        RayCheck_SingleObject("DirectAxis");
        if (StartRotateCamera)
        {
            // Trace: on the click frame the timer is 0, so the tween starts and the timer becomes
            // deltaTime. Later frames below 0.3 sync yaw and pitch. The first frame at or above
            // 0.3 resets the timer and ends the sequence.
            if (RotateCameraTimer == 0)
            {
                RotateCameraTimer += Time.deltaTime;
                ChangeCameraAxis(CameraTargetAxis);
            }
            else if (RotateCameraTimer < 0.3 && RotateCameraTimer > 0)
            {
                RotateCameraTimer += Time.deltaTime;
                // eulerAngles come back in the 0 to 360 range, so a pitch of -90 is stored as 270.
                CameraWASDController.m_TargetCameraState.yaw = Camera.main.transform.eulerAngles.y;
                CameraWASDController.m_TargetCameraState.pitch = Camera.main.transform.eulerAngles.x;
            }
            else if (RotateCameraTimer >= 0.3)
            {
                RotateCameraTimer = 0;
                StartRotateCamera = false;
            }
        }

    }

    private void RayCheck_SingleObject(string layername)
    {
        Ray ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        Debug.DrawRay(ray.origin, ray.direction, Color.red);//在场景视图中画条线看效果
        RaycastHit hit;//射线碰到的第一个对象
        // Only colliders on the named layer within 20 units are tested; the shift turns the layer
        // index into a mask bit, e.g. layer 8 gives 256.
        if (Physics.Raycast(ray, out hit, 20, 1 << LayerMask.NameToLayer(layername)))
        {
            ChangeAxisColor(hit.transform.gameObject.name);
            hitRecord = hit;
            // Update checks StartRotateCamera after this call, so the tween begins in the same
            // frame as the click.
            if (Input.GetMouseButtonDown(0))
            {
                CameraTargetAxis = hit.transform.gameObject.name;
                StartRotateCamera = true;
            }
        }
        else
        {
            // On a miss hit holds default values, so its point is the zero vector; the first miss
            // after a hit differs from the recorded point and requests a colour reset.
            if (hitRecord.point != hit.point)
            {
                NeedRecoverAxisColor = true;
                hitRecord = hit;
            }
            RecoverAxisColor();
        }
    }

    private void ChangeAxisColor(string AxisName)
    {
        // Names other than the six handles change nothing but are still logged.
        switch (AxisName)
        {
            case "X+":
                x1.material.color = Yellow.color;
                break;
            case "X-":
                x0.material.color = Yellow.color;
                break;
            case "Y+":
                y1.material.color = Yellow.color;
                break;
            case "Y-":
                y0.material.color = Yellow.color;
                break;
            case "Z+":
                z1.material.color = Yellow.color;
                break;
            case "Z-":
                z0.material.color = Yellow.color;
                break;
        }
        Debug.Log("检测到命中： " + AxisName);
    }

    private void RecoverAxisColor()
    {
        if (NeedRecoverAxisColor)
        {
            // Positive handles get red, green and blue, and negative ones white, each with its
            // axis canvas group's alpha so faded axes stay faded.
            x1.material.color = new Color(Red.color.r, Red.color.g, Red.color.b, CGX.alpha);
            x0.material.color = new Color(White.color.r, White.color.g, White.color.b, CGX.alpha);
            y1.material.color = new Color(Green.color.r, Green.color.g, Green.color.b, CGY.alpha);
            y0.material.color = new Color(White.color.r, White.color.g, White.color.b, CGY.alpha); ;
            z1.material.color = new Color(Blue.color.r, Blue.color.g, Blue.color.b, CGZ.alpha);
            z0.material.color = new Color(White.color.r, White.color.g, White.color.b, CGZ.alpha);
            Debug.Log("恢复轴颜色");
            NeedRecoverAxisColor = false;
        }
    }

    private void ChangeCameraAxis(string AxisName)
    {
        // Each case starts a 0.3 second tween, matching Update's window, to fixed world Euler
        // angles, e.g. X+ gives (0, -90, 0) and Y+ gives (90, 0, 0). Unknown names leave the
        // camera and CameraTargetAngle unchanged.
        switch (AxisName)
        {
            case "X+":
                Camera.main.transform.DORotate(Vector3.down * 90, 0.3f);
                CameraTargetAngle = Vector3.down * 90;
                break;
            case "X-":
                Camera.main.transform.DORotate(Vector3.up * 90, 0.3f);
                CameraTargetAngle = Vector3.up * 90;
                break;
            case "Y+":
                Camera.main.transform.DORotate(Vector3.right * 90, 0.3f);
                CameraTargetAngle = Vector3.right * 90;
                break;
            case "Y-":
                Camera.main.transform.DORotate(-Vector3.right * 90, 0.3f);
                CameraTargetAngle = -Vector3.right * 90;
                break;
            case "Z+":
                Camera.main.transform.DORotate(Vector3.up * 180, 0.3f);
                CameraTargetAngle = Vector3.up * 180;
                break;
            case "Z-":
                Camera.main.transform.DORotate(Vector3.up * 0, 0.3f);
                CameraTargetAngle = Vector3.up * 0;
                break;
            default:
                break;
        }
        Debug.Log("修改方向至： " + AxisName);
    }
}
