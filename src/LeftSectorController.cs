/*
 * Rebuilds the mesh of a thick spherical-shell sector every frame. Update and each setter call
 * DrawSector. DrawSector turns the transform's yaw toward the middle of RealLeftArc..RealRightArc
 * and clamps the inspector values. It then places four vertices per slice (outer top, outer
 * bottom, inner bottom, inner top) on spheres of outterRadius and innerRadius, and stitches
 * neighbouring slices and the two end caps into triangles. Start must run before any DrawSector
 * call, because the mesh is fetched there.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeftSectorController : MonoBehaviour
{

    /// <summary>
    /// Instance mesh taken from the MeshFilter in Start; DrawSector replaces its vertex and
    /// triangle arrays on every call.
    /// </summary>
    private Mesh mesh;

    /// <summary>
    /// 分割块数
    /// </summary>
    public int pieces; 
    /// <summary>
    /// 设置扇形实际左侧角度
    /// </summary>
    public float RealLeftArc; 
    /// <summary>
    /// 设置扇形左侧角度
    /// </summary>
    public float LeftArc;
    /// <summary>
    /// 设置扇形实际右侧角度
    /// </summary>
    public float RealRightArc;
    /// <summary>
    /// 设置扇形右侧角度
    /// </summary>
    public float RightArc;
    /// <summary>
    /// 设置扇形左右两侧相对Y轴Z值半夹角
    /// </summary>
    private float HalfArc;
    /// <summary>
    /// 设置扇形上侧X轴夹角
    /// </summary>
    public float TopArc; 
    /// <summary>
    /// 设置扇形下侧X轴夹角
    /// </summary>
    public float BottomArc; 
    /// <summary>
    /// 扇形外边缘半径
    /// </summary>
    public float outterRadius; 
    /// <summary>
    /// 扇形内半径
    /// </summary>
    public float innerRadius; 
    /// <summary>
    /// 保存本地坐标的临时变量
    /// </summary>
    private Vector3 v3;

    public static LeftSectorController Instance;

    private void Awake()
    {
        // The first instance to wake becomes the shared Instance; later instances leave it
        // unchanged.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        // Requires a MeshFilter on this object; until this runs, mesh is null and DrawSector would
        // fail.
        mesh = gameObject.GetComponent<MeshFilter>().mesh;
    }

    private void Update()
    {
        // Redrawing every frame makes inspector edits to the public fields show up at once.
        DrawSector();
    }

    /// <summary>
    /// 扇形生成
    /// </summary>
    public void DrawSector()
    {
        // 设置扇形左右侧相对Y轴的夹角
        HalfArc = (RealRightArc - RealLeftArc) / 2;
        // Example: RealLeftArc -30 and RealRightArc 50 give HalfArc 40, LeftArc -40, RightArc 40
        // and a yaw of -30 + 40 = 10, so the mesh, symmetric around local Z, covers -30..50 in the
        // parent's frame. HalfArc is taken before the clamps below, so a clamped RealLeftArc or
        // RealRightArc reaches the mesh only on the next call.
        LeftArc = -HalfArc;
        RightArc = HalfArc;
        v3 = transform.localEulerAngles;
        //设置左右两侧夹角所成方向
        transform.localEulerAngles = new Vector3(v3.x, RealLeftArc + HalfArc, v3.z);
        // 分配数组内存
        mesh.vertices = new Vector3[(pieces + 1) * 4];
        // Assigning a new array and reading it back gives (pieces + 1) * 4 zeroed vertices, e.g.
        // 44 for pieces = 10.
        Vector3[] vertices = mesh.vertices;
        // Each slice has 8 triangles (two each on the outer, bottom, inner and top faces), plus 4
        // for the end caps: pieces = 10 gives 84 triangles, or 252 indices.
        mesh.triangles = new int[(pieces * 8 + 4) * 3];
        // 一个弧度值
        float v = 0;
        //扇形极限角度
        if (BottomArc > 20)
        {
            // Elevation above and below the horizontal is capped at 20 degrees; there is no lower
            // bound.
            BottomArc = 20;
        }
        if (TopArc > 20)
        {
            TopArc = 20;
        }
        // The real arcs are held to -60..60, and the left arc is pulled down to the right one, so
        // the next HalfArc is never negative.
        if (RealLeftArc < -60)
        {
            RealLeftArc = -60;
        }
        if (RealRightArc < -60)
        {
            RealRightArc = -60;
        }
        //扇形极限范围
        if (RealRightArc >= 60)
        {
            RealRightArc = 60;
        }
        if (RealLeftArc >= RealRightArc)
        {
            RealLeftArc = RealRightArc;
        }
        if (RealRightArc <= RealLeftArc)
        {
            RealLeftArc = RealRightArc;
        }

        // Inner radius is floored at 0 and outer capped at 500; nothing keeps inner below outer.
        if (innerRadius < 0)
        {
            innerRadius = 0;
        }
        if (outterRadius > 500)
        {
            outterRadius = 500;
        }

        // 计算顶点值
        for (int i = 0; i <= pieces; i++)
        {
            // The end slices use RightArc and LeftArc exactly; the slices between them are
            // interpolated.
            if (i == pieces)
            {
                v = i * RightArc / pieces * Mathf.PI / 180f;
                //上侧顶点
                vertices[i * 4].x = outterRadius * Mathf.Sin(v);
                // Each vertex lies on a sphere: x = r·sin(v), y = r·sin(elevation), z = sqrt(r² −
                // x² − y²). Example: r = 10, v = 0, TopArc = 20 gives y ≈ 3.42 and z ≈ sqrt(100 −
                // 11.70) ≈ 9.40. With |v| ≤ 60° and elevation within ±20°, 0.75 + 0.117 < 1, so
                // the root is real.
                vertices[i * 4].y = outterRadius * Mathf.Sin(TopArc * Mathf.PI / 180f);
                vertices[i * 4].z = Mathf.Pow(Mathf.Pow(outterRadius, 2) - Mathf.Pow(vertices[i * 4].x, 2) - Mathf.Pow(vertices[i * 4].y, 2), 0.5f);
 
                 
                // The inner top vertex (index 3) uses the same formula with innerRadius;
                // innerRadius 0 collapses the whole inner face to the origin.
                vertices[i * 4 + 3].x = innerRadius * Mathf.Sin(v);
                vertices[i * 4 + 3].y = innerRadius * Mathf.Sin(TopArc * Mathf.PI / 180f);
                vertices[i * 4 + 3].z = Mathf.Pow(Mathf.Pow(innerRadius, 2) - Mathf.Pow(vertices[i * 4 + 3].x, 2) - Mathf.Pow(vertices[i * 4 + 3].y, 2), 0.5f);
                //下侧顶点
                vertices[i * 4 + 1].x = outterRadius * Mathf.Sin(v);
                // Bottom vertices mirror the top ones with a negated y built from BottomArc.
                vertices[i * 4 + 1].y = -outterRadius * Mathf.Sin(BottomArc * Mathf.PI / 180f);
                vertices[i * 4 + 1].z = Mathf.Pow(Mathf.Pow(outterRadius, 2) - Mathf.Pow(vertices[i * 4 + 1].x, 2) - Mathf.Pow(vertices[i * 4 + 1].y, 2), 0.5f);

                vertices[i * 4 + 2].x = innerRadius * Mathf.Sin(v);
                vertices[i * 4 + 2].y = -innerRadius * Mathf.Sin(BottomArc * Mathf.PI / 180f);
                vertices[i * 4 + 2].z = Mathf.Pow(Mathf.Pow(innerRadius, 2) - Mathf.Pow(vertices[i * 4 + 2].x, 2) - Mathf.Pow(vertices[i * 4 + 2].y, 2), 0.5f);
            }
            else if (i == 0)
            {
                // pieces * LeftArc / pieces reduces to LeftArc, in radians.
                v = pieces * LeftArc / pieces * Mathf.PI / 180f;
                //上侧顶点
                vertices[i * 4].x = outterRadius * Mathf.Sin(v);
                vertices[i * 4].y = outterRadius * Mathf.Sin(TopArc * Mathf.PI / 180f);
                vertices[i * 4].z = Mathf.Pow(Mathf.Pow(outterRadius, 2) - Mathf.Pow(vertices[i * 4].x, 2) - Mathf.Pow(vertices[i * 4].y, 2), 0.5f);


                vertices[i * 4 + 3].x = innerRadius * Mathf.Sin(v);
                vertices[i * 4 + 3].y = innerRadius * Mathf.Sin(TopArc * Mathf.PI / 180f);
                vertices[i * 4 + 3].z = Mathf.Pow(Mathf.Pow(innerRadius, 2) - Mathf.Pow(vertices[i * 4 + 3].x, 2) - Mathf.Pow(vertices[i * 4 + 3].y, 2), 0.5f);
                //下侧顶点
                vertices[i * 4 + 1].x = outterRadius * Mathf.Sin(v);
                vertices[i * 4 + 1].y = -outterRadius * Mathf.Sin(BottomArc * Mathf.PI / 180f);
                vertices[i * 4 + 1].z = Mathf.Pow(Mathf.Pow(outterRadius, 2) - Mathf.Pow(vertices[i * 4 + 1].x, 2) - Mathf.Pow(vertices[i * 4 + 1].y, 2), 0.5f);

                vertices[i * 4 + 2].x = innerRadius * Mathf.Sin(v);
                vertices[i * 4 + 2].y = -innerRadius * Mathf.Sin(BottomArc * Mathf.PI / 180f);
                vertices[i * 4 + 2].z = Mathf.Pow(Mathf.Pow(innerRadius, 2) - Mathf.Pow(vertices[i * 4 + 2].x, 2) - Mathf.Pow(vertices[i * 4 + 2].y, 2), 0.5f);
            }
            else if ((i!=0)&&(i!=pieces))
            {
                // Linear step from LeftArc toward RightArc. Example: LeftArc -40, RightArc 40,
                // pieces 4, i = 1 gives 80 · 1/4 − 40 = −20°.
                if(LeftArc*RightArc<0)
                    v = (Mathf.Abs(RightArc) + Mathf.Abs(LeftArc)) * i / pieces + LeftArc;
                else
                    v = (RightArc - LeftArc) * i / pieces + LeftArc;
                v = v * Mathf.PI / 180f;
                //上侧顶点
                vertices[i * 4].x = outterRadius * Mathf.Sin(v);
                vertices[i * 4].y = outterRadius * Mathf.Sin(TopArc * Mathf.PI / 180f);
                vertices[i * 4].z = Mathf.Pow(Mathf.Pow(outterRadius, 2) - Mathf.Pow(vertices[i * 4].x, 2) - Mathf.Pow(vertices[i * 4].y, 2), 0.5f);


                vertices[i * 4 + 3].x = innerRadius * Mathf.Sin(v);
                vertices[i * 4 + 3].y = innerRadius * Mathf.Sin(TopArc * Mathf.PI / 180f);
                vertices[i * 4 + 3].z = Mathf.Pow(Mathf.Pow(innerRadius, 2) - Mathf.Pow(vertices[i * 4 + 3].x, 2) - Mathf.Pow(vertices[i * 4 + 3].y, 2), 0.5f);
                //下侧顶点
                vertices[i * 4 + 1].x = outterRadius * Mathf.Sin(v);
                vertices[i * 4 + 1].y = -outterRadius * Mathf.Sin(BottomArc * Mathf.PI / 180f);
                vertices[i * 4 + 1].z = Mathf.Pow(Mathf.Pow(outterRadius, 2) - Mathf.Pow(vertices[i * 4 + 1].x, 2) - Mathf.Pow(vertices[i * 4 + 1].y, 2), 0.5f);

                vertices[i * 4 + 2].x = innerRadius * Mathf.Sin(v);
                vertices[i * 4 + 2].y = -innerRadius * Mathf.Sin(BottomArc * Mathf.PI / 180f);
                vertices[i * 4 + 2].z = Mathf.Pow(Mathf.Pow(innerRadius, 2) - Mathf.Pow(vertices[i * 4 + 2].x, 2) - Mathf.Pow(vertices[i * 4 + 2].y, 2), 0.5f);
            }
        }

        // The vertices must be written back before the triangles, so that every index below is
        // within the vertex count.
        mesh.vertices = vertices;
        int[] triangles = mesh.triangles;
        // Each slice writes 24 indices that join slice i to slice i+1. The outer face uses
        // vertices 0/1, the bottom 1/2, the inner 2/3 and the top 3/0; the winding order decides
        // which way each face points.
        for (int i = 0; i < pieces; i++)
        {
            //外侧
            triangles[i * 24] = i * 4;
            triangles[i * 24 + 1] = (i + 1) * 4;
            triangles[i * 24 + 2] = (i + 1) * 4 + 1;

            triangles[i * 24 + 3] = i * 4;
            triangles[i * 24 + 4] = (i + 1) * 4 + 1;
            triangles[i * 24 + 5] = i * 4 + 1;
            //下侧
            triangles[i * 24 + 6] = i * 4 + 1;
            triangles[i * 24 + 7] = (i + 1) * 4 + 1;
            triangles[i * 24 + 8] = (i + 1) * 4 + 2;

            triangles[i * 24 + 9] = i * 4 + 1;
            triangles[i * 24 + 10] = (i + 1) * 4 + 2;
            triangles[i * 24 + 11] = i * 4 + 2;
            //内侧
            triangles[i * 24 + 12] = i * 4 + 2;
            triangles[i * 24 + 13] = (i + 1) * 4 + 2;
            triangles[i * 24 + 14] = (i + 1) * 4 + 3;

            triangles[i * 24 + 15] = i * 4 + 2;
            triangles[i * 24 + 16] = (i + 1) * 4 + 3;
            triangles[i * 24 + 17] = i * 4 + 3;
            //上侧
            triangles[i * 24 + 18] = i * 4 + 3;
            triangles[i * 24 + 19] = (i + 1) * 4 + 3;
            triangles[i * 24 + 20] = (i + 1) * 4;

            triangles[i * 24 + 21] = i * 4 + 3;
            triangles[i * 24 + 22] = (i + 1) * 4;
            triangles[i * 24 + 23] = i * 4;

        }
        //打补丁

        triangles[pieces * 24] = 0;
        triangles[pieces * 24 + 1] = 1;
        triangles[pieces * 24 + 2] = 3;

        triangles[pieces * 24 + 3] = 1;
        triangles[pieces * 24 + 4] = 2;
        triangles[pieces * 24 + 5] = 3;

        // The second cap closes the last slice's four vertices, 4*pieces to 4*pieces+3, with its
        // indices in the opposite order to the first cap's (0,1,3 and 1,2,3), since the two ends
        // face opposite ways.
        triangles[pieces * 24 + 6] = 4 * pieces;
        triangles[pieces * 24 + 7] = 4 * pieces + 2;
        triangles[pieces * 24 + 8] = 4 * pieces + 1;

        triangles[pieces * 24 + 9] = 4 * pieces;
        triangles[pieces * 24 + 10] = 4 * pieces + 3;
        triangles[pieces * 24 + 11] = 4 * pieces + 2;


        mesh.triangles = triangles;
    }
    /// <summary>
    /// 改变左侧扇形角度
    /// </summary>
    /// <param name="num"></param>
    public void SetLeftArc(float num)
    {
        // Each setter stores its value and redraws at once; clamping happens inside DrawSector.
        RealLeftArc = num;
        DrawSector();
    }
    /// <summary>
    /// 改变右侧扇形角度
    /// </summary>
    /// <param name="num"></param>
    public void SetRightArc(float num)
    {
        RealRightArc = num;
        DrawSector();
    }

    public void SetTopArc(float num)
    {
        TopArc = num;
        DrawSector();
    }
    /// <summary>
    /// Assigns BottomArc.
    /// </summary>
    public void SetBottom(float num)
    {
        BottomArc = num;
        DrawSector();
    }

    /// <summary>
    /// Assigns innerRadius; the outer radius is set by innLineDis below.
    /// </summary>
    public void OutLineDis(float num)
    {
        innerRadius = num;
        DrawSector();
    }

    public void innLineDis(float num)
    {
        outterRadius = num;
        DrawSector();
    }
}
