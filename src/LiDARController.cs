/*
 * Drives a LiDAR unit over HTTP from a Unity UI and records its data. A status check sends
 * get_mode, get_reflectance_mode, get_return_mode and get_roi one after another from the CheckFlow
 * coroutine. CheckFlow polls the reply fields that onRequestFinished fills, and each answer is
 * pushed into the dropdowns and ROI fields. Setting changes from dropdowns, input fields, sliders,
 * the draggable ROI marker or an R+click on the point cloud go out as set_* commands, built on the
 * address that CheckURI resolves from the live connection. Recording either streams a capture
 * download into a file or toggles local UDP or pcap recording, and a command console sends any
 * CURL member to a typed IP and port, shows the reply and can upload firmware.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using BestHTTP.Forms;
using System;
using System.IO;
using BestHTTP;
using Crosstales.Common.Util;
using Crosstales.FB;
using TMPro;
using Michsky.UI.Heat;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour kept as a scene singleton. Most handlers are public so UI events can call them,
/// and Update drives the quick-key ROI picking and the recording-idle timer every frame.
/// </summary>
public class LidarController : MonoBehaviour
{
    
    /// <summary>
    /// Holds the most recently created request; every sender overwrites it, so it only ever refers
    /// to the last request built.
    /// </summary>
    HTTPRequest request;
    /// <summary>
    /// Filled by onRequestFinished when a reply contains a comma and cleared by CheckFlow after
    /// each stage; a non-null value is how CheckFlow learns that a comma-separated reply has
    /// arrived.
    /// </summary>
    string[] responseKeyValues;
    /// <summary>
    /// Holds the whole reply text when it has no comma; CheckFlow treats non-null as the arrival of
    /// a single-value reply and nulls it before sending the next request.
    /// </summary>
    string responseKeyValue;
    /// <summary>
    /// Device address as host:port, used by every status and setting request; CheckURI refreshes it
    /// before each send.
    /// </summary>
    string URI = "";
    /// <summary>
    /// Scratch value that CheckURI builds from the current connection; it is also printed in
    /// CheckURI's error log.
    /// </summary>
    string URIRecord = "";
    /// <summary>
    /// Bare LiDAR IP taken from the current connection; StartRecordingData hands it to the pcap
    /// recorder as the source address.
    /// </summary>
    string IP = "";

    #region Seting Param
    /// <summary>
    /// Kinds of status request whose reply onRequestFinished knows how to apply; record_data has no
    /// branch there.
    /// </summary>
    public enum RequestCommands { none,get_mode, get_reflectance_mode, get_return_mode,get_roi,record_data }
    /// <summary>
    /// Set just before each status request is sent and read by the shared callback when the reply
    /// arrives. A second status request sent before the first reply would make the first reply be
    /// read as the second kind, which is why CheckFlow waits for each reply in turn.
    /// </summary>
    RequestCommands CurrentRequest = RequestCommands.none;

    /// <summary>
    /// Set by Awake to the first instance only.
    /// </summary>
    public static LidarController Instance;
    /// <summary>
    /// Becomes true when a get_mode reply arrives and false when a get_mode request gets no
    /// response.
    /// </summary>
    [HideInInspector]
    public bool NowConnectingLidar = false;

    //Work Mode
    bool UpdateUIOnly;
    /// <summary>
    /// In these dropdowns the item index equals the numeric mode value sent to or read from the
    /// device, so index 3 both shows and sends mode 3.
    /// </summary>
    [Header("Work mode")]
    public CustomDropdown WorkModeDropdown;
    public CustomDropdown ReflectanceDropdown;
    public CustomDropdown ReturnModeDropdown;
    /// <summary>
    /// Last nonzero mode actually sent for each setting; when the user picks index 0, the dropdown
    /// is put back to this value. All three start at 1.
    /// </summary>
    int WorkModeRecord = 1;
    int ReflectanceModeRecord = 1;
    int ReturnModeRecord = 1;

    //ROI
    [Header("ROI")]
    float H_Angle;
    /// <summary>
    /// H_Angle and V_Angle are the ROI center angles shared by the input fields, sliders, marker
    /// and set_roi requests; whichever control changed them last decides what is sent.
    /// </summary>
    float V_Angle;
    public TMP_InputField H_Angle_IPF;
    public TMP_InputField V_Angle_IPF;
    public Michsky.UI.Shift.SliderManager H_Angle_Slider;
    public Michsky.UI.Shift.SliderManager V_Angle_Slider;
    /// <summary>
    /// Draggable marker whose local position maps to the angles as x = H × 4.625 and y = V × 5, so
    /// H 10 and V −2 place it at (46.25, −10).
    /// </summary>
    public RectTransform ROICenter;
    /// <summary>
    /// Shared by the marker and both sliders. It gathers frame time while dragging, and once it
    /// reaches 0.2 s a set_roi is sent and it restarts from zero, so a steady drag sends roughly
    /// five requests per second.
    /// </summary>
    float DragTimer;
    /// <summary>
    /// Stage of the sequential status check; Standby means no check is running.
    /// </summary>
    enum LidarCheckFlow { Standby,CheckWorkingMode_Checking,CheckReflectance_Checking, CheckReturnMode_Checking, CheckROI_Checking, }
    LidarCheckFlow CurrentCheckState = LidarCheckFlow.Standby;
    /// <summary>
    /// Frames waited in the current CheckFlow stage; a stage gives up after 100 frames without a
    /// reply.
    /// </summary>
    int CheckCount = 0;

    //Record
    [Header("Record")]
    public CustomDropdown FilePathDropdown;
    public CustomDropdown FileFormatDropdown;
    /// <summary>
    /// Label beside the record-unit field; SetUnitDescription rewrites it to say whether the number
    /// means frames, MiB, a channel, images, files or seconds.
    /// </summary>
    public SettingsButton FramesOrMiBDescription;
    public TMP_InputField RecordUnitIPF;
    public TMP_InputField FileNameIPF;
    public TextMeshProUGUI FileRecordState;
    /// <summary>
    /// Full target file path, folder + "/" + name + "." + extension, built by GetCompletePath.
    /// </summary>
    string LidarRecord_CompletePath;
    /// <summary>
    /// GetCompletePath resets this to the folder, but OnDataDownloaded sets it to the full file
    /// path it actually writes to.
    /// </summary>
    string LidarRecord_CompleteFolderPath;
    string LidarRecord_FilePath;
    string LidarRecord_FileName;
    string LidarRecord_FileExtension;
    /// <summary>
    /// Number the user typed for the record length; its meaning and allowed range depend on
    /// RecordMode and the extension, as SetRecordingUnit enforces.
    /// </summary>
    int RecordUnit;
    /// <summary>
    /// Bytes per MiB (1024 × 1024), used to show the downloaded size.
    /// </summary>
    const float sizeMB = 1048576.0f;
    /// <summary>
    /// Bytes received in the current HTTP capture; zero tells OnDataDownloaded to create the file
    /// instead of appending to it.
    /// </summary>
    float DataRecordLength;
    float DataRecordButtonRecoverTimer;
    bool NeedButtonRecover;
    /// <summary>
    /// True while capture fragments keep arriving; FinishRecordingEvent clears it about one second
    /// after the last fragment.
    /// </summary>
    bool InRecording;
    float RecordFinishTimer;

    /// <summary>
    /// 0 records through the device's HTTP capture endpoint. Any other value records locally
    /// through udpClient or recordPcap, and the unit is then read as seconds.
    /// </summary>
    int RecordMode;
    public UDPClient udpClient;
    public RecordPcap recordPcap;
    /// <summary>
    /// One format dropdown per RecordMode; UI_SwitchRecordMode shows only the one for the current
    /// mode.
    /// </summary>
    public GameObject SDKSaveFormatDropdown, SaveFormatDropdown;
    CustomDropdown SDKSaveDropdown, SaveDropdown;
    public MainButton RecordButton;
    #endregion

    #region CURL
    [Header("CURL")]
    public TMP_InputField SourceLiDARIP;
    public TMP_InputField SourceLiDARPort;
    /// <summary>
    /// Value appended to commands that take an argument; ParameterTips shows the expected form.
    /// </summary>
    public TMP_InputField Parameter;
    public TMP_InputField ParameterTips;
    public TextMeshProUGUI FirmwareName;
    /// <summary>
    /// Full path of the firmware image chosen in the file browser; the file is read whole from disk
    /// when firmware_update is executed.
    /// </summary>
    string FirmwarePath;
    /// <summary>
    /// Each member name is sent verbatim as the command query, so a name must match the device
    /// command text exactly. Order matters: UpdateChangeToolDropDown writes the names into dropdown
    /// items by index, and UI_ChangeTool parses the selected item name back into a member.
    /// </summary>
    public enum CURL {
        firmware_update,
        get_command,
        get_commands,
        get_command_line,
        get_detector_temps,
        get_enabled,
        get_error_log,
        get_error_log_file,
        get_error_log_size,
        /// <summary>
        /// Its parameter is appended with no "=", so a parameter of 1 sends get_fault_status_1.
        /// </summary>
        get_fault_status_,
        get_frame_rate,
        get_fw_version,
        get_inner_faults,
        get_inner_faults_all_info,
        get_inner_faults_info,
        get_inner_faults_info_network,
        get_lidar_id,
        get_log_snapshot_status,
        get_mode,
        get_model,
        get_mode_status,
        get_motor_speeds,
        get_multiple_return,
        get_pid,
        get_reflectance_mode,
        get_return_mode,
        get_roi,
        get_saved_roi_enable,
        get_saved_roi_center_h,
        get_saved_roi_center_v,
        get_sn,
        get_support, 
        get_sw_version,
        get_temperature,
        get_time,
        get_time_sync_type,
        get_udp_ip,
        get_udp_ports_ip,
        get_uptime,
        get_usage,
        set_clear_inner_fault,
        set_clear_inner_faults,
        set_frame_sync_disable,
        set_force_xyz_pointcloud,
        set_heal_faults_external,
        set_init_faults_info,
        set_inner_fault,
        set_inner_faults,
        set_mode,
        set_multiple_return,
        set_pause,
        set_reboot,
        set_reflectance_mode,
        set_restart,
        set_restart2,
        set_resume,
        set_return_mode,
        set_set_faults_external,
        set_stop,
        set_stop_capture,
        set_stop_raw_raw_capture,
        set_sync_fw_faults,
        set_time_sync_check ,
        set_udp_ports_ip,
        set_udp_raw_port
    }
    /// <summary>
    /// Command currently chosen in the console dropdown.
    /// </summary>
    CURL SelectedCURL = CURL.get_usage;
    /// <summary>
    /// Command whose reply is on screen; its name becomes part of the file that
    /// UI_SaveAndOpenCURLResponse writes.
    /// </summary>
    CURL ResponsedCURL = CURL.get_usage;
    public CustomDropdown LiDARCURLDropDown;
    public GameObject SelectFWObject;
    public GameObject FWNameObject;
    public GameObject ToolBlockObject;
    public GameObject ResponseOutputButton;
    public Michsky.UI.ModernUIPack.TooltipContent ToolTips;
    public FriendsPanelManager ReturnInfoPanel;
    public RectTransform MsgTextRect;
    /// <summary>
    /// Shows the console reply. An exact placeholder string marks the absence of a reply, and
    /// saving compares against it.
    /// </summary>
    public TMP_InputField getLidarReturnMsg;
    /// <summary>
    /// File written by UI_SaveAndOpenCURLResponse in the current working directory.
    /// </summary>
    string CurlResponseAddress;
    public string LidarURI = "";
    public Michsky.UI.Shift.ModalWindowManager FirmwareUpgrade;
    public Michsky.UI.ModernUIPack.LaunchURL OpenUpgradePage;
    int uploadedBytes = 0, totalBytes = 0;
    #endregion

    private void Awake()
    {
        // Only the first instance registers itself; a later instance keeps running, but Instance
        // still points to the first.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // These defaults match format index 0: pcd, one unit, saved to the desktop. The empty name
        // is later replaced by the server's file name when a capture arrives.
        LidarRecord_FileExtension = "pcd";
        RecordUnit = 1;
        LidarRecord_FilePath = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        LidarRecord_FileName = "";
        GetCompletePath();

        // Brings SelectedCURL, the tooltip and the parameter fields in line with whatever the
        // command dropdown shows at start.
        UI_ChangeTool();

        // File-browser results reach this controller only through these events, and only in a
        // standalone build; onOpenFilesComplete then filters them by the current file user.
        if (SysConfig.Instance.IsStandalone)
        {
            FileBrowser.Instance.OnOpenFilesComplete += onOpenFilesComplete;
            FileBrowser.Instance.OnOpenFoldersComplete += onOpenFoldersComplete;
            FileBrowser.Instance.OnSaveFileComplete += onSaveFileComplete;
        }
    }
    /// <summary>
    /// Handling the request when it is done
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    void onRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        // Shared callback for the four status requests. The reply is split on commas into
        // responseKeyValues, or stored whole in responseKeyValue, and is then applied according to
        // CurrentRequest.
        if (response != null)
        {
            // A comma-separated reply, such as the two ROI angles, goes into the array and leaves
            // the single-value field as it was.
            if (response.DataAsText.Contains(","))
            {
                responseKeyValues = response.DataAsText.Split(',');
                for (int i = 0; i < responseKeyValues.Length; i++)
                {
                }
            }

            else
            {
                responseKeyValue = response.DataAsText;
            }

            // The branch is chosen by CurrentRequest as it stands when the reply arrives, not when
            // the request was sent.
            switch (CurrentRequest)
            {
                case RequestCommands.none:
                    break;
                case RequestCommands.get_mode:
                    NowConnectingLidar = true;
                    // Only the first comma-separated field is used. Convert.ToDecimal followed by
                    // the int cast truncates, so "3" and "3.0" both select dropdown index 3.
                    UpdateWorkModeUI((int)Convert.ToDecimal(responseKeyValues[0]));
                    break;
                case RequestCommands.get_reflectance_mode:
                    UpdateReflectanceModeUI((int)Convert.ToDecimal(responseKeyValue));
                    Debug.Log("Lidar response get_reflectance_mode: " + ((int)Convert.ToDecimal(responseKeyValue)).ToString());
                    break;
                case RequestCommands.get_return_mode:
                    UpdateReturnModeUI((int)Convert.ToDecimal(responseKeyValue));
                    Debug.Log("Lidar response get_return_mode: " + ((int)Convert.ToDecimal(responseKeyValue)).ToString());
                    break;
                case RequestCommands.get_roi:
                    // Expects two values, the horizontal then the vertical angle, and writes them
                    // straight into the ROI input fields as text.
                    UpdateROIUI(responseKeyValues[0], responseKeyValues[1]);
                    Debug.Log("Lidar response get_roi: " + responseKeyValues[0]+" , "+ responseKeyValues[1]);
                    break;
            }
        }
        else
        {
            // A missing response to get_mode is the only failure that is recorded, by clearing
            // NowConnectingLidar; other status requests leave the UI unchanged.
            if (CurrentRequest == RequestCommands.get_mode)
            {
                NowConnectingLidar = false;
                Debug.Log("No Lidar response"); 
            }
        }
    }

    /// <summary>
    /// Callback for console commands and the reboot request. It shows the raw reply text, remembers
    /// which command it answers and opens the reply panel; when there is no response, the
    /// placeholder stays.
    /// </summary>
    void onCURLRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        // This placeholder must stay identical to the string compared in
        // UI_SaveAndOpenCURLResponse, or an empty result would be saved as a file.
        getLidarReturnMsg.text = "No LiDAR Information For Now...\u200B\u200B";

        if (response != null)
        {

            getLidarReturnMsg.text = response.DataAsText;

            // Taken from the selection at the moment the reply arrives, not at the moment the
            // request was sent.
            ResponsedCURL = SelectedCURL;

            ReturnInfoPanel.WindowIn();
            Debug.Log("Lidar response : " + response.DataAsText);

        }
        else
        {
            Debug.Log("No Lidar response");
        }

        // Runs whether or not a reply arrived, so the reply text always scrolls back to its start.
        UpdateUtilsInfoLayout();
    }

    #region Record
    /// <summary>
    /// Callback function of the download progress event
    /// </summary>
    /// <param name="request"></param>
    /// <param name="response"></param>
    /// <param name="dataFragment"></param>
    /// <param name="dataFragmentLength"></param>
    /// <returns></returns>
    bool OnDataDownloaded(HTTPRequest request, HTTPResponse response, byte[] dataFragment, int dataFragmentLength)
    {
        // Streaming callback for the HTTP capture, called once per received fragment. With no user
        // file name, the first fragment takes one from the content-disposition header: attachment;
        // filename="scan.pcd" splits on "=" to "scan.pcd", then on "." to the text before the
        // first dot, and loses its quotes to give scan. Later fragments then keep that name.
        if (String.IsNullOrWhiteSpace(LidarRecord_FileName))
        {
            string responseFileName = response.Headers["content-disposition"][0];
            string[] headerSplit = responseFileName.Split('=');
            string[] dot = headerSplit[1].Split('.');
            LidarRecord_FileName = dot[0].Replace("\"","");

            // Rebuilds the full path with the header name; the extension still comes from the
            // selected format.
            GetCompletePath();
            Debug.Log("Use default name: " + LidarRecord_FileName);
        }

        // The pcd_binary format is saved with a .pcd extension, so D/scan.pcd_binary becomes
        // D/scan.pcd. The replace acts on the whole path, so the text pcd_binary anywhere in the
        // folder part changes too.
        if (LidarRecord_CompletePath.Contains("pcd_binary"))
        {
            LidarRecord_CompleteFolderPath = LidarRecord_CompletePath.Replace("pcd_binary", "pcd");
            LidarRecord_CompletePath = LidarRecord_CompletePath.Replace("pcd_binary", "pcd");
        }
        else
        {
            LidarRecord_CompleteFolderPath = LidarRecord_CompletePath;
        }



        // The first fragment of a capture creates or truncates the file, and every later fragment
        // appends. StartRecordingData zeroes DataRecordLength so that each capture starts a new
        // file.
        if (DataRecordLength == 0)
        {
            using (FileStream fileStream = new FileStream(LidarRecord_CompleteFolderPath, FileMode.Create, FileAccess.ReadWrite))
            {
                fileStream.Write(dataFragment, 0, dataFragmentLength);
                fileStream.Close();
                Debug.Log("Create mode ,length: " + dataFragmentLength.ToString());
            }
        }
        else
        {
            using (FileStream fileStream = new FileStream(LidarRecord_CompleteFolderPath, FileMode.Append, FileAccess.Write))
            {
                fileStream.Write(dataFragment, 0, dataFragmentLength);
                fileStream.Close();
                Debug.Log("Append mode ,length: " + dataFragmentLength.ToString());
            }
        }


        // Adds the fragment to the byte count after the write, which also moves the next fragment
        // into append mode.
        UpdateFileRecordState(dataFragmentLength);
        Debug.Log("Message response: " + response.Message);
        return true;
    }
    #endregion

    private bool CheckIP() 
    {
        string ip = SourceLiDARIP.text;
        // 檢查 IP 格式
        if (ip.Split('.').Length != 4)
        {
            print("源IP不合法");
            return false;
        }

        // Everything before the last dot, for example 192.168.1 for 192.168.1.50.
        string head_int_pos = ip.Substring(0, ip.LastIndexOf('.'));


        IPAddress ipaddress;


        if (IPAddress.TryParse(ip, out ipaddress) && ipaddress.ToString() != "0.0.0.0")
        {
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus == OperationalStatus.Up && adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    foreach (var ip_addr in adapter.GetIPProperties().UnicastAddresses)
                    {
                        if (ip_addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            print("IPv4 Address: " + ip_addr.Address);
                            IPAddress local_ip = ip_addr.Address;
                            string local_head = local_ip.ToString().Substring(0, local_ip.ToString().LastIndexOf('.'));

                            // Returns on the first local address with the same prefix; if none
                            // matches, the method falls through to false.
                            if (head_int_pos == local_head)
                            {
                                print("合法IP,是属于同一网段");
                                return true;
                            }
                        }
                    }
                }
            }
            print("不合法IP,和本机不属于同一网段");
                
        }
        else
        {
            print("不合法IP");
            return false;
        }

        return false;
    }
    /// <summary>
    /// Runs every frame: it checks the R+click shortcut and counts down the capture-idle timer.
    /// </summary>
    private void Update()
    {
        SetROIByQucikKey();
        FinishRecordingEvent();
    }
    /// <summary>
    /// Starts a fresh status check. Resetting the stage and both reply fields first makes a check
    /// already in progress drop back, so the new run begins at get_mode and does not start from a
    /// leftover reply.
    /// </summary>
    public void CheckAndUpdateOnceLidarState()
    {
        if (CurrentCheckState != LidarCheckFlow.Standby)
        {
            CurrentCheckState = LidarCheckFlow.Standby;
            responseKeyValues = null;
            responseKeyValue = null;
        }

        StartCoroutine(CheckFlow());
    }

    /// <summary>
    /// Sends the four status requests strictly one after another. Each stage waits one frame at a
    /// time (yield return 0) until its reply field becomes non-null; it then clears that field,
    /// sends the next request and moves on. After 100 frames without a reply it logs and stops,
    /// leaving CurrentCheckState at that stage until the next CheckAndUpdateOnceLidarState.
    /// </summary>
    IEnumerator CheckFlow()
    {
        if (CurrentCheckState == LidarCheckFlow.Standby)
        {
            CheckLidarWorkState();
            CurrentCheckState = LidarCheckFlow.CheckWorkingMode_Checking;
        }


        // The get_mode and get_roi stages wait on the array, so they advance only when the reply
        // contains a comma; the reflectance and return-mode stages wait on the single-value field.
        while (CurrentCheckState == LidarCheckFlow.CheckWorkingMode_Checking)
        {
            if (responseKeyValues != null)
            {
                CheckCount = 0;
                // Cleared so that the get_roi stage later waits for its own reply and does not see
                // this one.
                responseKeyValues = null;
                CheckLidarReflectance();
                CurrentCheckState = LidarCheckFlow.CheckReflectance_Checking;
                break;
            }
            else
            {
                if (CheckCount < 100)
                {
                    CheckCount++;
                    yield return 0;
                }
                else
                {
                    Debug.Log("No response, Check Working Mode Failed");
                    CheckCount = 0;
                    yield break;
                }
            }
        }

        while (CurrentCheckState == LidarCheckFlow.CheckReflectance_Checking)
        {
            if (responseKeyValue != null)
            {
                CheckCount = 0;
                responseKeyValue = null;
                CheckLidarReturnMode();
                CurrentCheckState = LidarCheckFlow.CheckReturnMode_Checking;
                break;
            }
            else
            {
                if (CheckCount < 100)
                {
                    CheckCount++;
                    yield return 0;
                }
                else
                {
                    Debug.Log("No response, something went wrong");
                    CheckCount = 0;
                    yield break;
                }
            }
        }
        while (CurrentCheckState == LidarCheckFlow.CheckReturnMode_Checking)
        {
            if (responseKeyValue != null)
            {
                CheckCount = 0;
                responseKeyValue = null;
                CheckLidarROI();
                CurrentCheckState = LidarCheckFlow.CheckROI_Checking;
                break;
            }
            else
            {
                if (CheckCount < 100)
                {
                    CheckCount++;
                    yield return 0;
                }
                else
                {
                    Debug.Log("No response, something went wrong");
                    CheckCount = 0;
                    yield break;
                }
            }
        }
        while (CurrentCheckState == LidarCheckFlow.CheckROI_Checking)
        {
            if (responseKeyValues != null)
            {
                CheckCount = 0;
                responseKeyValues = null;
                // Reaching Standby here is the only successful end of the check.
                CurrentCheckState = LidarCheckFlow.Standby;
                Debug.Log("All lidar check done");
                yield break;
            }
            else
            {
                if (CheckCount < 100)
                {
                    CheckCount++;
                    yield return 0;
                }
                else
                {
                    Debug.Log("No response, something went wrong");
                    CheckCount = 0;
                    yield break;
                }
            }
        }
    }
    /// <summary>
    /// The four Check* senders set CurrentRequest before sending so that onRequestFinished applies
    /// the reply to the right UI; each does nothing when CheckURI fails.
    /// </summary>
    void CheckLidarWorkState()
    {
        if (CheckURI())
        {
            CurrentRequest = RequestCommands.get_mode;
            request = new HTTPRequest(new Uri("http://" + URI + "/command/?get_mode"), onRequestFinished);
            request.Send();
            Debug.Log("Start CheckLidarWorkState");
        }
    }
    void CheckLidarReflectance()
    {
        if (CheckURI())
        {
            CurrentRequest = RequestCommands.get_reflectance_mode;
            request = new HTTPRequest(new Uri("http://" + URI + "/command/?get_reflectance_mode"), onRequestFinished);
            request.Send();
            Debug.Log("Start CheckLidarReflectance");
        }
    }
    void CheckLidarReturnMode()
    {
        if (CheckURI())
        {
            CurrentRequest = RequestCommands.get_return_mode;
            request = new HTTPRequest(new Uri("http://" + URI + "/command/?get_return_mode"), onRequestFinished);
            request.Send();
            Debug.Log("Start CheckLidarReturnMode");
        }
    }
    void CheckLidarROI()
    {
        if (CheckURI())
        {
            CurrentRequest = RequestCommands.get_roi;
            request = new HTTPRequest(new Uri("http://" + URI + "/command/?get_roi"), onRequestFinished);
            request.Send();
            Debug.Log("Start CheckLidarROI");
        }
    }

    /// <summary>
    /// Resolves the device address from the active connection: the websocket's ip and port when the
    /// LiDAR is connected over websocket, otherwise the IP and port reported in udpClient's LiDAR
    /// message. Port text such as 8010/stream loses its "/stream", giving ip:8010. Any exception
    /// while reading these is logged and returns false, so callers skip their request.
    /// </summary>
    bool CheckURI() 
    {
        try
        {
            if (Global.Instance.isWebSocketConnectLidar)
            {
                IP = ws_script.Instance.ip;
                URIRecord = IP + ":" + ws_script.Instance.port;
                URIRecord = URIRecord.Replace("/stream", "");
            }
            else 
            {
                IP = udpClient.lidarAMsg.LidarIP;
                URIRecord = IP + ":" + udpClient.lidarAMsg.LidarPort;
            }

            if (URIRecord != URI)
            {
                URI = URIRecord;
            }

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Error URI! " + URIRecord + " "+e);
            return false;
        }

    }

    /// <summary>
    /// Sends set_mode for a dropdown index. When UpdateUIOnly is set, the call only moves the
    /// dropdown and clears the flag, so the flag suppresses exactly one send. Index 0 is refused:
    /// the dropdown goes back to WorkModeRecord and a notice is shown.
    /// </summary>
    public void SendWorkMode(int WorkMode)
    {
        if (!UpdateUIOnly)
        {
            string WokrindModeText="None";
            // This label is used only in the notification; indexes outside 0–7 keep None.
            switch (WorkMode)
            {
                case 0:
                    WokrindModeText = "None";
                    break;
                case 1:
                    WokrindModeText = "Sleep";
                    break;
                case 2:
                    WokrindModeText = "Standby";
                    break;
                case 3:
                    WokrindModeText = "Normal";
                    break;
                case 4:
                    WokrindModeText = "ShortRange";
                    break;
                case 5:
                    WokrindModeText = "Calibration";
                    break;
                case 6:
                    WokrindModeText = "Protection";
                    break;
                case 7:
                    WokrindModeText = "Quiet";
                    break;
            }
            if (CheckURI())
            {
                if (WorkMode != 0)
                {
                    WorkModeRecord = WorkMode;
                    // Sent without a callback, so the reply is not checked, and the notice below
                    // appears whether or not the device accepts the mode.
                    request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_mode=" + WorkMode));
                    request.Send();


                    // Notifications exist only for Chinese and English; any other language shows
                    // none.
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Global.Instance.Notifications("雷达配置", "工作模式已调整为" + WokrindModeText, true);
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Global.Instance.Notifications("Lidar", "Work mode changed to " + WokrindModeText, true);
                            break;
                    }
                }
                else
                {
                    UpdateWorkModeUI(WorkModeRecord);
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Global.Instance.Notifications("雷达配置", "请勿将工作模式设为None", true);
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Global.Instance.Notifications("Lidar", "Do not set work mode to None", true);
                            break;
                    }
                }
            }
        }
        else
        {
            UpdateWorkModeUI(WorkMode);
            UpdateUIOnly = false;
            Debug.Log("UpdateUIOnly =" + UpdateUIOnly);
        }
    }

    /// <summary>
    /// Same pattern as SendWorkMode, for reflectance: 1 and 2 are sent, 0 restores
    /// ReflectanceModeRecord, and UpdateUIOnly makes a single call update only the dropdown.
    /// </summary>
    public void SendReflectance(int ReflectanceMode)
    {
        
        if (!UpdateUIOnly)
        {
            string ReflectanceText = "None";
            switch (ReflectanceMode)
            {
                case 0:
                    ReflectanceText = "None";
                    break;
                case 1:
                    ReflectanceText = "Intensity";
                    break;
                case 2:
                    ReflectanceText = "Reflectivity";
                    break;

            }
            if (CheckURI())
            {
                if (ReflectanceMode != 0)
                {
                    ReflectanceModeRecord = ReflectanceMode;
                    request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_reflectance_mode=" + ReflectanceMode));
                    Debug.Log("http://" + URI + "/command/?set_reflectance_mode=" + ReflectanceMode);
                    request.Send();

                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Global.Instance.Notifications("雷达配置", "反射模式已调整为" + ReflectanceText, true);
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Global.Instance.Notifications("Lidar", "Reflectance changed to " + ReflectanceText, true);
                            break;
                    }
                }
                else
                {
                    UpdateReflectanceModeUI(ReflectanceModeRecord);
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Global.Instance.Notifications("雷达配置", "请勿将反射模式设为None", true);
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Global.Instance.Notifications("Lidar", "Do not set Reflectance to None", true);
                            break;
                    }
                }
            }
        }
        else
        {
            UpdateReflectanceModeUI(ReflectanceMode);
            UpdateUIOnly = false;
            Debug.Log("UpdateUIOnly =" + UpdateUIOnly);
        }
    }

    /// <summary>
    /// Same pattern again, for return mode: indexes 1–3 can be sent and 0 restores
    /// ReturnModeRecord.
    /// </summary>
    public void SendReturnMode(int ReturnMode)
    {
        if (!UpdateUIOnly)
        {
            string ReturnModeText = "None";
            switch (ReturnMode)
            {
                case 0:
                    ReturnModeText = "None";
                    break;
                case 1:
                    ReturnModeText = "Single";
                    break;
                case 2:
                    ReturnModeText = "Strongest";
                    break;
                case 3:
                    ReturnModeText = "Strongest & Furthest";
                    break;
            }
            if (CheckURI())
            {
                if (ReturnMode != 0)
                {
                    ReturnModeRecord = ReturnMode;
                    request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_return_mode=" + ReturnMode));
                    request.Send();

                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Global.Instance.Notifications("雷达配置", "返回模式已调整为" + ReturnModeText, true);
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Global.Instance.Notifications("Lidar", "Change ReturnMode to " + ReturnModeText, true);
                            break;
                    }


                }
                else
                {
                    UpdateReturnModeUI(ReturnModeRecord);
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Global.Instance.Notifications("雷达配置", "请勿将返回模式设为None", true);
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Global.Instance.Notifications("Lidar", "Do not set Return Mode to None", true);
                            break;
                    }


                }
            }
        }
        else
        {
            UpdateReturnModeUI(ReturnMode);
            UpdateUIOnly = false;
            Debug.Log("UpdateUIOnly =" + UpdateUIOnly);
        }
    }

    /// <summary>
    /// Stores both angles and sends them in one set_roi request; H 12.5 and V −3 give
    /// set_roi=12.5,-3. With UpdateUIOnly set, it only writes the given values into the fields and
    /// clears the flag.
    /// </summary>
    public void SendROI(float H, float V)
    {
        if (!UpdateUIOnly)
        {
            H_Angle = H;
            V_Angle = V;
            if (CheckURI())
            {
                request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_roi=" + H_Angle + "," + V_Angle));
                request.Send();
            }
        }
        else 
        {
            UpdateROIUI(H, V);
            UpdateUIOnly = false;
        }
    }
    /// <summary>
    /// Input-field version. It reads only the field chosen by IsHAngle and keeps the other angle as
    /// it is. An empty or unparsable field leaves the angle unchanged without a notice, but the
    /// current pair is still synced to the marker and sliders and sent.
    /// </summary>
    public void SendROI(bool IsHAngle)
    {
        if (!UpdateUIOnly)
        {
            if (IsHAngle)
            {
                if (!String.IsNullOrWhiteSpace(H_Angle_IPF.text))
                {
                    if (float.TryParse(H_Angle_IPF.text, out float h))
                    {
                        H_Angle = h;
                        switch (MultiLanguage.Instance.CurrentLanguage)
                        {
                            case MultiLanguage.PresetLanguage.Chinese:
                                Global.Instance.Notifications("雷达配置", "ROI水平角度已调整为" + H_Angle, true);
                                break;
                            case MultiLanguage.PresetLanguage.English:
                                Global.Instance.Notifications("Lidar", "Change ROI H_Angle to " + H_Angle, true);
                                break;
                        }
                    }
                }
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(V_Angle_IPF.text))
                {
                    if (float.TryParse(V_Angle_IPF.text, out float v))
                    {
                        V_Angle = v;
                        switch (MultiLanguage.Instance.CurrentLanguage)
                        {
                            case MultiLanguage.PresetLanguage.Chinese:
                                Global.Instance.Notifications("雷达配置", "ROI垂直角度已调整为" + V_Angle, true);
                                break;
                            case MultiLanguage.PresetLanguage.English:
                                Global.Instance.Notifications("Lidar", "Change ROI V_Angle to " + V_Angle, true);
                                break;
                        }
                    }
                }
            }

            // Pushes the angles to the marker and both sliders before sending, so every control
            // shows the value just sent.
            DragROICenter(false);
            DragHAngleSlider(false);
            DragVAngleSlider(false);


            if (CheckURI())
            {
                request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_roi=" + H_Angle + "," + V_Angle));
                request.Send();
            }
        }
        else
        {
            // In UI-only mode the stored angles are written back to the fields, not the text just
            // typed.
            UpdateROIUI(H_Angle.ToString(), V_Angle.ToString());
            UpdateUIOnly = false;
        }
    }
    
    /// <summary>
    /// With R held, a left click picks the first point-cloud point inside a 10×10 pixel box around
    /// the cursor (±5 pixels on each axis) and aims the ROI at it. Vector3.Angle is unsigned, so
    /// the sign comes from x for the horizontal angle and from y for the vertical angle.
    /// </summary>
    private void SetROIByQucikKey() 
    {
        if (Input.GetKey(KeyCode.R)&& Input.GetMouseButtonDown(0))
        {
            Camera cur_cam = Camera.main;
            var Mouse2D = Input.mousePosition;
            // The two corners are the upper-left and lower-right of the box in screen coordinates.
            Vector3 Point3D = MeshesManager.Instance.GetFirstPointsInRect(cur_cam, (Mouse2D+new Vector3(-5,5,0)), (Mouse2D + new Vector3(5, -5, 0)));

            Vector3 IgnoreY = new Vector3(Point3D.x, 0, Point3D.z);
            // Horizontal angle from the point projected on the XZ plane: (1, 0, 1) gives 45° and
            // stays positive because x > 0, while (−1, 0, 1) gives −45°.
            H_Angle = Point3D.x > 0 ? (Vector3.Angle(IgnoreY, Vector3.forward)) : (-Vector3.Angle(IgnoreY, Vector3.forward));

            IgnoreY = new Vector3(0, Point3D.y, Point3D.z);
            // Vertical angle from the YZ projection: (0, 1, 1) gives 45° and (0, −1, 1) gives
            // −45°.
            V_Angle = Point3D.y > 0 ? (Vector3.Angle(IgnoreY, Vector3.forward)) : (-Vector3.Angle(IgnoreY, Vector3.forward));

            DragROICenter(false);
            DragHAngleSlider(false);
            DragVAngleSlider(false);

            if (CheckURI())
            {
                request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_roi=" + H_Angle + "," + V_Angle));
                request.Send();
                // Unlike the other ROI paths, this one refreshes the fields only when the address
                // resolves.
                UpdateROIUI(H_Angle.ToString(), V_Angle.ToString());
            }
        }

    }
    /// <summary>
    /// With IsActive true, called while dragging, the angles come from the marker position: x 92.5
    /// and y −10 give H 20 and V −2. The sliders follow at once, the fields update on every call,
    /// and a set_roi goes out every 0.2 s of dragging. With false, it only moves the marker to the
    /// stored angles, which is how the other controls keep it in step.
    /// </summary>
    public void DragROICenter(bool IsActive) 
    {
        if (IsActive)
        {
            H_Angle = ROICenter.localPosition.x / 4.625f;
            V_Angle = ROICenter.localPosition.y / 5f;

            // Called with false so the sliders only follow and do not call back into this method.
            DragHAngleSlider(false);
            DragVAngleSlider(false);

            if (DragTimer < 0.2f)
            {
                DragTimer += Time.deltaTime;
            }
            else 
            {
                SendROI(H_Angle, V_Angle);
                DragTimer = 0;
            }
            UpdateROIUI(H_Angle, V_Angle);

        }
        else 
        {
            ROICenter.localPosition = new Vector3(H_Angle *4.625f, V_Angle*5, 0);
            Debug.Log("ROICenter Changed");
        }
    }
    /// <summary>
    /// Ends a drag by sending the final angles at once and restarting the throttle, so the last
    /// position is not lost to the 0.2 s wait.
    /// </summary>
    public void EndDragROI()
    {
        DragTimer = 0;
        SendROI(H_Angle, V_Angle);
    }
    /// <summary>
    /// Slider drag handler: it takes H from the slider, moves the marker and sends through the
    /// shared DragTimer throttle, without touching the field text. With false, it only sets the
    /// slider to H_Angle.
    /// </summary>
    public void DragHAngleSlider(bool IsActive) 
    {
        if (IsActive)
        {
            H_Angle = H_Angle_Slider.mainSlider.value;
            DragROICenter(false);

            if (DragTimer < 0.2f)
            {
                DragTimer += Time.deltaTime;
            }
            else
            {
                SendROI(H_Angle, V_Angle);
                DragTimer = 0;
            }
        }
        else
        {
            H_Angle_Slider.mainSlider.value = H_Angle;
            Debug.Log("H_Angle_Slider Changed");
        }
    }

    /// <summary>
    /// Vertical counterpart of DragHAngleSlider, driven by V_Angle.
    /// </summary>
    public void DragVAngleSlider(bool IsActive)
    {
        if (IsActive)
        {
            V_Angle = V_Angle_Slider.mainSlider.value;
            DragROICenter(false);

            if (DragTimer < 0.2f)
            {
                DragTimer += Time.deltaTime;
            }
            else
            {
                SendROI(H_Angle, V_Angle);
                DragTimer = 0;
            }
        }
        else
        {
            V_Angle_Slider.mainSlider.value = V_Angle;
            Debug.Log("V_Angle_Slider Changed");
        }
    }
    /// <summary>
    /// Centers the ROI: it zeroes both angles, sends them, and brings the fields, marker and
    /// sliders back to zero.
    /// </summary>
    public void ResetROIController()
    {
        H_Angle = V_Angle = 0;
        SendROI(H_Angle, V_Angle);
        UpdateROIUI(H_Angle, V_Angle);
        DragROICenter(false);
        DragHAngleSlider(false);
        DragVAngleSlider(false);
    }

    /// <summary>
    /// Each of the three updaters sets both the stored selected index and the item the dropdown
    /// shows.
    /// </summary>
    void UpdateWorkModeUI(int index)
    {
        WorkModeDropdown.selectedItemIndex = index;
        WorkModeDropdown.ChangeDropdownInfo(index);
    }
    void UpdateReflectanceModeUI(int index)
    {
        ReflectanceDropdown.selectedItemIndex = index;
        ReflectanceDropdown.ChangeDropdownInfo(index);
    }
    void UpdateReturnModeUI(int index)
    {
        ReturnModeDropdown.selectedItemIndex = index;
        ReturnModeDropdown.ChangeDropdownInfo(index);
    }
    /// <summary>
    /// Text overload: it writes the values exactly as the device returned them.
    /// </summary>
    void UpdateROIUI(string H, string V)
    {
        H_Angle_IPF.text = H;
        V_Angle_IPF.text = V;
    }
    void UpdateROIUI(float H, float V)
    {
        H_Angle_IPF.text = H.ToString();
        V_Angle_IPF.text = V.ToString();
    }

    #region Record
    /// <summary>
    /// Label kinds for the record-unit field; only SetUnitDescription reads them.
    /// </summary>
    enum UnitDescriptions { Frames, MiB, Channel,ImageCount,File, Time}
    /// <summary>
    /// Applies a format dropdown index. It chooses the file extension, locks or unlocks the unit
    /// field, lowers the unit where the format has a frame limit, and relabels the unit. Indexes 2
    /// and 3 also tell udpClient which data type to record locally, and for them the label reads
    /// Frames in RecordMode 0 and Time otherwise. An index outside 0–10 only logs the current
    /// extension.
    /// </summary>
    public void SetRecordingFormat(int format)
    {
        switch (format)
        {
            case 0:
                LidarRecord_FileExtension = "pcd";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);
                // pcd allows at most 20 frames, so a unit of 50 becomes 20.
                CheckRecordUnit(20);
                SetUnitDescription(UnitDescriptions.Frames);
                break;
            case 1:
                LidarRecord_FileExtension = "pcd_binary";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);
                CheckRecordUnit(20);
                SetUnitDescription(UnitDescriptions.Frames);
                break;
            case 2:
                LidarRecord_FileExtension = "beltarix_pc";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);
                // No frame limit is applied to this format here.
                SetUnitDescription(RecordMode==0?UnitDescriptions.Frames:UnitDescriptions.Time);
                udpClient.recordDataType = RecordType.beltarix_pc;
                break;
            case 3:
                LidarRecord_FileExtension = "beltarix_pc_xyz";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);
                // The xyz point-cloud format allows at most 10 frames.
                CheckRecordUnit(10);
                SetUnitDescription(RecordMode == 0 ? UnitDescriptions.Frames : UnitDescriptions.Time);
                udpClient.recordDataType = RecordType.beltarix_pc_xyz;
                break;
            case 4:
                LidarRecord_FileExtension = "beltarix_raw";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);
                SetUnitDescription(UnitDescriptions.MiB);
                break;
            case 5:
                LidarRecord_FileExtension = "beltarix_raw_raw";
                // Resets the unit to 1 and labels the field as a channel number.
                RecordUnit = 1;
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);

                SetUnitDescription(UnitDescriptions.Channel);
                break;
            case 6:
                LidarRecord_FileExtension = "png";
                RecordUnit = 1;
                // Fixed at one image; the field is read-only and greyed.
                RecordUnitIPF.readOnly = true;
                RecordUnitIPF.textComponent.color = new Color(0.5f, 0.5f, 0.5f, 1);

                SetUnitDescription(UnitDescriptions.ImageCount);
                break;
            case 7:
                LidarRecord_FileExtension = "bag";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);
                SetUnitDescription(UnitDescriptions.Frames);
                
                break;
            case 8:
                LidarRecord_FileExtension = "csv";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);
                CheckRecordUnit(20);
                SetUnitDescription(UnitDescriptions.Frames);
                
                break;
            case 9:
                LidarRecord_FileExtension = "yaml";
                RecordUnit = 1;
                RecordUnitIPF.readOnly = true;
                RecordUnitIPF.textComponent.color = new Color(0.5f, 0.5f, 0.5f, 1);
                SetUnitDescription(UnitDescriptions.File);
                break;
            case 10:
                LidarRecord_FileExtension = "pcap";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1);
                SetUnitDescription(UnitDescriptions.Time);
                break;
        }
        
        Debug.Log("Set File Extension: " + LidarRecord_FileExtension);
    }
    /// <summary>
    /// Lowers RecordUnit to max, rewrites the field and shows a notice. Values already within the
    /// limit, including zero or negative ones, are left alone.
    /// </summary>
    void CheckRecordUnit(int max)
    {
        if (RecordUnit > max)
        {
            RecordUnit = max;
            RecordUnitIPF.text = RecordUnit.ToString();

            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    Global.Instance.Notifications("雷达录制", "此格式的最大帧数限制在" + max, true);
                    break;
                case MultiLanguage.PresetLanguage.English:
                    Global.Instance.Notifications("Lidar record", "This format total frames should be at most " + max, true);
                    break;
            }
        }
    }
    /// <summary>
    /// Chooses the save folder: 0 is the desktop, 1 the streaming assets folder, 2 the folder that
    /// contains the application's data folder, and 3 leaves the folder as it was. The full file
    /// path is rebuilt only when recording starts.
    /// </summary>
    public void SetSavePath(int path)
    {
        switch (path)
        {
            case 0:

                LidarRecord_FilePath = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        Global.Instance.Notifications("雷达录制", "保存路径为桌面路径", true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        Global.Instance.Notifications("Lidar record", "File path is desktop path", true);
                        break;
                }
                break;
            case 1:
                LidarRecord_FilePath = Application.streamingAssetsPath;
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        Global.Instance.Notifications("雷达录制", "保存路径为StreamingAssets路径", true);
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        Global.Instance.Notifications("Lidar record", "File path is StreamingAssets path", true);
                        break;
                }
                break;
            case 2:
                LidarRecord_FilePath = Path.GetDirectoryName(Application.dataPath);
                break;
            case 3:
                break;
        }


        Debug.Log("Set File SavePath: " + LidarRecord_FilePath);
    }
    /// <summary>
    /// Validates the typed length and stores it in RecordUnit. In RecordMode 0, pcd and csv allow
    /// 1–20, the xyz point-cloud format 1–10 and every other extension 1–100000; other modes read
    /// the number as seconds and allow 1–3600. Too large becomes the limit and too small becomes 1,
    /// with the field rewritten, so 25 for pcd becomes 20 and 0 becomes 1.
    /// </summary>
    public void SetRecordingUnit(TMP_InputField TotalCountsIPF)
    {
        if (int.TryParse(TotalCountsIPF.text, out RecordUnit))
        {
            if (RecordMode == 0)
            {
                if (LidarRecord_FileExtension == "pcd" || LidarRecord_FileExtension == "csv")
                {
                    if (RecordUnit > 0 && RecordUnit <= 20)
                    {
                        Debug.Log("Target unit: " + RecordUnit);
                    }
                    else
                    {
                        if (RecordUnit > 20)
                        {
                            RecordUnit = 20;
                            TotalCountsIPF.text = "20";
                            // This Notifications overload takes the Chinese title and text, then
                            // the English title and text.
                            Global.Instance.Notifications("雷达录制", "最大帧数或大小限制在20", "Lidar record", "Frames or MiB should be at most 20", true);
                        }
                        else
                        {
                            RecordUnit = 1;
                            TotalCountsIPF.text = "1";
                            Global.Instance.Notifications("雷达录制", "请设置正确单位!", "Lidar record", "Please set the correct unit", true);
                        }
                    }

                }
                else if (LidarRecord_FileExtension == "beltarix_pc_xyz")
                {
                    if (RecordUnit > 0 && RecordUnit <= 10)
                    {
                        Debug.Log("Target unit: " + RecordUnit);
                    }
                    else
                    {
                        if (RecordUnit > 10)
                        {
                            RecordUnit = 10;
                            TotalCountsIPF.text = "10";
                            Global.Instance.Notifications("雷达录制", "最大帧数或大小限制在10", "Lidar record", "Frames or MiB should be at most 10", true);
                        }
                        else
                        {
                            RecordUnit = 1;
                            TotalCountsIPF.text = "1";
                            Global.Instance.Notifications("雷达录制", "请设置正确单位!", "Lidar record", "Please set the correct unit", true);
                        }
                    }
                }
                else
                {
                    if (RecordUnit > 0 && RecordUnit <= 100000)
                    {
                        Debug.Log("Target unit: " + RecordUnit);
                    }
                    else
                    {
                        if (RecordUnit > 100000)
                        {
                            RecordUnit = 100000;
                            TotalCountsIPF.text = "100000";
                            Global.Instance.Notifications("雷达录制", "最大帧数或大小限制在100000", "Lidar record", "Frames or MiB should be at most 100000", true);
                        }
                        else
                        {
                            RecordUnit = 1;
                            TotalCountsIPF.text = "1";
                            Global.Instance.Notifications("雷达录制", "请设置正确单位!", "Lidar record", "Please set the correct unit", true);
                        }
                    }
                }
            }
            else 
            {
                if (RecordUnit > 0 && RecordUnit <= 3600)
                {
                    Debug.Log("Target unit: " + RecordUnit);
                }
                else
                {
                    if (RecordUnit > 3600)
                    {
                        RecordUnit = 3600;
                        TotalCountsIPF.text = "3600";
                        Global.Instance.Notifications("雷达录制", "最大录制时长限制在3600秒", "Lidar record", "The maximum record limited to 3600 seconds", true);
                    }
                    else
                    {
                        RecordUnit = 1;
                        TotalCountsIPF.text = "1";
                        Global.Instance.Notifications("雷达录制", "请设置正确单位!", "Lidar record", "Please set the correct unit", true);
                    }
                }
            }
        }
        else
        {
            // Unparsable text sets RecordUnit to 1 but leaves the field text as it was typed.
            RecordUnit = 1;
            Global.Instance.Notifications("雷达录制", "请设置正确单位!", "Lidar record", "Please set the correct unit", true);
            Debug.LogError("Error record unit: " + RecordUnit);
        }
        // Always handed to udpClient, even in HTTP mode, so the local recorder uses the same
        // checked value.
        udpClient.recordDataMaxTimes = RecordUnit;

    }
    /// <summary>
    /// A whitespace-only name is cleared to empty, which means a default name: the server's file
    /// name for HTTP captures, or a timestamp name for local recording.
    /// </summary>
    public void SetFileName(TMP_InputField FileNameIPF)
    {
        if (!String.IsNullOrWhiteSpace(FileNameIPF.text))
        {
            LidarRecord_FileName = FileNameIPF.text;
            Global.Instance.Notifications("雷达录制", "文件名修改为"+LidarRecord_FileName, "Lidar record", "File name has been changed to "+LidarRecord_FileName, true);
        }
        else
        {
            LidarRecord_FileName = FileNameIPF.text = "";
            Global.Instance.Notifications("雷达录制", "文件名将使用默认名称", "Lidar record", "Filename will use default name", true);
        }
    }

    /// <summary>
    /// Writes the same label into the button text, its stored title and its title field, chosen by
    /// language and unit kind.
    /// </summary>
    void SetUnitDescription(UnitDescriptions UnitDescription)
    {
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                switch (UnitDescription)
                {
                    case UnitDescriptions.Frames:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "录制帧数";
                        break;
                    case UnitDescriptions.MiB:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "录制大小";
                        break;
                    case UnitDescriptions.Channel:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "录制通道:";
                        break;
                    case UnitDescriptions.ImageCount:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "图片数量:";
                        break;
                    case UnitDescriptions.File:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "文件数量:";
                        break;
                    case UnitDescriptions.Time:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "录制时间";
                        break;
                }
                break;
            case MultiLanguage.PresetLanguage.English:
                switch (UnitDescription)
                {
                    case UnitDescriptions.Frames:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "Frame(s):";
                        break;
                    case UnitDescriptions.MiB:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "MiB:";
                        break;
                    case UnitDescriptions.Channel:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "Channel #:";
                        break;
                    case UnitDescriptions.ImageCount:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "ImageCount:";
                        break;
                    case UnitDescriptions.File:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "File:";
                        break;
                    case UnitDescriptions.Time:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "Times:";
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// Folder D, name scan and extension pcd give D/scan.pcd. With an empty name the file part is
    /// just .pcd; HTTP captures rebuild the path once the header name is known.
    /// </summary>
    void GetCompletePath()
    {
        LidarRecord_CompletePath = LidarRecord_FilePath + "/" + LidarRecord_FileName + "." + LidarRecord_FileExtension;
        LidarRecord_CompleteFolderPath = LidarRecord_FilePath;
    }
    /// <summary>
    /// Starts a recording, or toggles one in local modes. In RecordMode 0 it requests
    /// /capture/?type=&lt;extension&gt;&amp;duration=&lt;unit&gt; and streams the body into
    /// OnDataDownloaded. Otherwise it starts or stops the pcap or SDK recorder, so the same button
    /// both starts and stops. Nothing happens when CheckURI fails.
    /// </summary>
    public void StartRecordingData() 
    {
        if (CheckURI())
        {
            if (RecordMode == 0)
            {
                GetCompletePath();

                // Zeroing the count makes the first fragment create a new file instead of
                // appending to the last capture.
                DataRecordLength = 0;
                FileRecordState.text = "0 MB";
                // An empty field means the name will come from the download's header, so any
                // earlier default name is dropped.
                if (String.IsNullOrWhiteSpace(FileNameIPF.text))
                {
                    LidarRecord_FileName = "";
                }
                request = new BestHTTP.HTTPRequest(new Uri("http://" + URI + "/capture/?type=" + LidarRecord_FileExtension + "&duration=" + RecordUnit), BestHTTP.HTTPMethods.Get);
                request.OnStreamingData += OnDataDownloaded;
                request.AddHeader("Access-Control-Request-Private-Network", "true");
                request.AddHeader("Access-Control-Allow-Origin", "*");
                request.Send();
                Debug.Log("Start Recording Data -----http://" + URI + "/capture/?type=" + LidarRecord_FileExtension + "&duration=" + RecordUnit);


            }
            else 
            {
                if (String.IsNullOrWhiteSpace(FileNameIPF.text))
                {
                    // The default local name is the current local time as yyyyMMddHHmmss plus a
                    // fixed suffix.
                    DateTime now = DateTime.Now;
                    string datetime = now.ToString("yyyyMMddHHmmss");
                    LidarRecord_FileName = datetime + "_metaview";
                }

                if (LidarRecord_FileExtension == "pcap")
                {
                    // A null p means no pcap capture is running, so this starts one; otherwise it
                    // stops the running one. The return keeps the pcap path from also reaching the
                    // SDK recorder.
                    if(recordPcap.p == null)
                    {
                        GetCompletePath();
                        recordPcap.StartPcapRecord(LidarRecord_CompletePath, RecordUnit);
                        recordPcap.sourceAddress = IP;
                        FileRecordState.text = "0 s";
                        SwitchRecordButtonText(false);
                    }
                    else
                    {
                        recordPcap.EndPcapRecord();
                        SwitchRecordButtonText(true);
                    }
                    return;
                }
                // A null fs_recordData means the SDK recorder is idle. The file path must be set
                // on udpClient before StartSDKRecord is called.
                if (udpClient.fs_recordData == null)
                {
                    GetCompletePath();
                    udpClient.fileName = LidarRecord_CompletePath;
                    udpClient.StartSDKRecord(null);
                    SwitchRecordButtonText(false);
                }
                else 
                {
                    udpClient.EndSDKRecord();
                    SwitchRecordButtonText(true);
                }
            }
        }
    }

    /// <summary>
    /// Shows the running total in MiB, so 3145728 bytes display as 3 MB. It also re-arms the
    /// one-second idle timer.
    /// </summary>
    void UpdateFileRecordState(int Length) 
    {
        DataRecordLength += Length;
        FileRecordState.text = (DataRecordLength / sizeMB).ToString() + " MB";
        RecordFinishTimer = 1;
        InRecording = true;
    }

    /// <summary>
    /// InRecording stays true while fragments arrive at least once a second and turns false about
    /// one second after the last one.
    /// </summary>
    void FinishRecordingEvent() 
    {
        if (InRecording)
        {
            if (RecordFinishTimer > 0)
            {
                RecordFinishTimer -= Time.deltaTime;
            }
            else
            {
                InRecording = false;
            }
        }
    }
    /// <summary>
    /// Counts frame time while NeedButtonRecover is set and clears the flag once the count exceeds
    /// TimeLimit.
    /// </summary>
    void ButtonRecover(float TimeLimit) 
    {
        if (NeedButtonRecover)
        {
            if (DataRecordButtonRecoverTimer <= TimeLimit)
            {
                DataRecordButtonRecoverTimer += Time.deltaTime;
            }
            else
            {
                DataRecordButtonRecoverTimer = 0;
                NeedButtonRecover = false;
            }
        }
    }

    /// <summary>
    /// Reveals the last computed file path in the system file browser.
    /// </summary>
    public void OpenFileFolder()
	{
        FileBrowser.ShowFolder(LidarRecord_CompletePath);
        Debug.Log("LidarRecord_CompleteFolderPath: " + LidarRecord_CompletePath);
    }

    /// <summary>
    /// Switches between HTTP capture (0) and local recording (1). It shows the matching format
    /// dropdown and replays its current item's selection event, so the extension, unit limits and
    /// label follow the new mode. The dropdown components are looked up once, on the first call.
    /// </summary>
    public void UI_SwitchRecordMode(int index) 
    {
        RecordMode = index;
        SaveFormatDropdown.SetActive(RecordMode == 0);
        SDKSaveFormatDropdown.SetActive(RecordMode == 1);

        if (SDKSaveDropdown == null)
        {
            SDKSaveDropdown = SDKSaveFormatDropdown.GetComponent<CustomDropdown>();
            SaveDropdown = SaveFormatDropdown.GetComponent<CustomDropdown>();
        }

        if (RecordMode == 0)
        {
            SaveDropdown.dropdownItems[SaveDropdown.index].OnItemSelection.Invoke();
            FileRecordState.text = "0 MB";
        }
        else
        {
            SDKSaveDropdown.dropdownItems[SDKSaveDropdown.index].OnItemSelection.Invoke();
            FileRecordState.text = "0 s";
        }
    }

    /// <summary>
    /// true shows the Start label and false the Stop label, in the current language, and the label
    /// is written to all three button states.
    /// </summary>
    public void SwitchRecordButtonText(bool StartRecord) 
    {
        bool isChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;
        RecordButton.buttonText = StartRecord ? (isChinese ? "开始录制" : "Start Record") : (isChinese ? "停止录制" : "Stop Record");
        RecordButton.normalText.text = RecordButton.highlightedText.text = RecordButton.pressedText.text = RecordButton.buttonText;

    }

    #endregion

    #region CURL
    /// <summary>
    /// Sends the console command after CheckIP passes. Each member falls into one of three URL
    /// forms: bare (?get_sn), parameter appended directly (get_fault_status_ then 1), or
    /// command=parameter (set_mode=3). Every member has a case, so request is always replaced
    /// before the shared Send, and a new member needs a case here.
    /// </summary>
    public void UI_ExecuteCURL() 
    {
        if (CheckIP())
        {
            switch (SelectedCURL)
            {
                case CURL.get_command:
                case CURL.get_commands:
                case CURL.get_command_line:
                case CURL.get_detector_temps:
                case CURL.get_enabled:
                case CURL.get_error_log_file:
                case CURL.get_error_log_size:
                case CURL.get_frame_rate:
                case CURL.get_fw_version:
                case CURL.get_inner_faults:
                case CURL.get_inner_faults_all_info:
                case CURL.get_inner_faults_info:
                case CURL.get_inner_faults_info_network:
                case CURL.get_lidar_id:
                case CURL.get_log_snapshot_status:
                case CURL.get_mode:
                case CURL.get_model:
                case CURL.get_mode_status:
                case CURL.get_motor_speeds:
                case CURL.get_multiple_return:
                case CURL.get_pid:
                case CURL.get_reflectance_mode:
                case CURL.get_return_mode:
                case CURL.get_roi:
                case CURL.get_saved_roi_enable:
                case CURL.get_saved_roi_center_h:
                case CURL.get_saved_roi_center_v:
                case CURL.get_sn:
                case CURL.get_support:
                case CURL.get_sw_version:
                case CURL.get_temperature:
                case CURL.get_time:
                case CURL.get_time_sync_type:
                case CURL.get_udp_ip:
                case CURL.get_udp_ports_ip:
                case CURL.get_uptime:
                case CURL.get_usage:
                case CURL.set_clear_inner_faults:
                case CURL.set_frame_sync_disable:
                case CURL.set_init_faults_info:
                case CURL.set_inner_faults:
                case CURL.set_pause:
                case CURL.set_restart:
                case CURL.set_restart2:
                case CURL.set_resume:
                case CURL.set_stop:
                case CURL.set_sync_fw_faults:
                    request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + ":" + SourceLiDARPort.text + "/command/?" + SelectedCURL.ToString()), onCURLRequestFinished);
                    break;
                case CURL.get_fault_status_:
                    request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + ":" + SourceLiDARPort.text + "/command/?" + SelectedCURL.ToString()+Parameter.text), onCURLRequestFinished);
                    break;
                case CURL.get_error_log:
                case CURL.set_clear_inner_fault:
                case CURL.set_force_xyz_pointcloud:
                case CURL.set_heal_faults_external:
                case CURL.set_inner_fault:
                case CURL.set_mode:
                case CURL.set_multiple_return:
                case CURL.set_reboot:
                case CURL.set_reflectance_mode:
                case CURL.set_return_mode:
                case CURL.set_set_faults_external:
                case CURL.set_stop_capture:
                case CURL.set_stop_raw_raw_capture:
                case CURL.set_time_sync_check:
                case CURL.set_udp_ports_ip:
                case CURL.set_udp_raw_port:
                    // Parameter form: set_mode with parameter 3 gives /command/?set_mode=3.
                    request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + ":" + SourceLiDARPort.text + "/command/?" + SelectedCURL.ToString()+"="+Parameter.text), onCURLRequestFinished);
                    break;
                case CURL.firmware_update:


                    // A firmware upload first closes the live connection, and the Net panel opens
                    // a second later.
                    StartCoroutine(DelayCloseConnectBehaviour()); 

                    HTTPMultiPartForm form = new HTTPMultiPartForm();
                    // Reads the whole image into memory and attaches it as the multipart field
                    // filetobeuploaded under the shown file name.
                    form.AddBinaryData("filetobeuploaded", File.ReadAllBytes(FirmwarePath), FirmwareName.text, "application/octet-stream");
                    // Posted to the device's firmware CGI using the IP alone, without the port
                    // field; OnUploadFinished logs the result.
                    request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + "/cgi-bin/firmware_update.cgi"), HTTPMethods.Post, OnUploadFinished);
                    request.SetForm(form);
                    // Opens the device's upgrade page modal one second later.
                    StartCoroutine(UI_OpenFirmwareUpgradePage());
                    Debug.Log("FW文件： " + FirmwareName.text+" 正在上传中,指令为: http://"+ SourceLiDARIP.text + "/cgi-bin/firmware_update.cgi FirmwarePath: @\"" + FirmwarePath+"\"");
                    break;
            }

            request.Send();
            Debug.Log("Finish Execute Sending "+SelectedCURL.ToString());
        }
    }

    /// <summary>
    /// Updates the console for the dropdown's current item. The item name is parsed
    /// case-insensitively into SelectedCURL, and an unknown name keeps the previous command. The
    /// tooltip and parameter defaults are then set for that command, and finally either the
    /// parameter inputs or the firmware picker is shown.
    /// </summary>
    public void UI_ChangeTool()
    {
        if (Enum.TryParse(LiDARCURLDropDown.dropdownItems[LiDARCURLDropDown.selectedItemIndex].itemName, true, out CURL targetWeather))
            SelectedCURL = targetWeather;

        bool isChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;
        
        switch (SelectedCURL)
        {
            case CURL.get_usage:
                ToolTips.description = isChinese ? "获取PCS Command的使用描述" : "Get the usage description of PCS Command";
                SwitchSupportToolBlock();
                break;
            case CURL.get_command:
            case CURL.get_commands:
                ToolTips.description = isChinese ? "获取PCS支持的Command" : "Gets the commands supported by PCS";
                SwitchSupportToolBlock();
                break;
            case CURL.get_sw_version:
                ToolTips.description = isChinese ? "获取PCS的SDK版本,SDK Tag,SDK Build Time,API版本,API Tag,API Build Time" : "Get the SDK version, SDK Tag, SDK Build Time, API version, API Tag, API Build Time of PCS";
                SwitchSupportToolBlock();
                break;
            case CURL.get_pid:
                ToolTips.description = isChinese ? "获取PCS的进程ID(PID)" : "Get the process ID(PID) of the PCS";
                SwitchSupportToolBlock();
                break;
            case CURL.get_time:
                ToolTips.description = isChinese ? "获取雷达本地时间,时间戳" : "Get the LiDAR local time and timestamp";
                SwitchSupportToolBlock();
                break;
            case CURL.get_uptime:
                ToolTips.description = isChinese ? "获取PCS运行时间,单位秒" : "Get the PCS running time in seconds";
                SwitchSupportToolBlock();
                break;
            case CURL.get_command_line:
                ToolTips.description = isChinese ? "获取PCS启动的命令行" : "Gets the command line for PCS to start";
                SwitchSupportToolBlock();
                break;
            case CURL.get_lidar_id:
                ToolTips.description = isChinese ? "获取雷达ID,该ID默认为0,可以在PCS启动时指定参数 --lidar-id ${LIDAR_ID}" : "Get the radar ID, which defaults to 0 and can be specified when PCS is started --lidar-id ${LIDAR_ID}";
                SwitchSupportToolBlock();
                break;
            case CURL.get_udp_ip:
                ToolTips.description = isChinese ? "获取PCS向外部发送InnoDataPacket,BeltarixStatusPacket,BeltarixMessagePacket数据的地址(UDP地址)" : "Get the PCS send external BeltarixDataPacket BeltarixStatusPacket, BeltarixMessagePacket data address address (UDP)";
                SwitchSupportToolBlock();
                break;
            case CURL.get_udp_ports_ip:
                ToolTips.description = isChinese ? "获取PCS UDP 端口和IP信息,返回的数据依次是:数据包发送端口,状态包发送端口,Message包发送端口" : "Get the UDP port and IP information of PCS, and the returned data are: data packet sending port, status packet sending port, Message packet sending port";
                SwitchSupportToolBlock();
                break;
            case CURL.get_support:
                ToolTips.description = isChinese ? "获取支持信息(该信息),该信息由多种命令信息进行组合" : "Gets the supporting information (the information), which is combined from multiple command information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_error_log:
                ToolTips.description = isChinese ? "获取错误日志(包含Warn)" : "Get the error log (including Warn)";
                // The tip lists the accepted values, and the field starts at 0.
                SwitchSupportToolBlock("0 or 100 or 500","0");
                break;
            case CURL.get_error_log_size:
                ToolTips.description = isChinese ? "获取错误日志信息,包含:错误日志的offset,Warn的行数,Error的行数" : "Get Error log information, including: the offset of the error log, the number of lines in Warn, and the number of lines in error";
                SwitchSupportToolBlock();
                break;
            case CURL.get_error_log_file:
                ToolTips.description = isChinese ? "获取所有的错误日志文件中的错误日志信息" : "Get the error log information in all error log files";
                SwitchSupportToolBlock();
                break;
            case CURL.get_time_sync_type:
                ToolTips.description = isChinese ? "获取时间同步的类型,值的具体含义在InnoTimestampSyncType" : "Gets the type of time synchronization, the specific meaning of the value in BeltarixTimestampSyncType";
                SwitchSupportToolBlock();
                break;
            case CURL.get_inner_faults:
                ToolTips.description = isChinese ? "获取雷达内部当前的错误信息" : "Get the current error information inside the LiDAR";
                SwitchSupportToolBlock();
                break;
            case CURL.get_inner_faults_all_info:
                ToolTips.description = isChinese ? "获取雷达所有的错误信息" : "Get all the LiDAR error information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_log_snapshot_status:
                ToolTips.description = isChinese ? "获取日志快照状态" : "Get the log snapshot status";
                SwitchSupportToolBlock();
                break;
            case CURL.get_fw_version:
                ToolTips.description = isChinese ? "获取FW的版本信息" : "Get the version information for FW";
                SwitchSupportToolBlock();
                break;
            case CURL.get_sn:
                ToolTips.description = isChinese ? "获取雷达的SN号" : "Get the SN of the LiDAR";
                SwitchSupportToolBlock();
                break;
            case CURL.get_model:
                ToolTips.description = isChinese ? "获取雷达型号" : "Get LiDAR model";
                SwitchSupportToolBlock();
                break;
            case CURL.get_mode:
            case CURL.get_mode_status:
                ToolTips.description = isChinese ? "获取工作模式信息,信息分别表示:当前的工作模式,之前的工作模式,模式状态(BeltarixLidarStatus\u200B),上一次模式转换使用的时间" : "Gets the mode information, which indicates the current mode, previous mode, mode status (BeltarixLidarStatus), and the time of the last mode transition";
                SwitchSupportToolBlock();
                break;
            case CURL.get_roi:
                ToolTips.description = isChinese ? "获取roi中心点的信息,信息分别表示:horz_angle\u200B,vert_angle\u200B" : "Gets the information of the center point of the roi, and the information is expressed as horz_angle and vert_angle";
                SwitchSupportToolBlock();
                break;
            case CURL.get_frame_rate:
                ToolTips.description = isChinese ? "获取雷达帧率" : "Get the radar frame rate";
                SwitchSupportToolBlock();
                break;
            case CURL.get_reflectance_mode:
                ToolTips.description = isChinese ? "获取雷达reflectance_mode" : "Get the radar reflectance mode";
                SwitchSupportToolBlock();
                break;
            case CURL.get_multiple_return:
            case CURL.get_return_mode:
                ToolTips.description = isChinese ? "获取雷达的return_mode" : "Get the radar return mode";
                SwitchSupportToolBlock();
                break;
            case CURL.get_enabled:
                ToolTips.description = isChinese ? "获取PCS是否在处理雷达数据" : "Get whether the PCS is processing radar data";
                SwitchSupportToolBlock();
                break;
            case CURL.get_saved_roi_enable:
                ToolTips.description = isChinese ? "雷达重启后是否保存roi值" : "Whether to save roi value after radar restart";
                SwitchSupportToolBlock();
                break;
            case CURL.get_saved_roi_center_h:
                ToolTips.description = isChinese ? "获取保存的horz_angle\u200B" : "Get the saved horz_angle";
                SwitchSupportToolBlock();
                break;
            case CURL.get_saved_roi_center_v:
                ToolTips.description = isChinese ? "获取保存的vert_angle\u200B" : "Get the saved vert_angle";
                SwitchSupportToolBlock();
                break;
            case CURL.get_temperature:
                ToolTips.description = isChinese ? "获取温度信息" : "Get the temperature information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_detector_temps:
                ToolTips.description = isChinese ? "获取detector温度信息" : "Get the detector temperature information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_motor_speeds:
                ToolTips.description = isChinese ? "获取motor转速信息" : "Get the motor speed information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_inner_faults_info:
                ToolTips.description = isChinese ? "获取Fault信息" : "Get the fault information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_inner_faults_info_network:
                ToolTips.description = isChinese ? "获取Fault信息" : "Get the fault information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_fault_status_:
                ToolTips.description = isChinese ? "获取所有的Fault信息" : "Get all the fault information";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_stop:
                ToolTips.description = isChinese ? "让PCS退出(exit),但是会被重新拉起" : "Let the PCS exit, but it will be pulled back";
                SwitchSupportToolBlock();
                break;
            case CURL.set_restart2:
                ToolTips.description = isChinese ? "停止PCS,让PCS正常流程退出(不是直接exit)" : "Stop PCS and let PCS exit in normal process (not directly exit)";
                SwitchSupportToolBlock();
                break;
            case CURL.set_pause:
                ToolTips.description = isChinese ? "停止PCS处理雷达数据流,将没有点云输出" : "Stop PCS processing radar data stream, there will be no point cloud output";
                SwitchSupportToolBlock();
                break;
            case CURL.set_resume:
                ToolTips.description = isChinese ? "恢复PCS处理雷达数据流" : "The recovered PCS processes the radar data stream";
                SwitchSupportToolBlock();
                break;
            case CURL.set_restart:
                ToolTips.description = isChinese ? "重新启动PCS处理雷达数据流(重启操作,先stop,后start)" : "Restart PCS processing radar data stream (restart operation, first stop, then start)";
                SwitchSupportToolBlock();
                break;
            case CURL.set_udp_ports_ip:
                ToolTips.description = isChinese ? "设置PCS发送数据的端口和IP,设置的分别是,数据端口,message端口,状态数据包端口,ip,一般情况下,只有PCS启动时设置了无效的IP地址,才能允许Client修改IP,否则将不会处理该接口" : "Set the port and IP for PCS to send data, including data port, message port, status packet port and ip. In general, only if the IP address is invalid when PCS is started, can the Client be allowed to modify the IP address; otherwise, the interface will not be processed";
                // A single string fills both the tip and the field as an example value.
                SwitchSupportToolBlock("8010,8010,8010,10.42.0.92");
                break;
            case CURL.set_udp_raw_port:
                ToolTips.description = isChinese ? "设置raw udp port,该port不能与数据端口,Message端口,状态包端口冲突" : "Set raw udp port, this port should not conflict with data port, Message port, status packet port";
                SwitchSupportToolBlock("8088");
                break;
            case CURL.set_inner_fault:
                ToolTips.description = isChinese ? "手动注入fault" : "Manually injecting fault";
                SwitchSupportToolBlock("10");
                break;
            case CURL.set_inner_faults:
                ToolTips.description = isChinese ? "手动注入所有InnoLidarInFault\u200B" : "Manually inject all BeltarixLidarInFault";
                SwitchSupportToolBlock();
                break;
            case CURL.set_clear_inner_fault:
                ToolTips.description = isChinese ? "手动恢复雷达Fault " : "Manually recover the radar fault";
                SwitchSupportToolBlock("10");
                break;
            case CURL.set_clear_inner_faults:
                ToolTips.description = isChinese ? "手动恢复所有Fault" : "Manually recover all radar Fault";
                SwitchSupportToolBlock();
                break;
            case CURL.set_stop_capture:
            case CURL.set_stop_raw_raw_capture:
                ToolTips.description = isChinese ? "停止当前的raw raw捕获任务" : "Stop the current raw raw capture task";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_time_sync_check:
                ToolTips.description = isChinese ? "设置接收PTP信息包(time_sync_packet)\u200B的IP和端口与发送PTP信息包的IP和端口" : "Set the IP and port for receiving the PTP packet (time_sync_packet) and the IP and port for sending the PTP packet";
                SwitchSupportToolBlock("127.0.0.1,8000,eth0,8000");
                break;
            case CURL.set_multiple_return:
            case CURL.set_return_mode:
                ToolTips.description = isChinese ? "设置雷达return mode" : "Set the radar return mode";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_reflectance_mode:
                ToolTips.description = isChinese ? "设置雷达reflectance mode" : "Set the radar reflectance mode";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_mode:
                ToolTips.description = isChinese ? "设置雷达工作模式" : "Set the radar work mode";
                SwitchSupportToolBlock("3");
                break;
            case CURL.set_force_xyz_pointcloud:
                ToolTips.description = isChinese ? "设置雷达非标定模式下,发送出来的点云是否需要转换成xyz,0表示不转换,1表示转换" : "Set whether the sent point cloud needs to be converted into xyz in the radar uncalibration mode,0 means no conversion, and 1 means conversion";
                SwitchSupportToolBlock("0");
                break;
            case CURL.set_reboot:
                ToolTips.description = isChinese ? "重启雷达" : "Reboot radar";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_heal_faults_external:
                ToolTips.description = isChinese ? "清除fw和pcs的fault" : "Clear the faults of fw and pcs";
                SwitchSupportToolBlock("10");
                break;
            case CURL.set_set_faults_external:
                ToolTips.description = isChinese ? "设置外部Fault" : "Set the external fault";
                SwitchSupportToolBlock("10");
                break;
            case CURL.set_sync_fw_faults:
                ToolTips.description = isChinese ? "同步FW的Fault" : "Sync the firmware faults";
                SwitchSupportToolBlock();
                break;
            case CURL.set_init_faults_info :
                ToolTips.description = isChinese ? "初始化Fault信息" : "Initialize the fault information";
                SwitchSupportToolBlock();
                break;
            case CURL.set_frame_sync_disable:
                ToolTips.description = isChinese ? "关闭frame_sync" : "Close frame_sync";
                SwitchSupportToolBlock();
                break;
            case CURL.firmware_update:
                ToolTips.description = isChinese ? "更新firmware" : "Update firmware";
                SwitchSupportToolBlock();
                break;
        }

        // Only firmware_update hides the parameter inputs and shows the file picker.
        SwitchSupportTool(SelectedCURL != CURL.firmware_update);

    }

    /// <summary>
    /// Editor context-menu helper that copies each CURL name into the dropdown item at the same
    /// index. This works because the members take the values 0, 1, 2 … in declaration order. The
    /// dropdown must already have at least as many items as there are members.
    /// </summary>
    [ContextMenu("UpdateChangeToolDropDown")]
    public void UpdateChangeToolDropDown() 
    {
        Array BigEnum = Enum.GetValues(typeof(CURL));
        for (int i = 0; i < BigEnum.Length; i++)
        {
            LiDARCURLDropDown.dropdownItems[i].itemName = Enum.GetName(typeof(CURL), i);
        }
        Debug.Log("LiDARGetSet Total " + BigEnum.Length + " Types");
    }
    /// <summary>
    /// true shows the parameter and tip fields; false shows the firmware selection and file name
    /// instead.
    /// </summary>
    void SwitchSupportTool(bool UseParameter)
    {
        Parameter.transform.parent.gameObject.SetActive(UseParameter);
        ParameterTips.transform.parent.gameObject.SetActive(UseParameter);
        SelectFWObject.SetActive(!UseParameter);
        FWNameObject.SetActive(!UseParameter);
    }
    /// <summary>
    /// With no tip, the command takes no argument: ToolBlockObject is shown and the fields are
    /// cleared. With a tip, the block is hidden and the field gets Par if given, otherwise the tip
    /// itself; get_error_log shows the tip 0 or 100 or 500 with field 0, while set_mode shows 3 in
    /// both. firmware_update always hides the block and clears both fields.
    /// </summary>
    void SwitchSupportToolBlock(string ParTip="",string Par= "") 
    {
        if (SelectedCURL != CURL.firmware_update)
        {
            bool UseTool = !String.IsNullOrEmpty(ParTip);

            ToolBlockObject.SetActive(!UseTool);
            if (String.IsNullOrEmpty(Par))
            {
                ParameterTips.text = Parameter.text = ParTip;
            }
            else
            {
                ParameterTips.text = ParTip;
                Parameter.text = Par;
            }
        }
        else 
        {
            ToolBlockObject.SetActive(false);
            ParameterTips.text = Parameter.text = "";
        }
    }

    /// <summary>
    /// Opens an async picker for .img files and marks the console as the current file user, so the
    /// shared completion event is applied to FirmwarePath.
    /// </summary>
    public void UI_SelectFWFile() 
    {
        Crosstales.FB.FileBrowser.Instance.OpenSingleFileAsync("Open file", "", "", new Crosstales.FB.ExtensionFilter[] { new Crosstales.FB.ExtensionFilter("Firmware File", new string[] { "img" }) });
        LocalDataController.Instance.CurrentFileUser = LocalDataController.FileUser.LiDARCURL;
    }

    /// <summary>
    /// Context-menu helper that GETs the firmware CGI and logs the raw answer through
    /// OnRequestFinished.
    /// </summary>
    [ContextMenu("GetUpgradeProgress")]
    public void GetUpgradeProgress() 
    {
        LidarURI = "http://" + SourceLiDARIP.text + "/cgi-bin/firmware_update.cgi";
        request = new HTTPRequest(new Uri(LidarURI), HTTPMethods.Get, OnRequestFinished);
        request.Send();
    }

    /// <summary>
    /// Reboots the device after CheckIP passes; the notice tells the user to reconnect by hand
    /// later.
    /// </summary>
    public void UI_RebootLiDAR() 
    {
        if (CheckIP())
        {
            StartCoroutine(DelayRebootBehaviour());
            
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    Global.Instance.Notifications("雷达重启中", "雷达正在重启,请稍后手动在网络控制中重新连接", true);
                    break;
                case MultiLanguage.PresetLanguage.English:
                    Global.Instance.Notifications("LiDAR Rebooting", "The LiDAR is rebooting, please manually reconnect the LiDAR in network control later", true);
                    break;
            }
        }
    }

    /// <summary>
    /// Fills the console IP and port from the websocket connection, but only when the IP field is
    /// empty.
    /// </summary>
    public void UI_AutoFillIPPort() 
    {
        if (string.IsNullOrEmpty(SourceLiDARIP.text) && ws_script.Instance.connected) 
        {
            SourceLiDARIP.text = ws_script.Instance.ip;
            SourceLiDARPort.text = ws_script.Instance.port;

            // Port text such as 8010/stream is cut to the part before the first slash, giving
            // 8010.
            if (SourceLiDARPort.text.Contains("/")) 
            {
                string[] serverIPPort = SourceLiDARPort.text.Split('/');
                SourceLiDARPort.text = serverIPPort[0];
            }
        }
    }

    /// <summary>
    /// Disconnects first through the network switch's off events, then waits 0.3 s and sends
    /// set_reboot=1 to the console address. It shows the reply panel and, after another 0.7 s,
    /// opens the Net panel for reconnecting.
    /// </summary>
    IEnumerator DelayRebootBehaviour() 
    {

        GlobalRef.Instance.NetSwitch.OffEvents.Invoke();

        yield return new WaitForSeconds(0.3f);

        request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + ":" + SourceLiDARPort.text + "/command/?set_reboot=1"), onCURLRequestFinished);
        request.AddHeader("Access-Control-Request-Private-Network", "true");
        request.AddHeader("Access-Control-Allow-Origin", "*");
        request.Send();

        ReturnInfoPanel.WindowIn();

        yield return new WaitForSeconds(0.7f);

        PanelState.Instance.OpenFunction("Net");
    }
    /// <summary>
    /// Disconnects and opens the Net panel after one second; the firmware upload starts this.
    /// </summary>
    IEnumerator DelayCloseConnectBehaviour()
    {

        GlobalRef.Instance.NetSwitch.OffEvents.Invoke();

        yield return new WaitForSeconds(1f);
        PanelState.Instance.OpenFunction("Net");
    }

    /// <summary>
    /// Scrolls the reply text back to the top and, 0.1 s later, moves the input field's view to the
    /// start of the text.
    /// </summary>
    void UpdateUtilsInfoLayout()
    {
        MsgTextRect.anchoredPosition = new Vector2(MsgTextRect.anchoredPosition.x, 0);
        StartCoroutine(DelayToFixRect());
    }

    IEnumerator DelayToFixRect() 
    {
        yield return new WaitForSeconds(0.1f);
        getLidarReturnMsg.MoveTextStart(false);
    }

    /// <summary>
    /// Saves the shown reply to CURL_&lt;command&gt;.txt in the current working directory, for
    /// example CURL_get_sn.txt, overwriting any earlier file, and then reveals it. The placeholder
    /// text or an empty field saves nothing.
    /// </summary>
    public void UI_SaveAndOpenCURLResponse()
    {
        if (getLidarReturnMsg.text != "No LiDAR Information For Now...\u200B\u200B" && !String.IsNullOrEmpty(getLidarReturnMsg.text))
        {
            CurlResponseAddress = Path.Combine(Environment.CurrentDirectory, "CURL_"+ResponsedCURL.ToString()+ ".txt");
            FileStream fsObj = new FileStream(CurlResponseAddress, FileMode.Create);
            
            // Uses the platform's default text encoding.
            StreamWriter swObj = new StreamWriter(fsObj, Encoding.Default);

            swObj.Write(getLidarReturnMsg.text);
            swObj.Close();
            fsObj.Close();
            Crosstales.FB.FileBrowser.ShowFile(CurlResponseAddress);
            Debug.Log("Finish Save CURL Response");
        }
        else 
        {
            Debug.Log("No CURL Response");
        }
    }

    /// <summary>
    /// Clears the reply text and shows or hides the save button.
    /// </summary>
    public void UI_OpenCURLResponseOutPut(bool Open) 
    {
        getLidarReturnMsg.text = "";
        ResponseOutputButton.SetActive(Open);
    }

    /// <summary>
    /// Points both language URLs of the launcher at the device's index page, then opens the upgrade
    /// modal after one second.
    /// </summary>
    IEnumerator UI_OpenFirmwareUpgradePage()
    {
        OpenUpgradePage.ChineseURL = OpenUpgradePage.EnglishURL = "http://" + SourceLiDARIP.text + "/cgi-bin/index.cgi";
        yield return new WaitForSeconds(1f);
        FirmwareUpgrade.ModalWindowIn();
    }

    #endregion

    #region Other Utils
    /// <summary>
    /// Shared file-browser callback; a result is taken only when the console started the picker.
    /// The chosen path is stored and its file name shown.
    /// </summary>
    void onOpenFilesComplete(bool selected, string singleFile, string[] files)
    {
        if (LocalDataController.Instance.CurrentFileUser != LocalDataController.FileUser.LiDARCURL) return;

        FirmwarePath = singleFile;
        FirmwareName.text = Path.GetFileName(FirmwarePath);
    }
    private void onOpenFoldersComplete(bool selected, string singleFolder, string[] folders)
    {
    }
    private void onSaveFileComplete(bool selected, string file)
    {
    }

    /// <summary>
    /// Percentage uploaded, so 512 of 2048 bytes logs 25.00%.
    /// </summary>
    void OnUploadProgress(HTTPRequest originalRequest, long uploaded, long length)
    {
        float progress = (float)uploaded / length * 100;
        Debug.Log($"文件上传进度: {progress:F2}%");
    }

    /// <summary>
    /// Logs every response header on success, and the status code and message otherwise.
    /// </summary>
    void OnUploadFinished(HTTPRequest req, HTTPResponse resp)
    {
        if (resp.IsSuccess)
        {
            foreach (var kvp in resp.Headers)
            {
                Debug.Log($"{kvp.Key}: {string.Join(", ", kvp.Value)}");
            }
        }
        else
        {
            Debug.LogError(string.Format("Request failed with status code {0}: {1}", resp.StatusCode, resp.Message));
        }
        Debug.Log("文件上传结束！");
    }
    /// <summary>
    /// Distinct from the lowercase onRequestFinished: it only logs the reply to GetUpgradeProgress
    /// and changes no UI state.
    /// </summary>
    void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response.IsSuccess)
        {
            Debug.Log("Response Data: " + response.DataAsText);
        }
        else
        {
            Debug.LogError("Request Failed: " + response.StatusCode + " Message: " + response.Message);
        }
    }
    #endregion
}
