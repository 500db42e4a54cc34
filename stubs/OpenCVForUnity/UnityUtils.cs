// Stand-in for the OpenCV for Unity asset's Unity helpers (OpenCVForUnity.UnityUtils): copies
// between a Texture2D and an 8-bit Mat (1 channel grey, 3 channels RGB, 4 channels RGBA), flipped
// vertically by default so the Mat's first row is the texture's top row as OpenCV expects. The
// other modules the project names are here too: ImgprocModule and VideoioModule, whose types the
// project only declares. The asset is not on this machine.
using System;
using OpenCVForUnity.CoreModule;
using UnityEngine;

namespace OpenCVForUnity.UnityUtils
{
    public static class Utils
    {
        public static void texture2DToMat(Texture2D texture2D, Mat mat, bool flip = true)
        {
            int w = texture2D.width, h = texture2D.height, cn = Check(mat, w, h);
            Color32[] px = texture2D.GetPixels32();
            byte[] d = mat.m_Data;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[y * w + x];
                    int o = ((flip ? h - 1 - y : y) * w + x) * cn;
                    if (cn == 1) { d[o] = (byte)Math.Round(0.299 * c.r + 0.587 * c.g + 0.114 * c.b); continue; }
                    d[o] = c.r; d[o + 1] = c.g; d[o + 2] = c.b;
                    if (cn == 4) d[o + 3] = c.a;
                }
        }

        public static void matToTexture2D(Mat mat, Texture2D texture2D, bool flip = true)
        {
            int w = texture2D.width, h = texture2D.height, cn = Check(mat, w, h);
            var px = new Color32[w * h];
            byte[] d = mat.m_Data;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int o = ((flip ? h - 1 - y : y) * w + x) * cn;
                    px[y * w + x] = cn == 1 ? new Color32(d[o], d[o], d[o], 255) : new Color32(d[o], d[o + 1], d[o + 2], cn == 4 ? d[o + 3] : (byte)255);
                }
            texture2D.SetPixels32(px);
            texture2D.Apply();
        }

        static int Check(Mat mat, int w, int h)
        {
            if (mat.rows() != h || mat.cols() != w) throw new ArgumentException("The Mat object must have the same size as the texture.");
            int cn = mat.channels();
            if (mat.depth() != CvType.CV_8U || (cn != 1 && cn != 3 && cn != 4)) throw new ArgumentException("The Mat object must be of type CV_8UC1, CV_8UC3 or CV_8UC4.");
            return cn;
        }
    }
}

namespace OpenCVForUnity.ImgprocModule
{
    /// <summary>The image-processing module; the project imports it but calls none of its functions.</summary>
    public static class Imgproc { }
}

namespace OpenCVForUnity.VideoioModule
{
    /// <summary>OpenCV's video reader; the project declares a field of this type and never uses it.</summary>
    public class VideoCapture { }
}
