// Stand-in for the OpenCV for Unity asset, core module: Mat and its point/double forms, Point,
// Point3, Rect and CvType. A Mat keeps its data in managed memory (rows, cols, type, packed
// row-major bytes as OpenCV lays them out); the calls that need OpenCV (Calib3d) hand it on to the
// OpenCvSharp4 package when its native library loads (CvNative) and otherwise compute in plain C#.
// The asset is not on this machine.
using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace OpenCVForUnity.CoreModule
{
    public static class CvType
    {
        public const int CV_8U = 0, CV_8S = 1, CV_16U = 2, CV_16S = 3, CV_32S = 4, CV_32F = 5, CV_64F = 6;
        public const int CV_8UC3 = 16, CV_32FC1 = 5, CV_32FC2 = 13, CV_32FC3 = 21, CV_64FC1 = 6;
        public static int depth(int type) => type & 7;
        public static int channels(int type) => (type >> 3) + 1;
        static readonly int[] s_Size1 = { 1, 1, 2, 2, 4, 4, 8, 8 };
        public static int ELEM_SIZE1(int type) => s_Size1[type & 7];
    }

    public class Point
    {
        public double x, y;
        public Point(double x, double y) { this.x = x; this.y = y; }
    }

    public class Point3
    {
        public double x, y, z;
        public Point3() { }
        public Point3(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    }

    public class Rect
    {
        public int x, y, width, height;
        public Rect(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Mat
    {
        int m_Rows, m_Cols, m_Type;
        internal byte[] m_Data = new byte[0];

        public Mat() { }
        public Mat(int rows, int cols, int type) { create(rows, cols, type); }

        public void create(int rows, int cols, int type)
        {
            if (rows == m_Rows && cols == m_Cols && type == m_Type && m_Data.Length > 0) return;
            m_Rows = rows; m_Cols = cols; m_Type = type;
            m_Data = new byte[(long)rows * cols * CvType.channels(type) * CvType.ELEM_SIZE1(type)];
        }
        public int rows() => m_Rows;
        public int cols() => m_Cols;
        public int type() => m_Type;
        public int channels() => CvType.channels(m_Type);
        public int depth() => CvType.depth(m_Type);
        public long total() => (long)m_Rows * m_Cols;
        /// <summary>Releases the data; the Mat is empty afterwards.</summary>
        public void Dispose() { m_Rows = m_Cols = 0; m_Data = new byte[0]; }

        /// <summary>Writes the values one after the other from element (row, col), channel 0, on across the row and into the next rows.</summary>
        public int put(int row, int col, params double[] data)
        {
            long start = ((long)row * m_Cols + col) * channels();
            int n = (int)Math.Min(data.Length, total() * channels() - start);
            for (int i = 0; i < n; i++) SetAt(start + i, data[i]);
            return n;
        }
        /// <summary>The channel values of element (row, col); null outside the matrix.</summary>
        public double[] get(int row, int col)
        {
            if (row < 0 || col < 0 || row >= m_Rows || col >= m_Cols) return null;
            int cn = channels();
            var r = new double[cn];
            long start = ((long)row * m_Cols + col) * cn;
            for (int i = 0; i < cn; i++) r[i] = GetAt(start + i);
            return r;
        }

        /// <summary>Value number i of the packed data (element * channels + channel).</summary>
        internal double GetAt(long i)
        {
            int s = CvType.ELEM_SIZE1(m_Type);
            var b = new ReadOnlySpan<byte>(m_Data, (int)(i * s), s);
            switch (depth())
            {
                case CvType.CV_8U: return b[0];
                case CvType.CV_8S: return (sbyte)b[0];
                case CvType.CV_16U: return BinaryPrimitives.ReadUInt16LittleEndian(b);
                case CvType.CV_16S: return BinaryPrimitives.ReadInt16LittleEndian(b);
                case CvType.CV_32S: return BinaryPrimitives.ReadInt32LittleEndian(b);
                case CvType.CV_32F: return BinaryPrimitives.ReadSingleLittleEndian(b);
                default: return BinaryPrimitives.ReadDoubleLittleEndian(b);
            }
        }
        /// <summary>Stores a value with OpenCV's rounding and saturation for the integer depths.</summary>
        internal void SetAt(long i, double v)
        {
            int s = CvType.ELEM_SIZE1(m_Type);
            var b = new Span<byte>(m_Data, (int)(i * s), s);
            double r = Math.Round(v, MidpointRounding.ToEven);
            switch (depth())
            {
                case CvType.CV_8U: b[0] = (byte)Math.Clamp(r, 0, 255); break;
                case CvType.CV_8S: b[0] = (byte)(sbyte)Math.Clamp(r, -128, 127); break;
                case CvType.CV_16U: BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)Math.Clamp(r, 0, 65535)); break;
                case CvType.CV_16S: BinaryPrimitives.WriteInt16LittleEndian(b, (short)Math.Clamp(r, -32768, 32767)); break;
                case CvType.CV_32S: BinaryPrimitives.WriteInt32LittleEndian(b, (int)Math.Clamp(r, int.MinValue, int.MaxValue)); break;
                case CvType.CV_32F: BinaryPrimitives.WriteSingleLittleEndian(b, (float)v); break;
                default: BinaryPrimitives.WriteDoubleLittleEndian(b, v); break;
            }
        }
    }

    /// <summary>A column of doubles (n x 1, CV_64FC1).</summary>
    public class MatOfDouble : Mat
    {
        public MatOfDouble(params double[] a) : base(a.Length, 1, CvType.CV_64FC1) { put(0, 0, a); }
    }

    /// <summary>A column of 3D points (n x 1, CV_32FC3).</summary>
    public class MatOfPoint3f : Mat
    {
        public MatOfPoint3f(params Point3[] a) : base(a.Length, 1, CvType.CV_32FC3)
        {
            for (int i = 0; i < a.Length; i++) { SetAt(i * 3, a[i].x); SetAt(i * 3 + 1, a[i].y); SetAt(i * 3 + 2, a[i].z); }
        }
    }

    /// <summary>A column of 2D points (n x 1, CV_32FC2).</summary>
    public class MatOfPoint2f : Mat
    {
        public MatOfPoint2f() { }
        public MatOfPoint2f(params Point[] a) : base(a.Length, 1, CvType.CV_32FC2)
        {
            for (int i = 0; i < a.Length; i++) { SetAt(i * 2, a[i].x); SetAt(i * 2 + 1, a[i].y); }
        }
        public Point[] toArray() { var r = new Point[total()]; for (int i = 0; i < r.Length; i++) r[i] = new Point(GetAt(i * 2), GetAt(i * 2 + 1)); return r; }
    }

    /// <summary>The hand-on to OpenCvSharp4: whether its native library loads here, and Mat copies both ways.</summary>
    internal static class CvNative
    {
        public static readonly bool Available = Probe();
        static bool Probe()
        {
            try { using (new OpenCvSharp.Mat(1, 1, OpenCvSharp.MatType.CV_8UC1)) return true; }
            catch (Exception) { return false; }
        }
        public static OpenCvSharp.Mat ToCv(Mat m)
        {
            var cv = new OpenCvSharp.Mat(m.rows(), m.cols(), OpenCvSharp.MatType.MakeType(m.depth(), m.channels()));
            if (m.m_Data.Length > 0) Marshal.Copy(m.m_Data, 0, cv.Data, m.m_Data.Length);
            return cv;
        }
        public static void FromCv(OpenCvSharp.Mat cv, Mat m)
        {
            OpenCvSharp.Mat c = cv.IsContinuous() ? cv : cv.Clone();
            m.create(c.Rows, c.Cols, c.Type().Value);
            if (m.m_Data.Length > 0) Marshal.Copy(c.Data, m.m_Data, 0, m.m_Data.Length);
            if (c != cv) c.Dispose();
        }
    }
}
