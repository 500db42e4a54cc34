/*
 * Re-orients the point-cloud root this component sits on by adding a per-axis Euler offset to the
 * rotation its transform had at Awake. The offset lives in DeltaRotation and is edited through
 * three sliders and three text fields that mirror each other. Each applied change is written to
 * the transform and copied as a quaternion into MeshesManager.Instance.localRotation. Index 0
 * selects the unrotated original. Indices 1 to 3 select three custom offsets, kept in fields and
 * as "x/y/z" strings in SysConfig, which a coroutine reads back one second after Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Michsky.UI.Shift;
using DG.Tweening;
using TMPro;

public class PointsRotater : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static PointsRotater Instance;
    //点云根节点
    [HideInInspector] public Transform PointCloudPool;
    //坐标系输入框
    public TMP_InputField RotateXValue;
    public TMP_InputField RotateYValue;
    public TMP_InputField RotateZValue;
    //坐标系滑动条
    public SliderManager RotateXSlider;
    public SliderManager RotateYSlider;
    public SliderManager RotateZSlider;
    //原始旋转角
    private Vector3 OriginRotation = Vector3.zero;
    //旋转增量角
    private Vector3 DeltaRotation = Vector3.zero;
    //坐标系CG
    private CanvasGroup RotateXCanvasGroup;
    private CanvasGroup RotateYCanvasGroup;
    private CanvasGroup RotateZCanvasGroup;
    //自定义坐标系数据
    private Vector3 Custom0 = Vector3.zero;
    private Vector3 Custom1 = Vector3.zero;
    private Vector3 Custom2 = Vector3.zero;
    //当前采用的坐标系
    private int CoordinateIndex = 0;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // The starting rotation is read here, before any offset is applied, so each later rotation
        // is OriginRotation plus an offset rather than an accumulation.
        PointCloudPool = transform;
        //获取坐标系变化的源旋转角
        OriginRotation = PointCloudPool.localEulerAngles;
        //获取坐标系滑动条的CG
        RotateXCanvasGroup = RotateXSlider.transform.parent.GetComponent<CanvasGroup>();
        RotateYCanvasGroup = RotateYSlider.transform.parent.GetComponent<CanvasGroup>();
        RotateZCanvasGroup = RotateZSlider.transform.parent.GetComponent<CanvasGroup>();
    }
    private void Start()
    {
        //初始化坐标系UI组件
        StartCoroutine(InitializeUI());
    }
    //手动调节坐标系方向
    public void RotateBase(SliderManager SM)
    {
        // Dispatches on the slider's GameObject name, which must be exactly RotateXSlider,
        // RotateYSlider or RotateZSlider; any other name changes no axis but still reapplies the
        // offset. Unlike the text-field overload, this one does not save.
        float value = SM.mainSlider.value;
        switch (SM.name)
        {
            case "RotateXSlider":
                DeltaRotation = new Vector3(value, DeltaRotation.y, DeltaRotation.z);
                RotateXValue.text = value.ToString();
                break;
            case "RotateYSlider":
                DeltaRotation = new Vector3(DeltaRotation.x, value, DeltaRotation.z);
                RotateYValue.text = value.ToString();
                break;
            case "RotateZSlider":
                DeltaRotation = new Vector3(DeltaRotation.x, DeltaRotation.y, value);
                RotateZValue.text = value.ToString();
                break;
        }
        RotateBase(DeltaRotation);
    }
    //保存坐标系配置文件
    public void SaveCoordinate()
    {
        switch (CoordinateIndex)
        {
            case 1:
                // Slot index 1 is stored in Custom0, 2 in Custom1 and 3 in Custom2, in the "x/y/z"
                // form that InitializeUI splits on '/'. With index 0 no slot is written, but
                // RewriteConfig still runs.
                SysConfig.Instance.Custom0 = DeltaRotation.x.ToString() + "/" + DeltaRotation.y.ToString() + "/" + DeltaRotation.z.ToString();
                Custom0 = DeltaRotation;
                Debug.Log("Finish Save Coordinate Data Custom" + (CoordinateIndex).ToString() + SysConfig.Instance.Custom0);
                break;
            case 2:
                SysConfig.Instance.Custom1 = DeltaRotation.x.ToString() + "/" + DeltaRotation.y.ToString() + "/" + DeltaRotation.z.ToString();
                Custom1 = DeltaRotation;
                Debug.Log("Finish Save Coordinate Data Custom" + (CoordinateIndex).ToString() + SysConfig.Instance.Custom1);
                break;
            case 3:
                SysConfig.Instance.Custom2 = DeltaRotation.x.ToString() + "/" + DeltaRotation.y.ToString() + "/" + DeltaRotation.z.ToString();
                Custom2 = DeltaRotation;
                Debug.Log("Finish Save Coordinate Data Custom" + (CoordinateIndex).ToString() + SysConfig.Instance.Custom2);
                break;
        }
        SysConfig.Instance.RewriteConfig();
    }
    //输入框手动调节坐标系
    public void RotateBase(TMP_InputField IF)
    {
        // Unparsable text only logs; the offset, the sliders and the saved slots stay untouched.
        if (float.TryParse(IF.text, out float value))
        {
            // 确保数值在-180到180之间
            value = Mathf.Clamp(value, -180f, 180f);
            // The value is clamped first, so typing 270 applies and saves 180, while the field
            // keeps the typed text.
            switch (IF.name)
            {
                case "RotateXValue":
                    DeltaRotation = new Vector3(value, DeltaRotation.y, DeltaRotation.z);
                    RotateXSlider.mainSlider.value = value;
                    break;
                case "RotateYValue":
                    DeltaRotation = new Vector3(DeltaRotation.x, value, DeltaRotation.z);
                    RotateYSlider.mainSlider.value = value;
                    break;
                case "RotateZValue":
                    DeltaRotation = new Vector3(DeltaRotation.x, DeltaRotation.y, value);
                    RotateZSlider.mainSlider.value = value;
                    break;
            }
            RotateBase(DeltaRotation);
            // Text edits are saved straight away into the slot of the current CoordinateIndex.
            SaveCoordinate();
        }
        else
        {
            Debug.Log("Invalid rotation value.");
        }
    }
    private void RotateBase(Vector3 Delta)
    {
        // The offset is added to the Awake rotation, not to the current one, so repeated calls
        // with the same Delta give the same result, and Vector3.zero restores the original
        // orientation.
        PointCloudPool.localEulerAngles = OriginRotation + Delta;
        //自动矫正全局静态变量
        MeshesManager.Instance.localRotation = Quaternion.Euler(PointCloudPool.localEulerAngles);
        Debug.Log("localRotation --> " + MeshesManager.Instance);
    }
    /// <summary>
    /// Same as the overload above but uses the stored DeltaRotation; SwitchCoordinate calls it
    /// after loading a custom slot.
    /// </summary>
    private void RotateBase()
    {
        PointCloudPool.localEulerAngles = OriginRotation + DeltaRotation;
        MeshesManager.Instance.localRotation = Quaternion.Euler(PointCloudPool.localEulerAngles);
        Debug.Log("localRotation --> " + MeshesManager.Instance);
    }
    //更换配置
    public void SwitchCoordinate(int index)
    {
        // The choice is stored in SysConfig's Coordinate entry as a string and saved before
        // anything else changes.
        CoordinateIndex = index;
        //保存配置文件
        SysConfig.Instance.Coordinate = CoordinateIndex.ToString();
        SysConfig.Instance.RewriteConfig();
        //配置文件点亮处理
        RotateXCanvasGroup.DOFade(index > 0 ? 1 : 0.5f, 0.3f);
        RotateYCanvasGroup.DOFade(index > 0 ? 1 : 0.5f, 0.3f);
        RotateZCanvasGroup.DOFade(index > 0 ? 1 : 0.5f, 0.3f);
        RotateXCanvasGroup.blocksRaycasts = index > 0 ? true : false;
        RotateYCanvasGroup.blocksRaycasts = index > 0 ? true : false;
        RotateZCanvasGroup.blocksRaycasts = index > 0 ? true : false;
        // Index 0 leaves DeltaRotation at its old value, yet the sliders and fields show 0 and a
        // zero offset is applied. An index above 3 also keeps the old offset but is treated as
        // custom.
        switch (index)
        {
            case 1: DeltaRotation = Custom0; break;
            case 2: DeltaRotation = Custom1; break;
            case 3: DeltaRotation = Custom2; break;
        }
        RotateXSlider.mainSlider.value = index > 0 ? DeltaRotation.x : 0;
        RotateYSlider.mainSlider.value = index > 0 ? DeltaRotation.y : 0;
        RotateZSlider.mainSlider.value = index > 0 ? DeltaRotation.z : 0;
        RotateXValue.text = index > 0 ? DeltaRotation.x.ToString() : "0";
        RotateYValue.text = index > 0 ? DeltaRotation.y.ToString() : "0";
        RotateZValue.text = index > 0 ? DeltaRotation.z.ToString() : "0";
        //是自定义坐标系
        if (index > 0)
        {
            RotateBase();
        }
        //是原始坐标系
        else
        {
            RotateBase(Vector3.zero);
        }
    }
    //协程初始化坐标系数据
    private IEnumerator InitializeUI()
    {
        // Waits one second, then splits each non-empty slot string on '/' and parses its first
        // three parts as x, y and z. Fewer than three parts, or a part that float.Parse rejects,
        // throws and ends the coroutine, leaving that slot and any later ones at zero.
        yield return new WaitForSeconds(1f);
        List<string> Datas = new List<string>();
        float x = 0;
        float y = 0;
        float z = 0;
        if (!string.IsNullOrEmpty(SysConfig.Instance.Custom0))
        {
            Datas = SysConfig.Instance.Custom0.Split('/').ToList();
            x = float.Parse(Datas[0]);
            y = float.Parse(Datas[1]);
            z = float.Parse(Datas[2]);
            Custom0 = new Vector3(x, y, z);
            Datas.Clear();
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.Custom1))
        {
            Datas = SysConfig.Instance.Custom1.Split('/').ToList();
            x = float.Parse(Datas[0]);
            y = float.Parse(Datas[1]);
            z = float.Parse(Datas[2]);
            Custom1 = new Vector3(x, y, z);
            Datas.Clear();
        }
        if (!string.IsNullOrEmpty(SysConfig.Instance.Custom2))
        {
            Datas = SysConfig.Instance.Custom2.Split('/').ToList();
            x = float.Parse(Datas[0]);
            y = float.Parse(Datas[1]);
            z = float.Parse(Datas[2]);
            Custom2 = new Vector3(x, y, z);
            Datas.Clear();
        }
    }
}
