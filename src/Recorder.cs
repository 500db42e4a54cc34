/*
 * Screen recording front end for a VideoCapture component on the same GameObject. UI callbacks
 * turn preset indices into resolution, bitrate, frame rate and save folder fields, and StartRecord
 * copies those fields into the capture component before starting it. Start applies defaults of
 * 1920x1080, 3000 kbps, 30 fps and the StreamingAssets Recorder folder. UI_StartRecording toggles
 * between starting and stopping and fades an indicator. The remaining methods show FFmpeg status
 * panels and download an FFmpeg binary behind a progress slider.
 */
using OpenCVForUnity.CoreModule;
using DG.Tweening;
using Evereal.VideoCapture;
using System;
using System.Collections;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class Recorder : MonoBehaviour
{
    public static Recorder Instance;
    int width = 1920, height = 1080;
    public int Width { get { return width; } set { width = value; } }
    public int Height { get { return height; } set { height = value; } }
    RenderTexture rt = null;
    Texture2D screenShot = null;
    /// <summary>
    /// Frames per second, kept as a short; Start replaces the initial 25 with 30 through
    /// UI_SetRecordFrameRate.
    /// </summary>
    short rate = 25;
    public short Rate { set { rate = value; } }
    int bitrate = 2000;
    public int Bitrate { get { return bitrate; } set { bitrate = value; } }
    int frameNum = 0;
    /// <summary>
    /// Set by StartRecord and cleared by StopRecord; it chooses the branch in UI_StartRecording and
    /// lets OnDestroy end a running capture.
    /// </summary>
    bool isRecording = false;
    Mat FrameRgbMat;
    public Camera camera;
    Thread recordTd;
    /// <summary>
    /// Within this class, only its save folder is ever set, in UI_SetSavePath.
    /// </summary>
    FFmpegEncoder fFmpegEncoder = new FFmpegEncoder();
    VideoCapture videoCapture;
    string videoName;
    public string VideoName { set { videoName = value; } }
    string videoPath;
    public string VideoPath { set { videoPath = value; } }
    public CanvasGroup RecordingAnime;

    public GameObject NoFFmpegTip;
    public GameObject DownloadTip;
    public Michsky.UI.Shift.SliderManager ProgressTip;
    public TextMeshProUGUI DownloadingTip;
    private string WINDOWS_FFMPEG_32_DOWNLOAD_URL = "https://evereal.s3-us-west-1.amazonaws.com/ffmpeg/4.2/x86/ffmpeg.exe";
    private string WINDOWS_FFMPEG_64_DOWNLOAD_URL = "https://evereal.s3-us-west-1.amazonaws.com/ffmpeg/4.2/x86_64/ffmpeg.exe";
    private string OSX_FFMPEG_DOWNLOAD_URL = "https://evereal.s3-us-west-1.amazonaws.com/ffmpeg/4.2.2/ffmpeg";

    private void Awake()
    {
        // Cached here, before Start runs, because UI_SetSavePath writes videoCapture.saveFolder
        // and would fail on a null reference.
        videoCapture = GetComponent<VideoCapture>();

        // Keeps the player updating while the window is unfocused, so frames keep flowing during
        // capture.
        Application.runInBackground = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Instance is assigned in Start, not Awake, so other scripts reading it during their own
        // Awake still see null.
        if (Instance == null)
        {
            Instance = this;
        }

        // Defaults: resolution index 4 is 1920x1080, bitrate index 3 is 3000 kbps, frame rate
        // index 3 is 30 fps, and path index 2 is StreamingAssets/Recorder/; each call also sends a
        // notification.
        UI_SetRecordResolution(4);
        UI_SetRecordBitrate(3);
        UI_SetRecordFrameRate(3);
        UI_SetSavePath(2);
    }

    public void StartRecord()
    {
        // Settings are pushed to the capture component only here, so resolution, rate, bitrate or
        // name changes made during a recording apply from the next start.
        isRecording = true;
        videoCapture.frameRate = rate;
        videoCapture.bitrate = bitrate;
        videoCapture.frameWidth = width;
        videoCapture.frameHeight = height;
        videoCapture.customFileName = videoName;
        videoCapture.saveFolder = videoPath;
        videoCapture.StartCapture();


    }

    /// <summary>
    /// This overload stores the values, then starts through StartRecord(), which copies them into
    /// VideoCapture and sets isRecording.
    /// </summary>
    public void StartRecord(string videoPath, string videoName, int width, int height, short rate = 25)
    {
        VideoPath = videoPath;
        VideoName = videoName;
        Width = width;
        Height = height;
        Rate = rate;

        StartRecord();

    }


    


    public void StopRecord()
    {

        isRecording= false;
        videoCapture.StopCapture();
        
    }


    private void OnDestroy()
    {
        // Ends a capture that is still running when this component is destroyed.
        if (isRecording) { StopRecord(); }
    }

    public void UI_SetFileName(TMP_InputField IF)
    {
        // An empty field falls back to RecordVideo_ followed by a year-to-second timestamp of the
        // current time.
        if (!string.IsNullOrEmpty(IF.text))
        {
            videoName = IF.text;

        }
        else
        {
            string fileNameFormat = "RecordVideo_" + DateTime.Now.ToString("yyyy:MM:dd:HH:mm:ss").Replace(":", "");
            videoName = fileNameFormat;
        }
        Global.Instance.Notifications("视频录制", "录制文件名变更为" + videoName, "Video record", "The recording file name is changed to " + videoName, true);
    }

    /// <summary>
    /// Get current file name default
    /// 获取当前默认文件名
    /// </summary>
    /// <returns></returns>
    string GetVideoName()
    {
        // Also writes videoName as a side effect, so the returned value and the field match.
        string fileNameFormat = "RecordVideo_" + DateTime.Now.ToString("yyyy:MM:dd:HH:mm:ss").Replace(":", "");

        videoName = fileNameFormat;

        return videoName;
    }

    public void UI_SetRecordResolution(int Index)
    {
        // An index outside 0–6 keeps the previous size but still notifies with the current height;
        // for example, index 9 after the defaults reports 1080p.
        switch (Index)
        {
            case 0:
                width = 854;
                height = 480;
                break;
            case 1:
                width = 1024;
                height = 576;
                break;
            case 2:
                width = 1280;
                height = 720;
                break;
            case 3:
                width = 1600;
                height = 900;
                break;
            case 4:
                width = 1920;
                height = 1080;
                break;
            case 5:
                width = 2560;
                height = 1440;
                break;
            case 6:
                width = 3840;
                height = 2160;
                break;

        }
        Global.Instance.Notifications("视频录制", "目标录制分辨率变更为" + height.ToString() + "p", "Video record", "Target recording resolution changed to " + height.ToString() + "p", true);

    }

    public void UI_SetRecordFrameRate(int Index)
    {

        // Indices 0–4 give 10, 20, 24, 30 and 60 fps; any other index keeps the previous rate but
        // still notifies.
        switch (Index)
        {
            case 0:
                rate = 10;
                break;
            case 1:
                rate = 20;
                break;
            case 2:
                rate = 24;
                break;
            case 3:
                rate = 30;
                break;
            case 4:
                rate = 60;
                break;

        }
        Global.Instance.Notifications("视频录制", "目标录制帧率变更为" + rate.ToString() + "帧", "Video record", "Target record frame rate witch to " + rate.ToString(), true);

    }

    public void UI_SetRecordBitrate(int Index)
    {

        // Indices 0–7 give 800 up to 10000 kbps through the Bitrate setter, which writes the
        // bitrate field that the notification then reads.
        switch (Index)
        {
            case 0:
                Bitrate = 800;
                break;
            case 1:
                Bitrate = 1200;
                break;
            case 2:
                Bitrate = 2000;
                break;
            case 3:
                Bitrate = 3000;
                break;
            case 4:
                Bitrate = 4000;
                break;
            case 5:
                Bitrate = 6000;
                break;
            case 6:
                Bitrate = 8000;
                break;
            case 7:
                Bitrate = 10000;
                break;


        }
        Global.Instance.Notifications("视频录制", "目标录制码率变更为" + bitrate.ToString() + "kbps", "Video record", "Target record bitrate switch to " + bitrate.ToString() + "kbps", true);

    }

    public void UI_SetSavePath(int Index)
    {
        // An out-of-range index leaves videoPath as it was and sends no notification; after the
        // switch, the folder is created if missing and then handed to both the encoder and the
        // capture component.
        switch (Index)
        {
            case 0:
                videoPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "/";
                Global.Instance.Notifications("视频录制", "保存路径为桌面路径", "Video record", "File path is desktop path", true);
                break;
            case 1:
                videoPath = System.Environment.CurrentDirectory + "/";
                Global.Instance.Notifications("视频录制", "保存路径为Metaview根目录路径", "Video record", "File path is metaview root path", true);
                break;
            case 2:
                videoPath = Application.streamingAssetsPath + "/Recorder/";
                Global.Instance.Notifications("视频录制", "保存路径为Metaview录像文件夹路径", "Video record", "File path is recorder folder path", true);
                break;

        }

        if (!System.IO.Directory.Exists(videoPath))
        {
            System.IO.Directory.CreateDirectory(videoPath);
        }

        fFmpegEncoder.saveFolderFullPath = videoPath;
        videoCapture.saveFolder = videoPath;

    }


    public void UI_OpenFolder()
    {
        Crosstales.FB.FileBrowser.ShowFolder(videoPath);
    }




    public void UI_StartRecording()
    {
        // One button both starts and stops. Because videoName persists after a recording, later
        // starts reuse the same name unless UI_SetFileName changes it; only an empty name gets a
        // fresh timestamp.
        if (!isRecording)
        {
            RecordingAnime.DOFade(1, 0.1f);
            if (string.IsNullOrEmpty(videoName))
            {
                videoName = GetVideoName();
            }
            StartRecord();
            Global.Instance.Notifications("视频录制", "开始视频录制,再次点击即可停止录制", "Video record", "Start recording video, click again to stop recording", true);
        }
        else
        {
            RecordingAnime.DOFade(0, 0.1f);
            StopRecord();
            Global.Instance.Notifications("视频录制", "视频录制已停止", "Video record", "Video recording has stopped", true);
        }
    }

    public void UI_CheckFFmpeg()
    {
        // NoFFmpegTip is shown only when FFmpegConfig.IsExist reports no binary; the download
        // panel is shown and the progress slider hidden, which also resets the panels after a
        // download.
        NoFFmpegTip.SetActive(!FFmpegConfig.IsExist());
        DownloadTip.SetActive(true);
        ProgressTip.gameObject.SetActive(false);
    }

    public void UI_DownloadFFmpeg()
    {
        if (FFmpegConfig.IsExist())
        {
            Global.Instance.Notifications( "录像提示",  "已检测到FFmpeg,请勿重复下载",  "Recorder Tips", "FFmpeg detected, please do not repeat the download", true);
            return;
        }
    }

    /// <summary>
    /// Coroutine: swaps the download panel for the progress slider, polls the request once per
    /// frame, and writes the bytes to savePath only when the request succeeds.
    /// </summary>
    IEnumerator DownloadFFmpegCoroutine(string downloadUrl, string savePath)
    {
        Debug.Log("Download FFmpeg in the background, please wait a few minutes until complete...");

        DownloadTip.SetActive(false);
        ProgressTip.gameObject.SetActive(true);

        using (UnityWebRequest webRequest = UnityWebRequest.Get(downloadUrl))
        {
            webRequest.downloadHandler = new DownloadHandlerBuffer();

            // Send the web request
            var asyncOperation = webRequest.SendWebRequest();

            DownloadingTip.text = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese ? "正在下载..." : "Downloading...";

            // Wait until the download is complete
            while (!asyncOperation.isDone)
            {
                // Unity reports progress from 0 to 1, and it is scaled to the 0–100 slider; for
                // example, 0.42 becomes 42.
                float progress = Mathf.Clamp01(asyncOperation.progress) * 100f;
                Debug.Log("Download progress: " + progress + "%");

                ProgressTip.mainSlider.value = progress;

                yield return null;
            }

            // Check for errors
            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                // On failure nothing is written, and the panels are restored so the download can
                // be started again.
                Debug.Log("Download FFmpeg failed: " + webRequest.error);

                DownloadTip.SetActive(true);
                ProgressTip.gameObject.SetActive(false);

                yield break;
            }

            // Save the downloaded data to a file
            System.IO.File.WriteAllBytes(savePath, webRequest.downloadHandler.data);
        }

        Debug.Log("Download FFmpeg complete!");
        ProgressTip.mainSlider.value = 100;
        DownloadingTip.text = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese ? "正在处理..." : "Processing...";

        // Waits one second after the file is written, then UI_CheckFFmpeg tests for the binary
        // again and resets the panels.
        yield return new WaitForSeconds(1);
        UI_CheckFFmpeg();
    }
}
