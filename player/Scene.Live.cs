// The saved scene's content for live data: the LiDAR panel's dropdowns, ROI fields and
// sliders, record and CURL widgets (with the events the designers wired to LidarController), the
// DataMonitor's AI panel, the saved-source row template LiveDataController copies, and the name
// "WebSockets" that MouseRViz finds ws_script by.
using System;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CustomDropdown = Michsky.UI.ModernUIPack.CustomDropdown;

static class SceneLive
{
    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        b.Get<ws_script>().gameObject.name = "WebSockets";
        LidarScene(b, b.Get<LidarController>());
        MonitorScene(b, b.Get<DataMonitor>());
        LiveListScene(b, b.Get<LiveDataController>());
    }

    static void LidarScene(SceneBuilder b, LidarController lc)
    {
        Transform t = lc.transform;
        lc.WorkModeDropdown = Dropdown(b, "WorkMode", t, new[] { "None", "Sleep", "Standby", "Normal", "ShortRange", "Calibration", "Protection", "Quiet" }, lc.SendWorkMode);
        lc.ReflectanceDropdown = Dropdown(b, "Reflectance", t, new[] { "None", "Intensity", "Reflectivity" }, lc.SendReflectance);
        lc.ReturnModeDropdown = Dropdown(b, "ReturnMode", t, new[] { "None", "Single", "Strongest", "Strongest & Furthest" }, lc.SendReturnMode);

        // ROI: the angle fields send on end of edit; a slider follows its drag (DragHAngleSlider) and
        // sends when let go (its end-drag event: EndDragROI).
        lc.H_Angle_IPF = b.Field("H_Angle", t, f => lc.SendROI(true));
        lc.V_Angle_IPF = b.Field("V_Angle", t, f => lc.SendROI(false));
        lc.H_Angle_Slider = b.Slider("H_AngleSlider", t, -60, 60, false, s => lc.DragHAngleSlider(true));
        lc.V_Angle_Slider = b.Slider("V_AngleSlider", t, -25, 25, false, s => lc.DragVAngleSlider(true));

        // Record: save path, the two format lists (device capture, local record), unit and file name.
        lc.FilePathDropdown = Dropdown(b, "FilePath", t, new[] { "Desktop", "StreamingAssets", "Application", "Custom" }, lc.SetSavePath);
        string[] formats = { "pcd", "pcd_binary", "beltarix_pc", "beltarix_pc_xyz", "beltarix_raw", "beltarix_raw_raw", "png", "bag", "csv", "yaml" };
        lc.FileFormatDropdown = Dropdown(b, "SaveFormat", t, formats, lc.SetRecordingFormat);
        lc.SaveFormatDropdown = lc.FileFormatDropdown.gameObject;
        int[] sdkFormats = { 2, 3, 10 };
        lc.SDKSaveFormatDropdown = Dropdown(b, "SDKSaveFormat", t, new[] { "beltarix_pc", "beltarix_pc_xyz", "pcap" }, k => lc.SetRecordingFormat(sdkFormats[k])).gameObject;
        lc.SDKSaveFormatDropdown.SetActive(false);
        lc.RecordUnitIPF = b.Field("RecordUnit", t, f => lc.SetRecordingUnit(f));
        lc.RecordUnitIPF.textComponent = b.Widget<TextMeshProUGUI>("Text", lc.RecordUnitIPF.transform);
        lc.RecordUnitIPF.text = "1";
        lc.FileNameIPF = b.Field("FileName", t, f => lc.SetFileName(f));

        // CURL: each parameter field sits in its own row, which the tool switch shows or hides.
        lc.SourceLiDARIP = b.Field("SourceLiDARIP", t, null);
        lc.SourceLiDARPort = b.Field("SourceLiDARPort", t, null);
        lc.Parameter = b.Field("Parameter", b.Named("ParameterRow", t).transform, null);
        lc.ParameterTips = b.Field("ParameterTips", b.Named("ParameterTipsRow", t).transform, null);
        lc.LiDARCURLDropDown = Dropdown(b, "LiDARCURL", t, Enum.GetNames(typeof(LidarController.CURL)), k => lc.UI_ChangeTool());
        lc.LiDARCURLDropDown.selectedItemIndex = (int)LidarController.CURL.get_usage;
        lc.FirmwareUpgrade = b.Widget<ModalWindowManager>("FirmwareUpgrade", t);
        lc.FirmwareUpgrade.titleText = "Firmware upgrade";
    }

    static void MonitorScene(SceneBuilder b, DataMonitor dm)
    {
        // The AI panel: its first child is the content ExpendPanel resizes; the selector picks the box type counted.
        dm.AIDataStatistics = b.Widget<FriendsPanelManager>("AIDataStatistics", dm.transform);
        b.Widget<CanvasGroup>("Content", dm.AIDataStatistics.transform);
        dm.AITypeSelector = b.Widget<HorizontalSelector>("AITypeSelector", dm.transform);
        for (int i = 0; i <= 10; i++)
        {
            var item = new HorizontalSelector.Item { itemTitle = "Type " + i };
            item.onValueChanged.AddListener(() => dm.SwitchCurrentAIType(dm.AITypeSelector));
            dm.AITypeSelector.itemList.Add(item);
        }
    }

    /// <summary>The row template LiveDataController copies for each saved source (inactive, as the template in the scene is).</summary>
    static void LiveListScene(SceneBuilder b, LiveDataController ld)
    {
        GameObject row = b.Named("LiveDataButton", ld.transform);
        foreach (string n in new[] { "LiveDataIP", "LiveDataPort", "LiveDataNote" }) b.Widget<TMP_InputField>(n, row.transform);
        Transform stability = b.Named("LiveDataStability", row.transform).transform;
        b.Widget<Image>("Icon", stability);
        b.Named("Checking", stability);
        b.Widget<FavoriteButton>("Marker", b.Named("Content", row.transform).transform);
        row.SetActive(false);
        ld.LiveDataButtonPrefab = row;
        // The stability icon's colours, from not reachable (0) to very stable (3).
        ld.Color0 = Color.red;
        ld.Color1 = new Color(1f, 0.5f, 0f);
        ld.Color2 = Color.yellow;
        ld.Color3 = Color.green;
        ld.LiveDataListParent = b.Named("LiveDataList", ld.transform).transform;
        ld.LiveDataAddButton = b.Named("AddButton", ld.LiveDataListParent).transform;
    }

    static CustomDropdown Dropdown(SceneBuilder b, string name, Transform parent, string[] items, Action<int> chosen)
    {
        CustomDropdown d = b.Widget<CustomDropdown>(name, parent);
        for (int i = 0; i < items.Length; i++)
        {
            int k = i;
            var item = new CustomDropdown.Item { itemName = items[i] };
            item.OnItemSelection.AddListener(() => chosen(k));
            d.dropdownItems.Add(item);
        }
        return d;
    }
}
