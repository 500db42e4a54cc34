// The saved scene's content for local data playback (LocalDataController, LocalDataPlayer): the file
// list entry prefab with the children PointCloudFileDetials finds by name, the Apollo channel
// dropdowns with the item the code copies (its selection wired to the channel change), the list's
// name and marker/format filters, the play speed and its label, and the player's frame slider in whole frames.
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Shift = Michsky.UI.Shift;

static class SceneLocal
{
    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        LocalDataController ldc = b.Get<LocalDataController>();
        lordalio.LocalDataPlayer ldp = b.Get<lordalio.LocalDataPlayer>();
        if (ldc == null || ldp == null) return;

        // The prefab of a file list entry (an asset, so kept inactive): name, path, note, format,
        // frame count and the marker star under "Content".
        GameObject entry = b.Named("PointCloudFileButton", ldc.transform);
        foreach (string n in new[] { "PCName", "PCPath", "PCFormat", "PCTotalFrames" }) b.Widget<TextMeshProUGUI>(n, entry.transform);
        b.Widget<TMP_InputField>("PCNote", entry.transform);
        b.Widget<Shift.FavoriteButton>("Star", b.Named("Content", entry.transform).transform);
        entry.SetActive(false);
        ldc.PointCloudFileButtonPrefab = entry;

        // Apollo_InitializeUI copies item 0 of each dropdown; choosing an item changes the channel.
        ldc.PCDropDown = b.Widget<CustomDropdown>("PCDropDown", ldc.transform);
        ldc.BBDropDown = b.Widget<CustomDropdown>("BBDropDown", ldc.transform);
        var pc = new CustomDropdown.Item();
        pc.OnItemSelection.AddListener(ldc.Apollo_ChangePointCloud);
        ldc.PCDropDown.dropdownItems.Add(pc);
        var bb = new CustomDropdown.Item();
        bb.OnItemSelection.AddListener(ldc.Apollo_ChangeBBox);
        ldc.BBDropDown.dropdownItems.Add(bb);

        // The list's filters: the name field and the switches, found by the code under parents of
        // these names; each is wired to its filter handler, passing itself.
        TMP_InputField search = b.Widget<TMP_InputField>("FileNameSearch", ldc.transform);
        search.onValueChanged.AddListener(_ => ldc.FileList_Filter_NameSearch(search));
        foreach (string n in new[] { "Free Slots", "Only Favorite", "PCD", "BELTARIX_PC", "BELTARIX_PC_XYZ", "CSV", "PCAP", "BAG" })
        {
            Shift.SwitchManager sm = b.Widget<Shift.SwitchManager>("Filter" + n.Replace(" ", ""), b.Named(n, ldc.transform).transform);
            UnityEngine.Events.UnityAction filter = n.Contains(" ") ? () => ldc.FileList_Filter_Marker(sm) : () => ldc.FileList_Filter_Formats(sm);
            sm.OnEvents.AddListener(filter);
            sm.OffEvents.AddListener(filter);
        }

        // Playback starts at the speed its label shows.
        ldc.PlaySpeed = 1;
        ldc.Tip_PlaySpeed = b.Widget<TextMeshProUGUI>("Tip_PlaySpeed", ldc.transform);
        ldc.Tip_PlaySpeed.text = "1.00X";

        // The progress slider counts whole frames.
        ldp.Slider_DataPlayer = b.Widget<Shift.SliderManager>("Slider_DataPlayer", ldp.transform);
        ldp.Slider_DataPlayer.mainSlider = b.Widget<Slider>("Slider", ldp.Slider_DataPlayer.transform);
        ldp.Slider_DataPlayer.mainSlider.wholeNumbers = true;
    }
}
