/*
 * Configures an external video-stream camera whose frames colour a LiDAR point cloud. Settings
 * come from SysConfig and are applied to the UI, the `LiDARCamera` transform and the player; UI
 * edits are written back through `RewriteConfig`. Each processed frame is read back from
 * `CameraImage`'s texture into a Texture2D, turned into an OpenCV Mat, undistorted with
 * `camMatrix` and `distCoeffs`, and set as "_RainbowTex" on the first points material.
 * `OnPlayerImageReady` undistorts on the main thread. `OnPlayerImageReady_Task` instead hands
 * `CameraMat` to a background loop through the `newCameraMatCreated` flag and collects the results
 * from `matQueue`. `InitializeCVC` must run before either handler, because it creates `matQueue`,
 * the calibration Mats and that loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Crosstales.FB;
using LitJson;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.ImgprocModule;
using OpenCVForUnity.UnityUtils;
using TMPro;
using UMP;
using UnityEngine.Video;
using Michsky.UI.Shift;
using OpenCVForUnity.Calib3dModule;
using OpenCVForUnity.VideoioModule;
using System.IO;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using UnityEngine.Rendering;

/// <summary>
/// Awake stores only the first instance in `Instance`; any later copy stays active but is never
/// stored there.
/// </summary>
public class CamViewConfig : MonoBehaviour
{
    public static CamViewConfig Instance;
    /// <summary>
    /// Its transform and field of view follow the relative offset, rotation and FOV controls.
    /// Position fields are applied with axes swapped and negated.
    /// </summary>
    public Camera LiDARCamera;
    public UniversalMediaPlayer UMP;
    [HideInInspector] public GameObject MeshObj;
    private Texture2D CamTexture;
    private Texture2D CamTextureAfter;
    public MeshRenderer CameraImage;
    public MeshRenderer ImageAfter;
    private VideoCapture videoCapture;
    /// <summary>
    /// Latest frame as a 3-channel Mat. In the task path the background loop also reads it.
    /// </summary>
    [HideInInspector] public OpenCVForUnity.CoreModule.Mat CameraMat;
    /// <summary>
    /// Undistorted frame. In the task path it is replaced by each dequeued Mat, and the previous
    /// one is disposed first.
    /// </summary>
    [HideInInspector] public OpenCVForUnity.CoreModule.Mat CameraMatDst;
    /// <summary>
    /// 3x3 intrinsic matrix. It is CV_32FC1 when built from SysConfig and CV_64FC1 when loaded from
    /// a calibration JSON.
    /// </summary>
    [HideInInspector] public OpenCVForUnity.CoreModule.Mat camMatrix;
    [HideInInspector] public OpenCVForUnity.CoreModule.Mat distCoeffs;
    [HideInInspector] public OpenCVForUnity.CoreModule.Mat CameraMatDst2;
    /// <summary>
    /// Value being changed by a mouse drag over an input field. It is set in OnBeginDrag and
    /// advanced in Update.
    /// </summary>
    private float currentValue;
    private bool isDragging = false;

    private TMP_InputField currentIF;
    public TMP_InputField WebCamLinkInputField;
    public TMP_InputField RelativeXPInputField;
    public TMP_InputField RelativeYPInputField;
    public TMP_InputField RelativeZPInputField;
    public TMP_InputField RelativeXRInputField;
    public TMP_InputField RelativeYRInputField;
    public TMP_InputField RelativeZRInputField;
    public TMP_InputField PixelWidthInputField;
    public TMP_InputField PixelHeightInputField;
    public SliderManager CamFOVSlider;
    public SliderManager LiDARFrameRateSlider;
    public SliderManager FiltrationFlyBackSlider;
    public SliderManager DelaySyncSlider;
    public SliderManager CamFrameSkipSlider;
    public GameObject UMPPrefeb;
    [HideInInspector] public int LiDARFrameRate;
    [HideInInspector] public int FlyBackOdevity;
    /// <summary>
    /// Number of frames skipped between processed frames. At 0, every frame is processed.
    /// </summary>
    [HideInInspector] public int CamFrameSkipValue;
    /// <summary>
    /// Set only by the flyback slider or the stored setting: 0 turns it off, 1 turns it on with
    /// `FlyBackOdevity` 1, and 2 turns it on with `FlyBackOdevity` 0.
    /// </summary>
    [HideInInspector] public bool FiltrationFlyBack = false;
    [HideInInspector] public bool UseCamDelay;
    /// <summary>
    /// Nonzero only when the delay setting is negative. It then holds that value's magnitude, and
    /// `UseCamDelay` is false.
    /// </summary>
    [HideInInspector] public float PointCloudDelay;
    public Texture2D NoSignal;
    public string WebCamLink = "";
    /// <summary>
    /// Configured pixel size sent to the shaders and persisted. The Mats are sized from the actual
    /// stream texture instead.
    /// </summary>
    public int CamWidth = 1920;
    public int CamHeight = 1080;
    public float ScaleSize = 1;
    [System.Serializable]
    [HideInInspector]
    public class cali_fusion
    {
        public double[][] cameraMatrix;
        public double[] distCoeffs;
        public double[] rvecs;
        public double[] tvecs;
        public double[][] imgPoints;
        public double[][] objPoints;
    }
    private OpenCVForUnity.CoreModule.Mat newCameraMat;
    private OpenCVForUnity.CoreModule.Mat tempMat;
    /// <summary>
    /// Parsed from SysConfig as "x,y,width,height".
    /// </summary>
    private OpenCVForUnity.CoreModule.Rect roi;
    /// <summary>
    /// Carries undistorted Mats from the background loop to the main thread, which takes ownership
    /// and disposes them.
    /// </summary>
    private Queue<OpenCVForUnity.CoreModule.Mat> matQueue;
    /// <summary>
    /// Handshake flag. The main thread sets it after filling `CameraMat`, and the background loop
    /// clears it after enqueuing a result. While it is true, `CameraMat` is not overwritten.
    /// </summary>
    private bool newCameraMatCreated = false;
    /// <summary>
    /// Loop condition for the background task. OnApplicationQuit clears it.
    /// </summary>
    private bool matQueueTask = true;
    int test;
    /// <summary>
    /// UI_ShowImageAfter only counts its first five calls; toggling starts from the sixth.
    /// </summary>
    private int ShowImageAfterCounter = 0;
    /// <summary>
    /// Captured in Awake so each toggle of `ImageAfter` puts it back at its scene pose.
    /// </summary>
    private Vector3 ImageAfterPosition;
    private Quaternion ImageAfterRotation;
    private Texture CamTextureRecord;
    /// <summary>
    /// Frame-skip counter shared by both frame handlers.
    /// </summary>
    private int RunCount = 0;
    public TextureFormat format = TextureFormat.RGBA32;
    private bool taskFinish = false;
    private Task t;
    public GameObject NoOpenCVTip;
    private string OpenCVWindowsURL = "https://downloads.example/opencv/windows-package";
    private string OpenCVLinuxURL = "https://downloads.example/opencv/linux-package";
    private float test1 = 0;
    private float test2 = 0;
    private float test3 = 0;
    [HideInInspector] public cali_fusion CaliData;
    /// <summary>
    /// Path of the last file chosen in the file browser for calibration.
    /// </summary>
    private string CaliDataPath;
    [SerializeField] private TextMeshProUGUI CaliDataName;

    #region 准备工作
    /// <summary>
    /// Reused readback target, created at the size of the first texture converted and not resized
    /// afterwards.
    /// </summary>
    Texture2D texture2D;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // The pose is recorded before anything moves the object, so UI_ShowImageAfter can
            // restore it.
            ImageAfterPosition = ImageAfter.transform.position;
            ImageAfterRotation = ImageAfter.transform.rotation;
        }
    }

    void Start()
    {
    }
    //---------------------------------------------------------------------
    /// <summary>
    /// 初始化外部相机资源
    /// </summary>
    public void InitializeCVC()
    {
        // Runs before the standalone check, so the missing-library tip is set in both modes.
        DetectOpenCV();
        if (SysConfig.Instance.IsStandalone)
        {
            // Completion events from the file browser route to onOpenFilesComplete for calibration
            // file choices.
            FileBrowser.Instance.OnOpenFilesComplete += onOpenFilesComplete;
            CaliData = new cali_fusion();

            // The comma list fills the matrix row by row. For example, "fx,0,cx,0,fy,cy,0,0,1"
            // gives rows (fx,0,cx), (0,fy,cy) and (0,0,1).
            camMatrix = new OpenCVForUnity.CoreModule.Mat(3, 3, OpenCVForUnity.CoreModule.CvType.CV_32FC1);
            double[] camMatrixData = ParseDoublesFromString(SysConfig.Instance.camMatrixData);
            double[] distCoeffsData = ParseDoublesFromString(SysConfig.Instance.distCoeffsData);
            // Throws ArgumentException unless the string has exactly four integers, such as
            // "0,0,1920,1080".
            roi = ParseRectFromString(SysConfig.Instance.roi);
            camMatrix.put(0,0, camMatrixData);
            distCoeffs = new OpenCVForUnity.CoreModule.MatOfDouble(distCoeffsData);
            CamTexture = new Texture2D(CamWidth, CamHeight, TextureFormat.BGRA32, false);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
        StartCoroutine(InitializeUI());
        matQueue = new Queue<OpenCVForUnity.CoreModule.Mat>();
        // Background loop that polls about every 33 ms. It undistorts only when colour mode 4 is
        // active and the main thread has posted a new frame.
        Task.Run(() =>
        {
            while (matQueueTask)
            {
                Thread.Sleep(33);
                if (CameraMat != null && Global.Instance.ColorMode == 4 && newCameraMatCreated)
                {
                    // Each pass allocates a fresh Mat; ownership moves to the queue consumer.
                    tempMat = new OpenCVForUnity.CoreModule.Mat(CameraMat.rows(), CameraMat.cols(), OpenCVForUnity.CoreModule.CvType.CV_8UC3);
                    Calib3d.undistort(CameraMat, tempMat, camMatrix, distCoeffs);
                    matQueue.Enqueue(tempMat);
                    // Clearing the flag lets the main thread write the next frame into
                    // `CameraMat`.
                    newCameraMatCreated = false;
                }
            }
        });
    }

    /// <summary>
    /// While dragging, horizontal mouse movement scaled by 0.1 is added to the value, so an axis
    /// reading of 5 adds 0.5. The field is then reapplied, which also rewrites the config on each
    /// such frame.
    /// </summary>
    void Update()
    {
        if (isDragging && currentIF != null)
        {
            float mouseDelta = Input.GetAxis("Mouse X") * 0.1f; // 降低灵敏度
            currentValue += mouseDelta;
            currentIF.text = currentValue.ToString("F3");
            UI_UpdateInputField(currentIF);
        }
    }

    //更新相机参数
    public void UI_UpdateInputField(TMP_InputField IF)
    {
        float FloatValue = 0;
        Vector3 position = LiDARCamera.transform.position;
        Vector3 rotation = LiDARCamera.transform.localEulerAngles;
        if (string.IsNullOrEmpty(IF.text))
        {
            IF.text = "0";
            return;
        }
        switch (IF.name)
        {
            case "WebCamLinkInputField":
                WebCamLink = IF.text;
                UMP.Path = WebCamLink;
                UMP.Play();
                SysConfig.Instance.WebCamLink = WebCamLink;
                Global.Instance.Notifications("视频流相机配置", "rtsp流地址已更新", "Video Camera Config", "Rtsp Link Update Finish");
                break;
            // The X field drives world y as its negative; the Y and Z fields below drive x and z
            // the same way. For example, X = 1.5 sets position.y to -1.5. The stored string keeps
            // the raw field texts as "x/y/z".
            case "RelativeXPInputField":
                if (float.TryParse(IF.text, out FloatValue))
                {
                    LiDARCamera.transform.position = new Vector3(position.x, -FloatValue, position.z);
                    SysConfig.Instance.WebCamPosition = RelativeXPInputField.text + "/" + RelativeYPInputField.text + "/" + RelativeZPInputField.text;
                }
                else
                {
                    Global.Instance.Notifications("视频流相机配置", "请输入合法数字", "Video Camera Config", "Please enter a valid number");
                }
                break;
            case "RelativeYPInputField":
                if (float.TryParse(IF.text, out FloatValue))
                {
                    LiDARCamera.transform.position = new Vector3(-FloatValue, position.y, position.z);
                    SysConfig.Instance.WebCamPosition = RelativeXPInputField.text + "/" + RelativeYPInputField.text + "/" + RelativeZPInputField.text;
                }
                else
                {
                    Global.Instance.Notifications("视频流相机配置", "请输入合法数字", "Video Camera Config", "Please enter a valid number");
                }
                break;
            case "RelativeZPInputField":
                if (float.TryParse(IF.text, out FloatValue))
                {
                    LiDARCamera.transform.position = new Vector3(position.x, position.y, -FloatValue);
                    SysConfig.Instance.WebCamPosition = RelativeXPInputField.text + "/" + RelativeYPInputField.text + "/" + RelativeZPInputField.text;
                }
                else
                {
                    Global.Instance.Notifications("视频流相机配置", "请输入合法数字", "Video Camera Config", "Please enter a valid number");
                }
                break;
            case "RelativeXRInputField":
                if (float.TryParse(IF.text, out FloatValue))
                {
                    // Rotation fields map straight onto local Euler angles, with no swap or sign
                    // change.
                    LiDARCamera.transform.localEulerAngles = new Vector3(FloatValue, rotation.y, rotation.z);
                    SysConfig.Instance.WebCamRotation = RelativeXRInputField.text + "/" + RelativeYRInputField.text + "/" + RelativeZRInputField.text;
                }
                else
                {
                    Global.Instance.Notifications("视频流相机配置", "请输入合法数字", "Video Camera Config", "Please enter a valid number");
                }
                break;
            case "RelativeYRInputField":
                if (float.TryParse(IF.text, out FloatValue))
                {
                    LiDARCamera.transform.localEulerAngles = new Vector3(rotation.x, FloatValue, rotation.z);
                    SysConfig.Instance.WebCamRotation = RelativeXRInputField.text + "/" + RelativeYRInputField.text + "/" + RelativeZRInputField.text;
                }
                else
                {
                    Global.Instance.Notifications("视频流相机配置", "请输入合法数字", "Video Camera Config", "Please enter a valid number");
                }
                break;
            case "RelativeZRInputField":
                if (float.TryParse(IF.text, out FloatValue))
                {
                    LiDARCamera.transform.localEulerAngles = new Vector3(rotation.x, rotation.y, FloatValue);
                    SysConfig.Instance.WebCamRotation = RelativeXRInputField.text + "/" + RelativeYRInputField.text + "/" + RelativeZRInputField.text;
                }
                else
                {
                    Global.Instance.Notifications("视频流相机配置", "请输入合法数字", "Video Camera Config", "Please enter a valid number");
                }
                break;
            case "PixelWidthInputField":
                if (float.TryParse(IF.text, out FloatValue))
                {
                    // Fractions are truncated, so "1920.7" gives 1920. The point cloud
                    // recalculates and the shader width uniform is updated.
                    CamWidth = (int)FloatValue;
                    SysConfig.Instance.WebCamWH = CamWidth.ToString() + "/" + CamHeight.ToString();
                    PointCloud.Instance.RecalculateCamModeValue();
                    MeshesManager.Instance.UniformShaderSetting("_CameraW", CamWidth);
                }
                else
                {
                    Global.Instance.Notifications("视频流相机配置", "请输入合法数字", "Video Camera Config", "Please enter a valid number");
                }
                break;
            case "PixelHeightInputField":
                if (float.TryParse(IF.text, out FloatValue))
                {
                    CamHeight = (int)FloatValue;
                    SysConfig.Instance.WebCamWH = CamWidth.ToString() + "/" + CamHeight.ToString();
                    PointCloud.Instance.RecalculateCamModeValue();
                    MeshesManager.Instance.UniformShaderSetting("_CameraH", CamHeight);
                }
                else
                {
                    Global.Instance.Notifications("视频流相机配置", "请输入合法数字", "Video Camera Config", "Please enter a valid number");
                }
                break;
        }
        SysConfig.Instance.RewriteConfig();
    }

    //更新滑动条
    public void UI_UpdateSlider(SliderManager SM)
    {
        switch (SM.name)
        {

            case "CamFOVSlider":
                // The slider holds the horizontal FOV in degrees. Camera.fieldOfView is vertical,
                // so it is converted with the global aspect ratio; for example, 90 at 16:9 gives
                // about 58.7.
                LiDARCamera.fieldOfView = Camera.HorizontalToVerticalFieldOfView(SM.mainSlider.value, Global.Instance.aspectRatio);

                SysConfig.Instance.WebCamFOV = SM.mainSlider.value.ToString();
                break;
            case "ScaleSizeSlider":
                // Held only in memory; no config key is written for it.
                ScaleSize = SM.mainSlider.value;
                break;
            case "DelaySyncSlider":
                // A positive value delays the camera: UDP data queues are cleared and the player
                // is rebuilt with extra caching. A non-positive value delays the point cloud by
                // its magnitude instead. For example, 0.3 gives 500 ms of caching, while -0.3 sets
                // `PointCloudDelay` to 0.3 with 200 ms of caching.
                if (SM.mainSlider.value > 0)
                {
                    UDPClient.Instance.ClearAllDataQueue();
                    StartCoroutine(AddCamDelay(SM.mainSlider.value));
                    PointCloudDelay = 0;
                    UseCamDelay = true;
                }
                else
                {
                    StartCoroutine(AddCamDelay(0));
                    PointCloudDelay = SM.mainSlider.value * -1;
                    UseCamDelay = false;
                }

                SysConfig.Instance.DelaySync = SM.mainSlider.value.ToString();
                break;
            case "LiDARFrameRateSlider":
                LiDARFrameRate = (int)SM.mainSlider.value;
                SysConfig.Instance.LiDARFrameRate = SM.mainSlider.value.ToString();
                break;
            case "FiltrationFlyBackSlider":
                // The switch on a float matches only exactly 0, 1 or 2. Any other value leaves the
                // flags as they were but is still persisted.
                switch (SM.mainSlider.value)
                {
                    case 0:
                        FiltrationFlyBack = false;
                        break;
                    case 1:
                        FiltrationFlyBack = true;
                        FlyBackOdevity = 1;
                        break;
                    case 2:
                        FiltrationFlyBack = true;
                        FlyBackOdevity = 0;
                        break;
                }
                SysConfig.Instance.FiltrationFlyBack = SM.mainSlider.value.ToString();
                break;
            case "CamFrameSkipSlider":
                CamFrameSkipValue = (int)SM.mainSlider.value;
                SysConfig.Instance.CamFrameSkipValue = SM.mainSlider.value.ToString();
                break;
        }
        SysConfig.Instance.RewriteConfig();
    }

    /// <summary>
    /// Each call after the first five flips the visibility of `ImageAfter` and resets its pose.
    /// </summary>
    public void UI_ShowImageAfter()
    {
        if (ShowImageAfterCounter < 5)
        {
            ShowImageAfterCounter++;
        }
        else
        {
            ImageAfter.gameObject.SetActive(!ImageAfter.gameObject.activeSelf);
            ImageAfter.transform.position = ImageAfterPosition;
            ImageAfter.transform.rotation = ImageAfterRotation;
        }
    }
    /// <summary>
    /// Frame-skip gate: with `CamFrameSkipValue` at 2, calls one and two only count, and call three
    /// processes and resets. That is one frame in three. The Mats are sized from the first texture
    /// seen and are not rebuilt if the stream size changes.
    /// </summary>
    public void OnPlayerImageReady_Task()
    {
        if (RunCount < CamFrameSkipValue)
        {
            RunCount++;
            return;
        }
        else
        {
            RunCount = 0;
        }
        if (CameraImage.material.GetTexture("_MainTex") == null)
        {
            return;
        }
        CamTextureRecord = CameraImage.material.GetTexture("_MainTex");
        CamTexture = TextureToTexture2D(CamTextureRecord);
        if (CamTextureAfter == null || CameraMat == null)
        {
            CamTextureAfter = new Texture2D(CamTexture.width, CamTexture.height, format, false);
            CameraMat = new OpenCVForUnity.CoreModule.Mat(CamTexture.height, CamTexture.width, OpenCVForUnity.CoreModule.CvType.CV_8UC3);
            CameraMatDst = new OpenCVForUnity.CoreModule.Mat(CamTexture.height, CamTexture.width, OpenCVForUnity.CoreModule.CvType.CV_8UC3);
        }

        // A new frame is written only once the background loop has taken the previous one.
        if (!newCameraMatCreated)
        {
            // The same flip flag is passed here and on the way back to a texture, so the displayed
            // image keeps its orientation.
            Utils.texture2DToMat(CamTexture, CameraMat, true);
            if (matQueue.Count > 0)
            {
                // The old destination is disposed because the dequeued Mat takes its place and
                // would otherwise be orphaned.
                CameraMatDst.Dispose();
                CameraMatDst = matQueue.Dequeue();
                Utils.matToTexture2D(CameraMatDst, CamTextureAfter, true);
                MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", CamTextureAfter);
                ImageAfter.material.mainTexture = CamTextureAfter;
                // If more than five results remain after taking one, all of them are dropped so
                // display catches up with the stream.
                if (matQueue.Count > 5)
                {
                    while (matQueue.Count > 0)
                    {
                        matQueue.Dequeue().Dispose();
                    }
                }
            }
            // Set even when nothing was dequeued, handing this frame to the background loop.
            newCameraMatCreated = true;
        }
    }
    /// <summary>
    /// Synchronous path. A missing stream texture shows the NoSignal image. Undistortion reuses
    /// `CameraMatDst` on every processed frame.
    /// </summary>
    public void OnPlayerImageReady()
    {
        if (RunCount < CamFrameSkipValue)
        {
            RunCount++;
            return;
        }
        else
        {
            RunCount = 0;
        }
        if (CameraImage.material.GetTexture("_MainTex") == null)
        {
            NoSignalFirst();
            return;
        }
        CamTextureRecord = CameraImage.material.GetTexture("_MainTex");
        CamTexture = TextureToTexture2D(CamTextureRecord);
        if (CamTextureAfter == null || CameraMat == null)
        {
            CamTextureAfter = new Texture2D(CamTexture.width, CamTexture.height, format, false);
            CameraMat = new OpenCVForUnity.CoreModule.Mat(CamTexture.height, CamTexture.width, OpenCVForUnity.CoreModule.CvType.CV_8UC3);
            CameraMatDst = new OpenCVForUnity.CoreModule.Mat(CamTexture.height, CamTexture.width, OpenCVForUnity.CoreModule.CvType.CV_8UC3);
        }
        Utils.texture2DToMat(CamTexture, CameraMat, true);
        Calib3d.undistort(CameraMat, CameraMatDst, camMatrix, distCoeffs);
        Utils.matToTexture2D(CameraMatDst, CamTextureAfter, true);
        MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", CamTextureAfter);
        ImageAfter.material.mainTexture = CamTextureAfter;
    }

    /// <summary>
    /// Reads a GPU texture back to the CPU through a temporary RenderTexture and then restores the
    /// previously active one. It returns the shared `texture2D` each time, so callers hold the same
    /// object.
    /// </summary>
    Texture2D TextureToTexture2D(Texture texture)
    {
        if (texture2D == null)
        {
            texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        }

        RenderTexture currentRT = RenderTexture.active;
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);
        RenderTexture.active = renderTexture;
        // ReadPixels copies from the active RenderTexture, which is why the temporary one is made
        // active first.
        texture2D.ReadPixels(new UnityEngine.Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);

        return texture2D;
    }

    // 初始化ui参数
    private IEnumerator InitializeUI()
    {
        yield return new WaitForSeconds(1f);
        List<string> globalList = new List<string>();
        float value = 60;
        float xvalue = 0;
        float yvalue = 0;
        float zvalue = 0;
        if (!string.IsNullOrEmpty(SysConfig.Instance.WebCamLink))
        {
            WebCamLinkInputField.text = WebCamLink = SysConfig.Instance.WebCamLink;
            UMP.Path = WebCamLink;
            UMP.Play();
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.WebCamPosition))
        {
            // Expects "x/y/z". A string with fewer than three parts throws at the missing index,
            // and a part that fails to parse becomes 0.
            globalList = SysConfig.Instance.WebCamPosition.Split('/').ToList();
            float.TryParse(globalList[0], out xvalue);
            float.TryParse(globalList[1], out yvalue);
            float.TryParse(globalList[2], out zvalue);
            RelativeXPInputField.text = xvalue.ToString();
            RelativeYPInputField.text = yvalue.ToString();
            RelativeZPInputField.text = zvalue.ToString();
            // Uses the same swap and negation as the field handlers: stored "x/y/z" becomes (-y,
            // -x, -z).
            LiDARCamera.transform.position = new Vector3(-yvalue, -xvalue, -zvalue);
            globalList.Clear();
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.WebCamRotation))
        {
            globalList = SysConfig.Instance.WebCamRotation.Split('/').ToList();
            float.TryParse(globalList[0], out xvalue);
            float.TryParse(globalList[1], out yvalue);
            float.TryParse(globalList[2], out zvalue);
            RelativeXRInputField.text = xvalue.ToString();
            RelativeYRInputField.text = yvalue.ToString();
            RelativeZRInputField.text = zvalue.ToString();
            LiDARCamera.transform.localEulerAngles = new Vector3(xvalue, yvalue, zvalue);
            globalList.Clear();
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.WebCamFOV))
        {
            if (float.TryParse(SysConfig.Instance.WebCamFOV, out value))
            {
                CamFOVSlider.mainSlider.value = value;
                LiDARCamera.fieldOfView = Camera.HorizontalToVerticalFieldOfView(CamFOVSlider.mainSlider.value, Global.Instance.aspectRatio);
            }
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.WebCamWH))
        {
            globalList = SysConfig.Instance.WebCamWH.Split('/').ToList();
            if (float.TryParse(globalList[0], out value))
            {
                PixelWidthInputField.text = globalList[0];
                CamWidth = (int)value;
            }
            if (float.TryParse(globalList[1], out value))
            {
                PixelHeightInputField.text = globalList[1];
                CamHeight = (int)value;
            }
            // Both uniforms are sent even if a part failed to parse, using the width or height
            // already held.
            MeshesManager.Instance.UniformShaderSetting("_CameraH", CamHeight);
            MeshesManager.Instance.UniformShaderSetting("_CameraW", CamWidth);
            globalList.Clear();
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.LiDARFrameRate))
        {
            if (float.TryParse(SysConfig.Instance.LiDARFrameRate, out value))
            {
                LiDARFrameRateSlider.mainSlider.value = value;
                LiDARFrameRate = (int)value;
            }
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.FiltrationFlyBack))
        {
            if (float.TryParse(SysConfig.Instance.FiltrationFlyBack, out value))
            {
                FiltrationFlyBackSlider.mainSlider.value = value;
                switch (value)
                {
                    case 0:
                        FiltrationFlyBack = false;
                        break;
                    case 1:
                        FiltrationFlyBack = true;
                        FlyBackOdevity = 1;
                        break;
                    case 2:
                        FiltrationFlyBack = true;
                        FlyBackOdevity = 0;
                        break;
                }
            }
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.DelaySync))
        {
            if (float.TryParse(SysConfig.Instance.DelaySync, out value))
            {
                DelaySyncSlider.mainSlider.value = value;
                if (value > 0)
                {
                    StartCoroutine(AddCamDelay(value));
                    PointCloudDelay = 0;
                    UseCamDelay = true;
                }
                else
                {
                    StartCoroutine(AddCamDelay(0));
                    PointCloudDelay = value * -1;
                    UseCamDelay = false;
                }
            }
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.CamFrameSkipValue))
        {
            if (float.TryParse(SysConfig.Instance.CamFrameSkipValue, out value))
            {
                CamFrameSkipSlider.mainSlider.value = value;
                CamFrameSkipValue = (int)value;
            }
        }
        // Runs after the stored pixel size is loaded, so the point cloud uses it.
        PointCloud.Instance.RecalculateCamModeValue();
    }

    // 更新Umsp相机
    IEnumerator AddCamDelay(float time)
    {
        UMP.Release();
        Destroy(this.UMP.gameObject);
        yield return new WaitForSeconds(0.1f);
        var UMP1 = Instantiate(UMPPrefeb, this.transform);
        UMP1.name = "UMP_" + time;
        this.UMP = UMP1.GetComponent<UniversalMediaPlayer>();
        UMP.Path = WebCamLink;
        this.UMP.RenderingObjects = new GameObject[] { CameraImage.gameObject };
        this.UMP.Change_desktopNetworkCaching((int)(200 + time * 1000));
        yield return new WaitForSeconds(0.1f);
        this.UMP.gameObject.SetActive(true);
        this.UMP.Play();
    }
    #endregion

    /// <summary>
    /// UI预处理函数
    /// </summary>
    /// <param name="IF"></param>
    public void OnBeginDrag(TMP_InputField IF)
    {
        // float.Parse throws on non-numeric text, so the drag does not start.
        currentValue = float.Parse(IF.text);
        currentIF = IF;
        isDragging = true;
    }

    public void OnEndDrag()
    {
        isDragging = false;
        currentIF = null;
    }

    #region 相机外参读取

    //以下为相机外参选取相关
    public void UI_SelectInternalFile()
    {
        var filters = new[]
        {
            new ExtensionFilter("Calidata File", "json")
        };

        FileBrowser.Instance.OpenSingleFileAsync("Open file", "", "", filters);
        LocalDataController.Instance.CurrentFileUser = LocalDataController.FileUser.CamInternalCalibration;
    }
    /// <summary>
    /// Builds a CV_64FC1 `camMatrix` from the jagged array, with the column count taken from the
    /// first row; a 3x3 JSON array gives a 3x3 Mat. `distCoeffs` is replaced as well. A missing
    /// file only logs an error.
    /// </summary>
    private void UpdateInternalMatrix()
    {
        string path = CaliDataPath;
        if (File.Exists(path))
        {
            string strJson = File.ReadAllText(path);
            CaliData = ProJsonToObject(strJson);

            int rows = CaliData.cameraMatrix.Length;
            int cols = CaliData.cameraMatrix[0].Length;
            camMatrix = new Mat(rows, cols, CvType.CV_64FC1);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    camMatrix.put(i, j, CaliData.cameraMatrix[i][j]);
                }
            }

            distCoeffs = new MatOfDouble(CaliData.distCoeffs);
        }
        else
        {
            Debug.LogError("File not found: " + path);
        }
    }
    public void UI_SelectExternalFile()
    {
        var filters = new[]
        {
            new ExtensionFilter("Calidata File", "json")
        };

        FileBrowser.Instance.OpenSingleFileAsync("Open file", "", "", filters);
        LocalDataController.Instance.CurrentFileUser = LocalDataController.FileUser.CamExternalCalibration;
    }
    /// <summary>
    /// Only replaces `CaliData`; `camMatrix` and `distCoeffs` are left as they were.
    /// </summary>
    private void UpdateExternalMatrix()
    {
        string path = CaliDataPath;
        if (File.Exists(path))
        {
            string strJson = File.ReadAllText(path);
            CaliData = ProJsonToObject(strJson);
        }
        else
        {
            Debug.LogError("File not found: " + path);
        }
    }

    private cali_fusion ProJsonToObject(string jsonStr)
    {
        return JsonMapper.ToObject<cali_fusion>(jsonStr);
    }
    /// <summary>
    /// Shared file-browser callback. Choices made for other file users are ignored. The chosen file
    /// name is shown, and the internal or external loader runs.
    /// </summary>
    private void onOpenFilesComplete(bool selected, string singleFile, string[] files)
    {
        if (LocalDataController.Instance.CurrentFileUser != LocalDataController.FileUser.CamInternalCalibration && LocalDataController.Instance.CurrentFileUser != LocalDataController.FileUser.CamExternalCalibration)
        {
            return;
        }
        CaliDataPath = singleFile;
        // UI显示当前路径
        CaliDataName.text = Path.GetFileName(CaliDataPath);
        if (LocalDataController.Instance.CurrentFileUser == LocalDataController.FileUser.CamInternalCalibration)
        {
            UpdateInternalMatrix();
        }
        else
        {
            UpdateExternalMatrix();
        }

    }
    /// <summary>
    /// Ends the background loop on its next pass, within about 33 ms.
    /// </summary>
    private void OnApplicationQuit()
    {
        matQueueTask = false;
    }
    #endregion

    #region "相机库检测"
    /// <summary>
    /// Opens the Linux package download page in the system browser.
    /// </summary>
    public void NoOpenCV_Download()
    {
        Application.OpenURL(OpenCVLinuxURL);
    }
    public void NoOpenCV_OpenFolder()
    {
        FileBrowser.ShowFolder(Application.dataPath + "/Plugins/");
    }
    /// <summary>
    /// Requests quit, then starts the executable named after the product with ".x86_64" from the
    /// current directory.
    /// </summary>
    public void NoOpenCV_Restart()
    {
        string exePath = Application.productName;
        string exeDirectory = Directory.GetCurrentDirectory();
        Application.Quit();
        System.Diagnostics.Process.Start(exeDirectory + "/" + exePath + ".x86_64");
    }
    /// <summary>
    /// Shows the missing-library tip when the checked plugin file is absent and hides it when
    /// present.
    /// </summary>
    private void DetectOpenCV()
    {
        string path = "";
        path = Application.dataPath + "/Plugins/x86_64/UniversalMediaPlayer.so";
        if (File.Exists(path))
        {
            NoOpenCVTip.SetActive(false);
            Debug.Log("OpenCV Exist " + path);
        }
        else
        {
            NoOpenCVTip.SetActive(true);
            Debug.Log("OpenCV Null " + path);
        }

    }
    #endregion
    #region "数组解析"
    /// <summary>
    /// Splits on commas and drops empty entries, so "1,2,,3," gives [1,2,3]. A non-numeric entry
    /// throws FormatException.
    /// </summary>
    double[] ParseDoublesFromString(string data)
    {
        return data.Split(',')
                   .Where(s => !string.IsNullOrEmpty(s))
                   .Select(double.Parse)
                   .ToArray();
    }

    /// <summary>
    /// Splits on commas, drops empty entries and parses integers. For example, "0,0,1920,1080"
    /// becomes x 0, y 0, width 1920, height 1080.
    /// </summary>
    OpenCVForUnity.CoreModule.Rect ParseRectFromString(string data)
    {
        int[] temp = data.Split(',')
                         .Where(s => !string.IsNullOrEmpty(s))
                         .Select(int.Parse)
                         .ToArray();
        if (temp.Length == 4)
        {
            return new OpenCVForUnity.CoreModule.Rect(temp[0], temp[1], temp[2], temp[3]);
        }
        else
        {
            throw new ArgumentException("Input string does not contain four parts separated by commas.");
        }
    }
    #endregion


    #region "点云无信号初始化输出"

    /// <summary>
    /// Puts the NoSignal image in place of the point cloud's colour texture.
    /// </summary>
    public void NoSignalFirst()
    {
        MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", NoSignal);
    }
    #endregion
}
