// The saved scene's content for the tools: the multi-LiDAR fusion panel
// (Fusion, which the scene holds though SceneComponents does not list it), the camera fusion panel
// (CamViewConfig: its camera, image quads, media player and its prefab, fields and sliders), the
// label panel (LabelInfomation: its switches, the font size and ignore-list dropdowns, the label
// prefab) and the slow-motion panel's phantom button. Only names, children, ranges and the events the
// inspector wired; no art.
// Named to run after SceneView, which makes the FusionLiDAR slots the fusion poses are.
using System;
using Michsky.UI.Shift;
using TMPro;
using UMP;
using UnityEngine;
using UnityEngine.UI;
using ButtonManagerBasic = Michsky.UI.ModernUIPack.ButtonManagerBasic;
using DropdownMultiSelect = Michsky.UI.ModernUIPack.DropdownMultiSelect;

static class SceneViewTools
{
    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        FusionScene(b);
        CamViewScene(b);
        LabelScene(b);
        // The phantom-mode button shows its off and on states in its two children.
        GameObject phantom = b.Named("PhantomModeButton", b.Get<SuperSlowMotion>().transform);
        b.Named("Off", phantom.transform);
        b.Named("On", phantom.transform).SetActive(false);
    }

    /// <summary>
    /// The four LiDAR poses are the FusionLiDAR slots the meshes of topics 101-104 hang under; child 0
    /// of the fusion object is the edit proxy. The six fields are named as UI_UpdateInputField
    /// matches them; the A-D selector switches the edited pose.
    /// </summary>
    static void FusionScene(SceneBuilder b)
    {
        Fusion f = (Fusion)b.Place(typeof(Fusion), "Fusion");
        b.Named("FusionTool", f.transform);
        Transform slots = b.Get<PointCloud>().FusionLiDAR;
        f.ATransform = slots.GetChild(0).gameObject;
        f.BTransform = slots.GetChild(1).gameObject;
        f.CTransform = slots.GetChild(2).gameObject;
        f.DTransform = slots.GetChild(3).gameObject;
        f.PosX = b.Field("RelativeXPInputField", f.transform, f.UI_UpdateInputField);
        f.PosY = b.Field("RelativeYPInputField", f.transform, f.UI_UpdateInputField);
        f.PosZ = b.Field("RelativeZPInputField", f.transform, f.UI_UpdateInputField);
        f.RotX = b.Field("RelativeXRInputField", f.transform, f.UI_UpdateInputField);
        f.RotY = b.Field("RelativeYRInputField", f.transform, f.UI_UpdateInputField);
        f.RotZ = b.Field("RelativeZRInputField", f.transform, f.UI_UpdateInputField);
        f.MatrixIndexSelector = b.Widget<HorizontalSelector>("MatrixIndexSelector", f.transform);
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            var item = new HorizontalSelector.Item { itemTitle = "LiDAR " + "ABCD"[i] };
            item.onValueChanged.AddListener(() => f.UI_SwitchMatrix(index));
            f.MatrixIndexSelector.itemList.Add(item);
        }
    }

    /// <summary>
    /// The camera the fusion projects through (also GlobalRef's FusionCamera), the camera image and the
    /// undistorted image quads, the media player drawing into the camera image and the prefab
    /// AddCamDelay makes a new one from, the fields and sliders with their handlers.
    /// </summary>
    static void CamViewScene(SceneBuilder b)
    {
        CamViewConfig cv = b.Get<CamViewConfig>();
        Transform t = cv.transform;
        cv.LiDARCamera = b.Widget<Camera>("LiDARCamera", t);
        GlobalRef gr = b.Get<GlobalRef>();
        if (gr.FusionCamera == null) gr.FusionCamera = cv.LiDARCamera;
        cv.CameraImage = b.Widget<MeshRenderer>("CameraImage", t);
        cv.ImageAfter = b.Widget<MeshRenderer>("ImageAfter", t);
        cv.UMP = b.Widget<UniversalMediaPlayer>("UMP", t);
        cv.UMP.RenderingObjects = new[] { cv.CameraImage.gameObject };
        cv.UMPPrefeb = b.Named("UMPPrefab", t);
        cv.UMPPrefeb.AddComponent<UniversalMediaPlayer>();
        cv.UMPPrefeb.SetActive(false);
        foreach (string n in new[] { "WebCamLinkInputField", "RelativeXPInputField", "RelativeYPInputField", "RelativeZPInputField",
            "RelativeXRInputField", "RelativeYRInputField", "RelativeZRInputField", "PixelWidthInputField", "PixelHeightInputField" })
            typeof(CamViewConfig).GetField(n).SetValue(cv, b.Field(n, t, cv.UI_UpdateInputField));
        cv.CamFOVSlider = b.Slider("CamFOVSlider", t, 10, 170, false, cv.UI_UpdateSlider);
        cv.LiDARFrameRateSlider = b.Slider("LiDARFrameRateSlider", t, 1, 30, true, cv.UI_UpdateSlider);
        cv.FiltrationFlyBackSlider = b.Slider("FiltrationFlyBackSlider", t, 0, 2, true, cv.UI_UpdateSlider);
        cv.DelaySyncSlider = b.Slider("DelaySyncSlider", t, -2, 2, false, cv.UI_UpdateSlider);
        cv.CamFrameSkipSlider = b.Slider("CamFrameSkipSlider", t, 0, 10, true, cv.UI_UpdateSlider);
    }

    /// <summary>
    /// LabelInfo and LabelInfo3D are the first two children (Label_SwitchEnableState hides them); the
    /// switch groups hold their switch below them; the font size dropdown is the settings panel's
    /// (GlobalRef's), the ignore list has a switch for each of the 16 words. A label is a button whose
    /// children 2 and 3 are its 2D anchor and the line's 3D end.
    /// </summary>
    static void LabelScene(SceneBuilder b)
    {
        LabelInfomation l = b.Get<LabelInfomation>();
        Transform t = l.transform;
        l.LabelInfo = b.Named("LabelInfo", t).transform;
        l.LabelInfo3D = b.Named("LabelInfo3D", t).transform;
        l.AlwaysLink = b.Named("AlwaysLink", t);
        b.Switch("Switch", l.AlwaysLink.transform, l.Label_SwitchLinkAlwaysActive);
        l.TextDirection = b.Named("TextDirection", t);
        b.Switch("Switch", l.TextDirection.transform, on => Global.Instance.Label_ChangeTextDirection(on));
        l.EnableLabel = b.Named("EnableLabel", t);
        b.Switch("Switch", l.EnableLabel.transform, l.Label_SwitchEnableState);
        l.LabelMode = b.Switch("LabelMode", t, l.Label_ChangeLabelType);
        l.LabelInfoCamera = b.Named("LabelInfoCamera", t);
        l.LabelInfoCamera.AddComponent<Camera>();
        GlobalRef gr = b.Get<GlobalRef>();
        if (gr.FontSizeDropdown == null) gr.FontSizeDropdown = b.Widget<Michsky.UI.ModernUIPack.CustomDropdown>("FontSizeDropdown", t);
        l.FontSizeDropdown = gr.FontSizeDropdown;
        foreach (var item in l.FontSizeDropdown.dropdownItems) item.OnItemSelection.AddListener(() => l.ChangeFontSize(l.FontSizeDropdown));
        l.InfoFilterGameobject = b.Widget<DropdownMultiSelect>("InfoFilter", t);
        for (int i = 0; i < 16; i++)
        {
            int type = i;
            var item = new DropdownMultiSelect.Item { itemName = "Word " + i };
            item.onValueChanged.AddListener(on => l.ChangeInfoIgnoreState(type));
            l.InfoFilterGameobject.dropdownItems.Add(item);
        }
        GameObject prefabs = b.Named("Prefabs", t);
        prefabs.SetActive(false);
        l.LabelInfoPrefeb = b.Named("LabelInfoButton", prefabs.transform);
        l.LabelInfoPrefeb.AddComponent<ButtonManagerBasic>();
        b.Named("Background", l.LabelInfoPrefeb.transform);
        b.Named("Text", l.LabelInfoPrefeb.transform);
        b.Named("PointIn2D", l.LabelInfoPrefeb.transform);
        b.Widget<LineRenderer>("PointIn3D", l.LabelInfoPrefeb.transform).positionCount = 2;
    }
}
