/*
 * Draws an elliptical loop in local space with the attached LineRenderer. Awake sizes the renderer
 * to segments + 1 positions and fills them. CreatePoints steps the angle around 360 degrees, so
 * the last point repeats the first and closes the loop. It can tilt the loop about X by
 * AxisXRotation. The overload does the same work and then shifts every point along local Y.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRenderer_Circle : MonoBehaviour {
    /// <summary>
    /// 渲染点的片段分割数
    /// </summary>
    public int segments;
    /// <summary>
    /// 图形的X轴长度
    /// </summary>
    public float xradius;
    /// <summary>
    /// 图形的Y轴长度
    /// </summary>
    public float yradius;
    /// <summary>
    /// 图形的Z轴长度
    /// </summary>
    public float zradius;
    /// <summary>
    /// 材质
    /// </summary>
    public Material LineMaterial;
    /// <summary>
    /// 绘制线段
    /// </summary>
    public LineRenderer line;
    /// <summary>
    /// 绕x轴旋转角度（切面绕x轴角度），本质是y轴和z轴共同变化
    /// </summary>
    public float AxisXRotation;



    /// <summary>
    /// 初始化LineRenderer并生成点
    /// </summary>
    void Awake()
    {
        line = GetComponent<LineRenderer>(); //绘制线段
        // CreatePoints writes segments + 1 positions, so segments must not grow after Awake unless
        // positionCount is updated too.
        line.positionCount = (segments + 1); //点的数量
        line.useWorldSpace = false; //使用局部坐标
        line.material = LineMaterial; //指定材质

        CreatePoints();
    }
    /// <summary>
    /// 计算并设置圆周上各点的位置
    /// </summary>
    [ContextMenu("CreatePoints")]
    public void CreatePoints()
    {
        float x, y, z;
        float xaxis, yaxis, zaxis;

        float angle = 0f;

        // Example: segments = 4 gives angles 0, 90, 180, 270 and 360, which is five points with
        // the last on top of the first.
        for (int i = 0; i < (segments + 1); i++)

        {
            //当y值不变时候的坐标公式
                     
            x = Mathf.Cos(Mathf.Deg2Rad * angle) * xradius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * yradius;
            z = Mathf.Sin(Mathf.Deg2Rad * angle) * zradius;

            // Otherwise (y, z) is rotated by −AxisXRotation degrees in the YZ plane, with the
            // standard 2D rotation, while x stays fixed. Both x and y follow cos, so a nonzero
            // yradius tilts the loop even without rotation.
            if (AxisXRotation == 0)
            {
                line.SetPosition(i, new Vector3(x, y, z));
            }
            else
            {
                xaxis = x;
                yaxis = Mathf.Cos(Mathf.Deg2Rad * (-AxisXRotation)) * y - Mathf.Sin(Mathf.Deg2Rad * (-AxisXRotation)) * z;
                zaxis = Mathf.Sin(Mathf.Deg2Rad * (-AxisXRotation)) * y + Mathf.Cos(Mathf.Deg2Rad * (-AxisXRotation)) * z;
                line.SetPosition(i, new Vector3(xaxis, yaxis, zaxis));
            }
            angle += (360f / segments);
        }

    }
    /// <summary>
    /// 生成沿Y轴偏移的圆
    /// </summary>
    /// <param name="Y">Y轴偏移量</param>
    public void CreatePoints(float Y)
    {
        float x, y, z;
        float xaxis, yaxis, zaxis;

        float angle = 0f;

        for (int i = 0; i < (segments + 1); i++)
        {
            x = Mathf.Cos(Mathf.Deg2Rad * angle) * xradius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * yradius;
            z = Mathf.Sin(Mathf.Deg2Rad * angle) * zradius;

            if (AxisXRotation == 0)
            {
                // The Y offset is added after any rotation, so it always shifts along the untilted
                // local Y axis.
                line.SetPosition(i, new Vector3(x, y + Y, z));
            }
            else
            {
                xaxis = x;
                yaxis = Mathf.Cos(Mathf.Deg2Rad * (-AxisXRotation)) * y - Mathf.Sin(Mathf.Deg2Rad * (-AxisXRotation)) * z;
                zaxis = Mathf.Sin(Mathf.Deg2Rad * (-AxisXRotation)) * y + Mathf.Cos(Mathf.Deg2Rad * (-AxisXRotation)) * z;
                line.SetPosition(i, new Vector3(xaxis, yaxis + Y, zaxis));
            }
            angle += (360f / segments);
        }

    }
}
