/*
 * Keeps a list of point-cloud file entries, each a button cloned from a prefab and paired with a
 * PointCloudFileDetials record, and saves them as key=value blocks in LocalFileDetails.txt under
 * the streaming assets folder. Start reloads that file and drops entries whose files are gone.
 * Files picked in the file browser or dropped on the window reach onOpenFilesComplete or
 * DragDrop_Drop. A set of several files is sorted into pcd-only, record-only or mixed, then either
 * merged into one entry by SaveMultiplyFiles or added one by one. New entries are allocated at
 * CurrentUpdatingIndex and filled by the FileList_UpdateNewFileStruct overloads, so allocation
 * must come before filling. Playback runs through Player_ClickPlayButton and, one second later,
 * LocalFilePlay, which hand the selected entry to LocalDataPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.ModernUIPack;
using Crosstales;
using Crosstales.Common.Util;
using Crosstales.FB;
using lordalio;
using Image = UnityEngine.UI.Image;
using WindowManager = Michsky.UI.ModernUIPack.WindowManager;
using CustomDropdown = Michsky.UI.ModernUIPack.CustomDropdown;
using HorizontalSelector = Michsky.UI.Shift.HorizontalSelector;
using FavoriteButton = Michsky.UI.Shift.FavoriteButton;
using SwitchManager = Michsky.UI.Shift.SwitchManager;
using FriendsPanelManager = Michsky.UI.Shift.FriendsPanelManager;
using ModalWindowManager = Michsky.UI.Shift.ModalWindowManager;
using System.IO;
using System.Text;
using Michsky.UI.Shift;
using System.Linq;
using UniversalDragDrop;

/// <summary>
/// The first instance to wake becomes the static Instance, which is how other components and the
/// coroutines started here reach it.
/// </summary>
public class LocalDataController : MonoBehaviour
{
    [Header("播放器底部进度条控件")]
    public Image PlayPause;
    public Sprite Play;
    public Sprite Pause;

    [Header("各个TIP文字")]
    public TextMeshProUGUI Tip_FileName_Player;
    public TextMeshProUGUI Tip_FileName_Convertor;
    public TextMeshProUGUI Tip_PlayProgress;
    public TextMeshProUGUI Tip_PlaySpeed;

    [Header("各个需要变量储存的文件路径")]
    [HideInInspector]
    public string FilePath_Player;
    [HideInInspector]
    public string FilePath_Convertor;
    [HideInInspector]
    public string FileSavePath_Convertor;

    string[] FileNameSpliter;
    /// <summary>
    /// Set to false when an Increasing or Decreasing step begins and back to true once that step's
    /// wait ends.
    /// </summary>
    bool NextStep = true;
    bool IsPlaying;
    /// <summary>
    /// HoldIncrease and HoldDecrease are set by the hold-down handlers and cleared by the hold-up
    /// handlers; each hold-up also resets HoldTimer to 0.
    /// </summary>
    bool HoldIncrease;
    bool HoldDecrease;
    [HideInInspector]
    public float HoldTimer;

    /// <summary>
    /// Playback multiplier, 5 at start. Below 2 the click handlers move it in steps of 0.25; at 2
    /// or above they move it in steps of 2.
    /// </summary>
    [HideInInspector]
    public float PlaySpeed = 5;
    private WaitForSeconds _WaitForSeconds;
    private WaitForSeconds _WaitFor2Seconds;
    /// <summary>
    /// The last convertor source path; Tip_SecondStep runs only when a different file is chosen.
    /// </summary>
    string preSelectFile = "";

    /// <summary>
    /// Awake fills this only while it is null, so a second component never replaces the first.
    /// </summary>
    public static LocalDataController Instance;

    public WindowManager WM_LocalData;

    /// <summary>
    /// Item title taken from HorizontalSelector_TargetType; SaveFileAsync uses it as both the
    /// file-name prefix and, unless it contains "pcd", the extension.
    /// </summary>
    [HideInInspector]
    public string targetFileType;

    [Header("Details Content Obj")]
    public Transform PointCloudFileButtonParent;
    public Transform PointCloudFileAddButton;
    public GameObject PointCloudFileButtonPrefab;
    public GameObject LocalDataHotKeys;

    [HideInInspector]
    public List<PointCloudFileDetials> PointCloudFileList;

    /// <summary>
    /// 存储点云播放细节
    /// </summary>
    [System.Serializable]
    public class PointCloudFileDetials
    {
        public GameObject PointCloudFileButtonObject;
        /// <summary>
        /// The list index at the time the entry was allocated. It is saved and read back, but
        /// deletions do not renumber the entries that follow.
        /// </summary>
        public int PointCloudFileID;
        public TextMeshProUGUI PointCloudFileName;

        public TextMeshProUGUI PointCloudFilePath;

        /// <summary>
        /// For one file this is its full path. For a merged set it is the first file's full path
        /// followed by the other names, each ending in ';', e.g. "D:/scans/a.pcd;b.pcd;c.pcd;".
        /// LocalFilePlay tests for ';' to tell the two apart.
        /// </summary>
        public string PointCloudFileFullPath;
        /// <summary>
        /// 点云的备注编辑区
        /// </summary>
        public TMP_InputField PointCloudFileNote;
        public TextMeshProUGUI PointCloudFileFormat;
        /// <summary>
        /// Holds the text that ByteUnit has already formatted, such as "12.5MB", not a byte count.
        /// </summary>
        public string PointCloudFileSize;
        public TextMeshProUGUI PointCloudFrameCountText;
        public int PointCloudFrameCount;
        public FavoriteButton PointCloudFileMarker;
        public List<string> BagTopics;
        [HideInInspector]
        public string BagTopicString;

        [HideInInspector]
        public string BagTopicString_img;
        /// <summary>
        /// Starts empty rather than null, so Player_ClickPlayButton can test Count on entries that
        /// have no image topics.
        /// </summary>
        public List<string> BagTopics_img = new List<string>();
        public string PointCloudRecordDate;

        /// <summary>
        /// Activates the cloned prefab and finds its children by the fixed names PCName, PCPath,
        /// PCNote, PCFormat and PCTotalFrames, plus the first child of Content for the marker. If
        /// any is missing, Transform.Find returns null and GetComponent throws.
        /// </summary>
        public PointCloudFileDetials(GameObject pointCloudFileButtonObject)
        {
            pointCloudFileButtonObject.SetActive(true);
            PointCloudFileButtonObject = pointCloudFileButtonObject;
            PointCloudFileName = PointCloudFileButtonObject.transform.Find("PCName").GetComponent<TextMeshProUGUI>();
            PointCloudFilePath = PointCloudFileButtonObject.transform.Find("PCPath").GetComponent<TextMeshProUGUI>();
            PointCloudFileNote = PointCloudFileButtonObject.transform.Find("PCNote").GetComponent<TMP_InputField>();
            PointCloudFileFormat = PointCloudFileButtonObject.transform.Find("PCFormat").GetComponent<TextMeshProUGUI>();
            PointCloudFrameCountText = PointCloudFileButtonObject.transform.Find("PCTotalFrames").GetComponent<TextMeshProUGUI>();
            PointCloudFileMarker = PointCloudFileButtonObject.transform.Find("Content").GetChild(0).GetComponent<FavoriteButton>();
        }
    }

    [HideInInspector]
    public PointCloudFileDetials CurrentPlayingFile;

    #region 点云过滤器

    /// <summary>
    /// Each flag is true while its filter narrows the list. When all three are false,
    /// FileList_ApplyFlieFilters shows every entry.
    /// </summary>
    private bool
        Enable_Search,
        Enable_Marker,
        Enable_Formats;

    private string Fliter_SearchString;
    private bool Fliter_FreeSlots;
    private bool Fliter_Marked;
    private bool Fliter_PCD;
    private bool Fliter_BELTARIX_PC;
    private bool Fliter_BELTARIX_PC_XYZ;
    private bool Fliter_CSV;
    private bool Fliter_PCAP;
    private bool Fliter_BAG;

    #endregion

    /// <summary>
    /// Index of the slot most recently allocated by FileList_GenerateNewFileStruct. Every
    /// FileList_UpdateNewFileStruct overload writes into this slot.
    /// </summary>
    int CurrentUpdatingIndex = 0;

    [Header("Window Details Widget")]
    public TextMeshProUGUI WindowDetails_Name;
    public TextMeshProUGUI WindowDetails_Path;
    public TextMeshProUGUI WindowDetails_Format;
    public TextMeshProUGUI WindowDetails_Size;
    public TextMeshProUGUI WindowDetails_Frames;
    public TextMeshProUGUI WindowDetails_Topics;
    public TextMeshProUGUI WindowDetails_Date;
    public HorizontalSelector HorizontalSelector_TargetType;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// When true, opening a file also plays it. Player_ClickPlayButton then keeps
    /// selectedPointCloudFileDetails as the caller set it, instead of copying the _Temp selection
    /// over it.
    /// </summary>
    [HideInInspector]
    public bool playAfterSelectFile;
    /// <summary>
    /// Selection made by clicking an entry. Player_ClickPlayButton promotes it to
    /// selectedPointCloudFileDetails unless playAfterSelectFile is true.
    /// </summary>
    [HideInInspector]
    public PointCloudFileDetials selectPointCloudFileDetails_Temp;
    [HideInInspector]
    public PointCloudFileDetials selectedPointCloudFileDetails;

    /// <summary>
    /// When true, Player_ClickPlayButton leaves the camera pose as it is instead of calling
    /// MouseRViz.ResetPose.
    /// </summary>
    [HideInInspector]
    public bool DoNotResetPose;

    OpenFilesType openedFilesType;
    /// <summary>
    /// Result of sorting a multi-file pick or drop. A file that is neither .pcd nor a record file,
    /// or any mix of the two kinds, yields mixedType.
    /// </summary>
    enum OpenFilesType
    {
        onlyPcdType,
        onlyRecordType,
        mixedType,
    }

    public PlayingFilesType currentPlayingFilesType;

    /// <summary>
    /// Parallel lists filled line by line while the details file is read. A line without '='
    /// extends the last value in DetailValue.
    /// </summary>
    List<string> DetailType;
    List<string> DetailValue;

    string DetailFilePath;
    string[] DetailFileString;

    /// <summary>
    /// Cleared when an entry's file is missing so the rest of that block is skipped; the next '#'
    /// header sets it again.
    /// </summary>
    bool newExistFile;

    public CustomDropdown PCDropDown;
    public CustomDropdown BBDropDown;
    public GameObject ApolloButton;
    /// <summary>
    /// The FileFormats overload of FileList_UpdateNewFileStruct writes these names to the format
    /// label through ToString.
    /// </summary>
    public enum FileFormats
    {
        PCD_ASCII,
        PCD_BINARAY,
        BELTARIX_PC,
        BELTARIX_PC_XYZ,
        CSV,
        PCAP,
        BAG
    }
    /// <summary>
    /// Order matters for RebuildPathsRecord: longer extensions sharing a prefix must come first,
    /// otherwise "x.beltarix_pc_xyz" would match ".beltarix_pc" and lose its "_xyz" suffix.
    /// </summary>
    private string[] extensionsArr = new string[] { "beltarix_pc_xyz", "beltarix_pc", "pcd", "csv", "pcap", "bag" };
    /// <summary>
    /// Zoom step for the video panel, clamped to 0..5 by VideoUIScaleUpDown.
    /// </summary>
    int VideoUIScaleIndex;

    public RectTransform VideoContent;
    public RawImage VideoImage;
    public Texture NoSignal;
    public FriendsPanelManager BagVideoPanel;
    public GameObject VideoImageBtn;

    /// <summary>
    /// Records which feature opened the file dialog. The open callback acts only for
    /// LocalDataPlayer and LocalDataConvertor; the folder and save callbacks ignore SysConfig.
    /// </summary>
    [HideInInspector]
    public FileUser CurrentFileUser;
    public GameObject CombineSaveButton;

    #region 初始化

    /// <summary>
    /// Outside standalone builds no browser or drag-and-drop callbacks are registered and the saved
    /// list is not loaded; only the video button is hidden.
    /// </summary>
    private void Start()
    {
        #region 资源管理器
        if (SysConfig.Instance.IsStandalone)
        {
            FileBrowser.Instance.OnOpenFilesComplete += onOpenFilesComplete;
            FileBrowser.Instance.OnOpenFoldersComplete += onOpenFoldersComplete;
            FileBrowser.Instance.OnSaveFileComplete += onSaveFileComplete;

            // Loads the saved list after the browser handlers are attached and before
            // drag-and-drop is hooked.
            FileList_ReadDetailInfoFromLocal();
            _WaitFor2Seconds = new WaitForSeconds(2f);

            DragDrop.onDragEnter(DragDrop_DragEnter);
            DragDrop.onDragExit(DragDrop_DragExit);
            DragDrop.onDrop(DragDrop_Drop);
        }
        #endregion
        VideoImageBtn.SetActive(false);
    }

    #endregion

    private void Update()
    {

    }

    #region//编辑控件
    /// <summary>
    /// 提速
    /// </summary>
    public void Player_IncreasePlaySpeed()
    {
        // Traced from the starting 5: clicks give 7, 9, and so on. From 1.75 a click gives 2, and
        // from 2 the next click gives 4.
        if (PlaySpeed < 2)
        {
            PlaySpeed += 0.25f;
            PlaySpeed = Mathf.Clamp(PlaySpeed, 0.25f, 2);
        }
        else
        {
            PlaySpeed += 2;
        }

        Tip_PlaySpeed.text = PlaySpeed.ToString("F2") + "X";
        LocalDataPlayer.Instance.SkipFrameTimer = 0;
    }
    /// <summary>
    /// Only writes a log line.
    /// </summary>
    public void TEST()
    {
        Debug.Log("TEST!!!!");
    }
    /// <summary>
    /// Reads the title at the selector's current index. The overload below takes the index as a
    /// parameter instead.
    /// </summary>
    public void Convertor_ChangeTargetType()
    {
        targetFileType = HorizontalSelector_TargetType.itemList[HorizontalSelector_TargetType.index].itemTitle;
    }

    public void Convertor_ChangeTargetType(int Index)
    {
        targetFileType = HorizontalSelector_TargetType.itemList[Index].itemTitle;
    }
    //全局作用用协程实现长按功能
    IEnumerator Increasing()
    {
        NextStep = false;
        PlaySpeed += 0.25f;
        PlaySpeed = Mathf.Clamp(PlaySpeed, 0.25f, 2);
        Tip_PlaySpeed.text = PlaySpeed.ToString("F2") + "X";

        // NextStep stays false until this wait ends.
        yield return _WaitForSeconds;

        NextStep = true;
    }
    public void Player_HoldDown_IncreasePlaySpeed()
    {
        HoldIncrease = true;
    }

    public void Player_HoldUp_IncreasePlaySpeed()
    {
        HoldIncrease = false;
        HoldTimer = 0;
    }

    /// <summary>
    /// 减速
    /// </summary>
    public void Player_DecreasePlaySpeed()
    {
        // Mirrors the increase steps: 5 gives 3, then 1, then 0.75, and the clamp stops the value
        // at 0.25.
        if (PlaySpeed > 2)
        {
            PlaySpeed -= 2;
        }
        else
        {
            PlaySpeed -= 0.25f;
            PlaySpeed = Mathf.Clamp(PlaySpeed, 0.25f, 2);
        }
        Tip_PlaySpeed.text = PlaySpeed.ToString("F2") + "X";
        LocalDataPlayer.Instance.SkipFrameTimer = 0;
    }
    IEnumerator Decreasing()
    {
        NextStep = false;
        // Clamped like Increasing, so a decrease hold from 5 gives 2 (4.75 clamped), not 4.75.
        PlaySpeed -= 0.25f;
        PlaySpeed = Mathf.Clamp(PlaySpeed, 0.25f, 2);
        Tip_PlaySpeed.text = PlaySpeed.ToString("F2") + "X";

        yield return _WaitForSeconds;

        NextStep = true;
    }
    public void Player_HoldDown_DecreasePlaySpeed()
    {
        HoldDecrease = true;
    }

    public void Player_HoldUp_DecreasePlaySpeed()
    {
        HoldDecrease = false;
        HoldTimer = 0;
    }

    /// <summary>
    /// 复原按钮
    /// </summary>
    public void Player_ResetPlaySpeed()
    {
        // Also resets LocalDataPlayer's SkipFrameTimer, as every speed change here does.
        PlaySpeed = 1;
        Tip_PlaySpeed.text = PlaySpeed.ToString("F2") + "X";
        LocalDataPlayer.Instance.SkipFrameTimer = 0;
    }

    /// <summary>
    /// 执行序列化按钮
    /// </summary>
    public void Convertor_StartConverting()
    {
        // Refreshes targetFileType from the selector, then opens the save dialog. The conversion
        // itself starts in onSaveFileComplete once a path comes back.
        Convertor_ChangeTargetType();
        SaveFileAsync();
    }

    /// <summary>
    /// 查看输出的文件
    /// </summary>
    public void Convertor_ShowInExplorer()
    {
        // Opens the folder of the last save path from the convertor.
        FileBrowser.ShowFolder(FileSavePath_Convertor);
    }

    public void OpenCSVFolder()
    {
        // Points at SelectedData.csv in the streaming assets folder.
        FileBrowser.ShowFile(Application.streamingAssetsPath + "/SelectedData.csv");
    }
    #endregion

    #region//PointCloudFile功能块
    /// <summary>
    /// 时间戳-转字符串
    /// </summary>
    /// <param name="TimeStamp"></param>
    /// <param name="IsSecond"></param>
    /// <returns></returns>
    string TimestampToDateString(ulong TimeStamp, bool IsSecond)
    {
        // Values below 604800 (seven days in seconds) show as "UNKNOWN", in either unit.
        if (TimeStamp < 7 * 24 * 3600)
        {
            return "UNKNOWN";
        }

        DateTime dateTime;
        // The epoch is moved to local time, so the result reads in the machine's time zone.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        if (IsSecond)
        {
            dateTime = startTime.AddSeconds(TimeStamp);
        }
        else
        {
            dateTime = startTime.AddMilliseconds(TimeStamp);
        }
        // The milliseconds branch matters: 1,000,000,000 read as milliseconds is only about 11.6
        // days after the epoch, while read as seconds it is about 31.7 years.
        return dateTime.ToString("yyyy/MM/dd HH:mm:ss");
    }

    /// <summary>
    /// Values below 1024 stay in bytes. KB is rounded to a whole number, e.g. 1536 gives "2KB". MB
    /// and GB keep two decimals, e.g. 5,767,168 gives "5.5MB". Decimal marks follow the current
    /// culture.
    /// </summary>
    string ByteUnit(long length)
    {
        string InByte;

        if (length < 1024)
        {
            InByte = length.ToString() + "B";
        }
        else if (length < 1024 * 1024)
        {
            InByte = Math.Round(length / 1024f, 0).ToString() + "KB";
        }
        else if (length < 1024 * 1024 * 1024)
        {
            InByte = Math.Round(length / (1024f * 1024), 2).ToString() + "MB";
        }
        else
        {
            InByte = Math.Round(length / (1024f * 1024 * 1024), 2).ToString() + "GB";
        }

        return InByte;
    }

    /// <summary>
    /// BAG文件的转换
    /// </summary>
    /// <param name="BagTopics"></param>
    /// <returns></returns>
    string TopicString(List<string> BagTopics)
    {
        // Joins topics with ';' and no trailing separator: {"/a","/b"} gives "/a;/b". An empty
        // list gives "".
        string TopicsString = "";
        if (BagTopics.Count > 0)
        {
            for (int i = 0; i < BagTopics.Count; i++)
            {
                TopicsString += BagTopics[i] + (i == BagTopics.Count - 1 ? "" : ";");
            }
        }
        return TopicsString;
    }

    /// <summary>
    /// Keeps the text before the first dot, so "scan.v2.pcd" gives "scan".
    /// </summary>
    string NameSuit(string Name)
    {
        if (Name.Contains("."))
        {
            return Name.Split('.')[0];
        }

        return Name;
    }
    /// <summary>
    /// Splits only on '/'. "C:/d/x.pcd" gives "C:/d/", but a path that uses only backslashes
    /// becomes "". Text without a dot is returned unchanged.
    /// </summary>
    string PathSuit(string Path)
    {
        if (Path.Contains("."))
        {
            string[] tempArray;
            string tempPath = "";
            tempArray = Path.Split('/');
            for (int i = 0; i < tempArray.Length - 1; i++)
            {
                tempPath += tempArray[i] + '/';
            }
            return tempPath;
        }

        return Path;
    }


    /// <summary>
    /// 名称分拣为名称加格式
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    string[] GetNameAndFormat(string Name)
    {
        // "scan.pcd" gives {"scan","pcd"}. A name with no dot gives {name, ""}.
        if (Name.Contains("."))
        {
            string Name_withoutFormat = Path.GetFileNameWithoutExtension(Name);
            // Only the last extension is split off: "a.beltarix_pc.bag" -> {"a.beltarix_pc","bag"}.
            string Format = Path.GetExtension(Name).Substring(1);

            return new string[] { Name_withoutFormat, Format };
        }
        else
        {
            return new string[] { Name, "" };
        }
    }

    #region//捆绑功能，核心功能

    /// <summary>
    /// Fills the slot at CurrentUpdatingIndex from a LocalFileMsg. Record entries get the format
    /// text "record"; other entries get lfm.format.
    /// </summary>
    void FileList_UpdateNewFileStruct(Draverix.LocalFileMsg lfm)
    {
        _ = MultiLanguage.Instance.CurrentLanguage;
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFileName.text = lfm.name;
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFilePath.text = lfm.path;
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFileFullPath = lfm.fullPath;
        if (!lfm.isApollo)
        {
            PointCloudFileList[CurrentUpdatingIndex].PointCloudFileName.text = lfm.name;
            PointCloudFileList[CurrentUpdatingIndex].PointCloudFileFormat.text = lfm.format;
        }
        else
        {
            if (lfm.fullPath.Contains(";"))
            {
                // A merged record set is named with the count of pathsRecord, so pathsRecord must
                // still hold that set; e.g. name "run" with 3 files shows "run    [3 files]".
                PointCloudFileList[CurrentUpdatingIndex].PointCloudFileName.text = lfm.name + string.Format("    [{0} files]", pathsRecord.Length);
            }
            else
            {
                PointCloudFileList[CurrentUpdatingIndex].PointCloudFileName.text = Path.GetFileName(lfm.fullPath);
            }
            PointCloudFileList[CurrentUpdatingIndex].PointCloudFileFormat.text = "record";
        }
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFileSize = ByteUnit(lfm.size);
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFrameCount = lfm.frames;
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFrameCountText.text = lfm.frames.ToString();
        // Topic lists are copied only when present, so a null list keeps whatever the slot held
        // before.
        if (lfm.bagTopics != null)
        {
            PointCloudFileList[CurrentUpdatingIndex].BagTopics = lfm.bagTopics;
            PointCloudFileList[CurrentUpdatingIndex].BagTopicString = TopicString(lfm.bagTopics);

        }
        if (lfm.bagTopics_img != null)
        {
            PointCloudFileList[CurrentUpdatingIndex].BagTopics_img = lfm.bagTopics_img;
            PointCloudFileList[CurrentUpdatingIndex].BagTopicString_img = TopicString(lfm.bagTopics_img);
        }

        PointCloudFileList[CurrentUpdatingIndex].PointCloudRecordDate = TimestampToDateString(lfm.timesStamp, lfm.isSecond);
    }

    /// <summary>
    /// 新添加一个形式上的数据格子
    /// </summary>
    void FileList_GenerateNewFileStruct(string Name, string Path)
    {
        // Name and Path are not read here. The method reuses the first slot whose button object is
        // null; otherwise it appends. Either way it sets the ID and CurrentUpdatingIndex to the
        // chosen index, e.g. index 1 in a 3-slot list whose second button is gone.
        PointCloudFileDetials pointCloudFileDetails = new PointCloudFileDetials(Instantiate(PointCloudFileButtonPrefab, PointCloudFileButtonParent));
        if (PointCloudFileList.Count == 0)
        {
            PointCloudFileList.Add(pointCloudFileDetails);
            PointCloudFileList[0].PointCloudFileID = CurrentUpdatingIndex = 0;
        }
        else
        {
            for (int i = 0; i < PointCloudFileList.Count; i++)
            {
                if (PointCloudFileList[i].PointCloudFileButtonObject == null)
                {
                    PointCloudFileList[i] = pointCloudFileDetails;
                    PointCloudFileList[i].PointCloudFileID = CurrentUpdatingIndex = i;
                    Debug.Log("在第" + i.ToString() + "处新增细节结构");
                    break;
                }
                else
                {
                    if (i != PointCloudFileList.Count - 1)
                    {
                        continue;
                    }
                    else
                    {
                        if (PointCloudFileList[i].PointCloudFileButtonObject == null)
                        {
                            PointCloudFileList[i] = pointCloudFileDetails;
                            PointCloudFileList[i].PointCloudFileID = CurrentUpdatingIndex = i;
                            Debug.Log("在末尾处新增细节结构");
                            break;
                        }
                        else
                        {
                            PointCloudFileList.Add(pointCloudFileDetails);
                            PointCloudFileList[PointCloudFileList.Count - 1].PointCloudFileID = CurrentUpdatingIndex = PointCloudFileList.Count - 1;
                            Debug.Log("新添加细节结构");
                            break;
                        }
                    }
                }
            }
        }
        // Keeps the add button after the newly cloned entry in the layout.
        PointCloudFileAddButton.SetAsLastSibling();
    }
    /// <summary>
    /// Empties the list and appends GenerateCount new entries. It sets neither IDs nor
    /// CurrentUpdatingIndex.
    /// </summary>
    void FileList_GenerateNewFileStruct(int GenerateCount)
    {
        PointCloudFileList.Clear();
        for (int i = 0; i < GenerateCount; i++)
        {
            PointCloudFileDetials pointCloudFileDetails = new PointCloudFileDetials(Instantiate(PointCloudFileButtonPrefab, PointCloudFileButtonParent));
            PointCloudFileList.Add(pointCloudFileDetails);
            PointCloudFileAddButton.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Sets both topic fields from one list. BagTopics must not be null, because TopicString reads
    /// its Count.
    /// </summary>
    void FileList_UpdateNewFileStruct(string Format, long Size, int Frames, List<string> BagTopics, ulong Timestamp, bool IsSecond)
    {
        _ = MultiLanguage.Instance.CurrentLanguage;
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFileFormat.text = Format;
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFileSize = ByteUnit(Size);
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFrameCountText.text = Frames.ToString();
        PointCloudFileList[CurrentUpdatingIndex].BagTopics = BagTopics;
        PointCloudFileList[CurrentUpdatingIndex].BagTopicString = TopicString(BagTopics);
        PointCloudFileList[CurrentUpdatingIndex].PointCloudRecordDate = TimestampToDateString(Timestamp, IsSecond);
    }
    /// <summary>
    /// Sets BagTopicString to a fixed text and leaves the BagTopics list as it was.
    /// </summary>
    void FileList_UpdateNewFileStruct(FileFormats Format, long Size, int Frames, ulong Timestamp, bool IsSecond)
    {
        _ = MultiLanguage.Instance.CurrentLanguage;
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFileFormat.text = Format.ToString();
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFileSize = ByteUnit(Size);
        PointCloudFileList[CurrentUpdatingIndex].PointCloudFrameCountText.text = Frames.ToString();
        PointCloudFileList[CurrentUpdatingIndex].BagTopicString ="No Topic Info";
        PointCloudFileList[CurrentUpdatingIndex].PointCloudRecordDate = TimestampToDateString(Timestamp, IsSecond);
    }

    /// <summary>
    /// 安全快速判断该文件是否成功读入，是运算逻辑的重点核心，也是数据读取结果的核心
    /// </summary>
    public void FileList_QuickPlayThisFile(GameObject obj)
    {
        // Finds the entry that owns the clicked button, selects it, switches to the local data
        // panel and plays it. An unknown object does nothing.
        for (int i = 0; i < PointCloudFileList.Count; i++)
        {
            if (PointCloudFileList[i].PointCloudFileButtonObject == obj)
            {
                selectedPointCloudFileDetails = selectPointCloudFileDetails_Temp = PointCloudFileList[i];
                PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.LocalData);
                Player_ClickPlayButton();
                return;
            }
        }
    }
    /// <summary>
    /// 删除一个数据格子，根据按下的删除按钮去找到对应的格子删除
    /// </summary>
    public void FileList_DeleteThisFileStruct(GameObject obj)
    {
        // Destroys and removes only the first match, then rewrites the details file. IDs of the
        // entries after it keep their old values.
        for (int i = 0; i < PointCloudFileList.Count; i++)
        {
            if (PointCloudFileList[i].PointCloudFileButtonObject == obj)
            {
                Destroy(PointCloudFileList[i].PointCloudFileButtonObject);
                PointCloudFileList.Remove(PointCloudFileList[i]);
                break;
            }
        }

        FileList_RecordDetailInfoToLocal();
    }

    /// <summary>
    /// 删除所有的数据格子，保留用户手动添加的数据格子
    /// </summary>
    public void FileList_DeleteAllFileStruct()
    {
        // Always removes index 0, once per original entry. The file written afterwards holds just
        // "NothingRecorded".
        int TempCount = PointCloudFileList.Count;
        for (int i = 0; i < TempCount; i++)
        {
            Destroy(PointCloudFileList[0].PointCloudFileButtonObject);
            PointCloudFileList.Remove(PointCloudFileList[0]);
        }

        FileList_RecordDetailInfoToLocal();
    }

    /// <summary>
    /// 更新窗体面板显示
    /// </summary>
    /// <param name="obj"></param>
    public void FileList_UpdateWindowInfo(GameObject obj)
    {
        // Copies the labels of the matching entry into the details window and makes that entry the
        // current selection.
        for (int i = 0; i < PointCloudFileList.Count; i++)
        {
            if (PointCloudFileList[i].PointCloudFileButtonObject == obj)
            {
                WindowDetails_Name.text = PointCloudFileList[i].PointCloudFileName.text;
                WindowDetails_Path.text = PointCloudFileList[i].PointCloudFilePath.text;
                WindowDetails_Format.text = PointCloudFileList[i].PointCloudFileFormat.text;
                WindowDetails_Size.text = PointCloudFileList[i].PointCloudFileSize;
                WindowDetails_Frames.text = PointCloudFileList[i].PointCloudFrameCountText.text;
                WindowDetails_Topics.text = PointCloudFileList[i].BagTopicString;
                WindowDetails_Date.text = PointCloudFileList[i].PointCloudRecordDate;

                selectedPointCloudFileDetails = selectPointCloudFileDetails_Temp = PointCloudFileList[i];
                return;
            }
        }
    }
    /// <summary>
    /// 抓取当前一帧视窗截图保存
    /// 视频的一定是对应的时间轴
    /// 点云的应该要根据点云生成之前的界面
    /// </summary>
    public void FileList_CaptrueFileScreenshot()
    {

    }
    /// <summary>
    /// 记录目前数据列表里的项目，以生成存储文件
    /// </summary>
    [ContextMenu("Record!")]
    public void FileList_RecordDetailInfoToLocal()
    {
        // FileMode.Create truncates any earlier file. The layout is a count line, then for each
        // entry a '#' header, the full path and the other keys, which the reader depends on.
        FileStream FS_Stream = new FileStream(Application.streamingAssetsPath + "/LocalFileDetails.txt", FileMode.Create);
        StreamWriter SW_DetailFile = new StreamWriter(FS_Stream, Encoding.UTF8);
        if (PointCloudFileList.Count > 0)
        {
            SW_DetailFile.WriteLine("TotalFileDetails=" + PointCloudFileList.Count.ToString());
            for (int i = 0; i < PointCloudFileList.Count; i++)
            {
                SW_DetailFile.WriteLine("####File Detail " + i.ToString() + "####");
                SW_DetailFile.WriteLine("PointCloudFileFullPath=" + PointCloudFileList[i].PointCloudFileFullPath);
                SW_DetailFile.WriteLine("PointCloudFileID=" + PointCloudFileList[i].PointCloudFileID.ToString());
                SW_DetailFile.WriteLine("PointCloudFileName=" + PointCloudFileList[i].PointCloudFileName.text);
                SW_DetailFile.WriteLine("PointCloudFilePath=" + PointCloudFileList[i].PointCloudFilePath.text);
                // Notes are written raw. A note with line breaks spans several lines, and the
                // reader appends each line that has no '=' to the note.
                SW_DetailFile.WriteLine("PointCloudFileNote=" + PointCloudFileList[i].PointCloudFileNote.text);
                SW_DetailFile.WriteLine("PointCloudFileFormat=" + PointCloudFileList[i].PointCloudFileFormat.text);
                SW_DetailFile.WriteLine("PointCloudFileSize=" + PointCloudFileList[i].PointCloudFileSize);
                SW_DetailFile.WriteLine("PointCloudTotalFrame=" + PointCloudFileList[i].PointCloudFrameCountText.text);
                // The marker is stored as "Yes" or "No"; the reader treats any other value as
                // FALSE.
                SW_DetailFile.WriteLine("PointCloudFileMarker=" + (PointCloudFileList[i].PointCloudFileMarker.isFavorite == FavoriteButton.FavoriteItem.TRUE ? "Yes" : "No"));
                SW_DetailFile.WriteLine("BagTopics=" + PointCloudFileList[i].BagTopicString);
                SW_DetailFile.WriteLine("BagTopics_Img=" + PointCloudFileList[i].BagTopicString_img);
                SW_DetailFile.WriteLine("PointCloudRecordDate=" + PointCloudFileList[i].PointCloudRecordDate);
            }
        }
        else
        {
            SW_DetailFile.WriteLine("NothingRecorded");
        }

        // The writer is closed before its stream so buffered text is flushed to disk.
        SW_DetailFile.Close();
        FS_Stream.Close();
    }
    public void FileList_RecordDetailInfoToLocalDelay()
    {
        // Waits 0.1 s before writing, so edits made this frame, such as a note or favorite change,
        // are in the labels when they are saved.
        StartCoroutine(RecordDetail());
    }

    /// <summary>
    /// 记录需要在下一帧发生，不然会导致记录文件未更新
    /// </summary>
    /// <returns></returns>
    IEnumerator RecordDetail()
    {
        yield return new WaitForSeconds(0.1f);
        // Writes the same layout as FileList_RecordDetailInfoToLocal; both must change together,
        // or entries saved one way will not read back.
        FileStream FS_Stream = new FileStream(Application.streamingAssetsPath + "/LocalFileDetails.txt", FileMode.Create);
        // UTF-8, as the immediate writer uses and as the file is read back.
        StreamWriter SW_DetailFile = new StreamWriter(FS_Stream, Encoding.UTF8);
        if (PointCloudFileList.Count > 0)
        {
            SW_DetailFile.WriteLine("TotalFileDetails=" + PointCloudFileList.Count.ToString());
            for (int i = 0; i < PointCloudFileList.Count; i++)
            {
                SW_DetailFile.WriteLine("####File Detail " + i.ToString() + "####");
                SW_DetailFile.WriteLine("PointCloudFileFullPath=" + PointCloudFileList[i].PointCloudFileFullPath);
                SW_DetailFile.WriteLine("PointCloudFileID=" + PointCloudFileList[i].PointCloudFileID.ToString());
                SW_DetailFile.WriteLine("PointCloudFileName=" + PointCloudFileList[i].PointCloudFileName.text);
                SW_DetailFile.WriteLine("PointCloudFilePath=" + PointCloudFileList[i].PointCloudFilePath.text);
                SW_DetailFile.WriteLine("PointCloudFileNote=" + PointCloudFileList[i].PointCloudFileNote.text);
                SW_DetailFile.WriteLine("PointCloudFileFormat=" + PointCloudFileList[i].PointCloudFileFormat.text);
                SW_DetailFile.WriteLine("PointCloudFileSize=" + PointCloudFileList[i].PointCloudFileSize);
                SW_DetailFile.WriteLine("PointCloudTotalFrame=" + PointCloudFileList[i].PointCloudFrameCountText.text);
                SW_DetailFile.WriteLine("PointCloudFileMarker=" + (PointCloudFileList[i].PointCloudFileMarker.isFavorite == FavoriteButton.FavoriteItem.TRUE ? "Yes" : "No"));
                SW_DetailFile.WriteLine("BagTopics=" + PointCloudFileList[i].BagTopicString);
                SW_DetailFile.WriteLine("BagTopics_Img=" + PointCloudFileList[i].BagTopicString_img);
                SW_DetailFile.WriteLine("PointCloudRecordDate=" + PointCloudFileList[i].PointCloudRecordDate);
            }
        }
        else
        {
            SW_DetailFile.WriteLine("NothingRecorded");
        }

        SW_DetailFile.Close();
        FS_Stream.Close();
    }

    /// <summary>
    /// 解析文件用函数
    /// </summary>
    [ContextMenu("Read!")]
    void FileList_ReadDetailInfoFromLocal()
    {
        // The lists start empty on each read. Entries are rebuilt from the file, and each one
        // whose file no longer exists is skipped.
        DetailType = new List<string>();
        DetailValue = new List<string>();
        DetailFilePath = Path.Combine(Application.streamingAssetsPath, "LocalFileDetails.txt");
        if (new FileInfo(DetailFilePath).Exists)
        {
            Debug.Log("检测到本地播放细节文件");
            DetailFileString = File.ReadAllLines(DetailFilePath);
            // A file whose first line says NothingRecorded leaves the list untouched and is not
            // rewritten.
            if (DetailFileString[0].Contains("NothingRecorded"))
            {
                Debug.Log("Nothing recorded, No details");
                return;
            }
            // Goes up by one each time a block's file exists, so the first kept entry gets index
            // 0, even when earlier blocks were skipped.
            int Index = -1;
            for (int i = 0; i < DetailFileString.Length; i++)
            {
                // A "####File Detail n####" header re-arms newExistFile, so a block whose file was
                // found missing (which cleared the flag) does not stop later blocks from loading.
                // Only a line starting with '#' is a header; a path or note may hold '#'.
                if (DetailFileString[i].StartsWith("#"))
                {
                    newExistFile = true;
                    continue;
                }

                // Splits at the first '=' only, so a value may hold '='. A line without '=' goes on
                // the value of the line before (a note's line break).
                string[] strings = DetailFileString[i].Split('=', 2);
                if (strings.Length < 2)
                {
                    // A note line without '=' is joined to the value before it:
                    // "PointCloudFileNote=first" followed by "second" gives "first\nsecond". The
                    // key is applied again with the longer value.
                    DetailValue[DetailValue.Count - 1] += "\n" + strings[0];
                    DetailsCheckAndSync(ref Index, DetailType[DetailType.Count - 1], DetailValue[DetailValue.Count - 1]);
                    continue;
                }
                DetailType.Add(strings[0]);
                DetailValue.Add(strings[1]);

                DetailsCheckAndSync(ref Index, DetailType[DetailType.Count - 1], DetailValue[DetailValue.Count - 1]);
            }

            // Writes the list back, so blocks skipped for missing files are gone from the file
            // after start-up.
            FileList_RecordDetailInfoToLocal();
        }
        else
        {
            Debug.Log("无本地播放细节文件");
        }
    }

    /// <summary>
    /// 新建一个的标签时，读取这一条值。因为还没有完成一个完整的本地解析，所以先运行一遍该方法以建立文件。
    /// </summary>
    /// <param name="Code"></param>
    /// <param name="Value"></param>
    void DetailsCheckAndSync(ref int Index, string Code, string Value)
    {
        // Applies one key=value pair to the entry at Index. The full-path key must come first in
        // each block, because it creates the entry that the later keys fill.
        if (!newExistFile)
        {
            return;
        }

        switch (Code)
        {
            case "TotalFileDetails":
                PointCloudFileList.Clear();
                break;
            case "PointCloudFileID":
                PointCloudFileList[Index].PointCloudFileID = int.Parse(Value);
                break;
            case "PointCloudFileName":
                PointCloudFileList[Index].PointCloudFileName.text = Value;
                break;
            case "PointCloudFilePath":
                PointCloudFileList[Index].PointCloudFilePath.text = Value;
                break;
            case "PointCloudFileFullPath":
                // A file name holding ':' is read as several names in one folder. If any of them
                // is missing, the rest of the block is skipped.
                string judgeName = Path.GetFileName(Value);
                if (judgeName.Contains(':'))
                {
                    string dirPath = Path.GetDirectoryName(Value);
                    string[] fileArry = judgeName.Split(':');
                    for (int i = 0; i < fileArry.Length; i++)
                    {
                        if (!File.Exists(Path.Combine(dirPath, fileArry[i])))
                        {
                            newExistFile = false;
                        }

                    }
                }
                else
                {
                    // Only the part before the first ';' is checked. For a merged set that is the
                    // first file's full path, e.g. "D:/s/a.pcd" from "D:/s/a.pcd;b.pcd;".
                    if (File.Exists(Value.Split(';')[0]))
                    {
                        Index++;
                        PointCloudFileDetials pointCloudFileDetails = new PointCloudFileDetials(Instantiate(PointCloudFileButtonPrefab, PointCloudFileButtonParent));
                        PointCloudFileList.Add(pointCloudFileDetails);
                        PointCloudFileList[Index].PointCloudFileFullPath = Value;
                        PointCloudFileAddButton.SetAsLastSibling();
                    }
                    else
                    {
                        newExistFile = false;
                    }
                }


                break;
            case "PointCloudFileNote":
                PointCloudFileList[Index].PointCloudFileNote.text = Value;
                break;
            case "PointCloudFileFormat":
                PointCloudFileList[Index].PointCloudFileFormat.text = Value;
                break;
            case "PointCloudFileSize":
                PointCloudFileList[Index].PointCloudFileSize = Value;
                break;
            case "PointCloudTotalFrame":
                PointCloudFileList[Index].PointCloudFrameCountText.text = Value;
                // int.Parse throws on text that is not a number, which stops the rest of the read.
                PointCloudFileList[Index].PointCloudFrameCount = int.Parse(Value);
                break;
            case "PointCloudFileMarker":
                PointCloudFileList[Index].PointCloudFileMarker.isFavorite = (Value == "Yes" ? FavoriteButton.FavoriteItem.TRUE : FavoriteButton.FavoriteItem.FALSE);
                break;
            case "BagTopics":
                PointCloudFileList[Index].BagTopicString = Value;
                // An empty value splits to a list with one empty string. A bag entry would then
                // offer one blank topic.
                PointCloudFileList[Index].BagTopics = Value.Split(';').OfType<string>().ToList();
                break;
            case "BagTopics_Img":
                // Left as the empty default when there is no text, so Player_ClickPlayButton hides
                // the video button for this entry.
                if (Value != "" && Value != null)
                {
                    PointCloudFileList[Index].BagTopicString_img = Value;
                    PointCloudFileList[Index].BagTopics_img = Value.Split(';').OfType<string>().ToList();
                }
                break;
            case "PointCloudRecordDate":
                PointCloudFileList[Index].PointCloudRecordDate = Value;
                break;
        }
    }

    #region Filter

    /// <summary>
    /// 名称搜索
    /// </summary>
    /// <param name="Search"></param>
    public void FileList_Filter_NameSearch(TMP_InputField Search)
    {
        Fliter_SearchString = Search.text;
        // Clearing the search box turns name filtering off instead of matching the empty string.
        Enable_Search = !string.IsNullOrEmpty(Search.text);

        StartCoroutine(FileList_ApplyFlieFilters());
    }
    /// <summary>
    /// 标记搜索
    /// </summary>
    /// <param name="SM"></param>
    public void FileList_Filter_Marker(SwitchManager SM)
    {
        // The switch is identified by its parent object's name, so those names must match these
        // cases.
        switch (SM.transform.parent.name)
        {
            case "Free Slots":
                Fliter_FreeSlots = SM.isOn;
                break;
            case "Only Favorite":
                Fliter_Marked = SM.isOn;
                break;
        }
        // Marker filtering is on only when exactly one switch is on. With both on, or both off,
        // favorites and non-favorites both show.
        Enable_Marker = !(Fliter_FreeSlots == Fliter_Marked);

        StartCoroutine(FileList_ApplyFlieFilters());
    }
    /// <summary>
    /// 格式搜索
    /// </summary>
    /// <param name="SM"></param>
    public void FileList_Filter_Formats(SwitchManager SM)
    {
        switch (SM.transform.parent.name)
        {
            case "PCD":
                Fliter_PCD = SM.isOn;
                break;
            case "BELTARIX_PC":
                Fliter_BELTARIX_PC = SM.isOn;
                break;
            case "BELTARIX_PC_XYZ":
                Fliter_BELTARIX_PC_XYZ = SM.isOn;
                break;
            case "CSV":
                Fliter_CSV = SM.isOn;
                break;
            case "PCAP":
                Fliter_PCAP = SM.isOn;
                break;
            case "BAG":
                Fliter_BAG = SM.isOn;
                break;
        }
        // On when at least one format switch is on; an entry then shows only if its format label
        // matches an enabled format.
        Enable_Formats = !(!Fliter_PCD && !Fliter_BELTARIX_PC && !Fliter_BELTARIX_PC_XYZ && !Fliter_CSV && !Fliter_PCAP && !Fliter_BAG);

        StartCoroutine(FileList_ApplyFlieFilters());
    }

    /// <summary>
    /// Waits 0.3 s, then updates one entry every 0.05 s; 20 entries take about 1.3 s. Each call
    /// starts its own pass, and earlier passes are not stopped.
    /// </summary>
    IEnumerator FileList_ApplyFlieFilters()
    {
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < PointCloudFileList.Count; i++)
        {
            PointCloudFileDetials pointCloudFileDetails = PointCloudFileList[i];
            if (!Enable_Search && !Enable_Marker && !Enable_Formats)
            {
                pointCloudFileDetails.PointCloudFileButtonObject.SetActive(true);
                yield return new WaitForSeconds(0.05f);
                continue;
            }

            bool IsShowThis;
            // The checks run in order and the first failure hides the entry, so an entry is shown
            // only if it passes every active filter.
            if (Enable_Search && !Check_Name(pointCloudFileDetails))
            {
                IsShowThis = false;
            }
            else if (Enable_Marker && !Check_Marker(pointCloudFileDetails))
            {
                IsShowThis = false;
            }
            else if (Enable_Formats && !Check_Format(pointCloudFileDetails))
            {
                IsShowThis = false;
            }
            else
            {
                IsShowThis = true;
            }
            pointCloudFileDetails.PointCloudFileButtonObject.SetActive(IsShowThis);
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
    }

    bool Check_Name(PointCloudFileDetials Detail)
    {
        bool IsTrue = false;
        // Case-insensitive substring match on the displayed name.
        if (Detail.PointCloudFileName.text.ToLower().Contains(Fliter_SearchString.ToLower()))
        {
            IsTrue = true;
        }
        return IsTrue;
    }

    bool Check_Marker(PointCloudFileDetials Detail)
    {
        bool IsTrue = false;
        // Non-favorites pass when Free Slots is on; favorites pass when Only Favorite is on.
        if (Detail.PointCloudFileMarker.isFavorite == FavoriteButton.FavoriteItem.FALSE && Fliter_FreeSlots)
        {
            IsTrue = true;
        }
        else if (Detail.PointCloudFileMarker.isFavorite == FavoriteButton.FavoriteItem.TRUE && Fliter_Marked)
        {
            IsTrue = true;
        }
        return IsTrue;
    }

    bool Check_Format(PointCloudFileDetials Detail)
    {
        bool IsTrue = false;
        // Compares the displayed format text, lower-cased. Entries labelled "record" match none of
        // these cases and are hidden while any format filter is on.
        if (Detail.PointCloudFileFormat.text.ToLower() == "pcd" && Fliter_PCD)
        {
            IsTrue = true;
        }
        else if (Detail.PointCloudFileFormat.text.ToLower() == "beltarix_pc" && Fliter_BELTARIX_PC)
        {
            IsTrue = true;
        }
        else if (Detail.PointCloudFileFormat.text.ToLower() == "beltarix_pc_xyz" && Fliter_BELTARIX_PC_XYZ)
        {
            IsTrue = true;
        }
        else if (Detail.PointCloudFileFormat.text.ToLower() == "csv" && Fliter_CSV)
        {
            IsTrue = true;
        }
        else if (Detail.PointCloudFileFormat.text.ToLower() == "pcap" && Fliter_PCAP)
        {
            IsTrue = true;
        }
        else if (Detail.PointCloudFileFormat.text.ToLower() == "bag" && Fliter_BAG)
        {
            IsTrue = true;
        }
        return IsTrue;
    }
    #endregion
    #endregion
    #endregion

    #region//数据细节的Player内控制器UI改变与请求
    /// <summary>
    /// 启动播放指令，再改变UI
    /// 是在FileList_的两个委托下的收集信息列表的最底层，是在复盘界面中对播放该文件进行确认前的判断层
    /// </summary>
    public void Player_ClickPlayButton()
    {

        // Resets the camera pose before anything else, unless DoNotResetPose is set.
        if (!DoNotResetPose)
        {
            MouseRViz.Instance.ResetPose();
        }
        if (!playAfterSelectFile)
        {
            if (selectedPointCloudFileDetails != selectPointCloudFileDetails_Temp)
            {
                selectedPointCloudFileDetails = selectPointCloudFileDetails_Temp;
            }
        }

        // The point-cloud topic selector is shown only for entries whose format text is exactly
        // "bag". It is rebuilt from BagTopics.
        LocalDataConverterUIController.Instance.bagTopicSelector.gameObject.SetActive(selectedPointCloudFileDetails.PointCloudFileFormat.text == "bag");
        if (LocalDataConverterUIController.Instance.bagTopicSelector.gameObject.activeSelf)
        {
            LocalDataConverterUIController.Instance.bagTopicSelector.itemList.Clear();
            for (int i = 0; i < selectedPointCloudFileDetails.BagTopics.Count; i++)
            {
                HorizontalSelector.Item item = new HorizontalSelector.Item();
                item.itemTitle = selectedPointCloudFileDetails.BagTopics[i];
                LocalDataConverterUIController.Instance.bagTopicSelector.itemList.Add(item);
            }

            if (selectedPointCloudFileDetails.BagTopics.Count > 0)
            {
                LocalDataConverterUIController.Instance.selectedTopic = selectedPointCloudFileDetails.BagTopics[0];
                // Brings the selector back to the first item when its old index is out of range
                // for this file's topic list.
                if (LocalDataConverterUIController.Instance.bagTopicSelector.index >= selectedPointCloudFileDetails.BagTopics.Count)
                {
                    LocalDataConverterUIController.Instance.bagTopicSelector.index = 0;
                }
                LocalDataConverterUIController.Instance.bagTopicSelector.UpdateUI();

            }
        }

        // Image topics are cleared for every file. When present, the video button is shown and the
        // first image topic is selected; otherwise the video panel is closed.
        LocalDataConverterUIController.Instance.bagTopicSelector_img.itemList.Clear();
        if (selectedPointCloudFileDetails.BagTopics_img.Count > 0)
        {
            VideoImageBtn.SetActive(true);
            for (int i = 0; i < selectedPointCloudFileDetails.BagTopics_img.Count; i++)
            {
                HorizontalSelector.Item item = new HorizontalSelector.Item();
                item.itemTitle = selectedPointCloudFileDetails.BagTopics_img[i];
                LocalDataConverterUIController.Instance.bagTopicSelector_img.itemList.Add(item);
            }

            LocalDataConverterUIController.Instance.selectedTopic_img = selectedPointCloudFileDetails.BagTopics_img[0];
            LocalDataConverterUIController.Instance.bagTopicSelector_img.index = 0;
            LocalDataConverterUIController.Instance.bagTopicSelector_img.UpdateUI();
        }
        else
        {
            StartCoroutine(LaterCloseVideoUI());
            VideoImageBtn.SetActive(false);
        }
        // Record entries restart at frame id 1 and at the first file of their set.
        if (selectedPointCloudFileDetails.PointCloudFileFormat.text == "record")
        {
            LocalDataPlayer.Instance.realFrameid = 1;
            LocalDataPlayer.Instance.currentApolloFileIndex = 0;
        }

        // The rest runs after a one-second delay in LocalFilePlay, which reads
        // selectedPointCloudFileDetails only when the delay ends.
        StartCoroutine(LocalFilePlay());
    }

    IEnumerator LaterCloseVideoUI()
    {
        yield return new WaitForSeconds(0.1f);
        // Closes the video panel 0.1 s after the call.
        BagVideoPanel.WindowOut();
    }
    IEnumerator LocalFilePlay()
    {
        // A ';' in the full path marks a merged set: "pcd" becomes multiPcd, "record" becomes
        // multiRecord, and anything else stays other. A single path becomes record or other.
        yield return new WaitForSeconds(1f);
        currentPlayingFilesType = PlayingFilesType.other;
        if (selectedPointCloudFileDetails.PointCloudFileFullPath.Contains(';'))
        {
            Tip_FileName_Player.text = selectedPointCloudFileDetails.PointCloudFileName.text;
            LocalDataPlayer.Instance.realFrameid = 1;
            if (selectedPointCloudFileDetails.PointCloudFileFormat.text == "pcd")
            {
                currentPlayingFilesType = PlayingFilesType.multiPcd;
            }
            else if (selectedPointCloudFileDetails.PointCloudFileFormat.text == "record")
            {
                currentPlayingFilesType = PlayingFilesType.multiRecord;
            }
            LocalDataPlayer.Instance.Player_Pause();
            LocalDataPlayer.Instance.Player_PlayPause();
        }
        else
        {
            Tip_FileName_Player.text = Path.GetFileName(selectedPointCloudFileDetails.PointCloudFileFullPath);
            if (selectedPointCloudFileDetails.PointCloudFileFormat.text == "record")
            {
                currentPlayingFilesType = PlayingFilesType.record;
            }
            LocalDataPlayer.Instance.realFrameid = 1;
            LocalDataPlayer.Instance.Player_Pause();
            if (LocalDataPlayer.Instance.JudgeFileIsApollo(selectedPointCloudFileDetails.PointCloudFileFullPath))
            {
                LocalDataPlayer.Instance.apolloIsFirstTimePlay = true;
            }
            // Hides both channel dropdowns and the Apollo button before a single file plays.
            Instance.Apollo_InitializeUI(null, null);
            LocalDataPlayer.Instance.Player_PlayPause();
        }


    }

    /// <summary>
    /// 选中切换时按钮隐藏
    /// </summary>
    public void FileList_NoteSelect(bool IsSelected)
    {
        LocalDataHotKeys.SetActive(!IsSelected);
    }


    #endregion

    #region ApolloDropDown
    /// <summary>
    /// Rebuilds each dropdown by copying its current first item as a template, so that item must
    /// exist whenever a list is non-empty. A name longer than 16 characters that contains '/' loses
    /// everything up to and including the first '/', so "/sensor/front/points" shows as
    /// "sensor/front/points".
    /// </summary>
    public void Apollo_InitializeUI(List<string> PC, List<string> BB)
    {
        if (PC != null && PC.Count > 0)
        {
            PCDropDown.gameObject.SetActive(true);

            var temp = PCDropDown.dropdownItems[0];
            PCDropDown.dropdownItems.Clear();
            for (int i = 0; i < PC.Count; i++)
            {
                PCDropDown.dropdownItems.Add(new CustomDropdown.Item(temp));
                if (PC[i].Length > 16 && PC[i].Contains("/"))
                {
                    var index = PC[i].IndexOf("/");
                    PCDropDown.dropdownItems[i].itemName = PC[i].Remove(0, index + 1);
                }
                else
                {
                    PCDropDown.dropdownItems[i].itemName = PC[i];
                }
            }
            PCDropDown.SetupDropdown();
            PCDropDown.selectedItemIndex = 0;
            Debug.Log("PC 不为空");
        }
        else
        {
            // With no point-cloud channels the dropdown is hidden but still set up, and its
            // selection returns to 0.
            PCDropDown.gameObject.SetActive(false);
            PCDropDown.SetupDropdown();
            PCDropDown.selectedItemIndex = 0;
            Debug.Log("PC 为空");
        }

        if (BB != null && BB.Count > 0)
        {
            BBDropDown.gameObject.SetActive(true);

            var temp = BBDropDown.dropdownItems[0];
            BBDropDown.dropdownItems.Clear();
            for (int i = 0; i < BB.Count; i++)
            {
                BBDropDown.dropdownItems.Add(new CustomDropdown.Item(temp));
                if (BB[i].Length > 16 && BB[i].Contains("/"))
                {
                    var index = BB[i].IndexOf("/");
                    BBDropDown.dropdownItems[i].itemName = BB[i].Remove(0, index + 1);
                }
                else
                {
                    BBDropDown.dropdownItems[i].itemName = BB[i];
                }
            }
            BBDropDown.SetupDropdown();
            BBDropDown.selectedItemIndex = 0;
            Debug.Log("BB 不为空");
        }
        else
        {
            BBDropDown.gameObject.SetActive(false);
            Debug.Log("BB 为空");
        }

        // The Apollo button is shown only while at least one of the two dropdowns is visible.
        bool enableDropDown = (PCDropDown.gameObject.activeSelf || BBDropDown.gameObject.activeSelf);
        ApolloButton.SetActive(enableDropDown);
    }

    public void Apollo_ChangePointCloud()
    {
        // The dropdown index is used directly in the player's channel and frame-count arrays, so
        // the dropdown order must match msgChannelNameList.
        LocalDataPlayer.Instance.selectChannelName_PointCloud = LocalDataPlayer.Instance.msgChannelNameList[PCDropDown.index];
        LocalDataPlayer.Instance.MaxFrameCount = LocalDataPlayer.Instance.apolloChannelFrameCountArr[PCDropDown.index];
        // A channel with no frames only raises a warning; the player state is left as it was.
        if (LocalDataPlayer.Instance.MaxFrameCount <= 0)
        {
            Global.Instance.Notifications("警告", "所选topic里没有点云", "Warning", "The selected topic has no pointcloud");
        }
        else 
        {

            // Restarts from frame 0 and sizes the slider to the new channel's frame count before
            // playing.
            LocalDataPlayer.Instance.frame_id = 0;
            LocalDataPlayer.Instance.Slider_DataPlayer.mainSlider.maxValue = LocalDataPlayer.Instance.MaxFrameCount;
            LocalDataPlayer.Instance.Player_Play();
            Debug.Log("channel is: " + LocalDataPlayer.Instance.selectChannelName_PointCloud);
        }
    }

    public void Apollo_ChangeBBox()
    {
        // Uses the same index mapping as the point-cloud dropdown, against msgChannelName_BoxList.
        LocalDataPlayer.Instance.selectChannelName_Box = LocalDataPlayer.Instance.msgChannelName_BoxList[BBDropDown.index];
        Debug.Log("ChannelBBox is: " + LocalDataPlayer.Instance.selectChannelName_Box);
    }
    public void VideoUIScaleUpDown(bool Up)
    {
        // Steps up or down and clamps to 0..5; pressing up at step 5 keeps the largest size.
        VideoUIScaleIndex = Up ? VideoUIScaleIndex + 1 : VideoUIScaleIndex - 1;

        VideoUIScaleIndex = Mathf.Clamp(VideoUIScaleIndex, 0, 5);
        switch (VideoUIScaleIndex)
        {
            case 0:
                VideoContent.sizeDelta = new Vector2(462, 325);
                break;
            case 1:
                VideoContent.sizeDelta = new Vector2(670, 445);
                break;
            case 2:
                VideoContent.sizeDelta = new Vector2(830, 565);
                break;
            case 3:
                VideoContent.sizeDelta = new Vector2(1097f, 685f);
                break;
            case 4:
                VideoContent.sizeDelta = new Vector2(1310f, 805);
                break;
            case 5:
                VideoContent.sizeDelta = new Vector2(1630f, 985f);
                break;
            default:
                break;
        }
    }

    public void UpdateVideoImage(Texture2D T2D)
    {
        // Shows NoSignal at 5% opacity when there is no frame, and full-colour frames otherwise.
        if (T2D == null)
        {
            VideoImage.texture = NoSignal;
            VideoImage.color = new Color(1, 1, 1, .05f);
        }
        else
        {
            VideoImage.texture = T2D;
            VideoImage.color = Color.white;
        }
    }
    #endregion

    #region Multi-threaded Demos

    #region//通过AwaitOpen功能按钮打开文件指定位置
    /// <summary>
    /// 打开单一文件播放区
    /// </summary>
    public void OpenSingleFile_Player()
    {
    }
    /// <summary>
    /// 打开单一文件转换区区
    /// </summary>
    public void OpenSingleFile_Convertor()
    {
    }

    /// <summary>
    /// Blocking dialog limited to image files. The chosen paths are only written to the log.
    /// </summary>
    public void OpenFiles()
    {
        var extensions = new[] {
            new ExtensionFilter("Image Files", "png", "jpg", "jpeg" )
        };

        //用来打开“选择打开界面”的窗体界面
        var paths = FileBrowser.Instance.OpenFiles("Some Prompt", "", "", extensions);


        Debug.Log("OpenSingleFile: " + paths.CTDump(), this);
    }
    #endregion

    public void OpenSingleFolder()
    {
        // Blocking folder pick; its result replaces FilePath_Player.
        FilePath_Player = FileBrowser.Instance.OpenSingleFolder();

        Debug.Log("OpenSingleFolder: '" + FilePath_Player + "'", this);
    }

    public void OpenFolders()
    {
        var paths = FileBrowser.Instance.OpenFolders();


        Debug.Log("OpenFolders: " + paths.CTDump(), this);
    }

    /// <summary>
    /// 几种打开方式、打开的功能实现地方
    /// </summary>
    public void SaveFile()
    {
        // On web platforms a fixed byte payload is set as the data to save before the dialog
        // opens.
        if (BaseHelper.isWebPlatform)
        {
            FileBrowser.Instance.CurrentSaveFileData = System.Text.Encoding.UTF8.GetBytes("Content created with File Browser PRO: https://assetstore.unity.com/packages/slug/98713?aid=1011lNGT");
        }

        // Blocking save dialog with default name "pcdfile" and extension pcd. The path it returns
        // becomes the convertor output path.
        FileSavePath_Convertor = FileBrowser.Instance.SaveFile("pcdfile", "pcd");

        Debug.Log("SaveFile: '" + FileSavePath_Convertor + "'", this);
    }

    /// <summary>
    /// 只支持播放区
    /// </summary>
    public void OpenSingleFileAsync_Player()
    {
        // The result arrives later through onOpenFilesComplete, which checks CurrentFileUser; this
        // method sets it right after the dialog is requested.
        var extensions_Player = new[] {
                new ExtensionFilter("PointCloud Files", "beltarix_pc", "beltarix_pc_xyz", "pcd", "csv", "pcap", "bag"),
            };


        FileBrowser.Instance.OpenSingleFileAsync("Open file", "", "", extensions_Player);
        CurrentFileUser = FileUser.LocalDataPlayer;
    }

    public void OpenSingleFileAsync_Convertor()
    {
        var extensions_Convertor = new[] {
            new ExtensionFilter("PointCloud Files", "beltarix_pc", "beltarix_pc_xyz", "pcd", "csv", "pcap", "bag")
        };
        // Same filter as the player dialog; the result is read as a convertor source because
        // CurrentFileUser is set to LocalDataConvertor.
        FileBrowser.Instance.OpenSingleFileAsync("Open file", "", "", extensions_Convertor);
        CurrentFileUser = FileUser.LocalDataConvertor;
    }

    /// <summary>
    /// Tells the shared browser callbacks which feature opened the dialog.
    /// </summary>
    public enum FileUser
    {
        LocalDataPlayer,
        LocalDataConvertor,
        SysConfig,
        LiDARCURL,
        CamInternalCalibration,
        CamExternalCalibration,
        LiDARFusionMartix,
    }

    /// <summary>
    /// Opens a multi-select dialog. The argument decides whether onOpenFilesComplete plays what it
    /// adds; UDPClient.ifPause is set before the call and cleared after it.
    /// </summary>
    public void OpenFilesAsync(bool playafterselectfile)
    {
        var ExtensionsString = new string[] { "pcd", "beltarix_pc", "beltarix_pc_xyz", "csv", "pcap", "bag", "00000", "*" };
        //UDP线程暂停
        UDPClient.Instance.ifPause = true;
        FileBrowser.Instance.OpenFilesAsync(true);
        CurrentFileUser = FileUser.LocalDataPlayer;
        playAfterSelectFile = playafterselectfile;
        Debug.Log("OpenFilesAsync");
        //UDP线程恢复
        UDPClient.Instance.ifPause = false;
    }

    public void OpenSingleFolderAsync()
    {
        FileBrowser.Instance.OpenSingleFolderAsync();

        Debug.Log("OpenSingleFolderAsync");
    }

    public void OpenFoldersAsync()
    {
        Debug.Log("OpenFoldersAsync");
    }



    /// <summary>
    /// 无界面保存功能
    /// </summary>
    public void SaveFileAsync()
    {
        // The default name is targetFileType followed by the current time as yyyyMMddHHmm with the
        // colons removed. A title containing "pcd" always saves as .pcd; any other title is used
        // as the extension.
        if (BaseHelper.isWebPlatform)
        {
            FileBrowser.Instance.CurrentSaveFileData = System.Text.Encoding.UTF8.GetBytes("Content created with File Browser PRO: https://assetstore.unity.com/packages/slug/98713?aid=1011lNGT");
        }

        if (targetFileType.Contains("pcd"))
        {
            FileBrowser.Instance.SaveFile(targetFileType + System.DateTime.Now.ToString("yyyy:MM:dd:HH:mm").Replace(":", ""), "pcd");
        }
        else
        {
            FileBrowser.Instance.SaveFile(targetFileType+ System.DateTime.Now.ToString("yyyy:MM:dd:HH:mm").Replace(":", ""), targetFileType);
        }
    }




    /// <summary>
    /// 播放指令，传入单一文件路径，来载入播放面板，走一次子父逻辑
    /// 例子是一个创建DataDetails的示例
    /// </summary>
    /// <param name="singleFile"></param>
    public void PlayData_ByCommondLine(string singleFile)
    {
        // Adds a new entry for the given path and plays it straight away. Unlike
        // onOpenFilesComplete it does not look for an existing entry with the same path and does
        // not rewrite the details file.
        LocalDataPlayer.Instance.Player_Pause();

        FilePath_Player = singleFile;
        if (FilePath_Player != null)
        {
            string tempName = Path.GetFileName(FilePath_Player);

            //对名称进行分拣
            string[] NameWithFormat = GetNameAndFormat(tempName);
            //首先生成一个形式上的数据格子，这个数据格子不是新建的，是原有存在的，只是在根据List的关系分配一下位置
            FileList_GenerateNewFileStruct(tempName, FilePath_Player);
            //根据文件路径获取对应的文件数据，返回到格子中，目的是获得点云的数据详情
            Draverix.LocalFileMsg lfm = LocalDataPlayer.Instance.GetLocalFileMsg(NameWithFormat[1], FilePath_Player);
            lfm.name = NameWithFormat[0];
            lfm.format = NameWithFormat[1];
            lfm.path = Path.GetDirectoryName(FilePath_Player);
            FileList_UpdateNewFileStruct(lfm);
            playAfterSelectFile = true;
            // The slot just allocated is selected by index, and with playAfterSelectFile set,
            // Player_ClickPlayButton keeps this selection.
            selectedPointCloudFileDetails = PointCloudFileList[CurrentUpdatingIndex];
            Player_ClickPlayButton();
        }
    }

    /// <summary>
    /// 根据情况判断要执行的方法代码，并将其同步的接口的行为，执行
    /// </summary>
    private void onOpenFilesComplete(bool selected, string singleFile, string[] files)
    {
        // Opens started by other features are left to their own handlers.
        if (CurrentFileUser != FileUser.LocalDataPlayer && CurrentFileUser != FileUser.LocalDataConvertor)
        {
            return;
        }
        if (singleFile == null && (files == null || files.Length == 0))
        {
            return;
        }

        // Clears the chosen bag topic and hides its selector before any new file is handled.
        LocalDataConverterUIController.Instance.selectedTopic = "";
        LocalDataConverterUIController.Instance.bagTopicSelector.gameObject.SetActive(false);
        // Window 0, or the open data-source menu, means the player list; window 1 means the
        // convertor.
        if (WM_LocalData.currentWindowIndex == 0 || PanelState.Instance.IsMenuOpened(PanelState.TopPanels.DataSource))
        {
            /// 多文件list逻辑复合入口
            if (files != null && files.Length > 1)
            {
                // Starts as pcd-only. [a.pcd, b.pcd] stays pcd-only and [r1, r2] of record files
                // becomes record-only. [a.pcd, r1] and [r1, a.pcd] both end as mixed, as does any
                // other file type.
                openedFilesType = OpenFilesType.onlyPcdType;
                foreach (var file in files)
                {
                    /// judge 是否pcd文件
                    if (Path.GetExtension(file).ToLower() != ".pcd")/* PCD文件的处理*/
                    {
                        /// judge 是否record格式
                        if (!LocalDataPlayer.Instance.JudgeFileIsApollo(file))
                        {
                            openedFilesType = OpenFilesType.mixedType;
                            break;
                        }
                        // A record file after pcd files makes the set mixed, as a pcd after a record does.
                        openedFilesType = file == files[0] || openedFilesType == OpenFilesType.onlyRecordType ? OpenFilesType.onlyRecordType : OpenFilesType.mixedType;
                    }
                    else if (openedFilesType != OpenFilesType.onlyPcdType)
                    {
                        openedFilesType = OpenFilesType.mixedType;
                        break;
                    }
                }

                // A mixed set is not merged: each file goes back through this method as a single
                // pick.
                if (openedFilesType == OpenFilesType.mixedType)
                {
                    foreach (var file in files)
                    {
                        onOpenFilesComplete(true, file, null);
                    }
                    return;
                }
                // The combine option is offered only for a set of one kind. pathsRecord keeps the
                // set for the DragDrop_Save and Play handlers chosen in the modal.
                CombineSaveButton.SetActive(openedFilesType == OpenFilesType.onlyPcdType || openedFilesType == OpenFilesType.onlyRecordType);
                DragDropMW_Multiple.ModalWindowIn();
                if (pathsRecord != null)
                {
                    pathsRecord = null;
                }
                pathsRecord = files;
                return;
            }

            FilePath_Player = singleFile;
            // Extensions are compared without the dot and case-sensitively, so ".PCD" fails here.
            // Such a file is accepted only if it is recognised as a record file.
            if (!extensionsArr.Contains(Path.GetExtension(FilePath_Player).Replace(".", "")))
            {
                if (LocalDataPlayer.Instance.JudgeFileIsApollo(FilePath_Player))
                {
                    LocalDataPlayer.Instance.apolloIsFirstTimePlay = true;
                }
                else
                {
                    Global.Instance.Notifications("警告", "未支持的点云文件", "Attention", "Unsupported file!");
                    return;
                }
            }
            Instance.Apollo_InitializeUI(null, null);

            if (FilePath_Player != null)
            {
                // A file already in the list is not added again. It is selected and played only
                // when playAfterSelectFile is set.
                foreach (PointCloudFileDetials pointCloudFileDetails in PointCloudFileList)
                {
                    if (pointCloudFileDetails.PointCloudFileFullPath == FilePath_Player)
                    {
                        if (playAfterSelectFile)
                        {
                            if (playAfterSelectFile)
                            {
                                selectedPointCloudFileDetails = selectPointCloudFileDetails_Temp = pointCloudFileDetails;
                                Player_ClickPlayButton();
                            }
                        }
                        return;
                    }
                    else
                    {
                        continue;
                    }

                }
                // A new file gets a slot, details from LocalDataPlayer, and then the list is
                // saved.
                string tempName = Path.GetFileName(FilePath_Player);
                //对名称进行分拣
                string[] NameWithFormat = GetNameAndFormat(tempName);
                //首先生成一个形式上的数据格子，这个数据格子不是新建的，是原有存在的，只是在根据List的关系分配一下位置
                FileList_GenerateNewFileStruct(tempName, FilePath_Player);
                //根据文件路径获取对应的文件数据，返回到格子中，目的是获得点云的数据详情
                Draverix.LocalFileMsg lfm = LocalDataPlayer.Instance.GetLocalFileMsg(NameWithFormat[1], FilePath_Player);
                lfm.name = NameWithFormat[0];
                lfm.format = NameWithFormat[1];
                lfm.path = Path.GetDirectoryName(FilePath_Player);
                FileList_UpdateNewFileStruct(lfm);
                if (playAfterSelectFile)
                {
                    selectedPointCloudFileDetails = PointCloudFileList[CurrentUpdatingIndex];
                    Player_ClickPlayButton();
                }
                FileList_RecordDetailInfoToLocal();
                Debug.Log(string.Format("Open Player Files Complete: {0} - '{1}' - {2}", selected, singleFile, FileBrowser.Instance.CurrentOpenSingleFileData == null ? "0" : BaseHelper.FormatBytesToHRF((long)FileBrowser.Instance.CurrentOpenSingleFileData.Length)), this);
            }
        }
        else if (WM_LocalData.currentWindowIndex == 1)
        {
            // In the convertor window the last '.' segment of the path is shown as the source
            // type; e.g. "D:/s/scan.bag" gives "bag".
            FilePath_Convertor = singleFile;
            if (!string.IsNullOrEmpty(FilePath_Convertor))
            {
                Tip_FileName_Convertor.text = System.IO.Path.GetFileName(singleFile);

                // The second-step tip shows only when the source file changes.
                if (preSelectFile != FilePath_Convertor)
                {
                    preSelectFile = FilePath_Convertor;
                    LocalDataConverterUIController.Instance.Tip_SecondStep();
                }

                LocalDataConvertor.Instance.ConvertTargetPath = FilePath_Convertor;
                LocalDataConverterUIController.Instance.ChangeTargetFileTypeShow(FilePath_Convertor.Split('.')[FilePath_Convertor.Split('.').Length - 1]);
                // Languages other than these two get no notification.
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    //这里是提示打开了多少文件
                    case MultiLanguage.PresetLanguage.Chinese:
                        Global.Instance.Notifications("本地数据转换器", Tip_FileName_Convertor.text + "已准备好转换本地点云数据");
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        Global.Instance.Notifications("Local data convertor", Tip_FileName_Convertor.text + " ready to convert local data");
                        break;
                }

                Debug.Log(string.Format("Open Convertor Files Complete: {0} - '{1}' - {2}", selected, singleFile, FileBrowser.Instance.CurrentOpenSingleFileData == null ? "0" : BaseHelper.FormatBytesToHRF((long)FileBrowser.Instance.CurrentOpenSingleFileData.Length)), this);

            }
            else
            {
                Debug.Log("没有选中要转换的文件");
            }
        }
    }


    /// <summary>
    /// Builds one entry for a pcd-only or record-only set. FilesSB holds the first full path, then
    /// the other names, each ending in ';', e.g. "D:/s/a.pcd;b.pcd;".
    /// </summary>
    private void SaveMultiplyFiles(string[] files)
    {
        Debug.Log("选择了多个文件：------------------");
        StringBuilder FilesSB = new StringBuilder();
        FilesSB.Append(files[0]).Append(';');
        for (int i = 1; i < files.Length; i++)
        {
            FilesSB.Append(Path.GetFileName(files[i])).Append(';');
        }

        foreach (PointCloudFileDetials pointCloudFileDetails in PointCloudFileList)
        {
            // An existing entry with the same folder and the same joined path is reused instead of
            // adding a duplicate.
            if (pointCloudFileDetails.PointCloudFilePath.text == Path.GetDirectoryName(files[0]) && pointCloudFileDetails.PointCloudFileFullPath == FilesSB.ToString())
            {
                if (playAfterSelectFile)
                {
                    selectedPointCloudFileDetails = pointCloudFileDetails;
                    Player_ClickPlayButton();
                }
                return;
            }
        }

        string tempName = Path.GetFileName(files[0]);
        //对名称进行分拣
        string[] NameWithFormat = GetNameAndFormat(tempName);
        //首先生成一个形式上的数据格子，这个数据格子不是新建的，是原有存在的，只是在根据List的关系分配一下位置
        FileList_GenerateNewFileStruct(tempName, files[0]);

        //根据文件路径获取对应的文件数据，返回到格子中，目的是获得点云的数据详情
        Draverix.LocalFileMsg lfm = new Draverix.LocalFileMsg
        {
            name = NameWithFormat[0],
            format = NameWithFormat[1],
            path = Path.GetDirectoryName(files[0]),
            fullPath = Path.Combine(Path.GetDirectoryName(files[0]), FilesSB.ToString()),
        };

        // The first part is a full path, which Path.Combine returns as it is; the rest are joined
        // onto the folder. The trailing ';' adds an empty part, which the loop never reaches.
        string[] picFiles = FilesSB.ToString().Split(';');
        if (openedFilesType == OpenFilesType.onlyPcdType)
        {
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo fileInfo = new FileInfo(Path.Combine(lfm.path, picFiles[i]));
                lfm.size += fileInfo.Length;
            }

            // For pcd sets the frame count is the number of files, so a set of 10 files shows 10
            // frames.
            lfm.frames = files.Length;
            FileList_UpdateNewFileStruct(lfm);
            FileList_RecordDetailInfoToLocal();
            if (playAfterSelectFile)
            {
                selectedPointCloudFileDetails = selectPointCloudFileDetails_Temp = PointCloudFileList[CurrentUpdatingIndex];
                Player_ClickPlayButton();
            }
        }
        else if (openedFilesType == OpenFilesType.onlyRecordType)
        {
            // For record sets, sizes and per-file frame counts are summed; e.g. files of 120 and
            // 80 frames give 200. This branch saves the entry but does not start playback.
            int totalframes = 0;
            lfm.isApollo = true;
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo fileInfo = new FileInfo(Path.Combine(lfm.path, picFiles[i]));
                lfm.size += fileInfo.Length;
                totalframes += LocalDataPlayer.Instance.GetFileMsg_Apollo(fileInfo.FullName).frames;
            }
            lfm.frames = totalframes;
            FileList_UpdateNewFileStruct(lfm);
            FileList_RecordDetailInfoToLocal();
        }

    }

    private void onOpenFoldersComplete(bool selected, string singleFolder, string[] folders)
    {
        // Folder picks made for SysConfig are ignored; any other pick becomes FilePath_Player.
        if (CurrentFileUser == FileUser.SysConfig)
        {
            return;
        }

        Debug.Log(string.Format("onOpenFoldersComplete: {0} - '{1}'", selected, singleFolder), this);
        FilePath_Player = singleFolder;
    }

    private void onSaveFileComplete(bool selected, string file)
    {
        if (CurrentFileUser == FileUser.SysConfig)
        {
            return;
        }

        // A cancelled or empty save asks the user to choose again and does not start the
        // conversion.
        if (string.IsNullOrEmpty(file))
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    Global.Instance.Notifications("本地数据转换器", "未选择文件保存路径,请重新选择保存路径!");
                    break;
                case MultiLanguage.PresetLanguage.English:
                    Global.Instance.Notifications("Local data convertor", "The file saving path is not selected, please select a new saving path!");
                    break;
            }
            return;
        }
        FileSavePath_Convertor = file;
        if (FileSavePath_Convertor != null)
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    Global.Instance.Notifications("本地数据转换器", "开始文件格式转换,请勿进行其他操作");
                    break;
                case MultiLanguage.PresetLanguage.English:
                    Global.Instance.Notifications("Local data convertor", "Start convert data,please do not perform other operations");
                    break;
            }

            // Advances the convertor tips, starts the conversion coroutine on this component, and
            // pauses playback.
            LocalDataConverterUIController.Instance.StopTip_ThirdStep();
            StartCoroutine(LocalDataConvertor.Instance.StartConvertData());
            LocalDataPlayer.Instance.Player_Pause();
        }
        else
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    Global.Instance.Notifications("本地数据转换器", "请指定保存路径");
                    break;
                case MultiLanguage.PresetLanguage.English:
                    Global.Instance.Notifications("Local data convertor", "Please specify a save path");
                    break;
            }
        }
        Debug.Log(string.Format("onSaveFileComplete: {0} - '{1}' - {2}", selected, file, FileBrowser.Instance.CurrentSaveFileData == null ? "0" : BaseHelper.FormatBytesToHRF((long)FileBrowser.Instance.CurrentSaveFileData.Length)), this);
    }
    #endregion

    #region Drag and Drop

    private void DragDrop_DragEnter()
    {
        Debug.LogError("DragEnter");
    }

    private void DragDrop_DragExit()
    {
        Debug.LogError("DragExit");
    }

    [SerializeField] public ModalWindowManager DragDropMW_Single;
    [SerializeField] public ModalWindowManager DragDropMW_Multiple;

    [SerializeField] public CanvasGroup DragDropCanvas;

    [SerializeField] public CanvasGroup DragImage_Separate;
    [SerializeField] public CanvasGroup DragImage_Combined;



    /// <summary>
    /// One path opens the single-file modal. Several paths are trimmed and sorted the same way
    /// onOpenFilesComplete sorts them, and open the multi-file modal. In every case the paths are
    /// kept in pathsRecord for the Save and Play handlers.
    /// </summary>
    private void DragDrop_Drop(string[] paths)
    {
        if (paths.Length == 0)
        {
            Debug.Log("Error,No file drag in");
            return;
        }
        else if (paths.Length == 1)
        {
            DragDropMW_Single.ModalWindowIn();
        }
        else if (paths.Length > 1)
        {
            openedFilesType = OpenFilesType.onlyPcdType;

            for (int i = 0; i < paths.Length; i++)
            {
                // Each path is cut at its first invalid path character before its extension is
                // checked.
                paths[i] = RemoveIllegalCharactersAndAfter(paths[i]);
                /// judge 是否pcd文件
                if (Path.GetExtension(paths[i]).ToLower() != ".pcd")/* PCD文件的处理*/
                {
                    /// judge 是否record格式
                    if (LocalDataPlayer.Instance.JudgeFileIsApollo(paths[i]) && (i == 0 || openedFilesType == OpenFilesType.onlyRecordType))
                    {
                        openedFilesType = OpenFilesType.onlyRecordType;
                        continue;
                    }

                    openedFilesType = OpenFilesType.mixedType;
                    break;
                }
                else if (openedFilesType == OpenFilesType.onlyRecordType)
                {
                    openedFilesType = OpenFilesType.mixedType;
                    break;
                }
            }
            CombineSaveButton.SetActive(openedFilesType == OpenFilesType.onlyPcdType || openedFilesType == OpenFilesType.onlyRecordType);

            DragDropMW_Multiple.ModalWindowIn();
        }

        if (pathsRecord != null)
        {
            pathsRecord = null;
        }
        pathsRecord = paths;
        RebuildPathsRecord();

    }

    /// <summary>
    /// Returns the text before the first character that Path.GetInvalidPathChars lists, such as the
    /// null character; e.g. "a.pcd" followed by a null character and more text gives "a.pcd". Null
    /// input throws ArgumentNullException.
    /// </summary>
    public string RemoveIllegalCharactersAndAfter(string input)
    {
        if (input == null)
        {
            throw new ArgumentNullException(nameof(input), "Input string cannot be null.");
        }

        // 使用HashSet<char>存储所有非法字符以快速查找
        HashSet<char> InvalidPathChars = Path.GetInvalidPathChars().ToHashSet();

        for (int i = 0; i < input.Length; i++)
        {
            if (InvalidPathChars.Contains(input[i]))
            {
                return input.Substring(0, i);
            }
        }

        return input;
    }

    // 截去路径中已知扩展名之后的多余字符，使其重新指向正确的文件
    private void RebuildPathsRecord()
    {
        // Matching is case-sensitive, and a path with none of these extensions, such as a record
        // file, is left as it is.
        for (int i = 0; i < pathsRecord.Length; i++)
        {
            for (int j = 0; j < extensionsArr.Length; j++)
            {
                if (pathsRecord[i].Contains("." + extensionsArr[j]))
                {
                    int index = pathsRecord[i].LastIndexOf("." + extensionsArr[j]);
                    // Truncates everything after the last occurrence of the first matching
                    // extension, so "a.pcd.tmp" becomes "a.pcd". Order of extensionsArr matters:
                    // "beltarix_pc_xyz" is tested before "beltarix_pc" so an .beltarix_pc_xyz path is not cut
                    // to ".beltarix_pc".
                    pathsRecord[i] = pathsRecord[i].Substring(0, index) + "." + extensionsArr[j];
                    break;
                }
            }
        }
    }

    public void DragDrop_EnterDashLine(bool Combine)
    {
    }


    public void DragDrop_ExitDashLine()
    {
    }

    public void DragDrop_SaveCombine()
    {
        // Pauses playback and adds the kept set as one merged entry without playing it.
        LocalDataPlayer.Instance.Player_Pause();
        playAfterSelectFile = false;
        SaveMultiplyFiles(pathsRecord);
        PanelState.Instance.OpenFunction(PanelState.DataSourceEnum.LocalData);
    }
    public void DragDrop_SaveStandalone()
    {
        // Each kept path is added as its own entry. Because playAfterSelectFile is false, none of
        // them starts playing.
        LocalDataPlayer.Instance.Player_Pause();
        playAfterSelectFile = false;
        for (int i = 0; i < pathsRecord.Length; i++)
        {
            onOpenFilesComplete(true, pathsRecord[i], null);
        }
        PanelState.Instance.OpenFunction(PanelState.DataSourceEnum.LocalData);
    }

    /// <summary>
    /// The last multi-file pick or drop. The Save and Play handlers read it, and
    /// FileList_UpdateNewFileStruct uses its length for a merged record name.
    /// </summary>
    string[] pathsRecord;
    bool UseCombine;

    /// <summary>
    /// 这是复数导入后的操作方用与保存后窗口切换并播放
    /// </summary>
    public void DragDrop_SaveData()
    {
        // Only the first kept path is added to the list, without playing.
        LocalDataPlayer.Instance.Player_Pause();
        playAfterSelectFile = false;
        var pathType = Path.GetExtension(pathsRecord[0]).Replace(".", "");
        onOpenFilesComplete(true, pathsRecord[0], null);
        PanelState.Instance.OpenFunction(PanelState.DataSourceEnum.LocalData);
    }


    /// <summary>
    /// Adds the first dropped file, then, if it is supported, plays the entry at
    /// CurrentUpdatingIndex. That entry is then removed from the list and the saved file, so the
    /// file plays without staying in the list.
    /// </summary>
    public void DragDrop_PlayData()
    {
        Global.Instance.LocalData_CloseOnlineBeforeLocalPlay();
        DragDrop_SaveData();
        var pathType = Path.GetExtension(pathsRecord[0]).Replace(".", "");
        if (extensionsArr.Contains(pathType) || LocalDataPlayer.Instance.JudgeFileIsApollo(pathsRecord[0]))
        {
            selectedPointCloudFileDetails = PointCloudFileList[CurrentUpdatingIndex];
            playAfterSelectFile = true;
            Player_ClickPlayButton();
            FileList_DeleteThisFileStruct(selectedPointCloudFileDetails.PointCloudFileButtonObject);
        }
        StartCoroutine(DelaySwitchToMainPanel());

    }
    IEnumerator DelaySwitchToMainPanel()
    {
        // Switches to the home page 0.1 s after the call.
        yield return new WaitForSeconds(0.1f);
        PanelState.Instance.OpenTopPanel(PanelState.TopPanels.Homepage);
    }



    #endregion

}
