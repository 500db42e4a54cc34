/*
 * Manages the homepage and main panel sub-canvases: it sets their sorting order from hierarchy
 * position, sets their scaler reference resolution and scale factor, and fades the homepage group.
 * The scale factor is a stored user scale times the current resolution width over 1920, read from
 * ResolutionControl.Instance. That object must therefore exist, with its arrays filled, before
 * either rescale method runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class SubCanvasController : MonoBehaviour
{
    public static SubCanvasController Instance;
    public List<Transform> HomepagePanelSubCanvas;
    public List<CanvasScaler> SubCanvasScaler;
    public CanvasGroup HomepagePanelSubCanvasGroup, MainPanelSubCanvasGroup;

    private float CurrentScale = 1;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    public void ResetAllCanvasOrder()
    {
        for(int x = 0; x < HomepagePanelSubCanvas.Count; x++)
        {
            // Order is sibling index plus one, so the first child gets 1 and each later sibling
            // draws above it.
            HomepagePanelSubCanvas[x].GetComponent<Canvas>().sortingOrder = 1 + (HomepagePanelSubCanvas[x].GetSiblingIndex());
        }
    }
    public void UpdateSubCanvasScaler(Vector2 v2)
    {
        for(int x = 0; x < SubCanvasScaler.Count; x++)
        {
            SubCanvasScaler[x].referenceResolution = v2;
        }
    }
    public void RefreshSubCanvasScaler()
    {
        // Example: a width of 2560 gives 2560 / 1920 = 1.33, and with CurrentScale 0.8 each scaler
        // gets about 1.07.
        float scale = (float)ResolutionControl.Instance.widths[ResolutionControl.Instance.CurrentResolutionIndex]/1920;
        for(int x = 0; x < SubCanvasScaler.Count; x++)
        {
            SubCanvasScaler[x].scaleFactor = CurrentScale * scale;
        }
    }
    public void UpdateSubCanvasScaler(float scale)
    {
        // Kept so that later RefreshSubCanvasScaler calls reuse this user scale.
        CurrentScale = scale;
        float s = (float)ResolutionControl.Instance.widths[ResolutionControl.Instance.CurrentResolutionIndex]/1920;
        for (int x = 0; x < SubCanvasScaler.Count; x++)
        {
            SubCanvasScaler[x].scaleFactor = CurrentScale * s;
        }
    }

    public void SwitchAllHomepagePanelAlpha(bool IsOn)
    {
        // Tweens alpha to 1 or 0 over 0.3 seconds and leaves interactivity unchanged.
        HomepagePanelSubCanvasGroup.DOFade(IsOn ? 1 : 0, 0.3f);
    }
}
