// Stand-in for the OpenCV for Unity asset, calib3d module: the pinhole camera calls the LiDAR-camera
// fusion uses (projectPoints, solvePnP, undistort). They hand on to OpenCvSharp4 where its native
// library loads; elsewhere (Arm, or a machine without the library's system dependencies) they are
// computed here: Rodrigues rotation vector, translation, camera matrix and distortion coefficients
// k1 k2 p1 p2 [k3 [k4 k5 k6]]; solvePnP by Levenberg-Marquardt from several starting rotations,
// undistort by a bilinear remap. The asset is not on this machine.
using System;
using OpenCVForUnity.CoreModule;

namespace OpenCVForUnity.Calib3dModule
{
    public static class Calib3d
    {
        public const int SOLVEPNP_ITERATIVE = 0, SOLVEPNP_P3P = 2;

        public static void projectPoints(MatOfPoint3f objectPoints, Mat rvec, Mat tvec, Mat cameraMatrix, MatOfDouble distCoeffs, MatOfPoint2f imagePoints)
        {
            if (CvNative.Available)
            {
                using (var o = CvNative.ToCv(objectPoints)) using (var r = CvNative.ToCv(rvec)) using (var t = CvNative.ToCv(tvec))
                using (var k = CvNative.ToCv(cameraMatrix)) using (var d = CvNative.ToCv(distCoeffs)) using (var ip = new OpenCvSharp.Mat())
                {
                    OpenCvSharp.Cv2.ProjectPoints(o, r, t, k, d, ip);
                    CvNative.FromCv(ip, imagePoints);
                }
                return;
            }
            double[] obj = Values(objectPoints), R = Rodrigues(Values(rvec)), T = Values(tvec), K = Values(cameraMatrix), D = Values(distCoeffs);
            int n = obj.Length / 3;
            imagePoints.create(n, 1, CvType.CV_32FC2);
            for (int i = 0; i < n; i++)
            {
                Project(R, T, K, D, obj[i * 3], obj[i * 3 + 1], obj[i * 3 + 2], out double u, out double v);
                imagePoints.SetAt(i * 2, u);
                imagePoints.SetAt(i * 2 + 1, v);
            }
        }

        /// <summary>The pose (rotation vector, translation) that projects the object points onto the image points.</summary>
        public static bool solvePnP(MatOfPoint3f objectPoints, MatOfPoint2f imagePoints, Mat cameraMatrix, MatOfDouble distCoeffs, Mat rvec, Mat tvec, bool useExtrinsicGuess = false, int flags = SOLVEPNP_ITERATIVE)
        {
            if (CvNative.Available)
            {
                using (var o = CvNative.ToCv(objectPoints)) using (var ip = CvNative.ToCv(imagePoints)) using (var k = CvNative.ToCv(cameraMatrix))
                using (var d = CvNative.ToCv(distCoeffs)) using (var r = CvNative.ToCv(rvec)) using (var t = CvNative.ToCv(tvec))
                {
                    OpenCvSharp.Cv2.SolvePnP(o, ip, k, d, r, t, useExtrinsicGuess, (OpenCvSharp.SolvePnPMethod)flags);
                    CvNative.FromCv(r, rvec);
                    CvNative.FromCv(t, tvec);
                }
                // On the native path this always returns true, whatever OpenCvSharp found, whereas
                // OpenCV's own solvePnP reports success or failure through its return value.
                return true;
            }
            // Without the native library the flags argument is ignored: every method, SOLVEPNP_P3P
            // included, runs the same Levenberg-Marquardt search from several starts, unlike
            // OpenCV, which picks a different solver for each flag.
            double[] obj = Values(objectPoints), img = Values(imagePoints), K = Values(cameraMatrix), D = Values(distCoeffs);
            int n = obj.Length / 3;
            // Fewer than four object points, or fewer image points than object points, returns
            // false here, where OpenCV fails an assertion and throws; OpenCV also accepts three
            // points in iterative mode when an extrinsic guess is given, which this fallback
            // rejects.
            if (n < 4 || img.Length < n * 2) return false;

            // Starting poses: the guess, or a set of rotations with the translation that puts the
            // object's centre on the image points' centre at the depth their spreads suggest.
            var starts = new System.Collections.Generic.List<double[]>();
            if (useExtrinsicGuess && rvec.total() * rvec.channels() >= 3 && tvec.total() * tvec.channels() >= 3)
            {
                double[] r0 = Values(rvec), t0 = Values(tvec);
                starts.Add(new[] { r0[0], r0[1], r0[2], t0[0], t0[1], t0[2] });
            }
            else
            {
                double[] norm = new double[n * 2];
                double mx = 0, my = 0, cx = 0, cy = 0, cz = 0;
                for (int i = 0; i < n; i++)
                {
                    Undistort(K, D, img[i * 2], img[i * 2 + 1], out norm[i * 2], out norm[i * 2 + 1]);
                    mx += norm[i * 2] / n; my += norm[i * 2 + 1] / n;
                    cx += obj[i * 3] / n; cy += obj[i * 3 + 1] / n; cz += obj[i * 3 + 2] / n;
                }
                double so = 0, si = 0;
                for (int i = 0; i < n; i++)
                {
                    so += Sq(obj[i * 3] - cx) + Sq(obj[i * 3 + 1] - cy) + Sq(obj[i * 3 + 2] - cz);
                    si += Sq(norm[i * 2] - mx) + Sq(norm[i * 2 + 1] - my);
                }
                double depth = si > 0 ? Math.Sqrt(so / si) : 1;
                double h = Math.PI / 2;
                foreach (double[] r0 in new[] { new[] { 0.0, 0, 0 }, new[] { h, 0, 0 }, new[] { -h, 0, 0 }, new[] { 0, h, 0 }, new[] { 0, -h, 0 },
                    new[] { 0, 0, h }, new[] { 0, 0, -h }, new[] { Math.PI, 0, 0 }, new[] { 0, Math.PI, 0 }, new[] { 0, 0, Math.PI } })
                {
                    double[] R0 = Rodrigues(r0);
                    starts.Add(new[] { r0[0], r0[1], r0[2],
                        depth * mx - (R0[0] * cx + R0[1] * cy + R0[2] * cz),
                        depth * my - (R0[3] * cx + R0[4] * cy + R0[5] * cz),
                        depth - (R0[6] * cx + R0[7] * cy + R0[8] * cz) });
                }
            }
            double[] best = null;
            double bestErr = double.MaxValue;
            foreach (double[] p in starts)
            {
                double err = Refine(p, obj, img, K, D);
                // A pose that leaves any object point at or behind the camera plane is discarded,
                // so this fallback can return false when no start ends in front; OpenCV's
                // iterative solver makes no such check and still returns a pose.
                if (err < bestErr && InFront(p, obj)) { bestErr = err; best = p; }
            }
            if (best == null) return false;
            rvec.create(3, 1, CvType.CV_64FC1); rvec.put(0, 0, best[0], best[1], best[2]);
            tvec.create(3, 1, CvType.CV_64FC1); tvec.put(0, 0, best[3], best[4], best[5]);
            return true;
        }

        public static void undistort(Mat src, Mat dst, Mat cameraMatrix, Mat distCoeffs)
        {
            if (CvNative.Available)
            {
                using (var s = CvNative.ToCv(src)) using (var k = CvNative.ToCv(cameraMatrix)) using (var d = CvNative.ToCv(distCoeffs)) using (var o = new OpenCvSharp.Mat())
                {
                    OpenCvSharp.Cv2.Undistort(s, o, k, d);
                    CvNative.FromCv(o, dst);
                }
                return;
            }
            double[] K = Values(cameraMatrix), D = Values(distCoeffs);
            int w = src.cols(), hgt = src.rows(), cn = src.channels();
            dst.create(hgt, w, src.type());
            bool bytes = src.depth() == CvType.CV_8U;
            byte[] sb = src.m_Data, db = dst.m_Data;
            long At(int x, int y) => x >= 0 && y >= 0 && x < w && y < hgt ? ((long)y * w + x) * cn : -1;
            double Get(long i, int c) => i < 0 ? 0 : bytes ? sb[i + c] : src.GetAt(i + c);
            for (int v = 0; v < hgt; v++)
                for (int u = 0; u < w; u++)
                {
                    // Where this pixel of the ideal image lies in the distorted one, sampled bilinearly
                    // (outside the image counts as black).
                    Distort(D, (u - K[2]) / K[0], (v - K[5]) / K[4], out double xd, out double yd);
                    double sx = K[0] * xd + K[2], sy = K[4] * yd + K[5];
                    int x0 = (int)Math.Floor(sx), y0 = (int)Math.Floor(sy);
                    double fx = sx - x0, fy = sy - y0;
                    long i00 = At(x0, y0), i10 = At(x0 + 1, y0), i01 = At(x0, y0 + 1), i11 = At(x0 + 1, y0 + 1), o = ((long)v * w + u) * cn;
                    for (int c = 0; c < cn; c++)
                    {
                        double top = Get(i00, c) * (1 - fx) + Get(i10, c) * fx, bottom = Get(i01, c) * (1 - fx) + Get(i11, c) * fx;
                        double value = top * (1 - fy) + bottom * fy;
                        if (bytes) db[o + c] = (byte)Math.Clamp(Math.Round(value), 0, 255);
                        else dst.SetAt(o + c, value);
                    }
                }
        }

        static double Sq(double a) => a * a;
        static double[] Values(Mat m)
        {
            if (m == null) return new double[0];
            var r = new double[m.total() * m.channels()];
            for (int i = 0; i < r.Length; i++) r[i] = m.GetAt(i);
            return r;
        }

        /// <summary>Rotation matrix (row-major 3x3) of a rotation vector: axis times angle in radians.</summary>
        static double[] Rodrigues(double[] r)
        {
            double th = Math.Sqrt(r[0] * r[0] + r[1] * r[1] + r[2] * r[2]);
            if (th < 1e-12) return new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            double x = r[0] / th, y = r[1] / th, z = r[2] / th, c = Math.Cos(th), s = Math.Sin(th), c1 = 1 - c;
            return new[]
            {
                c + c1 * x * x, c1 * x * y - s * z, c1 * x * z + s * y,
                c1 * y * x + s * z, c + c1 * y * y, c1 * y * z - s * x,
                c1 * z * x - s * y, c1 * z * y + s * x, c + c1 * z * z
            };
        }

        static void Distort(double[] D, double x, double y, out double xd, out double yd)
        {
            // Only the first eight coefficients are read; OpenCV also takes 12- and 14-element
            // vectors, adding thin-prism terms s1 to s4 and sensor tilt tauX and tauY, which are
            // silently ignored here.
            double k(int i) => i < D.Length ? D[i] : 0;
            double r2 = x * x + y * y, r4 = r2 * r2, r6 = r4 * r2;
            double radial = (1 + k(0) * r2 + k(1) * r4 + k(4) * r6) / (1 + k(5) * r2 + k(6) * r4 + k(7) * r6);
            xd = x * radial + 2 * k(2) * x * y + k(3) * (r2 + 2 * x * x);
            yd = y * radial + k(2) * (r2 + 2 * y * y) + 2 * k(3) * x * y;
        }

        /// <summary>Normalised camera coordinates of a pixel, undoing the distortion by fixed-point iteration.</summary>
        static void Undistort(double[] K, double[] D, double u, double v, out double x, out double y)
        {
            double x0 = (u - K[2]) / K[0], y0 = (v - K[5]) / K[4];
            x = x0; y = y0;
            for (int it = 0; it < 20; it++)
            {
                Distort(D, x, y, out double xd, out double yd);
                x += x0 - xd; y += y0 - yd;
            }
        }

        static void Project(double[] R, double[] T, double[] K, double[] D, double X, double Y, double Z, out double u, out double v)
        {
            double x = R[0] * X + R[1] * Y + R[2] * Z + T[0], y = R[3] * X + R[4] * Y + R[5] * Z + T[1], z = R[6] * X + R[7] * Y + R[8] * Z + T[2];
            z = z != 0 ? 1 / z : 1;
            Distort(D, x * z, y * z, out double xd, out double yd);
            u = K[0] * xd + K[2];
            v = K[4] * yd + K[5];
        }

        static bool InFront(double[] p, double[] obj)
        {
            double[] R = Rodrigues(p);
            for (int i = 0; i < obj.Length / 3; i++)
                if (R[6] * obj[i * 3] + R[7] * obj[i * 3 + 1] + R[8] * obj[i * 3 + 2] + p[5] <= 0) return false;
            return true;
        }

        /// <summary>Reprojection residuals (pixels) of pose p = (rotation vector, translation).</summary>
        static double[] Residuals(double[] p, double[] obj, double[] img, double[] K, double[] D)
        {
            double[] R = Rodrigues(p), T = { p[3], p[4], p[5] };
            int n = obj.Length / 3;
            var e = new double[n * 2];
            for (int i = 0; i < n; i++)
            {
                Project(R, T, K, D, obj[i * 3], obj[i * 3 + 1], obj[i * 3 + 2], out double u, out double v);
                e[i * 2] = u - img[i * 2]; e[i * 2 + 1] = v - img[i * 2 + 1];
            }
            return e;
        }

        /// <summary>Levenberg-Marquardt on the pose in place; returns the final sum of squared residuals.</summary>
        static double Refine(double[] p, double[] obj, double[] img, double[] K, double[] D)
        {
            double[] e = Residuals(p, obj, img, K, D);
            double err = SumSq(e), lambda = 1e-3;
            int m = e.Length;
            for (int it = 0; it < 200 && err > 1e-12; it++)
            {
                var J = new double[m, 6];
                for (int j = 0; j < 6; j++)
                {
                    double step = 1e-7 * Math.Max(1, Math.Abs(p[j]));
                    double keep = p[j];
                    p[j] = keep + step;
                    double[] e2 = Residuals(p, obj, img, K, D);
                    p[j] = keep;
                    for (int i = 0; i < m; i++) J[i, j] = (e2[i] - e[i]) / step;
                }
                var A = new double[6, 6];
                var g = new double[6];
                for (int a = 0; a < 6; a++)
                {
                    for (int i = 0; i < m; i++) g[a] -= J[i, a] * e[i];
                    for (int b = 0; b < 6; b++) for (int i = 0; i < m; i++) A[a, b] += J[i, a] * J[i, b];
                }
                bool improved = false;
                while (!improved && lambda < 1e12)
                {
                    var M = (double[,])A.Clone();
                    for (int a = 0; a < 6; a++) M[a, a] += lambda * Math.Max(A[a, a], 1e-12);
                    double[] delta = Solve(M, (double[])g.Clone());
                    if (delta == null) { lambda *= 10; continue; }
                    var q = new double[6];
                    for (int a = 0; a < 6; a++) q[a] = p[a] + delta[a];
                    double[] eq = Residuals(q, obj, img, K, D);
                    double errq = SumSq(eq);
                    if (errq < err)
                    {
                        improved = true;
                        bool converged = err - errq < 1e-12 * err;
                        Array.Copy(q, p, 6); e = eq; err = errq; lambda = Math.Max(lambda / 10, 1e-12);
                        if (converged) return err;
                    }
                    else lambda *= 10;
                }
                if (!improved) break;
            }
            return err;
        }

        static double SumSq(double[] e) { double s = 0; foreach (double v in e) s += v * v; return s; }

        /// <summary>Gaussian elimination with partial pivoting; null when singular.</summary>
        static double[] Solve(double[,] A, double[] b)
        {
            int n = b.Length;
            for (int c = 0; c < n; c++)
            {
                int piv = c;
                for (int r = c + 1; r < n; r++) if (Math.Abs(A[r, c]) > Math.Abs(A[piv, c])) piv = r;
                if (Math.Abs(A[piv, c]) < 1e-300) return null;
                for (int k = 0; k < n; k++) (A[c, k], A[piv, k]) = (A[piv, k], A[c, k]);
                (b[c], b[piv]) = (b[piv], b[c]);
                for (int r = c + 1; r < n; r++)
                {
                    double f = A[r, c] / A[c, c];
                    for (int k = c; k < n; k++) A[r, k] -= f * A[c, k];
                    b[r] -= f * b[c];
                }
            }
            var x = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double s = b[r];
                for (int k = r + 1; k < n; k++) s -= A[r, k] * x[k];
                x[r] = s / A[r, r];
            }
            return x;
        }
    }
}
