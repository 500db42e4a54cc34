// The widgets the saved scene's parts are made of, shared by the Scene.<Area> files: a slider, an
// input field and a switch, each wired to the handler the inspector names.
using System;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;

static class SceneWidgets
{
    /// <summary>A slider over [min, max]; changed is called when it is dragged.</summary>
    public static SliderManager Slider(this SceneBuilder b, string name, Transform parent, float min, float max, bool whole = false, Action<SliderManager> changed = null)
    {
        SliderManager s = b.Widget<SliderManager>(name, parent);
        s.mainSlider = b.Widget<UnityEngine.UI.Slider>("Slider", s.transform);
        s.mainSlider.minValue = min;
        s.mainSlider.maxValue = max;
        s.mainSlider.wholeNumbers = whole;
        if (changed != null) s.mainSlider.onValueChanged.AddListener(v => changed(s));
        return s;
    }

    /// <summary>An input field; endEdit is called when the user ends an edit.</summary>
    public static TMP_InputField Field(this SceneBuilder b, string name, Transform parent, Action<TMP_InputField> endEdit = null)
    {
        TMP_InputField f = b.Widget<TMP_InputField>(name, parent);
        if (endEdit != null) f.onEndEdit.AddListener(s => endEdit(f));
        return f;
    }

    /// <summary>A switch; switched is called with its new state.</summary>
    public static SwitchManager Switch(this SceneBuilder b, string name, Transform parent, Action<bool> switched = null)
    {
        SwitchManager s = b.Widget<SwitchManager>(name, parent);
        if (switched != null)
        {
            s.OnEvents.AddListener(() => switched(true));
            s.OffEvents.AddListener(() => switched(false));
        }
        return s;
    }
}
