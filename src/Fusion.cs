/*
 * Lets the user edit the local position and Euler rotation of four scene objects (ATransform to
 * DTransform) through six text fields, saves their poses to a YAML matrix file and loads them
 * back. Start restores each object from a comma-separated string in SysConfig and subscribes to
 * the file browser. Typed or dragged field edits go through UI_UpdateInputField into the
 * FusionTool child, and ApplyUpdate then copies that pose onto the selected object and rewrites
 * the config. CurrentMatrix picks which of the four objects is edited. CurrentCoordinate decides
 * how the X/Y/Z fields map onto Unity axes, and it is also the frame the saved file is written in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Crosstales.FB;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;

/// <summary>
/// 融合功能管理类
/// </summary>
public class
Fusion : MonoBehaviour
{
    //Matrix Input
    public TMP_InputField PosX;
    public TMP_InputField PosY;
    public TMP_InputField PosZ;
    
    public TMP_InputField RotX;
    public TMP_InputField RotY;
    public TMP_InputField RotZ;

    private Matrix4x4 A4x4;
    private Matrix4x4 B4x4;
    private Matrix4x4 C4x4;
    private Matrix4x4 D4x4;

    public GameObject ATransform;
    public GameObject BTransform;
    public GameObject CTransform;
    public GameObject DTransform;

    /// <summary>
    /// Index 0 to 3 selecting A to D. Other values are not rejected: the getters fall back to A,
    /// while ApplyUpdate and the text refresh do nothing.
    /// </summary>
    private int CurrentMatrix = 0;

    /// <summary>
    /// Child 0 of this object, used as a staging transform. Edits are written here first and then
    /// copied to the selected object by ApplyUpdate.
    /// </summary>
    private GameObject FusionTool;

    //PushDragBar
    private float currentValue = 0;
    /// <summary>
    /// Drag state shared by three methods: OnBeginDrag sets it, Update reads it every frame, and
    /// OnEndDrag clears it.
    /// </summary>
    private bool isDragging = false;
    private TMP_InputField currentIF;

    //FusionUI
    public HorizontalSelector MatrixIndexSelector;

    /// <summary>
    /// Frame that imported matrices are read in. It is set by UI_SwitchLoadCoordinate before the
    /// file browser opens.
    /// </summary>
    private CoordinateSystem LoadCoordinate = CoordinateSystem.Unity;
    /// <summary>
    /// Frame used to show the fields, and also the target frame when saving.
    /// </summary>
    private CoordinateSystem CurrentCoordinate = CoordinateSystem.Unity;

    //Test
    public GameObject TestObj;
    /// <summary>
    /// Matrix set in the inspector and applied to TestObj by test2.
    /// </summary>
    public Matrix4x4 M4;

    /// <summary>
    /// 坐标系定义
    /// </summary>
    public enum CoordinateSystem
    {
        /// <summary>
        /// The numeric order matters: UI_SwitchCoordinate and UI_SwitchLoadCoordinate cast selector
        /// indices straight to this enum, so 0 is Unity, 1 is Seyond and 2 is Vehicle.
        /// </summary>
        Unity,
        Seyond,
        Vehicle
    }

    /// <summary>
    /// 脚本初始化方法，加载并解析 A4x4 和 B4x4 的变换矩阵。
    /// </summary>
    private void Start()
    {
        // Throws if this object has no children, and every later edit depends on this reference.
        FusionTool = transform.GetChild(0).gameObject;

        // The strings are written by ApplyUpdate through TransformToString. An empty string leaves
        // the object at its scene pose.
        if (!string.IsNullOrEmpty(SysConfig.Instance.LiDARATransform))
        {
            StringToTransform(SysConfig.Instance.LiDARATransform, ATransform.transform);
        }

        if (!string.IsNullOrEmpty(SysConfig.Instance.LiDARBTransform))
        {
            StringToTransform(SysConfig.Instance.LiDARBTransform, BTransform.transform);
        }

        if (!string.IsNullOrEmpty(SysConfig.Instance.LiDARCTransform))
        {
            StringToTransform(SysConfig.Instance.LiDARCTransform, CTransform.transform);
        }

        if (!string.IsNullOrEmpty(SysConfig.Instance.LiDARDTransform))
        {
            StringToTransform(SysConfig.Instance.LiDARDTransform, DTransform.transform);
        }


        // The browser event is shared with other file users, so the handler checks
        // LocalDataController.CurrentFileUser before acting.
        FileBrowser.Instance.OnOpenFilesComplete += onOpenFilesComplete; // Called when an action on the file browser was completed successfully
    }

    /// <summary>
    /// 每帧更新方法，处理输入字段的拖动操作。
    /// </summary>
    private void Update()
    {
        // 如果拖动状态为真且输入字段不为空
        if (isDragging && currentIF != null)
        {
            // 使用 Input.GetAxis("Mouse X") 获取鼠标沿 X 轴的移动量
            float deltaValue = Input.GetAxis("Mouse X") * 0.1f;
            // Sensitivity is 0.1 units per unit of mouse axis. For example, a frame with Mouse X =
            // 2 adds 0.2 to the value.
            currentValue += deltaValue;
            // 更新输入字段的文本显示
            currentIF.text = currentValue.ToString("F3");
            // The value is reparsed from the F3 text, so what gets applied is rounded to three
            // decimals, even though currentValue keeps its full precision.
            UI_UpdateInputField(currentIF);
        }
    }

    /// <summary>
    /// 开始拖动：当用户开始拖动输入字段时调用。
    /// </summary>
    /// <param name="IF">用户开始拖动的输入字段。</param>
    public void OnBeginDrag(TMP_InputField IF)
    {
        // 将输入字段的当前值转换为浮点数，并保存为 currentValue
        currentValue = float.Parse(IF.text);
        // 保存当前的输入字段
        currentIF = IF;
        // 设置拖动状态为真
        isDragging = true;
    }

    /// <summary>
    /// Clearing currentIF also stops Update, because Update needs both flags to be set.
    /// </summary>
    public void OnEndDrag()
    {
        isDragging = false;
        currentIF = null;
    }

    /// <summary>
    /// 更新输入字段，用于在编辑界面显示最新数据
    /// </summary>
    /// <param name="IF"></param>
    public void UI_UpdateInputField(TMP_InputField IF)
    {
        // Both vectors start from the selected object's current pose, so the switch below changes
        // only one component.
        var position = GetCurrentTextPosition();
        var rotation = GetCurrentTextRotation();

        // Empty text is reset to "0" and nothing is applied on this call. Non-numeric text makes
        // float.Parse throw.
        if (string.IsNullOrEmpty(IF.text))
        {
            IF.text = "0";
            return;
        }

        float value = float.Parse(IF.text);
        // The switch keys on the GameObject name, so renaming a field in the scene stops it from
        // changing anything. An unknown name still reapplies the unchanged pose and rewrites the
        // config.
        string inputFieldName = IF.name;

        switch (inputFieldName)
        {
            // The mapping is the inverse of UpdateText. In Vehicle, the X field sets Unity z, the
            // Y field sets Unity x negated (entering 1.5 gives position.x = -1.5), and the Z field
            // sets Unity y. In Seyond, X and Y are swapped.
            case "RelativeXPInputField":
                switch (CurrentCoordinate)
                {
                    case CoordinateSystem.Unity:
                        position.x = value;
                        break;
                    case CoordinateSystem.Seyond:
                        position.y = value;
                        break;
                    case CoordinateSystem.Vehicle:
                        position.z = value;
                        break;
                }

                break;
            case "RelativeYPInputField":
                switch (CurrentCoordinate)
                {
                    case CoordinateSystem.Unity:
                        position.y = value;
                        break;
                    case CoordinateSystem.Seyond:
                        position.x = value;
                        break;
                    case CoordinateSystem.Vehicle:
                        position.x = -value;
                        break;
                }

                break;
            case "RelativeZPInputField":
                switch (CurrentCoordinate)
                {
                    case CoordinateSystem.Unity:
                        position.z = value;
                        break;
                    case CoordinateSystem.Seyond:
                        position.z = value;
                        break;
                    case CoordinateSystem.Vehicle:
                        position.y = value;
                        break;
                }

                break;
            case "RelativeXRInputField":
                switch (CurrentCoordinate)
                {
                    case CoordinateSystem.Unity:
                        rotation.x = value;
                        break;
                    case CoordinateSystem.Seyond:
                        rotation.y = value;
                        break;
                    case CoordinateSystem.Vehicle:
                        rotation.z = value;
                        break;
                }

                break;
            case "RelativeYRInputField":
                switch (CurrentCoordinate)
                {
                    case CoordinateSystem.Unity:
                        rotation.y = value;
                        break;
                    case CoordinateSystem.Seyond:
                        rotation.x = value;
                        break;
                    case CoordinateSystem.Vehicle:
                        rotation.x = -value;
                        break;
                }

                break;
            case "RelativeZRInputField":
                switch (CurrentCoordinate)
                {
                    case CoordinateSystem.Unity:
                        rotation.z = value;
                        break;
                    case CoordinateSystem.Seyond:
                        rotation.z = value;
                        break;
                    case CoordinateSystem.Vehicle:
                        rotation.y = value;
                        break;
                }

                break;
        }

        // FusionTool is set first because ApplyUpdate copies from it rather than from these
        // locals.
        FusionTool.transform.localPosition = position;
        FusionTool.transform.localEulerAngles = rotation;
        // Runs on every accepted edit, including every frame of a drag, so the config file is
        // rewritten that often.
        ApplyUpdate();
    }

    /// <summary>
    /// 切换融合工具的目标物体，并更新UI数据
    /// </summary>
    /// <param name="index"></param>
    public void UI_SwitchMatrix(int index)
    {
        // The index is not range-checked. For values outside 0 to 3 the fields are left as they
        // are and FusionTool receives A's pose through the getters' fallback.
        CurrentMatrix = index;
        switch (CurrentMatrix)
        {
            case 0:
                UpdateText(ATransform);
                break;
            case 1:
                UpdateText(BTransform);
                break;
            case 2:
                UpdateText(CTransform);
                break;
            case 3:
                UpdateText(DTransform);
                break;
        }

        // Syncs the staging tool to the newly selected object, so the next edit starts from that
        // object's pose and not the previous one's.
        FusionTool.transform.localPosition = GetCurrentTextPosition();
        FusionTool.transform.localEulerAngles = GetCurrentTextRotation();
    }

    /// <summary>
    /// 切换UI坐标系的显示
    /// </summary>
    /// <param name="index"></param>
    public void UI_SwitchCoordinate(int index)
    {
        // Only the display changes. Object poses stay in Unity space, and the fields are refilled
        // from the selected object using the same mapping as UpdateText.
        CurrentCoordinate = (CoordinateSystem)index;

        var Pos = GetCurrentTextPosition();
        var Rot = GetCurrentTextRotation();

        switch (CurrentCoordinate)
        {
            case CoordinateSystem.Unity:
                // Angles pass through NormalizeAngle, so localEulerAngles values in the 0 to 360
                // range are shown in the -180 to 180 range.
                PosX.text = Pos.x.ToString("F3");
                PosY.text = Pos.y.ToString("F3");
                PosZ.text = Pos.z.ToString("F3");
                RotX.text = NormalizeAngle(Rot.x).ToString("F3");
                RotY.text = NormalizeAngle(Rot.y).ToString("F3");
                RotZ.text = NormalizeAngle(Rot.z).ToString("F3");
                break;
            case CoordinateSystem.Seyond:
                PosX.text = Pos.y.ToString("F3");
                PosY.text = Pos.x.ToString("F3");
                PosZ.text = Pos.z.ToString("F3");
                RotX.text = NormalizeAngle(Rot.y).ToString("F3");
                RotY.text = NormalizeAngle(Rot.x).ToString("F3");
                RotZ.text = NormalizeAngle(Rot.z).ToString("F3");
                break;
            case CoordinateSystem.Vehicle:
                // Example: a Unity position of (1, 2, 3) is shown as X = 3, Y = -1, Z = 2.
                PosX.text = Pos.z.ToString("F3");
                PosY.text = (-Pos.x).ToString("F3");
                PosZ.text = Pos.y.ToString("F3");
                RotX.text = NormalizeAngle(Rot.z).ToString("F3");
                RotY.text = NormalizeAngle(-Rot.x).ToString("F3");
                RotZ.text = NormalizeAngle(Rot.y).ToString("F3");
                break;
        }
    }

    /// <summary>
    /// 切换加载坐标系，并打开矩阵文件选择
    /// </summary>
    /// <param name="index"></param>
    public void UI_SwitchLoadCoordinate(int index)
    {
        // Stores the frame the chosen file will be read in. It is used later in
        // onOpenFilesComplete, because the browser returns asynchronously.
        LoadCoordinate = (CoordinateSystem)index;
        // Incoming UDP data is paused while the browser is open; onOpenFilesComplete resumes it.
        UDPClient.Instance.ifPause = true;
        FileBrowser.Instance.OpenSingleFileAsync("yaml");

        // Marks the pending browser result as belonging to this class. Without it,
        // onOpenFilesComplete ignores the result and UDP stays paused.
        LocalDataController.Instance.CurrentFileUser = LocalDataController.FileUser.LiDARFusionMartix;
    }

    /// <summary>
    /// Use this when switching from code, so the HorizontalSelector shows the same index as
    /// CurrentMatrix.
    /// </summary>
    public void UI_SwitchMatrixUI(int index)
    {
        UI_SwitchMatrix(index);
        MatrixIndexSelector.index = index;
        MatrixIndexSelector.UpdateUI();
    }

    public void UI_LoadMartix()
    {
        Global.Instance.ModalWindowManagerControl(11);
    }

    /// <summary>
    /// 保存融合矩阵
    /// </summary>
    public void UI_SaveMartix()
    {
        // Fixed path, so each save overwrites the previous file.
        string filePath = Path.Combine(Application.streamingAssetsPath, "FusionMartix.yaml");

        Matrix4x4[] Matrixs = new Matrix4x4[4];

        // Each pose is taken in world space and converted from Unity into the current display
        // frame, so the file is written in whatever frame the UI is showing.
        Matrixs[0] = TransformToMatrixWithCoordinateConversion(ATransform, CoordinateSystem.Unity, CurrentCoordinate);
        Matrixs[1] = TransformToMatrixWithCoordinateConversion(BTransform, CoordinateSystem.Unity, CurrentCoordinate);
        Matrixs[2] = TransformToMatrixWithCoordinateConversion(CTransform, CoordinateSystem.Unity, CurrentCoordinate);
        Matrixs[3] = TransformToMatrixWithCoordinateConversion(DTransform, CoordinateSystem.Unity, CurrentCoordinate);

        string[] Strings = new string[4];


        for (int i = 0; i < Matrixs.Length; i++)
        {
            Strings[i] = MatrixToString(Matrixs[i]);
        }

        // The layout is header lines, then pairs of "lidar_0N:" and an indented "transform:" line
        // holding 16 space-separated values. ParseYamlFile reads back exactly those pairs.
        using (StreamWriter writer = new StreamWriter(filePath))
        {
            writer.WriteLine("version: 1.0.0");
            writer.WriteLine("project: Metaview Fusion Martix");
            writer.WriteLine($"date: {DateTime.Now:yyyy-MM-dd}");

            writer.WriteLine($"source_num: 4");

            for (int i = 0; i < Strings.Length; i++)
            {
                // The header names are only markers: ParseYamlFile matches the "lidar_" prefix and
                // keeps file order, not the number.
                writer.WriteLine($"lidar_0{i + 1}:");
                writer.WriteLine($"  transform: {Strings[i]}");
            }
        }

        Global.Instance.Notifications("保存成功", "融合矩阵已保存!", "Save Successful","Fusion matrix has been saved!", true);
        FileBrowser.ShowFile(Path.Combine(Application.streamingAssetsPath, "FusionMartix.yaml")); // Show the given file in the OS
    }

    /// <summary>
    /// 获取到选取的导入融合矩阵
    /// </summary>
    /// <param name="selected"></param>
    /// <param name="singleFile"></param>
    /// <param name="files"></param>
    private void onOpenFilesComplete(bool selected, string singleFile, string[] files)
    {
        // Results meant for other users of the shared browser are ignored here, and UDP is not
        // resumed for them.
        if (LocalDataController.Instance.CurrentFileUser != LocalDataController.FileUser.LiDARFusionMartix)
            return;
        // Resumed before the selected check, so cancelling the browser also lifts the pause.
        UDPClient.Instance.ifPause = false;

        if (!selected)
            return;

        // A malformed transform line throws FormatException from StringToMatrix. A file with no
        // lidar/transform pairs gives an empty list.
        var Matrixs = ParseYamlFile(singleFile);
        if (Matrixs.Count == 0)
        {
            Global.Instance.Notifications("融合矩阵加载", "不是标准的矩阵文件!", "Load Fusion Martix", "Not a standard matrix file!", true);
            return;
        }

        GameObject[] GList = new GameObject[4] { ATransform, BTransform, CTransform, DTransform };
        // Extra matrices after the fourth are ignored. With fewer than four, the remaining objects
        // keep their poses.
        for (int i = 0; i < Matrixs.Count && i < GList.Length; i++)
        {
            // Sets world position, world rotation and local scale after converting from the load
            // frame into Unity.
            MatrixToTransformWithCoordinateConversion(Matrixs[i], GList[i], LoadCoordinate,
                CoordinateSystem.Unity);
        }

        // Only the fields are refreshed here. FusionTool and SysConfig are updated only by a later
        // edit or selection change.
        switch (CurrentMatrix)
        {
            case 0:
                UpdateText(ATransform);
                break;
            case 1:
                UpdateText(BTransform);
                break;
            case 2:
                UpdateText(CTransform);
                break;
            case 3:
                UpdateText(DTransform);
                break;
        }

        Global.Instance.Notifications("融合矩阵加载", "矩阵文件加载完毕", "Load Fusion Martix", "Matrix file load complete", true);
    }

    /// <summary>
    /// 更新变换矩阵数据
    /// </summary>
    private void ApplyUpdate()
    {
        // Only local position and Euler angles are copied. The config string is built from
        // FusionTool, so it holds the same values as the target.
        switch (CurrentMatrix)
        {
            case 0:
                ATransform.transform.localPosition = FusionTool.transform.localPosition;
                ATransform.transform.localEulerAngles = FusionTool.transform.localEulerAngles;
                SysConfig.Instance.LiDARATransform = TransformToString(FusionTool.transform);
                break;
            case 1:
                BTransform.transform.localPosition = FusionTool.transform.localPosition;
                BTransform.transform.localEulerAngles = FusionTool.transform.localEulerAngles;
                SysConfig.Instance.LiDARBTransform = TransformToString(FusionTool.transform);
                break;
            case 2:
                CTransform.transform.localPosition = FusionTool.transform.localPosition;
                CTransform.transform.localEulerAngles = FusionTool.transform.localEulerAngles;
                SysConfig.Instance.LiDARCTransform = TransformToString(FusionTool.transform);
                break;
            case 3:
                DTransform.transform.localPosition = FusionTool.transform.localPosition;
                DTransform.transform.localEulerAngles = FusionTool.transform.localEulerAngles;
                SysConfig.Instance.LiDARDTransform = TransformToString(FusionTool.transform);
                break;
        }

        // Persists the updated config strings so Start can restore them in the next session.
        SysConfig.Instance.RewriteConfig();
    }

    /// <summary>
    /// Returns the selected object's local position, or A's when CurrentMatrix is out of range.
    /// </summary>
    private Vector3 GetCurrentTextPosition()
    {
        switch (CurrentMatrix)
        {
            case 0:
                return ATransform.transform.localPosition;
            case 1:
                return BTransform.transform.localPosition;
            case 2:
                return CTransform.transform.localPosition;
            case 3:
                return DTransform.transform.localPosition;
        }

        return ATransform.transform.localPosition;
    }

    /// <summary>
    /// Returns the selected object's Euler angles in the 0 to 360 range that Unity reports. The
    /// display code normalizes them.
    /// </summary>
    private Vector3 GetCurrentTextRotation()
    {
        switch (CurrentMatrix)
        {
            case 0:
                return ATransform.transform.localEulerAngles;
            case 1:
                return BTransform.transform.localEulerAngles;
            case 2:
                return CTransform.transform.localEulerAngles;
            case 3:
                return DTransform.transform.localEulerAngles;
        }

        return ATransform.transform.localEulerAngles;
    }

    /// <summary>
    /// 更新UI数据
    /// </summary>
    private void UpdateText(GameObject obj)
    {
        // Despite its name, this variable holds the local position, not a matrix.
        var Matrix = obj.transform.localPosition;
        var Rot = obj.transform.localEulerAngles;

        switch (CurrentCoordinate)
        {
            case CoordinateSystem.Unity:
                PosX.text = Matrix.x.ToString("F3");
                PosY.text = Matrix.y.ToString("F3");
                PosZ.text = Matrix.z.ToString("F3");
                RotX.text = NormalizeAngle(Rot.x).ToString("F3");
                RotY.text = NormalizeAngle(Rot.y).ToString("F3");
                RotZ.text = NormalizeAngle(Rot.z).ToString("F3");
                break;
            case CoordinateSystem.Seyond:
                PosX.text = Matrix.y.ToString("F3");
                PosY.text = Matrix.x.ToString("F3");
                PosZ.text = Matrix.z.ToString("F3");
                RotX.text = NormalizeAngle(Rot.y).ToString("F3");
                RotY.text = NormalizeAngle(Rot.x).ToString("F3");
                RotZ.text = NormalizeAngle(Rot.z).ToString("F3");
                break;
            // Vehicle view: X is Unity z, Y is negated Unity x, Z is Unity y. The same rule
            // applies to angles, with -Rot.x normalized after negation.
            case CoordinateSystem.Vehicle:
                PosX.text = Matrix.z.ToString("F3");
                PosY.text = (-Matrix.x).ToString("F3");
                PosZ.text = Matrix.y.ToString("F3");
                RotX.text = NormalizeAngle(Rot.z).ToString("F3");
                RotY.text = NormalizeAngle(-Rot.x).ToString("F3");
                RotZ.text = NormalizeAngle(Rot.y).ToString("F3");
                break;
        }
    }

    /// <summary>
    /// 归一化角度，保证角度处于有效范围内。
    /// </summary>
    /// <param name="angle"></param>
    private float NormalizeAngle(float angle)
    {
        // Maps any angle into the range -180 to 180 (180 itself becomes -180). For example, 350
        // gives 530 % 360 = 170, minus 180 = -10.
        angle = (angle + 180f) % 360f;
        // The C# % operator keeps the sign of the dividend. So -190 gives -10 here, which becomes
        // 350, and the result is 170.
        if (angle < 0) angle += 360f;
        return angle - 180f;
    }

    /// <summary>
    /// 接收一个 Matrix4x4 对象，将其转换为其字符串表示形式。
    /// </summary>
    /// <param name="matrix"></param>
    /// <returns></returns>
    public string MatrixToString(Matrix4x4 matrix)
    {
        // Writes the 16 values in row-major order (m00 to m03 is the first row) using the current
        // culture. The trailing space is removed by the Trim calls in ParseYamlFile before
        // StringToMatrix splits the string.
        return $"{matrix.m00} {matrix.m01} {matrix.m02} {matrix.m03} " +
               $"{matrix.m10} {matrix.m11} {matrix.m12} {matrix.m13} " +
               $"{matrix.m20} {matrix.m21} {matrix.m22} {matrix.m23} " +
               $"{matrix.m30} {matrix.m31} {matrix.m32} {matrix.m33} ";
    }

    /// <summary>
    /// 接收一个 Transform 对象，将其转换为变换矩阵的字符串表示形式
    /// </summary>
    /// <param name="transform"></param>
    /// <returns></returns>
    public string TransformToString(Transform transform)
    {
        // Seven values: local position x, y, z, then the local rotation quaternion x, y, z, w.
        // InvariantCulture keeps the decimal point a dot, so cultures that use commas cannot break
        // the split on ',' in StringToTransform.
        return transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," +
               transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," +
               transform.localPosition.z.ToString(CultureInfo.InvariantCulture) + "," +
               transform.localRotation.x.ToString(CultureInfo.InvariantCulture) + "," +
               transform.localRotation.y.ToString(CultureInfo.InvariantCulture) + "," +
               transform.localRotation.z.ToString(CultureInfo.InvariantCulture) + "," +
               transform.localRotation.w.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 将字符串转换为 Matrix4x4 对象。
    /// </summary>
    /// <param name="matrixString"></param>
    /// <returns></returns>
    public Matrix4x4 StringToMatrix(string matrixString)
    {
        // 分割字符串
        string[] elements = matrixString.Split(' ');

        // 创建一个新的 Matrix4x4 对象
        Matrix4x4 matrix = new Matrix4x4();

        // Needs exactly 16 tokens. A double or trailing space creates an empty token and fails
        // this count.
        if (elements.Length != 16)
        {
            throw new FormatException("Invalid matrix string format.");
        }

        // 解析每个元素
        matrix.m00 = float.Parse(elements[0]);
        // Parses with the current culture, matching how MatrixToString formats its values.
        matrix.m01 = float.Parse(elements[1]);
        matrix.m02 = float.Parse(elements[2]);
        matrix.m03 = float.Parse(elements[3]);
        matrix.m10 = float.Parse(elements[4]);
        matrix.m11 = float.Parse(elements[5]);
        matrix.m12 = float.Parse(elements[6]);
        matrix.m13 = float.Parse(elements[7]);
        matrix.m20 = float.Parse(elements[8]);
        matrix.m21 = float.Parse(elements[9]);
        matrix.m22 = float.Parse(elements[10]);
        matrix.m23 = float.Parse(elements[11]);
        matrix.m30 = float.Parse(elements[12]);
        matrix.m31 = float.Parse(elements[13]);
        matrix.m32 = float.Parse(elements[14]);
        matrix.m33 = float.Parse(elements[15]);

        return matrix;
    }

    /// <summary>
    /// 将一个包含变换矩阵信息的字符串解析为一个 Transform 对象。
    /// </summary>
    /// <param name="transformString"></param>
    /// <param name="transform"></param>
    public void StringToTransform(string transformString, Transform transform)
    {
        // 分割字符串
        string[] elements = transformString.Split(',');

        // Only logs on a wrong count. With fewer than seven parts the indexing below throws, and
        // with more than seven the extras are ignored.
        if (elements.Length != 7)
        {
            Debug.LogError("Invalid transform string format.");
        }

        // 解析位置和旋转
        Vector3 position = new Vector3(float.Parse(elements[0], CultureInfo.InvariantCulture), float.Parse(elements[1], CultureInfo.InvariantCulture), float.Parse(elements[2], CultureInfo.InvariantCulture));
        // The four values are used as quaternion components in x, y, z, w order, mirroring
        // TransformToString.
        Quaternion rotation = new Quaternion(float.Parse(elements[3], CultureInfo.InvariantCulture), float.Parse(elements[4], CultureInfo.InvariantCulture), float.Parse(elements[5], CultureInfo.InvariantCulture),
            float.Parse(elements[6], CultureInfo.InvariantCulture));

        // 设置变换
        transform.localPosition = position;
        transform.localRotation = rotation;
    }

    /// <summary>
    /// 将一个坐标从一种坐标系转换为另一种坐标系。
    /// </summary>
    /// <param name="position"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    public Vector3 ConvertPosition(Vector3 position, CoordinateSystem from, CoordinateSystem to)
    {
        // Converts in two stages, first into Unity and then into the target frame, so every pair
        // of frames shares one rule per frame.
        if (from == to) return position;

        // 先转换到 Unity 坐标系
        Vector3 tempPosition = position;
        switch (from)
        {
            case CoordinateSystem.Seyond:
                // Seyond swaps x and y, so the same swap is used in both directions.
                tempPosition = new Vector3(position.y, position.x, position.z);
                break;
            case CoordinateSystem.Vehicle:
                // Example: Vehicle (1, 2, 3) becomes Unity (-2, 3, 1). The Vehicle branch below
                // turns that back into (1, 2, 3).
                tempPosition = new Vector3(-position.y, position.z, position.x);
                break;
        }

        // 再从 Unity 坐标系转换到目标坐标系
        switch (to)
        {
            case CoordinateSystem.Seyond:
                return new Vector3(tempPosition.y, tempPosition.x, tempPosition.z);
            case CoordinateSystem.Vehicle:
                return new Vector3(tempPosition.z, -tempPosition.x, tempPosition.y);
            default:
                return tempPosition;
        }
    }

    /// <summary>
    /// 将一个旋转（用四元数表示）从一种坐标系转换为另一种坐标系
    /// </summary>
    /// <param name="rotation"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    public Quaternion ConvertRotation(Quaternion rotation, CoordinateSystem from, CoordinateSystem to)
    {
        if (from == to) return rotation;

        // Rotations are converted through Euler angles, using the same axis swaps and sign flips
        // as ConvertPosition. Negated angles may fall below zero, which Quaternion.Euler accepts.
        Vector3 euler = rotation.eulerAngles;

        // 转换到 Unity 坐标系
        Vector3 unityEuler = euler;
        switch (from)
        {
            case CoordinateSystem.Seyond:
                unityEuler = new Vector3(euler.y, euler.x, euler.z);
                break;
            case CoordinateSystem.Vehicle:
                unityEuler = new Vector3(-euler.y, euler.z, euler.x);
                break;
        }

        // 转换到目标坐标系
        switch (to)
        {
            case CoordinateSystem.Seyond:
                return Quaternion.Euler(new Vector3(unityEuler.y, unityEuler.x, unityEuler.z));
            case CoordinateSystem.Vehicle:
                return Quaternion.Euler(new Vector3(unityEuler.z, -unityEuler.x, unityEuler.y));
            default:
                return Quaternion.Euler(unityEuler);
        }
    }

    /// <summary>
    /// 将一个 Transform 组件的坐标和旋转信息转换为一个变换矩阵，并根据指定的坐标系转换规则进行调整
    /// </summary>
    /// <param name="G"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    public Matrix4x4 TransformToMatrixWithCoordinateConversion(GameObject G, CoordinateSystem from,
        CoordinateSystem to)
    {
        Transform transform = G.transform;

        // Position and rotation are taken in world space, while scale is the local scale.
        Vector3 position = transform.position;
        Quaternion rotation = transform.rotation;


        // 转换位置
        Vector3 convertedPosition = ConvertPosition(position, from, to);

        // 转换旋转
        Quaternion convertedRotation = ConvertRotation(rotation, from, to);

        // 创建变换矩阵
        return Matrix4x4.TRS(convertedPosition, convertedRotation, transform.localScale);
    }

    /// <summary>
    /// 将一个变换矩阵解析为 Transform 组件的坐标和旋转信息，并根据不同坐标系之间的转换规则进行调整
    /// </summary>
    /// <param name="matrix"></param>
    /// <param name="target"></param>
    /// <param name="from"></param>
    /// <param name="to"></param>
    public void MatrixToTransformWithCoordinateConversion(Matrix4x4 matrix, GameObject target, CoordinateSystem from,
        CoordinateSystem to)
    {
        // 提取位置和旋转
        Vector3 position = matrix.GetPosition();
        // The scale comes from lossyScale and is written to localScale. Position and rotation are
        // written in world space.
        Vector3 scale = matrix.lossyScale;
        Quaternion rotation = matrix.rotation;

        // 转换位置和旋转
        Vector3 convertedPosition = ConvertPosition(position, from, to);
        Quaternion convertedRotation = ConvertRotation(rotation, from, to);

        // 设置目标对象的Transform
        target.transform.position = convertedPosition;
        target.transform.rotation = convertedRotation;
        target.transform.localScale = scale; // 设置缩放
    }


    /// <summary>
    /// 解析 yaml 文件的方法。文件中包含了 4 个雷达的矩阵信息，通过逐行读取文件，提取出每个雷达的变换矩阵
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public List<Matrix4x4> ParseYamlFile(string filePath)
    {
        // An empty list tells onOpenFilesComplete that the file is not a matrix file.
        List<Matrix4x4> matrices = new List<Matrix4x4>();

        using (StreamReader reader = new StreamReader(filePath))
        {
            string line;

            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();

                // On a "lidar_" line the next line is read at once. If that line is not a
                // transform line, it is consumed and skipped, so a "lidar_" header right after it
                // is never checked.
                if (line.StartsWith("lidar_"))
                {
                    line = reader.ReadLine()?.Trim();
                    if (line != null && line.StartsWith("transform:"))
                    {
                        // Trimming here drops the trailing space that MatrixToString writes, so
                        // the split yields exactly 16 tokens.
                        string matrixString = line.Substring("transform:".Length).Trim();
                        Matrix4x4 matrix = StringToMatrix(matrixString);
                        matrices.Add(matrix);
                    }
                }
            }
        }

        return matrices;
    }

    /// <summary>
    /// Logs the TRS matrix of TestObj's local pose, runnable from the component's context menu.
    /// </summary>
    [ContextMenu("test")]
    public void test()
    {
        var t = TestObj.transform;
        Debug.Log("test Matrix4x4\n" + Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale));
    }

    [ContextMenu("test2")]
    public void test2()
    {
        // Applies the inspector matrix M4 to TestObj's local position and rotation. Scale is left
        // unchanged.
        TestObj.transform.localPosition = M4.GetPosition();
        TestObj.transform.localRotation = M4.rotation;
    }
}
