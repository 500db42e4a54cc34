/*
 * Runs a four-step guided panel for converting a local data file, dimming steps that aren't
 * reached yet and making the current one "breathe" by pulsing its alpha. Tip_FirstStep resets the
 * panel, and Tip_SecondStep reveals the target-type selector and moves on to Tip_ThirdStep by
 * itself after 2.4 seconds. StopTip_ThirdStep shows the processing overlay and the input mask, and
 * Tip_FourthStep hides them and reveals the open-folder button. Only one pulse coroutine is
 * tracked at a time, through the shared routine field and canBreath flag. The source file type
 * decides which target formats the selector offers.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.Shift;
using TMPro;
using DG.Tweening;
using System;
using LitJson;
using lordalio;

public class LocalDataConverterUIController : MonoSingleton<LocalDataConverterUIController>
{
    /// <summary>
    /// Shared stop flag for the pulse loop in Tip_Breath. Setting it false ends whichever loop is
    /// running at its next check. Each new Tip_Breath sets it back to true.
    /// </summary>
    public bool canBreath = true;
    public string selectedTopic = "";
    public string selectedTopic_img = "";

    [SerializeField] private RectTransform firstStep;
    [SerializeField] private RectTransform thirdStep;
    [SerializeField] private RectTransform fourthStep;
    [SerializeField] private RectTransform selectConverterType;
    [SerializeField] private RectTransform beginConverter;
    [SerializeField] private RectTransform openTargetFolder;
    public RectTransform secondStep;

    public CanvasGroup Processing;
    public TextMeshProUGUI ProcessingValue;

    [SerializeField] private HorizontalSelector targetConverterTypeSelector;
    /// <summary>
    /// Copy of the selector's items as configured in the scene, taken before
    /// ChangeTargetFileTypeShow first clears itemList. The fixed indices 0 to 6 used there refer to
    /// this copy's order.
    /// </summary>
    private List<HorizontalSelector.Item> targetItemList;
    [SerializeField] private Image mask;

    public HorizontalSelector bagTopicSelector;
    public HorizontalSelector bagTopicSelector_img;

    public TextMeshProUGUI ConvertorOpenedFileName;

    private void OnEnable()
    {
        // Re-shows the step-three pulse when a file is already opened, the result folder button
        // isn't showing and the mask object isn't active.
        if (!string.IsNullOrEmpty(ConvertorOpenedFileName.text) && !openTargetFolder.gameObject.activeSelf && !mask.gameObject.activeSelf)
        {
            Tip_ThirdStep();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // This copy must exist before ChangeTargetFileTypeShow runs, because that method clears
        // the live list and then rebuilds it from this one.
        targetItemList = new List<HorizontalSelector.Item>(targetConverterTypeSelector.itemList);


        // Later steps call GetComponent<CanvasGroup>() on these panels to fade them, so a
        // CanvasGroup is made sure to exist here.
        firstStep.GetOrAddComponent<CanvasGroup>();
        secondStep.GetOrAddComponent<CanvasGroup>();
        thirdStep.GetOrAddComponent<CanvasGroup>();
        fourthStep.GetOrAddComponent<CanvasGroup>();

        Tip_FirstStep();
        bagTopicSelector.gameObject.SetActive(false);
    }

    //从引导到加载文件的步骤
    public void Tip_FirstStep()
    {
        mask.enabled = false;
        // Steps not reached yet are shown at half opacity.
        secondStep.GetComponent<CanvasGroup>().alpha = 0.5f;
        thirdStep.GetComponent<CanvasGroup>().alpha = 0.5f;
        fourthStep.GetComponent<CanvasGroup>().alpha = 0.5f;
        selectConverterType.gameObject.SetActive(false);
        beginConverter.gameObject.SetActive(false);
        openTargetFolder.gameObject.SetActive(false);
    }
    //至选择目标文件类型的提示
    public void Tip_SecondStep()
    {
        StopTip_Breath(firstStep);
        // Pulses with auto-stop: five 0.6-second cycles, about 3 seconds. The 2.4-second timer
        // below normally cuts this short through Tip_ThirdStep.
        routine = StartCoroutine(Tip_Breath(secondStep, true));
        firstStep.GetComponent<CanvasGroup>().DOFade(1, 0.5f);


        thirdStep.GetComponent<CanvasGroup>().alpha = 0.5f;
        fourthStep.GetComponent<CanvasGroup>().alpha = 0.5f;
        selectConverterType.gameObject.SetActive(true);
        beginConverter.gameObject.SetActive(false);
        openTargetFolder.gameObject.SetActive(false);

        StartCoroutine(AutoIntoT_ip_ThirdStep());
    }
    IEnumerator AutoIntoT_ip_ThirdStep()
    {
        yield return new WaitForSeconds(2.4f);
        // Stopping the step-two pulse is done inside Tip_ThirdStep, which calls
        // StopTip_Breath(secondStep).
        Tip_ThirdStep();
    }
    //至提交转换的提示
    public void Tip_ThirdStep()
    {
        StopTip_Breath(secondStep);
        // No auto-stop here, so this pulse lasts until StopTip_ThirdStep sets canBreath to false.
        routine = StartCoroutine(Tip_Breath(thirdStep, false));
        beginConverter.gameObject.SetActive(true);
        // Records the label shown at this moment as the conversion target. A later change on the
        // selector is not recorded unless this method runs again.
        LocalDataController.Instance.targetFileType = targetConverterTypeSelector.label.text;
    }
    public void StopTip_ThirdStep()
    {
        StopTip_Breath(thirdStep);
        // Ends the endless step-three loop. StopCoroutine above already halts the tracked routine,
        // and this also stops any loop not held in routine.
        canBreath = false;
        openTargetFolder.gameObject.SetActive(false);
        Processing.DOFade(1, 0.3f);
        // Enabling the mask blocks input while the conversion runs. Tip_FourthStep disables it
        // again.
        mask.enabled = true;
    }
    //至查看转换结果文件夹的提示
    public void Tip_FourthStep()
    {
        Processing.DOFade(0, 0.3f);
        // StartCoroutine cannot start on an inactive object, so the step-four prompt is skipped
        // while the panel is hidden. OnEnable may show step three again later.
        if (this.transform.gameObject.activeSelf)
        {
            routine = StartCoroutine(Tip_Breath(fourthStep, true));
            openTargetFolder.gameObject.SetActive(true);
            mask.enabled = false;
            canOperate = true;
        }
    }

    public void StopTip_Breath(Transform showStep)
    {
        if (routine != null)
        {
            // Only the most recently started pulse is held in routine. An earlier one that was
            // overwritten can only end through canBreath.
            StopCoroutine(routine);
        }
        // The 0.3-second delay starts this fade after any 0.3-second pulse tween already running
        // would finish, so the step ends fully opaque.
        showStep.GetComponent<CanvasGroup>().DOFade(1, 0.1f).SetDelay(0.3f);
    }
    public Coroutine routine;
    /// <summary>
    /// Each cycle fades to 0.3 alpha and back to 1 over 0.6 seconds. With will_autoStop, i reaches
    /// 5 after the fifth cycle and the loop ends.
    /// </summary>
    IEnumerator Tip_Breath(RectTransform trans, bool will_autoStop)
    {
        CanvasGroup cg = trans.GetComponent<CanvasGroup>();
        int i = 0;
        canBreath = true;
        while (canBreath)
        {
            cg.DOFade(0.3f, 0.3f);
            yield return new WaitForSeconds(0.3f);

            cg.DOFade(1, 0.3f);
            yield return new WaitForSeconds(0.3f);
            if (will_autoStop)
            {
                i++;
                if (i > 4) { canBreath = false; }
            }
        }
    }

    public void ChangeTargetFileTypeShow(string srcType)
    {
        // Rebuilds the offered targets from targetItemList. A source type not listed in the switch
        // leaves the selector empty.
        targetConverterTypeSelector.itemList.Clear();
        switch (srcType)
        {
            case "pcd":
                string convertorfilepath = LocalDataController.Instance.FilePath_Convertor;
                string filetype = "ascii";
                // The tenth line, or the first later line starting with DATA, is read as the PCD
                // DATA line, which says ascii or binary. A file with fewer lines makes filetype
                // null, and Contains then throws.
                using (StreamReader sr = new StreamReader(convertorfilepath))
                {
                    sr.ReadLine();
                    sr.ReadLine();
                    sr.ReadLine();
                    sr.ReadLine();
                    sr.ReadLine();
                    sr.ReadLine();
                    sr.ReadLine();
                    sr.ReadLine();
                    sr.ReadLine();
                    filetype = sr.ReadLine();
                    string dataLine = filetype;
                    while (dataLine != null && !dataLine.StartsWith("DATA"))
                    {
                        dataLine = sr.ReadLine();
                    }
                    if (dataLine != null)
                    {
                        filetype = dataLine;
                    }
                }

                // An ascii PCD offers items 2, 3 and 6, and a binary one offers 0, 1 and 6. A DATA
                // value that contains neither word leaves the list empty.
                if (filetype.Contains("ascii"))
                {
                    targetConverterTypeSelector.itemList.Add(targetItemList[2]);
                    targetConverterTypeSelector.itemList.Add(targetItemList[3]);
                    targetConverterTypeSelector.itemList.Add(targetItemList[6]);
                }
                else if (filetype.Contains("binary"))
                {
                    targetConverterTypeSelector.itemList.Add(targetItemList[0]);
                    targetConverterTypeSelector.itemList.Add(targetItemList[1]);
                    targetConverterTypeSelector.itemList.Add(targetItemList[6]);
                }
                break;

            case "beltarix_pc":
                targetConverterTypeSelector.itemList.Add(targetItemList[0]);
                targetConverterTypeSelector.itemList.Add(targetItemList[1]);
                targetConverterTypeSelector.itemList.Add(targetItemList[2]);
                targetConverterTypeSelector.itemList.Add(targetItemList[3]);
                targetConverterTypeSelector.itemList.Add(targetItemList[4]);
                targetConverterTypeSelector.itemList.Add(targetItemList[6]);
                break;

            case "beltarix_pc_xyz":
                targetConverterTypeSelector.itemList.Add(targetItemList[0]);
                targetConverterTypeSelector.itemList.Add(targetItemList[1]);
                targetConverterTypeSelector.itemList.Add(targetItemList[2]);
                targetConverterTypeSelector.itemList.Add(targetItemList[3]);
                targetConverterTypeSelector.itemList.Add(targetItemList[6]);
                break;

            case "csv":
                targetConverterTypeSelector.itemList.Add(targetItemList[0]);
                targetConverterTypeSelector.itemList.Add(targetItemList[1]);
                targetConverterTypeSelector.itemList.Add(targetItemList[2]);
                targetConverterTypeSelector.itemList.Add(targetItemList[3]);
                break;

            case "pcap":
                targetConverterTypeSelector.itemList.Add(targetItemList[0]);
                targetConverterTypeSelector.itemList.Add(targetItemList[1]);
                targetConverterTypeSelector.itemList.Add(targetItemList[2]);
                targetConverterTypeSelector.itemList.Add(targetItemList[3]);
                targetConverterTypeSelector.itemList.Add(targetItemList[4]);
                targetConverterTypeSelector.itemList.Add(targetItemList[5]);
                targetConverterTypeSelector.itemList.Add(targetItemList[6]);
                break;

            case "bag":
                targetConverterTypeSelector.itemList.Add(targetItemList[0]);
                targetConverterTypeSelector.itemList.Add(targetItemList[1]);
                targetConverterTypeSelector.itemList.Add(targetItemList[2]);
                targetConverterTypeSelector.itemList.Add(targetItemList[3]);
                targetConverterTypeSelector.itemList.Add(targetItemList[6]);
                break;

            default:
                break;
        }

        // Resets to the first offered item, since the old index may fall outside the new, shorter
        // list.
        targetConverterTypeSelector.index = 0;
        targetConverterTypeSelector.UpdateUI();
    }
    public bool canOperate = true;

    public void ChangeBagTopic()
    {
        // A new topic can have a different length, so the frame count is recomputed and playback
        // restarts from frame 1.
        LocalDataPlayer.Instance.MaxFrameCount = LocalDataPlayer.Instance.GetMaxFrameCount();
        LocalDataPlayer.Instance.realFrameid = 1;
        LocalDataPlayer.Instance.Player_StopPlay();
        LocalDataPlayer.Instance.Player_Play();
    }

    public void ChangeBagTopic_Img(HorizontalSelector hs)
    {
        // The current and previous image ids are set to the same index, and image bytes already
        // queued are dropped.
        LocalDataPlayer.Instance.galrania_conn_img_id = hs.index;
        LocalDataPlayer.Instance.preGalrania_conn_img_id = hs.index;
        LocalDataPlayer.Instance.picByteArrQueue.Clear();
    }

    public void Conver_End_Tip()
    {
        // Takes a Chinese title and message followed by their English pair.
        Global.Instance.Notifications("文件格式转换器", "已完成文件格式转换!", "File convertor", "Finished file convert!", true);
    }     
    public void Error_BeltarixDatePacke_Tip(int fram)
    {
        // Only Chinese and English have a message, so any other current language shows no
        // notification.
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                Global.Instance.Notifications("本地数据播放器", "错误的InnoDatePacket在第" + fram.ToString() + "帧", true);
                break;
            case MultiLanguage.PresetLanguage.English:
                Global.Instance.Notifications("Local data player", "Wrong BeltarixDatePacke in frame" + fram.ToString(), true);
                break;
        }
    }
}
