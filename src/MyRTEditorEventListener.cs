/*
 * Receives RTEditor object events for its GameObject and keeps a private flag that says whether
 * the object is selected; selection is always allowed and gizmo changes are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using RTEditor;

public class MyRTEditorEventListener : MonoBehaviour, IRTEditorEventListener
{
    private Text txt;
    private Vector3 pos;
    private bool Selected;

    void Start()
    {
        // Expects a first child that has its own first child holding a Text; the reference is
        // cached once.
        txt = transform.GetChild(0).GetChild(0).GetComponent<Text>();
    }
    void Update()
    {

    }
    public void OnAlteredByTransformGizmo(Gizmo gizmo)
    {

    }
    public bool OnCanBeSelected(ObjectSelectEventArgs selectEventArgs)
    {
        return true;
    }
    public void OnDeselected(ObjectDeselectEventArgs deselectEventArgs)
    {
        Selected = false;
    }
    public void OnSelected(ObjectSelectEventArgs selectEventArgs)
    {
        Selected = true;
    }
}
