/*
 * Controls two display enhancements, one for bounding boxes and one for the road surface, and
 * draws the road geometry. The switch handlers store the flags and call ResetButtonGradient, which
 * reads the flags and the two render-mode fields to brighten the selected mode button and dim the
 * rest. When ws_script reports NewPS32 false, the handlers also start a coroutine that turns both
 * switches off after 0.3 seconds and posts a notice. The drawing methods rebuild RoadMeshFilter's
 * mesh either as triangles or as point submeshes, or lay the road out as LineRenderer children in
 * 100-point segments.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.UI;

public class VisualEnhancement : MonoBehaviour
{
    public SwitchManager VisualEnhancementSwitch;
    public SwitchManager RoadEnhancementSwitch;

    public bool EnableVisualEnhancement;    //可视化强化开关
    public bool EnableRoadEnhancement;      //地平面强化开关
    public int BBOXRenderMode = 0;      //BBOX渲染模式，0是点，1是线，2是面
    public int RoadRenderMode = 0;      //道路渲染模式，0是点，1是线，2是面

    //UI提亮
    public CanvasGroup BBOX_PointButton;
    public CanvasGroup BBOX_LineButton;
    public CanvasGroup BBOX_PlaneButton;
    public CanvasGroup Road_PointButton;
    public CanvasGroup Road_LineButton;
    public CanvasGroup Road_PlaneButton;
    public static VisualEnhancement Instance;
    public MeshFilter RoadMeshFilter;             //绘制道路mesh
    private List<int> RoadTriangleIndex = new List<int>();
    public Material PointMat;                   //点渲染材质
    public Material LineMat;                    //线渲染材质
    public Material PlaneMat;                   //面渲染材质
    /// <summary>
    /// Largest index count per point submesh; DrawPointGroud splits larger clouds across several
    /// submeshes.
    /// </summary>
    private int maxSubmeshPoints = 65535;      
    /// <summary>
    /// Multiplier applied to each road-line color before it is compared and placed in a gradient.
    /// </summary>
    public float HDR = 1.0F;

    public Transform RoadLinesParent;    
    public GameObject RoadLinePrefab;

    private void Awake()
    {
        // Only the first instance becomes Instance; later ones still run but are not reachable
        // through it.
        if (Instance == null)
        {
            Instance = this;
        }
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SwitchVisualEnhancement(bool IsOn)
    {
        PointCloud.Instance.dataFromLocalFile = false;
        EnableVisualEnhancement = IsOn;
        ResetButtonGradient();  //恢复按钮到初始渐变，一会儿指定开的哪个hhh

        // With NewPS32 false the switch is reverted after a delay, so both enhancements end up off
        // whatever IsOn was.
        if (!ws_script.Instance.NewPS32)
        {
            StartCoroutine(CloseVisualEnhancementModeWithDelay());    //关闭可视化强化模式
        }
    }
    public void SwitchRoadEnhancement(bool IsOn)
    {
        EnableRoadEnhancement = IsOn;
        RoadMeshFilter.gameObject.SetActive(IsOn);       //隐藏道路，反正在预处理里面是float的最小值，不显示也无所谓
        ResetButtonGradient();  //恢复按钮到初始渐变，一会儿指定开的哪个hhh

        if (!ws_script.Instance.NewPS32)
        {
            StartCoroutine(CloseVisualEnhancementModeWithDelay());    //关闭可视化强化模式
        }
    }


    public void SwitchVisualMode(int mode)
    {
        BBOXRenderMode = mode;
        ResetButtonGradient();
    }

    public void SwitchRoadMode(int mode)
    {
        RoadRenderMode = mode;
        ResetButtonGradient();
        // Modes other than 0, 1 or 2 are stored but leave the current material in place.
        switch (RoadRenderMode)
        {
            case 0:
                RoadMeshFilter.GetComponent<MeshRenderer>().material = PointMat;
                break;
            case 1:
                RoadMeshFilter.GetComponent<MeshRenderer>().material = LineMat;
                break;
            case 2:
                RoadMeshFilter.GetComponent<MeshRenderer>().material = PlaneMat;
                break;
        }
    }

    /// <summary>
    /// Runs after every switch or mode change so the buttons match the current state. The chosen
    /// mode button fades to full opacity and the other two to 0.3, and every button of a disabled
    /// group goes to 0.3. For the bounding boxes it also asks InitializeCarsMesh to rebuild its
    /// model, setting IsChangePointMode first for modes 1 and 2.
    /// </summary>
    void ResetButtonGradient()
    {
        if (EnableVisualEnhancement)
        {
            switch (BBOXRenderMode)
            {
                case 0:
                    BBOX_PointButton.DOFade(1, 0.3f);
                    BBOX_LineButton.DOFade(0.3f, 0.3f);
                    BBOX_PlaneButton.DOFade(0.3f, 0.3f);
                    InitializeCarsMesh.Instance.SetMeshModel();
                    break;
                case 1:
                    BBOX_PointButton.DOFade(0.3f, 0.3f);
                    BBOX_LineButton.DOFade(1, 0.3f);
                    BBOX_PlaneButton.DOFade(0.3f, 0.3f);
                    InitializeCarsMesh.Instance.IsChangePointMode = true;
                    InitializeCarsMesh.Instance.SetMeshModel();
                    break;
                case 2:
                    BBOX_PointButton.DOFade(0.3f, 0.3f);
                    BBOX_LineButton.DOFade(0.3f, 0.3f);
                    BBOX_PlaneButton.DOFade(1, 0.3f);
                    InitializeCarsMesh.Instance.IsChangePointMode = true;
                    InitializeCarsMesh.Instance.SetMeshModel();
                    break;
            }
        }
        else{
            BBOX_PointButton.DOFade(0.3f, 0.3f);
            BBOX_LineButton.DOFade(0.3f, 0.3f);
            BBOX_PlaneButton.DOFade(0.3f, 0.3f);
        }

        if (EnableRoadEnhancement)
        {
            switch (RoadRenderMode)
            {
                case 0:
                    Road_PointButton.DOFade(1, 0.3f);
                    Road_LineButton.DOFade(0.3f, 0.3f);
                    Road_PlaneButton.DOFade(0.3f, 0.3f);
                    break;
                case 1:
                    Road_PointButton.DOFade(0.3f, 0.3f);
                    Road_LineButton.DOFade(1, 0.3f);
                    Road_PlaneButton.DOFade(0.3f, 0.3f);
                    break;
                case 2:
                    Road_PointButton.DOFade(0.3f, 0.3f);
                    Road_LineButton.DOFade(0.3f, 0.3f);
                    Road_PlaneButton.DOFade(1, 0.3f);
                    break;
            }
        }
        else{
            Road_PointButton.DOFade(0.3f, 0.3f);
            Road_LineButton.DOFade(0.3f, 0.3f);
            Road_PlaneButton.DOFade(0.3f, 0.3f);
        }
    }


    //关闭可视化强化
    public void CloseVisualEnhancementMode()
    {
        // Unlike SwitchVisualEnhancement, this path has no NewPS32 check and starts no coroutine.
        VisualEnhancementSwitch.isOn = false;
        VisualEnhancementSwitch.switchAnimator.Play("Switch Off");
        PointCloud.Instance.dataFromLocalFile = false;
        EnableVisualEnhancement = false;
        ResetButtonGradient();  //恢复按钮到初始渐变，一会儿指定开的哪个hhh
    }
    public void CloseRoadEnhancementMode()
    {
        RoadEnhancementSwitch.isOn = false;
        RoadEnhancementSwitch.switchAnimator.Play("Switch Off");
        EnableRoadEnhancement = false;
        ResetButtonGradient();  //恢复按钮到初始渐变，一会儿指定开的哪个hhh
    }
    IEnumerator CloseVisualEnhancementModeWithDelay()
    {
        // Both enhancements are cleared after the wait, whichever switch started the coroutine.
        yield return new WaitForSeconds(0.3f);
        VisualEnhancementSwitch.isOn = false;
        VisualEnhancementSwitch.switchAnimator.Play("Switch Off");

        RoadEnhancementSwitch.isOn = false;
        RoadEnhancementSwitch.switchAnimator.Play("Switch Off");

        PointCloud.Instance.dataFromLocalFile = false;

        EnableVisualEnhancement = false;
        EnableRoadEnhancement = false;
        ResetButtonGradient();  //恢复按钮到初始渐变，一会儿指定开的哪个hhh
        // Only Chinese and English post a notification; any other language shows none.
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                Global.Instance.Notifications("视觉强化", "当前数据不支持视觉强化", true);
                break;
            case MultiLanguage.PresetLanguage.English:
                Global.Instance.Notifications("Visual enhancement", "Current data do not support visual reinforcement", true);
                break;
        }
    }


    /// <summary>
    /// Treats the list as a triangle strip and turns it into a triangle list: n points give n-2
    /// triangles, with triangle k using points k, k+1 and k+2. Because i steps by 3, i % 2
    /// alternates with k. Even triangles are ordered k, k+2, k+1 and odd ones k, k+1, k+2, which
    /// keeps the winding consistent along the strip. With four points the loop runs for i = 0 and
    /// 3, giving 0,2,1 and 1,2,3. Fewer than three points give no triangles.
    /// </summary>
    public void DrawGroud(List<Vector3> vector)
    {
        RoadTriangleIndex.Clear();
        int currentIndex = 0;
        for (int i = 0; i < (vector.Count - 2) * 3; i += 3)
        {
            RoadTriangleIndex.Add(0);
            RoadTriangleIndex.Add(0);
            RoadTriangleIndex.Add(0);
            if (i % 2 == 0)
            {
                RoadTriangleIndex[i] = currentIndex;
                RoadTriangleIndex[i + 1] = currentIndex + 2;
                RoadTriangleIndex[i + 2] = currentIndex + 1;
            }
            else
            {
                RoadTriangleIndex[i] = currentIndex;
                RoadTriangleIndex[i + 1] = currentIndex + 1;
                RoadTriangleIndex[i + 2] = currentIndex + 2;
            }
            currentIndex++;
        }
        // Clearing before the new vertices are set keeps the old triangle indices from pointing
        // past a shorter vertex array.
        RoadMeshFilter.mesh.Clear();
        RoadMeshFilter.mesh.vertices = vector.ToArray();
        RoadMeshFilter.mesh.triangles = RoadTriangleIndex.ToArray();
    }

    /// <summary>
    /// Builds a point mesh from the first maxPoints vertices, split into submeshes of at most 65535
    /// indices each. Every submesh holds indices 0 to count-1 with currPoint as its base vertex, so
    /// index values stay in the 16-bit range while still reaching later vertices. With 150000
    /// points the count is 150000/65535 = 2, plus 1 for the remainder, giving 3 submeshes of 65535,
    /// 65535 and 18930 points. A maxPoints of 0 leaves no submeshes.
    /// </summary>
    public void DrawPointGroud(Vector3[] Vertices, Vector2[] UV, Color[] Colors, int maxPoints)
    {
        RoadMeshFilter.mesh.Clear();
        RoadMeshFilter.mesh.vertices = Vertices;
        RoadMeshFilter.mesh.uv = UV;
        RoadMeshFilter.mesh.colors = Colors;

        int pointCount = maxPoints;
        RoadMeshFilter.mesh.subMeshCount = pointCount / maxSubmeshPoints +
                                     (pointCount % maxSubmeshPoints > 0 ? 1 : 0);

        int subMeshIndex = 0;
        int currPoint = 0;

        while (pointCount > 0)
        {
            int pointsInSubmesh = maxSubmeshPoints;

            if (pointCount < maxSubmeshPoints)
            {
                pointsInSubmesh = pointCount % maxSubmeshPoints;
            }

            int[] submeshIndices = RoadMeshFilter.mesh.GetIndices(subMeshIndex);

            // A submesh whose index count already matches is left unchanged.
            if (submeshIndices == null || submeshIndices.Length != pointsInSubmesh)
            {
                int[] pointIndices = new int[pointsInSubmesh];
                for (int i = 0; i < pointsInSubmesh; i++)
                {
                    pointIndices[i] = i;
                }
                RoadMeshFilter.mesh.SetIndices(pointIndices,MeshTopology.Points,
                                               subMeshIndex, false, currPoint);
            }

            currPoint += pointsInSubmesh;
            pointCount -= pointsInSubmesh;
            subMeshIndex++;
        }

        // Passing false keeps the mesh readable, so its data can still be read from script
        // afterwards.
        RoadMeshFilter.mesh.UploadMeshData(false);
    }

    /// <summary>
    /// Draws the road as line strips of 100 points each, reusing existing LineRenderer children in
    /// order and instantiating the prefab only when there are too few. SplitCount uses integer
    /// division, so with 250 points two lines cover points 0–199, and the last 50 are converted but
    /// not drawn. Children beyond SplitCount stay hidden from the first loop.
    /// </summary>
    public void DrawRoadLine(Vector3[] Vertices, Color[] Colors, int maxPoints)
    {
        //先隐藏所有线，然后依次创建/显示，最后再隐藏剩余的
        for(int i = 0; i < RoadLinesParent.childCount; i++)
        {
            RoadLinesParent.GetChild(i).gameObject.SetActive(false);
        }

        int SplitCount = (int)(maxPoints / 100);
        LineRenderer lr = null;
        Vector3[] convertVertices = new Vector3[maxPoints];
        float time = 0;

        //单独点
        for (int i = 0; i < maxPoints; i++)
        {
            // Rotates each point a quarter turn about z, mapping (x, y, z) to (-y, x, z); for
            // example (1, 2, 3) becomes (-2, 1, 3).
            convertVertices[i] = new Vector3(-Vertices[i].y, Vertices[i].x, Vertices[i].z);
        }

        //每段100个点
        for (int i = 0; i < SplitCount; i++)
        {
            if (i < RoadLinesParent.childCount)
            {
                lr = RoadLinesParent.GetChild(i).GetComponent<LineRenderer>();
                RoadLinesParent.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                lr = Instantiate(RoadLinePrefab, RoadLinesParent).GetComponent<LineRenderer>();
            }
            
            int StartIndex = i * 100;

            //颜色
            Gradient gradient = new Gradient();
            GradientColorKey[] gradientColorKey = new GradientColorKey[3];
            GradientAlphaKey[] gradientAlphaKey = new GradientAlphaKey[3];
            Color color1 = Color.black;
            Color color2 = Color.black;

            // The gradient holds three keys: the first point's color at 0, then the first color
            // again at the fraction of the first point whose scaled color differs, and that new
            // color at 1, with alpha falling to 0. If points 0–40 are red and 41–99 blue, the keys
            // land at 0, 0.41 and 1.
            for (int j = 0; j < 100; j++)
            {
                if (j == 0)
                {
                    color1 = Colors[StartIndex] * HDR;
                    gradientColorKey[0] = new GradientColorKey(color1, 0f);
                    gradientAlphaKey[0] = new GradientAlphaKey(1f, 0f);
                    lr.startWidth = 0.2f;
                }
                else
                {
                    if (color1 != Colors[StartIndex + j] * HDR && color2 == Color.black)
                    {
                        color2 = Colors[StartIndex + j] * HDR;
                        time = j / 100f;
                        gradientColorKey[1] = new GradientColorKey(color1, time);
                        gradientAlphaKey[1] = new GradientAlphaKey(1f, time);
                        gradientColorKey[2] = new GradientColorKey(color2, 1f);
                        gradientAlphaKey[2] = new GradientAlphaKey(0f, 1f);
                        gradient.colorKeys = gradientColorKey;
                        gradient.alphaKeys = gradientAlphaKey;
                        lr.colorGradient = gradient;
                    }
                    // When all 100 scaled colors match, the line stays one opaque color.
                    if (j == 99 && color2 == Color.black)
                    {
                        gradientColorKey[1] = new GradientColorKey(color1, 0.5f);
                        gradientAlphaKey[1] = new GradientAlphaKey(1f, 0.5f);
                        gradientColorKey[2] = new GradientColorKey(color1, 1f);
                        gradientAlphaKey[2] = new GradientAlphaKey(1f, 1f);
                        gradient.colorKeys = gradientColorKey;
                        gradient.alphaKeys = gradientAlphaKey;
                        lr.colorGradient = gradient;
                    }
                }
                lr.SetPosition(j, convertVertices[StartIndex + j]);
            }
        }
    }
}
