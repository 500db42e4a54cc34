using System;
using System.Collections.Generic;
using BestHTTP.Examples.Websockets;
using RTEditor;
using TMPro;
using UnityEngine;

/// <summary>
/// Scene singleton for the electronic fences (E-Fences) of the web platform. WebConnection hands
/// over the fences it receives (ReceivedEFInfo, then GenerateEFByNet) and this builds one
/// ElectronicFenceSystem per fence. Global's RTEditor handlers move the points, choose
/// CurrentEditingEFS and, at the end of a drag, call UpdateDataInWebConnection, which writes the
/// fences back into WebConnection's EF records for sending. Fence i here is record i there.
/// </summary>
public class ElectronicFenceGenerator : MonoBehaviour
{
    public static ElectronicFenceGenerator Instance;

    /// <summary>
    /// The last fence list received from the web platform; WebConnection's _EFInfo is the same
    /// list object, so UpdateDataInWebConnection edits it in place.
    /// </summary>
    [HideInInspector]
    public List<WebConnection.EFInfo> ReceivedEFInfo = new List<WebConnection.EFInfo>();
    /// <summary>
    /// The fences in the scene, in the order of their EF records.
    /// </summary>
    [HideInInspector]
    public List<ElectronicFenceSystem> ElectronicFenceSystem = new List<ElectronicFenceSystem>();
    [NonSerialized]
    public ElectronicFenceSystem CurrentEditingEFS;
    [HideInInspector]
    public int CurrentEditingEFSIndex = -1;
    /// <summary>
    /// True while a gizmo drag moves fence points (set by Global). A fence list received
    /// meanwhile is built once the drag ends.
    /// </summary>
    [HideInInspector]
    public bool NowMovingPointsOrShape;

    /// <summary>
    /// Shows the name of the fence being edited; a new name typed in (end edit) renames it.
    /// </summary>
    public TMP_InputField UI_ReNameElectronicFence;
    public TextMeshProUGUI TipsText;
    public float WallHeight = 2f;
    public float WallThickness = 0.05f;

    private Transform FencesRoot;
    private bool GeneratePending;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        FencesRoot = new GameObject("ElectronicFences").transform;
        FencesRoot.SetParent(transform, false);
    }

    void Start()
    {
        UI_ReNameElectronicFence.onEndEdit.AddListener(ReNameElectronicFence);
    }

    void Update()
    {
        if (GeneratePending && !NowMovingPointsOrShape)
        {
            GeneratePending = false;
            GenerateEFByNet();
        }
    }

    /// <summary>
    /// Replaces all fences with the ones in ReceivedEFInfo. Each record's points are put in
    /// EFPIndex order first, so point j of a fence is _EFPInfo[j] of its record. During a drag the
    /// rebuild waits for the drag to end.
    /// </summary>
    public void GenerateEFByNet()
    {
        if (NowMovingPointsOrShape)
        {
            GeneratePending = true;
            return;
        }

        ClearAllEF();
        for (int i = 0; i < ReceivedEFInfo.Count; i++)
        {
            WebConnection.EFInfo info = ReceivedEFInfo[i];
            info._EFPInfo.Sort((a, b) => a.EFPIndex.CompareTo(b.EFPIndex));
            List<Vector3> positions = new List<Vector3>();
            for (int j = 0; j < info._EFPInfo.Count; j++)
            {
                positions.Add(new Vector3(info._EFPInfo[j].EFPPX, info._EFPInfo[j].EFPPY, info._EFPInfo[j].EFPPZ));
            }

            GameObject fence = new GameObject();
            fence.transform.SetParent(FencesRoot, false);
            ElectronicFenceSystem efs = fence.AddComponent<ElectronicFenceSystem>();
            efs.Build("ElectronicFence_" + i, info.EFName, info.EFID, positions, WallHeight, WallThickness);
            ElectronicFenceSystem.Add(efs);
        }

        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                TipsUpdate("已从网页平台生成电子围栏: " + ElectronicFenceSystem.Count + " 个");
                break;
            case MultiLanguage.PresetLanguage.English:
                TipsUpdate("E-Fences generated from the web platform: " + ElectronicFenceSystem.Count);
                break;
        }
    }

    /// <summary>
    /// Removes every fence, and drops fence points from the gizmo selection so nothing moves the
    /// removed objects.
    /// </summary>
    private void ClearAllEF()
    {
        ResetAllEFState();
        foreach (GameObject selected in EditorObjectSelection.Instance.SelectedGameObjects)
        {
            if (selected != null && selected.tag == global::ElectronicFenceSystem.PointTag)
            {
                EditorObjectSelection.Instance.ClearSelection();
                break;
            }
        }
        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            Destroy(ElectronicFenceSystem[i].gameObject);
        }
        ElectronicFenceSystem.Clear();
    }

    public void UpdatePointTextAndInfoPosition()
    {
        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            ElectronicFenceSystem[i].UpdatePointTextAndInfoPosition();
        }
    }

    /// <summary>
    /// Writes every fence's shown name, EFID and point positions into WebConnection's EF
    /// records (record i for fence i, point j for point j), removes records and points the scene
    /// no longer has, and sets EFChanged when anything differs from what was recorded, so the
    /// next frame sends the fences.
    /// </summary>
    public void UpdateDataInWebConnection()
    {
        WebConnection web = WebConnection.Instance;
        bool changed = false;

        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            ElectronicFenceSystem efs = ElectronicFenceSystem[i];
            string name = efs.ElectronicFenceInfo.text;
            WebConnection.EFInfo record = web._EFInfo.Count > i ? web._EFInfo[i] : null;
            if (record == null || record.EFName != name || record.EFID != efs.ElectronicFenceID)
            {
                changed = true;
            }

            for (int j = 0; j < efs.Points.Count; j++)
            {
                Vector3 p = efs.Points[j].transform.position;
                if (record == null || record._EFPInfo.Count <= j
                    || record._EFPInfo[j].EFPPX != web.Round(p.x, 2)
                    || record._EFPInfo[j].EFPPY != web.Round(p.y, 2)
                    || record._EFPInfo[j].EFPPZ != web.Round(p.z, 2))
                {
                    changed = true;
                }
                web.EFInfoCheckAndRecord(i, name, j, p.x, p.y, p.z, efs.ElectronicFenceID);
            }

            while (web._EFInfo.Count > i && web._EFInfo[i]._EFPInfo.Count > efs.Points.Count)
            {
                web.DeleteEFPInfo(i, web._EFInfo[i]._EFPInfo.Count - 1);
                changed = true;
            }
        }

        for (int i = web._EFInfo.Count - 1; i >= ElectronicFenceSystem.Count; i--)
        {
            web.DeleteEFInfo(i);
            changed = true;
        }

        if (changed)
        {
            web.EFChanged = true;
        }
    }

    /// <summary>
    /// Takes every fence out of the editing state; Global then marks the newly chosen one with
    /// UpdateCurrentEditingEFSIndex.
    /// </summary>
    public void ResetAllEFState()
    {
        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            ElectronicFenceSystem[i].SetEditing(false);
        }
        CurrentEditingEFS = null;
        CurrentEditingEFSIndex = -1;
    }

    /// <summary>
    /// Finds CurrentEditingEFS's position (its EF record index) and marks it as being edited.
    /// </summary>
    public void UpdateCurrentEditingEFSIndex()
    {
        CurrentEditingEFSIndex = ElectronicFenceSystem.IndexOf(CurrentEditingEFS);
        if (CurrentEditingEFS != null)
        {
            CurrentEditingEFS.SetEditing(true);
        }
    }

    public void TipsUpdate(string Tips)
    {
        TipsText.text = Tips;
        Debug.Log("E-Fence: " + Tips);
    }

    /// <summary>
    /// Puts the edited fence's name back in the rename field and repeats the matching tip in the
    /// current language; MultiLanguage calls it after a language switch.
    /// </summary>
    public void ReNameTextCheck()
    {
        bool editing = CurrentEditingEFS != null;
        UI_ReNameElectronicFence.text = editing ? CurrentEditingEFS.ElectronicFenceInfo.text : "";
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                TipsText.text = editing ? "当前编辑的电子围栏为:" + CurrentEditingEFS.ElectronicFenceName : "请先选择要编辑的电子围栏";
                break;
            case MultiLanguage.PresetLanguage.English:
                TipsText.text = editing ? "Editing E-Fence:" + CurrentEditingEFS.ElectronicFenceName : "Select an E-Fence to edit first";
                break;
        }
    }

    /// <summary>
    /// Renames the fence being edited to NewName (its shown name, EFName in the record) and marks
    /// the fences for sending. Without a fence being edited, or with a blank name, nothing is
    /// renamed: a tip says why and the field shows the current name again.
    /// </summary>
    public void ReNameElectronicFence(string NewName)
    {
        bool chinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;
        if (CurrentEditingEFS == null)
        {
            UI_ReNameElectronicFence.text = "";
            TipsUpdate(chinese ? "请先选择要编辑的电子围栏" : "Select an E-Fence to edit first");
            return;
        }
        if (string.IsNullOrWhiteSpace(NewName))
        {
            UI_ReNameElectronicFence.text = CurrentEditingEFS.ElectronicFenceInfo.text;
            TipsUpdate(chinese ? "电子围栏名称不能为空" : "E-Fence name can't be empty");
            return;
        }
        if (NewName == CurrentEditingEFS.ElectronicFenceInfo.text)
        {
            return;
        }

        CurrentEditingEFS.ElectronicFenceInfo.text = NewName;
        WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, NewName);
        TipsUpdate((chinese ? "电子围栏已重命名为:" : "E-Fence renamed to:") + NewName);
    }
}
