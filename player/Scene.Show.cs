// The saved scene's content for recording, flythroughs and the show scripts: the Recorder's
// VideoCapture and file-name field, PegasusControl's path dropdown, POI slider, scrubber and the tips
// that run along the selected path, ShowCase's children, the banner's field, size slider, colour
// selector and colours, and the small objects the effects and listener scripts sit on. Only names,
// children, ranges and the events the inspector wired; no art.
using System.Collections.Generic;
using Evereal.VideoCapture;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class SceneShow
{
    [SceneSetup]
    static void Setup(SceneBuilder b)
    {
        // The capture component sits beside the Recorder, which fetches it in Awake.
        Recorder rec = b.Get<Recorder>();
        rec.gameObject.AddComponent<VideoCapture>();
        TMP_InputField fileName = b.Widget<TMP_InputField>("VideoFileName", rec.transform);
        fileName.onEndEdit.AddListener(s => rec.UI_SetFileName(fileName));

        // The route dropdown, the POI slider (whole steps) and the scrubber (0..1), each wired to its handler;
        // three tips run along the selected path.
        PegasusControl pc = b.Get<PegasusControl>();
        pc.dropDown = b.Widget<Dropdown>("PathDropdown", pc.transform);
        pc.dropDown.onValueChanged.AddListener(i => pc.ChangeSelectPath());
        pc.slider = b.Widget<Slider>("PoiSlider", pc.transform);
        pc.slider.wholeNumbers = true;
        pc.slider.onValueChanged.AddListener(v => pc.ChangeSelectPoi());
        pc.scrubberSlider = b.Widget<Slider>("ScrubberSlider", pc.transform);
        pc.scrubberSlider.onValueChanged.AddListener(v => pc.ScrubberSliderChange());
        pc.tipGo = b.Named("PathTips", pc.transform).transform;
        pc.tipList = new List<GameObject>();
        for (int i = 0; i < 3; i++) pc.tipList.Add(b.Named("Tip" + i, pc.tipGo));

        // ShowCase shows one of its children at a time; its grandChild field holds a child's child.
        ShowCase show = b.Get<ShowCase>();
        for (int i = 0; i < 3; i++) b.Named("Case" + i, show.transform);
        show.grandChild = b.Named("Detail", show.transform.GetChild(0));

        // The banner's text field, font size slider and colour selector (one colour per entry).
        BannerController banner = b.Get<BannerController>();
        banner.colors = new List<Color> { Color.white, Color.red, Color.green };
        TMP_InputField text = b.Widget<TMP_InputField>("BannerInput", banner.transform);
        text.onEndEdit.AddListener(s => banner.ChangeBannerText(text));
        Slider size = b.Widget<Slider>("BannerSize", banner.transform);
        size.minValue = 10;
        size.maxValue = 100;
        size.onValueChanged.AddListener(v => banner.ChangeBannerSize(size));
        HorizontalSelector color = b.Widget<HorizontalSelector>("BannerColor", banner.transform);
        foreach (string c in new[] { "White", "Red", "Green" })
        {
            var item = new HorizontalSelector.Item { itemTitle = c };
            item.onValueChanged.AddListener(() => banner.ChangeBannerColor(color));
            color.itemList.Add(item);
        }

        // The objects the effect scripts sit on: the dissolve and snow effects need their renderer's material.
        b.Place(typeof(Rotator), "Rotator");
        b.Place(typeof(AlwaysLookAt), "AlwaysLookAt").transform.position = new Vector3(5, 0, 5);
        b.Place(typeof(LOGO_RefelectionProbe), "LOGO_RefelectionProbe");
        foreach (System.Type effect in new[] { typeof(U10PS_DissolveOverTime), typeof(U10PS_SnowOverTime) })
            b.Place(effect, effect.Name).GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        // The editor listener reads the Text of its first grandchild.
        Component listener = b.Place(typeof(MyRTEditorEventListener), "MyRTEditorEventListener");
        b.Widget<Text>("Label", b.Named("Canvas", listener.transform).transform);
    }
}
