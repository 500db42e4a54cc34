/*
 * Keeps a list of saved live data sources and keeps it in step with LiveDataDetails.txt in the
 * streaming assets folder. Each source is an instantiated button row holding an IP, port, note and
 * favorite marker. In standalone mode, Start reads the file, rebuilds the rows, writes the file
 * back, then pings every source and shows a stability icon per row. Adding and deleting rows save
 * the file again. Connecting a row passes its IP and port to Global and then turns the net switch
 * on, or off and on again, through GlobalRef. LiveDataDetialsList is the shared state: rows are
 * matched by their button object and rated by list index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Michsky.UI.Shift;
using TMPro;
using System.IO;
using System.Text;
using UnityEngine.UI;

public class LiveDataController : MonoBehaviour
{
    public static LiveDataController Instance;

    //！Prefab，从Unity上载入--------
    public GameObject LiveDataButtonPrefab;
    //！Transform-----------
    public Transform LiveDataListParent;
    /// <summary>
    /// Moved to the last sibling whenever rows are created, so it stays after them in its parent's
    /// child order.
    /// </summary>
    public Transform LiveDataAddButton;
    //！Image
    public Sprite Stability0, Stability1, Stability2, Stability3;
    //！Color
    public Color Color0, Color1, Color2, Color3;

    //！仅独立运行--------
    public GameObject DataSourceHotKeys;  //数据源热键
    private Ping PingIP;
    private float DelayTime;  //ping间隔时间
    /// <summary>
    /// A 0.1 s polling wait, created only in Start's standalone branch. If PingBehaviour runs while
    /// this is still null, each poll waits one frame instead.
    /// </summary>
    private WaitForSeconds WFS;

    //记录细节
    [System.Serializable]
    public class LiveDataDetials
    {
        public GameObject LiveDataButtonObject;
        public int LiveDataID;
        public TMP_InputField LiveDataIP;
        public TMP_InputField LiveDataPort;
        public TMP_InputField LiveDataNote;
        /// <summary>
        /// Child 0 holds the rating Image and child 1 the pending indicator. An active child 1
        /// marks the row as still waiting to be pinged.
        /// </summary>
        public Transform LiveDataStability;
        public FavoriteButton LiveDataMarker;

        /// <summary>
        /// Activates the instantiated row and finds its parts by child name. The prefab needs
        /// children named "LiveDataIP", "LiveDataPort", "LiveDataNote" and "LiveDataStability",
        /// plus a "Content" child whose first child has a FavoriteButton; otherwise a lookup
        /// returns null and the constructor throws. LiveDataID is left at 0 for the caller to set.
        /// </summary>
        public LiveDataDetials(GameObject liveDataButtonObject)
        {
            liveDataButtonObject.SetActive(true);
            LiveDataButtonObject = liveDataButtonObject;
            LiveDataIP = liveDataButtonObject.transform.Find("LiveDataIP").GetComponent<TMP_InputField>();
            LiveDataPort = liveDataButtonObject.transform.Find("LiveDataPort").GetComponent<TMP_InputField>();
            LiveDataNote = liveDataButtonObject.transform.Find("LiveDataNote").GetComponent<TMP_InputField>();
            LiveDataStability = liveDataButtonObject.transform.Find("LiveDataStability");
            LiveDataMarker = liveDataButtonObject.transform.Find("Content").GetChild(0).GetComponent<FavoriteButton>();
        }
    }
    /// <summary>
    /// A row's position in this list is the index used by the reader's headers and by the stability
    /// updates.
    /// </summary>
    public List<LiveDataDetials> LiveDataDetialsList;
    //-------从本地读取---
    private List<string> DetailType;  //参数
    /// <summary>
    /// Parallel to DetailType: entry k is the value of key k as read from the file, with any
    /// continuation lines appended. Both lists are rebuilt on every read.
    /// </summary>
    private List<string> DetailValue;
    private string DetailFilePath;
    private string[] DetailFileString;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    /// <summary>
    /// Order matters here. The read builds the rows that the pings need, and WFS must exist before
    /// PingBehaviour first yields. Outside standalone mode, no rows are loaded and no pings start.
    /// </summary>
    void Start()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            LiveList_ReadDetailInfoFromLocal();
            WFS = new WaitForSeconds(0.1f);
            LiveList_CheckAllStability();
        }
    }
    void Update()
    {

    }

    /// <summary>
    /// ContextMenu lets this be run by hand from the component in the Editor. FileMode.Create
    /// truncates any earlier file, so the whole list is rewritten each time. The file holds a
    /// TotalFileDetails=N line, then for each row a "####Live Data Detail i####" header and four
    /// key=value lines. An empty list writes only NothingRecorded.
    /// </summary>
    [ContextMenu("Record!")]
    public void LiveList_RecordDetailInfoToLocal()
    {
        FileStream stream = new FileStream(Application.streamingAssetsPath + "/LiveDataDetails.txt", FileMode.Create);
        StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);

        if (LiveDataDetialsList.Count > 0)
        {
            writer.WriteLine("TotalFileDetails=" + LiveDataDetialsList.Count);

            for (int i = 0; i < LiveDataDetialsList.Count; i++)
            {
                writer.WriteLine("####Live Data Detail " + i + "####");
                writer.WriteLine("LiveDataIP=" + LiveDataDetialsList[i].LiveDataIP.text);
                writer.WriteLine("LiveDataPort=" + LiveDataDetialsList[i].LiveDataPort.text);
                // Notes are written as typed, so a note containing a line break spills onto lines
                // with no '='. For example, the note "a\nb" is written as LiveDataNote=a followed
                // by b, and the reader joins it back into "a" + "\n" + "b".
                writer.WriteLine("LiveDataNote=" + LiveDataDetialsList[i].LiveDataNote.text);
                // Only the TRUE state is saved as Yes; every other state is saved as No.
                writer.WriteLine("LiveDataMarker=" + (LiveDataDetialsList[i].LiveDataMarker.isFavorite == FavoriteButton.FavoriteItem.TRUE ? "Yes" : "No"));
            }
        }
        else
        {
            writer.WriteLine("NothingRecorded");
        }
        writer.Close();
        stream.Close();
    }

    [ContextMenu("Read!")]
    private void LiveList_ReadDetailInfoFromLocal()
    {
        DetailType = new List<string>();
        DetailValue = new List<string>();
        DetailFilePath = Path.Combine(Application.streamingAssetsPath, "LiveDataDetails.txt");
        if (new FileInfo(DetailFilePath).Exists)
        {
            DetailFileString = File.ReadAllLines(DetailFilePath);
            // Only the first line is checked for the empty-list marker that the recorder writes.
            if (DetailFileString[0].Contains("NothingRecorded"))
            {
                Debug.Log("Nothing recorded, No details");
                return;
            }
            // Starts at -1 so the first header line moves it to index 0. A line starting with '#'
            // counts as a header; a note may hold '#'.
            int detailNumber = -1;
            for (int i = 0; i < DetailFileString.Length; i++)
            {
                if (DetailFileString[i].StartsWith("#"))
                {
                    detailNumber++;
                    continue;
                }
                // The key is the text before the first '=', the value all after it, so a note may
                // hold '='. A line with no '=' goes on the value of the line before (a note's line
                // break).
                string[] tempString = DetailFileString[i].Split('=', 2);
                if (tempString.Length < 2)
                {
                    DetailValue[DetailValue.Count - 1] += "\n" + tempString[0];
                    // The joined value is applied again, so the field ends up holding the full
                    // multi-line text.
                    DetailsCheckAndSync(detailNumber, DetailType[DetailType.Count - 1], DetailValue[DetailValue.Count - 1]);
                    continue;
                }
                DetailType.Add(tempString[0]);
                DetailValue.Add(tempString[1]);
                // Example: in a file written from two rows, TotalFileDetails=2 is read while
                // detailNumber is still -1 and creates two rows. The first header then makes
                // detailNumber 0, so the next four keys fill row 0, and the second header moves
                // the following keys to row 1.
                DetailsCheckAndSync(detailNumber, DetailType[DetailType.Count - 1], DetailValue[DetailValue.Count - 1]);
            }
            // Writes the file back from the rebuilt rows, in the recorder's own format.
            LiveList_RecordDetailInfoToLocal();
        }
        else
        {
            Debug.Log("无在线数据源细节文件");
        }
    }

    //！根据单行指令将内容写入对应的地方！--- 某行指令无，该行参数无。将该行获得的值,设置为对应参数！
    private void DetailsCheckAndSync(int Index, string Code, string Value)
    {
        switch (Code)
        {
            case "TotalFileDetails":
                LiveList_GenerateDataInfoList(int.Parse(Value));
                break;
            case "LiveDataIP":
                LiveDataDetialsList[Index].LiveDataIP.text = Value;
                break;
            case "LiveDataPort":
                LiveDataDetialsList[Index].LiveDataPort.text = Value;
                break;
            case "LiveDataNote":
                LiveDataDetialsList[Index].LiveDataNote.text = Value;
                break;
            case "LiveDataMarker":
                // Any value other than exactly "Yes" clears the marker.
                LiveDataDetialsList[Index].LiveDataMarker.isFavorite = Value == "Yes" ? FavoriteButton.FavoriteItem.TRUE : FavoriteButton.FavoriteItem.FALSE;
                break;
        }
    }

    /// <summary>
    /// 生成按钮
    /// </summary>
    public void LiveList_GenerateDataInfoList()
    {
        // Fills the first slot whose button has been destroyed (where Unity's == null is true) and
        // otherwise appends. Example: with rows 0, 1 and 2 and row 1's button destroyed, the new
        // row takes slot 1 with ID 1. With all three alive, it is appended with ID 3.
        LiveDataDetials LDD = new LiveDataDetials(Instantiate(LiveDataButtonPrefab, LiveDataListParent));

        // An empty list takes the row at slot 0 directly, because the loop below would not run.
        if (LiveDataDetialsList.Count == 0)
        {
            LiveDataDetialsList.Add(LDD);
            LiveDataDetialsList[0].LiveDataID = 0;
        }
        else
        {
            for (int i = 0; i < LiveDataDetialsList.Count; i++)  //从最开始就检测，因为最开始也可能是null
            {
                if (LiveDataDetialsList[i].LiveDataButtonObject == null)
                {
                    LiveDataDetialsList[i] = LDD;
                    LiveDataDetialsList[i].LiveDataID = i;
                    Debug.Log("在第" + i + "处新增细节结构");
                    break;
                }
                else if (i == LiveDataDetialsList.Count - 1)  //从0检测到末尾，还没合适的添加LiveDataDetail的位置
                {
                    if (LiveDataDetialsList[i].LiveDataButtonObject == null)
                    {
                        LiveDataDetialsList[i] = LDD;
                        LiveDataDetialsList[i].LiveDataID = i;
                        Debug.Log("在末尾处新增细节结构");
                        break;
                    }
                    else   //都不满足，往后直接添加物体并新增细节结构
                    {
                        LiveDataDetialsList.Add(LDD);
                        LiveDataDetialsList[LiveDataDetialsList.Count - 1].LiveDataID = LiveDataDetialsList.Count - 1;
                        Debug.Log("新添加细节结构");
                        break;
                    }
                }
            }
        }
        LiveDataAddButton.SetAsLastSibling();  //新生成的按钮排序到后方
        // Saved at once, so a new empty row is in the file even before it is edited.
        LiveList_RecordDetailInfoToLocal();
    }

    //！根据数据生成列表
    private void LiveList_GenerateDataInfoList(int ListCount)
    {
        // Clear drops the list entries only; it does not destroy buttons already in the scene.
        LiveDataDetialsList.Clear();
        for (int i = 0; i < ListCount; i++)
        {
            LiveDataDetials LDD = new LiveDataDetials(Instantiate(LiveDataButtonPrefab, LiveDataListParent));
            {
                LiveDataDetialsList.Add(LDD);
            }
        }
        LiveDataAddButton.SetAsLastSibling();  //新生成的按钮排序到后方
    }

    public void LiveList_InputFieldSelect(bool IsSelected)
    {
        // Disables the hotkey object while an input field is selected and enables it again when
        // the field is deselected.
        DataSourceHotKeys.SetActive(!IsSelected);
    }

    /// <summary>
    /// 连接数据源
    /// </summary>
    public void LiveList_ConnectDataSource(GameObject obj)
    {
        // Finds the row by its button object. If none matches, the secondary IP and port stay
        // unchanged and the switch handling below still runs.
        for (int i = 0; i < LiveDataDetialsList.Count; i++)
        {
            if (LiveDataDetialsList[i].LiveDataButtonObject == obj)
            {
                //先设置要连接的数据源
                Global.Instance.Net_PointCloudIP_Secondary(LiveDataDetialsList[i].LiveDataIP.text);
                Global.Instance.Net_PointCloudPort_Secondary(LiveDataDetialsList[i].LiveDataPort.text);
                break;
            }
        }
        //剩下的，检测激光头连接状态
        if (GlobalRef.Instance.NetSwitch.isOn)
        {
            // With the switch on, ReconnectBehaviour replays its off and on events with delays;
            // with the switch off, only its on events are invoked.
            StartCoroutine(ReconnectBehaviour());
        }
        else
        {
            GlobalRef.Instance.NetSwitch.OnEvents.Invoke();
        }
        // Runs immediately, before the coroutine's delays have passed.
        PanelState.Instance.OpenFunction(PanelState.ConfigurationEnum.Net);
    }

    /// <summary>
    /// 删除数据源
    /// </summary>
    public void LiveList_DeleteDataSource(GameObject obj)
    {
        for (int i = 0; i < LiveDataDetialsList.Count; i++)
        {
            if (LiveDataDetialsList[i].LiveDataButtonObject == obj)
            {
                Destroy(LiveDataDetialsList[i].LiveDataButtonObject);
                // Removing the entry shifts later rows down one index, and the file saved next
                // numbers them by their new positions.
                LiveDataDetialsList.Remove(LiveDataDetialsList[i]);
                break;
            }
        }
        LiveList_RecordDetailInfoToLocal();
    }

    /// <summary>
    /// 用户连接
    /// </summary>
    private IEnumerator ReconnectBehaviour()
    {
        // When Global reports the lidar WebSocket as connected, the net switch's off events run,
        // Global's IP and port setters are called, and the on events run. There is a 0.25 s wait
        // between each step, about 0.5 s in all. Otherwise the setters are called and UDPClient is
        // asked to connect with a null argument.
        if (Global.Instance.isWebSocketConnectLidar)
        {
            GlobalRef.Instance.NetSwitch.OffEvents.Invoke();
            yield return new WaitForSeconds(0.25f);

            Global.Instance.Net_PointCloudIP();
            Global.Instance.Net_PointCloudPort();
            yield return new WaitForSeconds(0.25f);
            GlobalRef.Instance.NetSwitch.OnEvents.Invoke();
        }
        else
        {
            Global.Instance.Net_PointCloudIP();
            Global.Instance.Net_PointCloudPort();
            UDPClient.Instance.EnConnectBeltarixLidarOpenLive(null);
        }
    }

    /// <summary>
    /// 检测所有稳定度
    /// </summary>
    public void LiveList_CheckAllStability()
    {
        // The reset first marks every row as pending, so PingBehaviour, which only pings pending
        // rows, checks all of them.
        LiveList_ResetStability();
        StartCoroutine(PingBehaviour());
    }

    /// <summary>
    /// 检测单条数据连接稳定度
    /// </summary>
    public void LiveList_CheckStabilityAfterChangeIP(Transform LiveDataStability)
    {
        // Marks just this row as pending. The coroutine then pings every row that is still
        // pending, including any left unrated by an earlier run.
        LiveDataStability.GetChild(1).gameObject.SetActive(true);
        LiveDataStability.GetChild(0).GetComponent<Image>().enabled = false;
        StartCoroutine(PingBehaviour());
    }

    /// <summary>
    /// Ping行为
    /// </summary>
    private IEnumerator PingBehaviour()
    {
        for (int i = 0; i < LiveDataDetialsList.Count; i++)
        {
            if (LiveDataDetialsList[i].LiveDataStability.GetChild(1).gameObject.activeSelf)  //激活不为0就检查，为零表示重置过了
            {
                // Timeout trace: PingCount goes from 1 to 6 over six 0.1 s waits, and the check
                // after the sixth wait (6 > 5) rates the row 0. This takes about 0.6 s in all.
                int PingCount = 1;
                PingIP = new Ping(LiveDataDetialsList[i].LiveDataIP.text);
                while (!PingIP.isDone)
                {
                    yield return WFS;

                    if (PingCount > 5)  //等待5次还没有反馈
                    {
                        LiveList_SetStability(i, 0);
                        PingIP.DestroyPing();
                        break;
                    }
                    PingCount++;
                }
                if (PingIP.isDone)
                {
                    // Round-trip time in milliseconds: up to 20 rates 3, 21 to 50 rates 2, above
                    // 50 rates 1. A failed ping reports a negative time and rates 0.
                    if (PingIP.time < 0)
                    {
                        LiveList_SetStability(i, 0);
                    }
                    else if (PingIP.time <= 20)
                    {
                        LiveList_SetStability(i, 3);  //非常稳定
                    }
                    else if (PingIP.time > 20 && PingIP.time <= 50)
                    {
                        LiveList_SetStability(i, 2);
                    }
                    else if (PingIP.time > 50)
                    {
                        LiveList_SetStability(i, 1);  //有点不稳定
                    }
                    PingIP.DestroyPing();
                    // Waits one frame before moving to the next row.
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// An active child 1 with a disabled image is the pending state that PingBehaviour looks for.
    /// </summary>
    private void LiveList_ResetStability()
    {
        for (int i = 0; i < LiveDataDetialsList.Count; i++)
        {
            LiveDataDetialsList[i].LiveDataStability.GetChild(1).gameObject.SetActive(true);
            LiveDataDetialsList[i].LiveDataStability.GetChild(0).GetComponent<Image>().enabled = false;
        }
    }

    private void LiveList_SetStability(int index, int Stability)
    {
        // The level 0 look is the default, used for 0 and for any value outside 1 to 3.
        Color color = Color0;
        Sprite sprite = Stability0;
        // Hides the pending indicator, which also leaves this row out of later pings until it is
        // reset.
        LiveDataDetialsList[index].LiveDataStability.GetChild(1).gameObject.SetActive(false);
        LiveDataDetialsList[index].LiveDataStability.GetChild(0).GetComponent<Image>().enabled = true;
        switch (Stability)
        {
            case 1:
                color = Color1;
                sprite = Stability1;
                break;
            case 2:
                color = Color2;
                sprite = Stability2;
                break;
            case 3:
                color = Color3;
                sprite = Stability3;
                break;
        }
        LiveDataDetialsList[index].LiveDataStability.GetChild(0).GetComponent<Image>().color = color;
        LiveDataDetialsList[index].LiveDataStability.GetChild(0).GetComponent<Image>().sprite = sprite;
    }
}
