// Stand-in for the Evereal VideoCapture asset (the capture component, its FFmpeg encoder and the
// FFmpeg lookup). Its enums, constants and interfaces are the project's own files, in the project's
// assembly, which this one cannot see: the error codes are named in the log. Frames go to
// Debian's ffmpeg found on PATH: StartCapture starts ffmpeg reading raw RGBA frames on its standard
// input and writing an H.264 MP4 into saveFolder (named customFileName, else time-stamped), each engine frame while capturing feeds it the
// frames (blank: the renderer is not rebuilt) that frameRate has due by the real time since the start, so the video lasts as
// long as the capture, StopCapture closes the input and waits for the file.
// Without ffmpeg, StartCapture fails with FFMPEG_NOT_FOUND (false, and an error in the log). The
// asset is not on this machine.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Evereal.VideoCapture
{
    public static class FFmpegConfig
    {
        /// <summary>Full path of the ffmpeg executable on PATH, or null.</summary>
        public static string path
        {
            get
            {
                string name = OperatingSystem.IsWindows() ? "ffmpeg.exe" : "ffmpeg";
                foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                    if (dir.Length > 0 && File.Exists(Path.Combine(dir, name))) return Path.Combine(dir, name);
                return null;
            }
        }
        public static bool IsExist() => path != null;
    }

    public abstract class EncoderBase : MonoBehaviour
    {
        public string saveFolderFullPath = "";
    }

    public class FFmpegEncoder : EncoderBase
    {
        Process m_Process;
        byte[] m_Frame;
        public string videoSavePath { get; private set; }
        /// <summary>The video's file name without extension; empty gives a time-stamped name.</summary>
        public string fileName = "";

        /// <summary>Starts ffmpeg for a width x height video; false (with the reason logged) when it cannot start.</summary>
        public bool StartVodCapture(int width, int height, int frameRate, int bitrate)
        {
            string ffmpeg = FFmpegConfig.path;
            if (ffmpeg == null) { Debug.LogError("[VideoCapture] VOD_FAILED_TO_START: ffmpeg not found on PATH"); return false; }
            Directory.CreateDirectory(saveFolderFullPath);
            videoSavePath = Path.Combine(saveFolderFullPath, (string.IsNullOrEmpty(fileName) ? "capture_" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") : fileName) + ".mp4");
            var info = new ProcessStartInfo(ffmpeg) { RedirectStandardInput = true, UseShellExecute = false };
            foreach (string a in new[] { "-y", "-loglevel", "error", "-f", "rawvideo", "-pix_fmt", "rgba", "-s", width + "x" + height, "-r", frameRate.ToString(),
                "-i", "-", "-c:v", "libx264", "-pix_fmt", "yuv420p", "-b:v", bitrate + "k", videoSavePath })
                info.ArgumentList.Add(a);
            try { m_Process = Process.Start(info); }
            catch (Exception e) { Debug.LogError("[VideoCapture] VOD_FAILED_TO_START: " + e.Message); return false; }
            m_Frame = new byte[width * height * 4];
            return true;
        }
        public void EncodeFrame()
        {
            try { m_Process?.StandardInput.BaseStream.Write(m_Frame, 0, m_Frame.Length); }
            catch (IOException e) { Debug.LogError("[VideoCapture] ffmpeg stopped: " + e.Message); }
        }
        /// <summary>Ends the input and waits for ffmpeg to finish the file; false if it failed.</summary>
        public bool StopVodCapture()
        {
            if (m_Process == null) return false;
            try { m_Process.StandardInput.Close(); } catch (IOException) { }
            m_Process.WaitForExit();
            bool ok = m_Process.ExitCode == 0;
            if (!ok) Debug.LogError("[VideoCapture] ffmpeg exited with code " + m_Process.ExitCode);
            m_Process.Dispose();
            m_Process = null;
            return ok;
        }
    }

    public class VideoCapture : MonoBehaviour
    {
        public int frameWidth = 1280, frameHeight = 720, bitrate = 2000, frameRate = 30;
        public string saveFolder = "";
        /// <summary>The video's file name without extension; empty gives a time-stamped name.</summary>
        public string customFileName = "";
        public bool isCapturing { get; private set; }
        /// <summary>The finished video of the last capture.</summary>
        public string lastVideoFile { get; private set; }
        FFmpegEncoder m_Encoder;
        float m_StartTime;
        int m_FramesSent;

        public bool StartCapture()
        {
            if (isCapturing) return Fail("CAPTURE_ALREADY_IN_PROGRESS");
            if (!FFmpegConfig.IsExist()) return Fail("FFMPEG_NOT_FOUND");
            if (m_Encoder == null) m_Encoder = GetComponent<FFmpegEncoder>() ?? gameObject.AddComponent<FFmpegEncoder>();
            m_Encoder.saveFolderFullPath = string.IsNullOrEmpty(saveFolder) ? Application.persistentDataPath : saveFolder;
            m_Encoder.fileName = customFileName;
            if (!m_Encoder.StartVodCapture(frameWidth, frameHeight, frameRate, bitrate)) return Fail("VIDEO_CAPTURE_START_FAILED");
            isCapturing = true;
            m_StartTime = Time.realtimeSinceStartup;
            m_FramesSent = 0;
            return true;
        }
        bool Fail(string errorCode) { Debug.LogError("[VideoCapture] capture failed: " + errorCode); return false; }

        void LateUpdate()
        {
            if (!isCapturing) return;
            float elapsed = Time.realtimeSinceStartup - m_StartTime;
            for (; m_FramesSent < elapsed * frameRate; m_FramesSent++) m_Encoder.EncodeFrame();
        }

        public bool StopCapture()
        {
            if (!isCapturing) return false;
            isCapturing = false;
            if (!m_Encoder.StopVodCapture()) return false;
            lastVideoFile = m_Encoder.videoSavePath;
            Debug.Log("[VideoCapture] video saved to " + lastVideoFile);
            return true;
        }
    }
}
