// The saved scene's content for the format converter (LocalDataConverterUIController, LocalDataConvertor):
// the target format selector with the seven formats in the order ChangeTargetFileTypeShow indexes them,
// the same widget LocalDataController reads the choice from (HorizontalSelector_TargetType), each item
// handing its choice on (Convertor_ChangeTargetType); and LocalDataController's window manager
// (WM_LocalData), the LocalData panel's one that SceneMain builds (its "Convertor" window is 1); the
// opened file's name text, one widget for both components.
// Setups run in class-name order, so this one (SceneWindow...) runs after SceneMain.
using System.Reflection;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using WindowManager = Michsky.UI.ModernUIPack.WindowManager;

static class SceneWindowConvertor
{
    /// <summary>The formats of the selector: ascii pcd 0-1, binary pcd 2-3, then xyz, raw and csv.</summary>
    public static readonly string[] TargetTypes = { "pcd_ascii", "pcd_ascii_split", "pcd_binary", "pcd_binary_split", "beltarix_pc_xyz", "beltarix_pc", "csv" };

    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        LocalDataConverterUIController ui = b.Get<LocalDataConverterUIController>();
        LocalDataController ldc = b.Get<LocalDataController>();
        if (ui == null || ldc == null) return;

        HorizontalSelector selector = b.Widget<HorizontalSelector>("TargetConverterTypeSelector", ui.transform);
        selector.label = b.Widget<TextMeshProUGUI>("Text", selector.transform);
        foreach (string t in TargetTypes)
        {
            var item = new HorizontalSelector.Item { itemTitle = t };
            item.onValueChanged.AddListener(() => LocalDataController.Instance.Convertor_ChangeTargetType());
            selector.itemList.Add(item);
        }
        typeof(LocalDataConverterUIController).GetField("targetConverterTypeSelector", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, selector);
        ldc.HorizontalSelector_TargetType = selector;
        // The window's opened-file text, which the converter fills and its guide reads on re-entering.
        ldc.Tip_FileName_Convertor = ui.ConvertorOpenedFileName = b.Widget<TextMeshProUGUI>("OpenedFileName", ui.transform);

        foreach (WindowManager wm in Object.FindObjectsOfType<WindowManager>(true))
            if (wm.windows.Exists(w => w.windowName == "Convertor")) ldc.WM_LocalData = wm;
    }
}
