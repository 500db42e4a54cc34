/*
 * Projects 3D points into camera pixel coordinates with OpenCV and colours them from a video
 * frame. Start builds OpenCV matrices from the public intrinsic and distortion fields and sets a
 * fixed rotation and translation. GetRvcesAndTvecs can replace that pose by solving PnP from point
 * correspondences. ChangeV3ToV2 maps Unity positions to image coordinates with the current pose,
 * and GiveClrToPoint samples a frame at each result, so Start must run before either of them.
 */
using UnityEngine;
using OpenCVForUnity.UnityUtils;
using OpenCVForUnity.CoreModule;
using OpenCVForUnity.Calib3dModule;
public class Velnovik_Cali: MonoBehaviour
{
    public static Velnovik_Cali Instance;

    /// <summary>
    /// Intrinsic matrix K in row-major order, with the focal lengths on the diagonal and the
    /// principal point in the third column.
    /// </summary>
    public double[,] cameraMatrix = { { 35036.25797908714,0,1627.712216432522 }, { 0,24134.355850757773,1183.2988589821907 },{ 0,0,1 } };

    /// <summary>
    /// Five distortion coefficients in OpenCV order: k1, k2, p1, p2, k3.
    /// </summary>
    public double[] distCoeffs = { -6.1756691366562501E+01, 9.0410805425027876E+02, -9.4468419026771682E-01, 8.4977497257099620E-02, 4.3919072651928853E-01 };

    /// <summary>
    /// Matched by index with imgPoints; Start wraps both arrays in Mats.
    /// </summary>
    public Point3[] objPoints = new Point3[]
    {
        new Point3(-7.363999843597412, -0.3700000047683716, 21.482999801635742),
        new Point3(1.184999942779541, -0.421999990940094, 21.724000930786133),
        new Point3(1.1460000276565552, -3.243000030517578, 21.309999465942383),
        new Point3(-7.396999835968018, -2.7119998931884766, 21.33799934387207)
    };
    public Point[] imgPoints = new Point[]
    {
        new Point(1180, 712),
        new Point(2044, 692 ),
        new Point(2040, 1000),
        new Point(1184, 952)
    };

    //Mat
    private Mat cameraMatrixMat;
    private MatOfDouble distCoeffsMat;
    private MatOfPoint3f objPointsMat;
    private MatOfPoint2f imgPointsMat;
    private Mat rvec_;
    private Mat tvec_;
    private Point3[] tempPoint3;
    void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // A buffer allocated once and reused by ChangeV3ToV2; a call with more points than its
        // length throws IndexOutOfRangeException.
        tempPoint3 = new Point3[327675];
        for (int i = 0; i < tempPoint3.Length; i++)
        {
            var item = new Point3();
            tempPoint3[i] = item;
        }

        // Convert the camera matrix and distortion coefficients to a format usable by OpenCV
        cameraMatrixMat = new Mat(3, 3, CvType.CV_64F);
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                cameraMatrixMat.put(i, j, cameraMatrix[i, j]);
            }
        }
        distCoeffsMat = new MatOfDouble(distCoeffs);

        objPointsMat = new MatOfPoint3f(objPoints);
        imgPointsMat = new MatOfPoint2f(imgPoints);

        // Default pose used by projection until GetRvcesAndTvecs replaces it; rvec is a Rodrigues
        // rotation vector.
        rvec_ = new Mat(3, 1, CvType.CV_64FC1);
        rvec_.put(0, 0, -0.6587414741516113);
        rvec_.put(1, 0, 0.5862368941307068);
        rvec_.put(2, 0, -1.4818689823150635);
 
        tvec_ = new Mat(3, 1, CvType.CV_64FC1);
        tvec_.put(0, 0, -13321.82481384043);
        tvec_.put(1, 0, -6085.768947026794);
        tvec_.put(2, 0, 232725.73688717114);
    }

    public void GetRvcesAndTvecs(MatOfPoint3f objectPoints_xyz, MatOfPoint2f imagePoints_uv, Mat cameraMatrix_, MatOfDouble distCoeffs_)
    {
        // Calculate pose
        rvec_ = new Mat();
        tvec_ = new Mat();
        Calib3d.solvePnP(objectPoints_xyz, imagePoints_uv, cameraMatrix_, distCoeffs_,
                            rvec_, tvec_, false, Calib3d.SOLVEPNP_P3P);
    }

    // 相机乘映射矩阵MV：图像的点和相机点的映射，自带畸变
    // (x,y,1) = K(3*3)*[R|t](3*4)*(X,Y,Z,1)'
    public Vector2[] ChangeV3ToV2(Vector3[] posArr)
    {
        for (int i = 0; i < posArr.Length; i++)
        {
            // x and y are swapped and every axis is scaled by 1000, so Unity (1, 2, 3) becomes
            // (2000, 1000, 3000).
            tempPoint3[i].x = posArr[i].y * 1000;
            tempPoint3[i].y = posArr[i].x * 1000;
            tempPoint3[i].z = posArr[i].z * 1000;
        }

        // The range slice copies only the prefix filled in this call, so leftover entries from an
        // earlier, longer call are not projected.
        MatOfPoint3f objectPoints = new MatOfPoint3f(tempPoint3[..posArr.Length]);

        MatOfPoint2f projectedImagePoints = new MatOfPoint2f();
        // projectPoints applies the pose, K and distortion, giving one pixel coordinate per input
        // point in the same order.
        Calib3d.projectPoints(objectPoints, rvec_, tvec_, cameraMatrixMat, distCoeffsMat, projectedImagePoints);
        Debug.Log(projectedImagePoints.total());
        Point[] uv = projectedImagePoints.toArray();
        Vector2[] trans_uv_ = new Vector2[uv.Length];
        for (int i = 0; i < trans_uv_.Length; i++)
        {
            trans_uv_[i].x = (float)uv[i].x;
            trans_uv_[i].y = (float)uv[i].y;
            // Logs only every 10,000th projected point.
            if (i % 10000 == 0)
                Debug.Log($"================={trans_uv_[i].x}===={trans_uv_[i].y}");
        }
        return trans_uv_;
    }

    public Color[] GiveClrToPoint(Vector2[] uv, Mat frameImg)
    {
        Color[] clr = new Color[uv.Length];
        for (int j = 0; j < uv.Length; j++)
        {
            // The casts truncate toward zero, so a u of -0.5 becomes 0 and counts as inside the
            // frame.
            int _x = (int)uv[j].x;
            int _y = (int)uv[j].y;

            // Colour key: white means outside the frame, red a failed read, green an all-zero
            // pixel; otherwise the colour comes from the pixel's channels.
            clr[j] = Color.white;
            if (_x >= 0 && _x < frameImg.cols() && _y >= 0 && _y < frameImg.rows())
            {
                clr[j] = Color.red;
                // Mat.get takes the row first, hence y before x.
                double[] d = frameImg.get(_y, _x);
                if (d == null)
                {
                    clr[j] = Color.red;
                }
                else
                {
                    if ((float)d[0] == 0 && (float)d[1] == 0 && (float)d[2] == 0)
                    {
                        clr[j] = Color.green;
                    }
                    else
                    {
                        // Channel 0 goes to r whatever the Mat's channel order is, and values are
                        // scaled from 0-255 to 0-1; alpha keeps the 1 set from Color.red.
                        clr[j].r = (float)d[0] / 255f;
                        clr[j].g = (float)d[1] / 255f;
                        clr[j].b = (float)d[2] / 255f;
                    }
                }                
            }
        }
        return clr;
    }
}
