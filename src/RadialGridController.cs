/*
 * Drives a radial distance grid made of concentric circle children under GirdRoot, each with a
 * distance label, from UI selectors, sliders and switches. Start gathers the circles and their
 * labels into two parallel lists. The first Update restores saved settings into the controls and
 * replays their events, so whatever listeners are wired to them apply the values. Each Change
 * handler applies a value live to the transform, material, line widths or labels. The matching
 * EndDrag handler, or the Change handler itself for selectors and toggles, stores the value in
 * SysConfig as strings when standalone, or in PlayerPrefs otherwise. An editor context-menu
 * command builds or refreshes the circle children by distance.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.Shift;

public class RadialGridController : MonoBehaviour
{
    /// <summary>
    /// Parallel lists: Circles[i] and CirclesText[i] come from the same GirdRoot child, the text
    /// being on that child's first child; ListCheck fills them once.
    /// </summary>
    List<LineRenderer_Circle> Circles = new List<LineRenderer_Circle>();
    List<TextMeshPro> CirclesText = new List<TextMeshPro>();

    public Material GridMaterial;

    public HorizontalSelector GridSpace;
    public HorizontalSelector GridLimit;
    public SliderManager GridFloat;
    public SliderManager GridAlpha;
    public SliderManager GridSize;
    public SliderManager GridTextSize;
    public SliderManager GridVRotation;
    public SliderManager GridHRotation;

    public SwitchManager EnableGrid;
    public SwitchManager GridTextAbove;

    /// <summary>
    /// Parent of the circle children, whose names are a distance followed by "m", the form
    /// ControlGridVisibility and AddOrUpdateNewGrid rely on.
    /// </summary>
    public Transform GirdRoot;

    /// <summary>
    /// Defaults agree: 500 / 25 gives the 20 in CircleCounts. CircleSpace is a divisor in
    /// CalculateCircleCounts and ControlGridVisibility, so zero throws there.
    /// </summary>
    int CircleSpace = 25;
    int CircleUpperLimit = 500;
    int CircleCounts = 20;

    public float CircleWidth = .1f;

    /// <summary>
    /// One-shot guard so InitialConfiguration runs only on the first Update, after the Start calls
    /// of objects present at load, including ListCheck.
    /// </summary>
    bool Test;

    /// <summary>
    /// Cached so the text-size and text-position handlers share one offset formula without reading
    /// each other's controls.
    /// </summary>
    private float TextSize;
    bool TextUp;

    void Start()
    {
        ListCheck();
    }

    void Update()
    {
        if (!Test)
        {
            InitialConfiguration();
            Test = true;
        }
    }


    /// <summary>
    /// Restores the grid controls from storage. Standalone reads SysConfig strings: selector
    /// indices as ints, sliders as floats, switches as "1" for on. Otherwise it reads PlayerPrefs
    /// with defaults of 1 for alpha and 0 for everything else. Assigning a Slider's value raises
    /// its onValueChanged when the value changes, so slider listeners may run during this step.
    /// </summary>
    public void InitialConfiguration()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            GridSpace.index = GridSpace.defaultIndex = int.Parse(SysConfig.Instance.GridSpace);
            GridLimit.index = GridLimit.defaultIndex = int.Parse(SysConfig.Instance.GridLimit);
            GridFloat.mainSlider.value = float.Parse(SysConfig.Instance.GridFloat);
            GridAlpha.mainSlider.value = float.Parse(SysConfig.Instance.GridAlpha);
            GridSize.mainSlider.value = float.Parse(SysConfig.Instance.GridSize);
            // TextSize is set directly too, because the text handlers depend on it and the slider
            // event only fires when the value actually changes.
            TextSize = GridTextSize.mainSlider.value = float.Parse(SysConfig.Instance.GridTextSize);
            GridVRotation.mainSlider.value = float.Parse(SysConfig.Instance.GridVRotation);
            GridHRotation.mainSlider.value = float.Parse(SysConfig.Instance.GridHRotation);
            EnableGrid.isOn = SysConfig.Instance.EnableGrid == "1";
            GridTextAbove.isOn = SysConfig.Instance.GridTextAbove == "1";
        }
        else
        {
            GridSpace.index = GridSpace.defaultIndex = PlayerPrefs.GetInt("GridSpace", 0);
            GridLimit.index = GridLimit.defaultIndex = PlayerPrefs.GetInt("GridLimit", 0);
            GridFloat.mainSlider.value = PlayerPrefs.GetFloat("GridFloat", 0);
            GridAlpha.mainSlider.value = PlayerPrefs.GetFloat("GridAlpha", 1);
            GridSize.mainSlider.value = PlayerPrefs.GetFloat("GridSize", 0);
            TextSize = GridTextSize.mainSlider.value = PlayerPrefs.GetFloat("GridTextSize", 0);
            GridVRotation.mainSlider.value = PlayerPrefs.GetFloat("GridVRotation", 0);
            GridHRotation.mainSlider.value = PlayerPrefs.GetFloat("GridHRotation", 0);
            EnableGrid.isOn = PlayerPrefs.GetInt("EnableGrid", 0) == 1;
            GridTextAbove.isOn = PlayerPrefs.GetInt("GridTextAbove", 0) == 1;
        }

        // Invoking the On or Off events replays the restored state to their listeners whether or
        // not isOn changed.
        if (EnableGrid.isOn)
            EnableGrid.OnEvents.Invoke();
        else
            EnableGrid.OffEvents.Invoke();

        if (GridTextAbove.isOn)
            GridTextAbove.OnEvents.Invoke();
        else
            GridTextAbove.OffEvents.Invoke();

        // UpdateUI refreshes the selector display. Firing the selected item's onValueChanged then
        // passes the restored choice to its listeners. An index outside itemList throws here.
        GridSpace.UpdateUI();
        GridLimit.UpdateUI();
        GridSpace.itemList[GridSpace.index].onValueChanged.Invoke();
        GridLimit.itemList[GridLimit.index].onValueChanged.Invoke();
    }

    /// <summary>
    /// Shows or hides this object's first child. Standalone rewrites the config file only when the
    /// stored "1"/"0" differs. PlayerPrefs gets the child's activeSelf, which is the value just
    /// set.
    /// </summary>
    public void ChangeEnableGrid(Toggle toggle)
    {
        transform.GetChild(0).gameObject.SetActive(toggle.isOn);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.EnableGrid !=(toggle.isOn?"1":"0"))
            {
                SysConfig.Instance.EnableGrid = toggle.isOn ? "1" : "0";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetInt("EnableGrid",transform.GetChild(0).gameObject.activeSelf?1:0);

    }

    /// <summary>
    /// Same as the Toggle overload, for a plain bool.
    /// </summary>
    void ChangeEnableGrid(bool Switch)
    {
        transform.GetChild(0).gameObject.SetActive(Switch);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.EnableGrid != (Switch ? "1" : "0"))
            {
                SysConfig.Instance.EnableGrid = Switch ? "1" : "0";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetInt("EnableGrid", Switch ? 1 : 0);

    }

    /// <summary>
    /// Applies the spacing through ControlGridVisibility with the current limit. It stores
    /// GridSpace.index rather than Space, because InitialConfiguration restores the selector index.
    /// </summary>
    public void ChangeCircleSpace(int Space) 
    {
        CircleSpace = Space;
        ControlGridVisibility(CircleUpperLimit, CircleSpace);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridSpace != GridSpace.index.ToString())
            {
                SysConfig.Instance.GridSpace = GridSpace.index.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetInt("GridSpace", GridSpace.index);

    }

    /// <summary>
    /// Counterpart of ChangeCircleSpace for the upper limit, storing GridLimit.index.
    /// </summary>
    public void ChangeCircleUpperLimit(int UpperLimit) 
    {
        CircleUpperLimit = UpperLimit;
        ControlGridVisibility(CircleUpperLimit, CircleSpace);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridLimit != GridLimit.index.ToString())
            {
                SysConfig.Instance.GridLimit = GridLimit.index.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetInt("GridLimit", GridLimit.index);

    }

    /// <summary>
    /// Live handler: sets the grid's world y to the slider value and keeps x and z.
    /// </summary>
    public void ChangeGridFloat(Slider GridFloatSlider) 
    {
        Vector3 temp = transform.position;
        transform.position = new Vector3(temp.x, GridFloatSlider.value, temp.z);
    }

    public void EndDrag_ChangeGridFloat(Slider GridFloatSlider) 
    {
        // Snaps small offsets to zero: 0.6 or -0.9 becomes 0 and is stored as "0.00", while 1.0
        // stays. The assignment also raises the slider's onValueChanged.
        if (Mathf.Abs(GridFloatSlider.value) < 1f)
            GridFloatSlider.value = 0f;
        if (SysConfig.Instance.IsStandalone)
        {
            // Values are compared and stored as two-decimal strings, so moving from 2.001 to 2.004
            // still reads "2.00" and skips the rewrite.
            if (SysConfig.Instance.GridFloat != GridFloatSlider.value.ToString("F2"))
            {
                SysConfig.Instance.GridFloat = GridFloatSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetFloat("GridFloat", GridFloatSlider.value);
    }

    /// <summary>
    /// Builds white with the slider's alpha and sets it on GridMaterial's _Color and on each label,
    /// so renderers sharing the material fade together with their labels.
    /// </summary>
    public void ChangeGridAlpha(Slider GridAlphaSlider) 
    {
        Color TempColor = new Color(1, 1, 1, GridAlphaSlider.value);
        GridMaterial.SetColor("_Color", TempColor);
        for (int i = 0; i < CirclesText.Count; i++)
        {
            CirclesText[i].color = TempColor;
        }
    }

    /// <summary>
    /// Persists alpha on release. Unlike the float and rotation handlers, there is no snapping.
    /// </summary>
    public void EndDrag_ChangeGridAlpha(Slider GridAlphaSlider)
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridAlpha != GridAlphaSlider.value.ToString("F2"))
            {
                SysConfig.Instance.GridAlpha = GridAlphaSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetFloat("GridAlpha", GridAlphaSlider.value);
    }

    /// <summary>
    /// Uses the slider value as both start and end width of each circle's line.
    /// </summary>
    public void ChangeGridSize(Slider GridSizeSlider) 
    {
        for (int i = 0; i < Circles.Count; i++)
        {
            Circles[i].line.startWidth = Circles[i].line.endWidth = GridSizeSlider.value;
        }
    }

    /// <summary>
    /// Persists the width on release in the same two-decimal form.
    /// </summary>
    public void EndDrag_ChangeGridSize(Slider GridSizeSlider) 
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridSize != GridSizeSlider.value.ToString("F2"))
            {
                SysConfig.Instance.GridSize = GridSizeSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetFloat("GridSize", GridSizeSlider.value);
    }

    /// <summary>
    /// Float variant of the Slider handler below.
    /// </summary>
    void ChangeGridTextSize(float GridTextSizeSlider) 
    {
        TextSize = GridTextSizeSlider;
        for (int i = 0; i < CirclesText.Count; i++)
        {
            // Offset is (TextSize*10+3)/2 and scale is (TextSize*10+1)/2. TextSize 0.5 gives
            // offset 4 and scale 3; TextSize 0 gives 1.5 and 0.5. The sign puts the label above or
            // below its ring, and z keeps the distance.
            CirclesText[i].transform.localPosition = new Vector3(0, (TextUp ? 1 : -1) * ((TextSize * 10 + 3) / 2), CirclesText[i].transform.localPosition.z);
            CirclesText[i].rectTransform.localScale = Vector3.one * ((TextSize * 10 + 1) / 2);
        }
    }

    void EndDrag_ChangeGridTextSize(float GridTextSizeSlider)
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridTextSize != GridTextSizeSlider.ToString("F2"))
            {
                SysConfig.Instance.GridTextSize = GridTextSizeSlider.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetFloat("GridTextSize", GridTextSizeSlider);
    }

    public void ChangeGridTextSize(Slider GridTextSizeSlider)
    {
        TextSize = GridTextSizeSlider.value;
        for (int i = 0; i < CirclesText.Count; i++)
        {
            // Same formula as the float overload, so both must change together.
            CirclesText[i].transform.localPosition = new Vector3(0, (TextUp ? 1 : -1) * ((TextSize * 10 + 3) / 2), CirclesText[i].transform.localPosition.z);
            CirclesText[i].rectTransform.localScale = Vector3.one * ((TextSize * 10 + 1) / 2);
        }
    }

    public void EndDrag_ChangeGridTextSize(Slider GridTextSizeSlider)
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridTextSize != GridTextSizeSlider.value.ToString("F2"))
            {
                SysConfig.Instance.GridTextSize = GridTextSizeSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetFloat("GridTextSize", GridTextSizeSlider.value);
    }

    /// <summary>
    /// Tilts the grid: local x rotation becomes the negated slider value, with y and z kept.
    /// </summary>
    public void ChangeGridSlope(Slider GridSlopeSlider) 
    {
        Debug.Log("Slope Change " + GridSlopeSlider.value.ToString());
        Vector3 temp = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(-GridSlopeSlider.value, temp.y, temp.z);
    }

    public void EndDrag_ChangeGridSlope(Slider GridRotationSlider)
    {
        // Tilts under 1 degree either way snap to zero before being stored as GridVRotation.
        if (Mathf.Abs(GridRotationSlider.value) < 1f)
            GridRotationSlider.value = 0f;
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridVRotation != GridRotationSlider.value.ToString("F2"))
            {
                SysConfig.Instance.GridVRotation = GridRotationSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetFloat("GridVRotation", GridRotationSlider.value);
    }

    /// <summary>
    /// Turns the grid about its local y axis to the slider value.
    /// </summary>
    public void ChangeGridRotation(Slider GridRotationSlider) 
    {
        Debug.Log("Rotation Change " + GridRotationSlider.value.ToString());
        Vector3 temp = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(temp.x, GridRotationSlider.value, temp.z);
    }

    public void EndDrag_ChangeGridRotation(Slider GridHRotationSlider) 
    {
        // Same snapping and persistence as the slope, stored under GridHRotation.
        if (Mathf.Abs(GridHRotationSlider.value) < 1f)
            GridHRotationSlider.value = 0f;
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridHRotation != GridHRotationSlider.value.ToString("F2"))
            {
                SysConfig.Instance.GridHRotation = GridHRotationSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetFloat("GridHRotation", GridHRotationSlider.value);
    }

    /// <summary>
    /// Moves each label above or below its ring using the text-size offset formula and the cached
    /// TextSize, without touching scale.
    /// </summary>
    public void ChangeGridTextPosition(Toggle toggle) 
    {
        TextUp = toggle.isOn;
        for (int i = 0; i < CirclesText.Count; i++)
        {
            CirclesText[i].transform.localPosition = new Vector3(0, (TextUp?1:-1) * ((TextSize*10+3)/2), CirclesText[i].transform.localPosition.z);
        }

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridTextAbove != (toggle.isOn ? "1" : "0"))
            {
                SysConfig.Instance.GridTextAbove = toggle.isOn ? "1" : "0";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetInt("GridTextAbove", toggle.isOn?1:0);
    }

    /// <summary>
    /// Bool overload; it stores TextUp rather than a toggle's state.
    /// </summary>
    public void ChangeGridTextPosition(bool Ison)
    {
        TextUp = Ison;
        for (int i = 0; i < CirclesText.Count; i++)
        {
            CirclesText[i].transform.localPosition = new Vector3(0, (TextUp ? 1 : -1) * ((TextSize * 10 + 3) / 2), CirclesText[i].transform.localPosition.z);
        }

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.GridTextAbove != (TextUp ? "1" : "0"))
            {
                SysConfig.Instance.GridTextAbove = TextUp ? "1" : "0";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
            PlayerPrefs.SetInt("GridTextAbove", TextUp?1:0);
    }

    /// <summary>
    /// 根据圆圈间距与上限 计算所需显示的圆圈数量
    /// </summary>
    void CalculateCircleCounts() 
    {
        // Integer division: limit 500 and space 25 give 20, so circles 0–19 show with radii 25, 50
        // … 500 and the rest hide. Limit 110 and space 25 give 4, with radii 25 to 100.
        CircleCounts = CircleUpperLimit / CircleSpace;
        for (int i = 0; i < Circles.Count; i++)
        {
            if (i < CircleCounts)
            {
                Circles[i].gameObject.SetActive(true);
                RedrawCircle(Circles[i], CircleSpace * (i + 1));
            }
            else 
            {
                Circles[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Strips every "m" from each child's name and parses the rest. A child shows when the result
    /// is a multiple of interval and no greater than upperLimit; children whose names don't parse
    /// stay as they are. With interval 25 and limit 100, "0m" and "50m" show while "60m" and "125m"
    /// hide.
    /// </summary>
    public void ControlGridVisibility(int upperLimit, int interval)
    {
        foreach (Transform child in GirdRoot)
        {
            int distance;
            if (int.TryParse(child.name.Replace("m",""), out distance))
            {
                if (distance % interval == 0 && distance <= upperLimit)
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }

    //重绘圆圈
    void RedrawCircle(LineRenderer_Circle circle,int Radius) 
    {
        // Sets both radii, regenerates the line points, then moves the label to world z equal to
        // the radius and writes text such as "75m".
        circle.xradius = circle.zradius = Radius;
        circle.CreatePoints();

        Vector3 temp = circle.transform.GetChild(0).position;
        circle.transform.GetChild(0).position = new Vector3(temp.x, temp.y, Radius);
        circle.transform.GetChild(0).GetComponent<TextMeshPro>().text = Radius.ToString() + "m";
    }

    //检查引用
    void ListCheck()
    {
        // Runs only while the lists are empty, so repeated calls add no duplicates. Every child
        // needs a LineRenderer_Circle, plus a TextMeshPro on its first child.
        if (Circles.Count == 0)
        {
            for (int i = 0; i < GirdRoot.childCount; i++)
            {
                Circles.Add(GirdRoot.GetChild(i).GetComponent<LineRenderer_Circle>());
                CirclesText.Add(Circles[i].transform.GetChild(0).GetComponent<TextMeshPro>());
            }
        }
    }

    /// <summary>
    /// 添加新的格子样式 优化现有样式表现
    /// </summary>
    [ContextMenu("AddOrUpdateNewGrid")]
    public void AddOrUpdateNewGrid()
    {
        // 定义要生成的格子数量
        for (int i = 0; i <= 1000; i++)
        {
            // 只保留10的倍数和以25结尾的倍数
            if (i % 10 == 0 || i % 25 == 0)
            {
                // Names run 0m, 10m, 20m, 25m, 30m … 1000m: 101 multiples of 10 plus 20 odd
                // multiples of 25, 121 in all.
                string childName = i.ToString() + "m";
                // 检查是否已存在同名格子
                Transform existingChild = GirdRoot.Find(childName);

                // Find only checks direct children, so an existing circle is reused by exact name.
                // Otherwise the current first child is cloned as the template, and which child is
                // first shifts as processed children move to the end.
                if (existingChild != null)
                {
                    // 如果已存在，更新现有格子
                    UpdateGridChild(existingChild, i);
                }
                else
                {
                    // 如果不存在，创建新格子
                    Transform clone = Instantiate(GirdRoot.GetChild(0), GirdRoot);
                    clone.name = childName;
                    UpdateGridChild(clone, i);
                }
            }
        }
    }

    /// <summary>
    /// Sets both radii, puts the label at local z equal to the distance and sets its text to the
    /// child's name. Moving each processed child last leaves those circles at the end in ascending
    /// distance once the loop finishes.
    /// </summary>
    private void UpdateGridChild(Transform child, int targetDistance)
    {
        // 修改 LineRenderer_Circle 组件
        child.GetComponent<LineRenderer_Circle>().xradius = targetDistance;
        child.GetComponent<LineRenderer_Circle>().zradius = targetDistance;


        // 修改子物体的Z轴坐标
        Vector3 currentPosition = child.GetChild(0).localPosition;
        child.GetChild(0).localPosition = new Vector3(currentPosition.x, currentPosition.y, targetDistance);

        // text
        child.GetChild(0).GetComponent<TextMeshPro>().text = child.name;

        // 使克隆体放到最后一位
        child.SetAsLastSibling();

    }

}
