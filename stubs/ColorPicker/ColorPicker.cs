// Stand-in for the colour and gradient picker asset (global namespace): ColorPicker.Create and
// GradientPicker.Create open the scene's picker on a value with the caller's callbacks. The picker
// holds the value it was opened with and the current one; the host drives a choice through the
// picker's API (ChangeColor / ChangeGradient for a live change, Done or CDone to confirm, Cancel to
// go back to the opening value), which calls the callbacks as the asset's widgets do. Nothing is
// drawn. The asset is not on this machine.
using System;
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    static ColorPicker s_Instance;
    Color m_Original, m_Current;
    Action<Color> m_OnChanged, m_OnSelected;
    bool m_UseAlpha;
    public bool IsOpen { get; private set; }
    public string Message { get; private set; }

    /// <summary>The scene's picker, made on first use if the scene has none.</summary>
    public static ColorPicker Instance => s_Instance != null ? s_Instance : (s_Instance = FindObjectOfType<ColorPicker>(true) ?? new GameObject("ColorPicker").AddComponent<ColorPicker>());
    void Awake() { if (s_Instance == null) s_Instance = this; }

    /// <summary>Opens the picker on original; false while a pick is already open.</summary>
    public static bool Create(Color original, string message, Action<Color> onColorChanged, Action<Color> onColorSelected, bool useAlpha = false)
    {
        ColorPicker p = Instance;
        if (p.IsOpen) return false;
        p.m_Original = p.m_Current = original;
        p.Message = message;
        p.m_OnChanged = onColorChanged;
        p.m_OnSelected = onColorSelected;
        p.m_UseAlpha = useAlpha;
        p.IsOpen = true;
        p.gameObject.SetActive(true);
        return true;
    }

    /// <summary>The user moving the picker to a colour (alpha kept from the opening colour unless useAlpha).</summary>
    public void ChangeColor(Color color)
    {
        if (!IsOpen) return;
        if (!m_UseAlpha) color.a = m_Original.a;
        m_Current = color;
        m_OnChanged?.Invoke(color);
    }
    /// <summary>Confirms the current colour and closes.</summary>
    public void CDone()
    {
        if (!IsOpen) return;
        IsOpen = false;
        gameObject.SetActive(false);
        m_OnSelected?.Invoke(m_Current);
    }
    public static void Done() => Instance.CDone();
    /// <summary>Goes back to the opening colour and closes.</summary>
    public static void Cancel()
    {
        ColorPicker p = Instance;
        if (!p.IsOpen) return;
        p.ChangeColor(p.m_Original);
        p.CDone();
    }
}

public class GradientPicker : MonoBehaviour
{
    static GradientPicker s_Instance;
    Gradient m_Original, m_Current;
    Action<Gradient> m_OnChanged, m_OnSelected;
    public bool IsOpen { get; private set; }
    public string Message { get; private set; }

    public static GradientPicker Instance => s_Instance != null ? s_Instance : (s_Instance = FindObjectOfType<GradientPicker>(true) ?? new GameObject("GradientPicker").AddComponent<GradientPicker>());
    void Awake() { if (s_Instance == null) s_Instance = this; }
    static Gradient Copy(Gradient g) => new Gradient { mode = g.mode, colorKeys = g.colorKeys, alphaKeys = g.alphaKeys };

    /// <summary>Opens the picker on a copy of original; false while a pick is already open.</summary>
    public static bool Create(Gradient original, string message, Action<Gradient> onGradientChanged, Action<Gradient> onGradientSelected)
    {
        GradientPicker p = Instance;
        if (p.IsOpen) return false;
        p.m_Original = Copy(original ?? new Gradient());
        p.m_Current = Copy(p.m_Original);
        p.Message = message;
        p.m_OnChanged = onGradientChanged;
        p.m_OnSelected = onGradientSelected;
        p.IsOpen = true;
        p.gameObject.SetActive(true);
        return true;
    }

    /// <summary>The user editing the gradient's keys.</summary>
    public void ChangeGradient(Gradient gradient)
    {
        if (!IsOpen) return;
        m_Current = Copy(gradient);
        m_OnChanged?.Invoke(m_Current);
    }
    /// <summary>Confirms the current gradient and closes.</summary>
    public static void Done()
    {
        GradientPicker p = Instance;
        if (!p.IsOpen) return;
        p.IsOpen = false;
        p.gameObject.SetActive(false);
        p.m_OnSelected?.Invoke(p.m_Current);
    }
    public static void Cancel()
    {
        GradientPicker p = Instance;
        if (!p.IsOpen) return;
        p.ChangeGradient(p.m_Original);
        Done();
    }
}
