/*
 * Runs a step-by-step network diagnostic against a target address and port, and shows each of six
 * checks on its own UI row. DiagnosticFlow starts each check only while its row is in the Default
 * state. It then polls that row's State every tenth of a second and marks it Timeout after more
 * than 20 polls. Each check's own coroutine or callback ends the wait by calling ShowResult. The
 * dual-IP, VLAN and subnet checks send a text command over TCP port 8002, and the broadcast check
 * sends an HTTP request; all of them share the CommandResponse field and read it after a fixed
 * one-second delay. A separate coroutine refreshes the loss-rate readouts every ten seconds, and
 * every step adds a timestamped line to an in-memory log that can be exported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BestHTTP;
using Crosstales.FB;
using LeTai.Asset.TranslucentImage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Ping = UnityEngine.Ping;
/// <summary>
/// The nested DiagnosticParts rows read their colours through the static Instance, so Start must
/// have run before any row shows a result.
/// </summary>
public class ConnectionDiagnostic : MonoBehaviour
{
    public static ConnectionDiagnostic Instance;
    public Color Color_Default;
    public Color Color_Pass;
    public Color Color_Caution;
    public Color Color_Fail;
    /// <summary>
    /// The three *_Prue colours copy the pass, caution and fail colours with alpha forced to 1.
    /// ParseLossRates uses them for text, while the original colours paint the backgrounds.
    /// </summary>
    Color Color_Pass_Prue;
    Color Color_Caution_Prue;
    Color Color_Fail_Prue;
    public TMP_InputField TargetIP;
    public TMP_InputField TargetPort;
    public TMP_InputField SudoPW;
    public Image IPPortBG;

    public Image CurDropDataBG;
    public Image AvgDropDataBG;
    public TextMeshProUGUI CurDropRateValue;
    public TextMeshProUGUI AvgDropRateValue;

    /// <summary>
    /// One row per check, in the order DiagnosticFlow runs them.
    /// </summary>
    public DiagnosticParts DP_IP;
    public DiagnosticParts DP_Dual_IP;
    public DiagnosticParts DP_Firewall;
    public DiagnosticParts DP_VLAN;
    public DiagnosticParts DP_SDK_Lib;
    public DiagnosticParts DP_Broadcast;

    /// <summary>
    /// Serializable so each row's background, result holder and state can be set in the Inspector.
    /// Result's children are addressed by index: 0 is the in-progress marker, 1 pass, 2 warning and
    /// 3 fail, so the holder needs at least four children.
    /// </summary>
    [Serializable]
    public class DiagnosticParts
    {
        public Image Background;
        public Transform Result;
        public CheckState State;
        public void StartTest()
        {
            // Shows the in-progress marker and sets Testing, the state DiagnosticFlow waits on. It
            // does not hide an earlier result icon, so ResetResult is expected to run first.
            Result.GetChild(0).gameObject.SetActive(true);
            State = CheckState.Testing;
        }
        public void ShowResult(CheckState CS)
        {
            // Passing Default or Testing here only hides the in-progress marker and leaves the
            // background colour unchanged.
            State = CS;
            Result.GetChild(0).gameObject.SetActive(false);
            switch (State)
            {
                case CheckState.Pass:
                    Result.GetChild(1).gameObject.SetActive(true);
                    Background.color = Instance.Color_Pass;
                    break;
                case CheckState.Warning:
                    Result.GetChild(2).gameObject.SetActive(true);
                    Background.color = Instance.Color_Caution;
                    break;
                case CheckState.Fail:
                // Timeout shares the fail icon and colour; only State and the log line tell the
                // two apart.
                case CheckState.Timeout:
                    Result.GetChild(3).gameObject.SetActive(true);
                    Background.color = Instance.Color_Fail;
                    break;
            }
        }
        public void ResetResult()
        {
            // Starts at index 1, so the in-progress marker is left as it is; the background colour
            // is set inside the loop, once per child.
            for (int i = 1; i < Result.childCount; i++)
            {
                Result.GetChild(i).gameObject.SetActive(false);
                Background.color = Instance.Color_Default;
            }
            State = CheckState.Default;
        }
    }
    /// <summary>
    /// Default means not yet started; DiagnosticFlow launches a check only from Default and keeps
    /// waiting while the row is Testing.
    /// </summary>
    public enum CheckState
    {
        Default,
        Testing,
        Pass,
        Warning,
        Fail,
        Timeout,
    }
    /// <summary>
    /// Kept as a field so the result branch after the polling loop can read isDone and time from
    /// the same Ping and destroy it.
    /// </summary>
    private Ping PingIP;
    /// <summary>
    /// Shared by every TCP command and the HTTP callback; each check reads it one second after its
    /// request was started.
    /// </summary>
    private string CommandResponse; // Declare CommandResponse here
    HTTPRequest request;
    /// <summary>
    /// IPPass and PortPass record the last validation of the two input fields; UI_StartDiagnostic
    /// only goes on when both are true.
    /// </summary>
    bool IPPass;
    bool PortPass;
    /// <summary>
    /// Written by CheckSubnetMaskResponse and read by ProcessUdpIpOrInterface during the broadcast
    /// check.
    /// </summary>
    bool SubnetMaskPass;
    /// <summary>
    /// Non-null while DiagnosticFlow is running; it blocks a second start and is cleared at the
    /// flow's last step.
    /// </summary>
    Coroutine CurrentDiagnosticFlow;
    /// <summary>
    /// Set once and never cleared, because DropDataStatistics loops forever; later starts leave the
    /// running loop alone.
    /// </summary>
    Coroutine CurrentDropDataStatistics;
    /// <summary>
    /// Real_LiDAR_IP, Netmask and Gateway are filled by ExtractNetworkInfo and keep their previous
    /// values when a reply lacks a key.
    /// </summary>
    string Real_LiDAR_IP;
    string Real_LiDAR_Netmask;
    string Real_LiDAR_Gateway;
    string Real_LiDAR_UDP_IP;
    string SDK_Log;
    /// <summary>
    /// Poll counter shared by every stage of DiagnosticFlow; each stage resets it to 0 before
    /// starting its check.
    /// </summary>
    int CurrentTestCount;
    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Copied once from the Inspector values, and Color is a struct, so changing Color_Pass and
        // the others later does not update the *_Prue copies.
        Color_Pass_Prue = new Color(Color_Pass.r, Color_Pass.g, Color_Pass.b, 1);
        Color_Caution_Prue = new Color(Color_Caution.r, Color_Caution.g, Color_Caution.b, 1);
        Color_Fail_Prue = new Color(Color_Fail.r, Color_Fail.g, Color_Fail.b, 1);

        // The sudo password field starts empty on every run, so it has to be typed in before each
        // diagnostic.
        SudoPW.text = "";
    }
    private void Update()
    {
    }
    public void UI_UpdateIPPort()
    {
        // Copies the address and port from UDPClient's current message and clears both pass flags,
        // so the next start checks the new values again.
        TargetIP.text = UDPClient.Instance.lidarAMsg.LidarIP;
        TargetPort.text = UDPClient.Instance.lidarAMsg.LidarPort;
        IPPass = PortPass = false;
    }
    public void UI_StartDiagnostic()
    {
        // ResetDiagnostic clears IPPass and PortPass, so IPPortDoubleCheck always parses both
        // fields again here before anything else runs.
        ResetDiagnostic();
        IPPortDoubleCheck();
        if (IPPass && PortPass)
        {
            // The firewall check runs ufw through sudo with this password, so it is verified up
            // front and a wrong password stops the run here.
            if (string.IsNullOrEmpty(SudoPW.text))
            {
                Global.Instance.Notifications(
                    "连接诊断",
                    "请输入sudo密码用于终端命令检测",
                    "Connection Diagnostic",
                    "Please enter the sudo password for terminal command detection"
                    );
                return;
            }
            else
            {
                if (!CheckSudoPassword(SudoPW.text))
                {
                    Global.Instance.Notifications(
                        "连接诊断",
                        "sudo密码不正确，请重新输入",
                        "Connection Diagnostic",
                        "The sudo password is incorrect, please re-enter"
                        );
                    return;
                }
            }
            // A press while the flow is running shows a notice here, after ResetDiagnostic has
            // already cleared the rows above.
            if (CurrentDiagnosticFlow == null)
            {
                CurrentDiagnosticFlow = StartCoroutine(DiagnosticFlow());
                Global.Instance.Notifications(
                "连接诊断",
                "开始进行网络环境诊断",
                "Connection Diagnostic",
                "Start network environment diagnostics"
                );
                AddDiagnosticLog("Log", "Start network environment diagnostics");
            }
            else
            {
                Global.Instance.Notifications(
                "连接诊断",
                "诊断中，请稍后操作",
                "Connection Diagnostic",
                "Diagnosis, please operate later"
                );
            }
            // Started even when the flow was already running, but only once for the life of the
            // component.
            if (CurrentDropDataStatistics == null)
            {
                CurrentDropDataStatistics = StartCoroutine(DropDataStatistics());
                AddDiagnosticLog("Log", "Start drop data statistics");
            }
        }
    }
    /// <summary>
    /// Runs a harmless sudo echo with -S, which makes sudo read the password from standard input.
    /// Success is judged only by the echoed text appearing on standard output. Any exception, such
    /// as failing to start /bin/bash, is logged and treated as a wrong password.
    /// </summary>
    bool CheckSudoPassword(string password)
    {
        try
        {
            //  执行一个无操作的sudo命令来检查密码
            using (Process process = Process.Start
                (new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = "-c \"sudo -S echo 'password correct'\"",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    StandardOutputEncoding = Encoding.UTF8,
                    StandardErrorEncoding = Encoding.UTF8
                })
                )
            {
                // Closing input right after the single password line means nothing more can be
                // read from it.
                process.StandardInput.WriteLine(password);
                process.StandardInput.Close();
                // Both streams are read to the end, which also waits until the process stops
                // writing.
                string result = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();

                if (result.Contains("password correct"))
                {
                    return true;
                }
                else
                {
                    // On failure, stderr carries sudo's message, which is kept in the log for
                    // export.
                    Debug.Log("Error: " + error);
                    AddDiagnosticLog("Error", error);
                    return false;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Exception: " + ex.Message);
            AddDiagnosticLog("Exception", ex.Message);
            return false;
        }
    }
    /// <summary>
    /// Each stage follows the same pattern: start only from Default, pause, then poll State every
    /// 0.1 s. On the 21st poll that still finds Testing, the row is marked Timeout, which ends the
    /// loop because State is no longer Testing. For stages with the half-second pause before
    /// polling, that is about 2.5 s after the check started.
    /// </summary>
    IEnumerator DiagnosticFlow()
    {
        // A stage whose row is already past Default is not started again; its loop is only waited
        // on if the row is still Testing.
        if (DP_IP.State == CheckState.Default)
        {
            CurrentTestCount = 0;
            IPCheck();
        }
        // Unlike the later stages there is no half-second pause here, so polling begins in the
        // same frame the ping starts.
        while (DP_IP.State == CheckState.Testing)
        {
            CurrentTestCount++;
            if (CurrentTestCount > 20)
            {
                DP_IP.ShowResult(CheckState.Timeout);
                AddDiagnosticLog("Timeout", "IP diagnostic timeout");
            }
            yield return WFS01;
        }

        if (DP_Dual_IP.State == CheckState.Default)
        {
            CurrentTestCount = 0;
            // The flow uses the TCP-based Dual_IPCheck2; the loop below waits on DP_Dual_IP
            // whatever sets it.
            Dual_IPCheck2();
        }
        yield return WFS05;
        while (DP_Dual_IP.State == CheckState.Testing)
        {
            CurrentTestCount++;
            if (CurrentTestCount > 20)
            {
                DP_Dual_IP.ShowResult(CheckState.Timeout);
                AddDiagnosticLog("Timeout", "Dual_IP diagnostic timeout");
            }
            yield return WFS01;
        }
        yield return WFS05;

        if (DP_Firewall.State == CheckState.Default)
        {
            CurrentTestCount = 0;
            FireWallCheck();
        }
        yield return WFS05;
        while (DP_Firewall.State == CheckState.Testing)
        {
            CurrentTestCount++;
            if (CurrentTestCount > 20)
            {
                DP_Firewall.ShowResult(CheckState.Timeout);
                AddDiagnosticLog("Timeout", "FireWall diagnostic timeout");
            }
            yield return WFS01;
        }
        yield return WFS05;

        if (DP_VLAN.State == CheckState.Default)
        {
            CurrentTestCount = 0;
            // false selects the first VLAN query; a retry with true resets the counter while this
            // loop is still polling.
            VlanCheck(false);
        }
        yield return WFS05;
        while (DP_VLAN.State == CheckState.Testing)
        {
            CurrentTestCount++;
            if (CurrentTestCount > 20)
            {
                DP_VLAN.ShowResult(CheckState.Timeout);
                AddDiagnosticLog("Timeout", "VLAN diagnostic timeout");
            }
            yield return WFS01;
        }
        yield return WFS05;

        if (DP_SDK_Lib.State == CheckState.Default)
        {
            CurrentTestCount = 0;
            SDK_Lib_Check();
        }
        yield return WFS05;
        while (DP_SDK_Lib.State == CheckState.Testing)
        {
            CurrentTestCount++;
            if (CurrentTestCount > 20)
            {
                DP_SDK_Lib.ShowResult(CheckState.Timeout);
                AddDiagnosticLog("Timeout", "SDK Lib diagnostic timeout");
            }
            yield return WFS01;
        }
        yield return WFS05;

        if (DP_Broadcast.State == CheckState.Default)
        {
            CurrentTestCount = 0;
            BroadcastCheck();
        }
        yield return WFS05;
        while (DP_Broadcast.State == CheckState.Testing)
        {
            CurrentTestCount++;
            if (CurrentTestCount > 20)
            {
                DP_Broadcast.ShowResult(CheckState.Timeout);
                AddDiagnosticLog("Timeout", "Broadcast diagnostic timeout");
            }
            yield return WFS01;
        }
        yield return WFS05;
        // Cleared only after every stage has finished, so UI_StartDiagnostic can start a new flow.
        CurrentDiagnosticFlow = null;
    }

    /// <summary>
    /// ContextMenu lets this stage be started on its own from the component's Inspector menu.
    /// </summary>
    [ContextMenu("IPCheck")]
    void IPCheck()
    {
        AddDiagnosticLog("Log", "Start IP diagnostic");
        string ip = $"{TargetIP.text}"; // IP you want to ping
        DP_IP.StartTest();
        StartCoroutine(PingBehaviour(ip));
    }
    /// <summary>
    /// Polls the Unity Ping every half second. The check runs after each wait, so tracing
    /// PingCount, the fifth wait sees 4 &gt; 3 and fails the row about 2.5 s after the ping
    /// started.
    /// </summary>
    IEnumerator PingBehaviour(string ip)
    {
        int PingCount = 0;
        PingIP = new Ping(ip);
        while (!PingIP.isDone)
        {
            yield return WFS05;
            if (PingCount > 3)
            {
                DP_IP.ShowResult(CheckState.Fail);
                AddDiagnosticLog("Fail", $"ping {PingIP.ip} failed");
                PingIP.DestroyPing();
                break;
            }
            PingCount++;
        }
        // After the fail branch has destroyed the ping, isDone is read again here, so this branch
        // depends on how the destroyed Ping reports isDone. A negative time means no reply: a fail.
        if (PingIP.isDone)
        {
            // Ping.time is the round trip in milliseconds and -1 when no reply came. Example: 12
            // ms passes, while 80 ms gives the warning that suggests a wired link.
            if (PingIP.time < 0)
            {
                DP_IP.ShowResult(CheckState.Fail);
                AddDiagnosticLog("Fail", $"ping {PingIP.ip} failed");
            }
            else if (PingIP.time <= 50)
            {
                DP_IP.ShowResult(CheckState.Pass);
                AddDiagnosticLog("Pass", $"ping {PingIP.ip} success");
            }
            else
            {
                DP_IP.ShowResult(CheckState.Warning);
                AddDiagnosticLog("Pass", $"ping {PingIP.ip} warning, recommend use wired connection");

            }
            PingIP.DestroyPing();
        }
    }
    /// <summary>
    /// Dual-IP check built on LidarUtils. The task's return value is discarded, and the answer is
    /// read from LidarUtils.Instance.LiDARMsg by Dual_IP_Behaviour.
    /// </summary>
    void Dual_IPCheck()
    {
        AddDiagnosticLog("Log", "Start dual IP diagnostic");
        DP_Dual_IP.StartTest();
        Task.Run(() =>
        {
            return LidarUtils.Instance.Dual_IP_Check(TargetIP.text);
        });
        StartCoroutine(LidarUtils.Instance.GetLidarReturnedMsg_lite());
        StartCoroutine(Dual_IP_Behaviour());
    }
    IEnumerator Dual_IP_Behaviour()
    {
        // After this wait, an empty message is polled again at 0.5 s steps; tracing checkcount,
        // the loop breaks when it reaches 4, so about 2.5 s pass before an empty message is judged
        // a failure.
        yield return WFS05;
        int checkcount = 0;
        while (string.IsNullOrEmpty(LidarUtils.Instance.LiDARMsg))
        {
            if (checkcount > 3)
            {
                break;
            }
            yield return WFS05;
            checkcount++;
        }
        AddDiagnosticLog("Log", $"Dual IP check return LiDARMsg: {LidarUtils.Instance.LiDARMsg}");
        if (string.IsNullOrEmpty(LidarUtils.Instance.LiDARMsg))
        {
            DP_Dual_IP.ShowResult(CheckState.Fail);
            AddDiagnosticLog("Fail", "Dual IP check failed, no network info!");
        }
        else
        {
            ExtractNetworkInfo(LidarUtils.Instance.LiDARMsg);
            // Exact string comparison: the check passes only when the typed address matches the IP
            // the device reports, character for character.
            if (TargetIP.text == Real_LiDAR_IP)
            {
                DP_Dual_IP.ShowResult(CheckState.Pass);
                AddDiagnosticLog("Pass", "Dual IP check pass");
            }
            else
            {
                DP_Dual_IP.ShowResult(CheckState.Warning);
                AddDiagnosticLog("Warning", "Confirm dual IP, please connect UDP IP");
            }
        }
    }
    void ExtractNetworkInfo(string networkInfo)
    {
        // Line breaks are deleted rather than replaced, so only spaces separate the tokens.
        networkInfo = networkInfo.Replace("\n", "").Replace("\r", "");
        string[] parts = networkInfo.Split(' ');
        foreach (string part in parts)
        {
            string[] keyValue = part.Split('=');
            if (keyValue.Length == 2)
            {
                switch (keyValue[0])
                {
                    case "IP":
                        Real_LiDAR_IP = keyValue[1];
                        Global.Instance.Notifications("双IP检测", $"雷达UDP发送IP为: {Real_LiDAR_IP}", "Dual IP Check", $"LiDAR UDP Output IP is: {Real_LiDAR_IP}");
                        AddDiagnosticLog("Log", $"LiDAR UDP Output IP is: {Real_LiDAR_IP}");
                        break;
                    case "netmask":
                        Real_LiDAR_Netmask = keyValue[1];
                        break;
                    case "gateway":
                        Real_LiDAR_Gateway = keyValue[1];
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Sends get_network to port 8002 and reads up to two reply lines. The response coroutine is
    /// started before StartTest, which works because it waits a full second before reading.
    /// </summary>
    void Dual_IPCheck2()
    {
        AddDiagnosticLog("Log", "Start Dual_IP diagnostic");
        string serverIP = $"{TargetIP.text}"; // IP you want to ping
        int serverPort = 8002; // port of tcp for send command
        string command = "get_network"; // Example command
        StartSendCommand(serverIP, serverPort, command, 2);
        StartCoroutine(CheckDual_IPResponse2());
        DP_Dual_IP.StartTest();
    }
    IEnumerator CheckDual_IPResponse2()
    {
        yield return new WaitForSeconds(1);
        AddDiagnosticLog("Log", $"Dual_IP diagnostic response: {CommandResponse}");
        // A null or empty CommandResponse after the wait means the TCP command failed or returned
        // no text; either way the row fails.
        if (string.IsNullOrEmpty(CommandResponse))
        {
            DP_Dual_IP.ShowResult(CheckState.Fail);
            AddDiagnosticLog("Error", "No response from the connected host.");
        }
        else
        {
            ExtractNetworkInfo(CommandResponse);
            if (TargetIP.text == Real_LiDAR_IP)
            {
                DP_Dual_IP.ShowResult(CheckState.Pass);
                AddDiagnosticLog("Pass", "Dual IP check pass");
            }
            else
            {
                DP_Dual_IP.ShowResult(CheckState.Warning);
                AddDiagnosticLog("Warning", "Confirm dual IP, please connect UDP IP");
            }
        }
    }
    [ContextMenu("FireWallCheck")]
    void FireWallCheck()
    {
        AddDiagnosticLog("Log", "Start fire wall diagnostic");
        DP_Firewall.StartTest();
        if (FireWallActive())
        {
            DP_Firewall.ShowResult(CheckState.Fail);
            AddDiagnosticLog("Fail", "FireWall active");
        }
        else
        {
            // FireWallActive can itself mark the row Warning and return false when the state can't
            // be read; this test keeps that Warning from being replaced by Pass.
            if (DP_Firewall.State != CheckState.Warning)
            {
                DP_Firewall.ShowResult(CheckState.Pass);
                AddDiagnosticLog("Pass", "FireWall deactive");
            }
        }
    }
    /// <summary>
    /// Always takes the Linux path; the Windows and macOS variants below are not reached from here.
    /// </summary>
    public bool FireWallActive()
    {
        Debug.Log("Check Liunx Firewall");
        return FireWallActive_Liunx();
    }
    /// <summary>
    /// Spaces are stripped before matching, so a line such as "State    ON" becomes "StateON".
    /// Output that names State, or the localized keyword, without the ON form counts as off. Output
    /// with neither keyword marks the row Warning directly.
    /// </summary>
    private bool FireWallActive_Windows()
    {
        // 检查防火墙状态
        string result = ExecuteCommand("netsh advfirewall show allprofiles", null);
        if (string.IsNullOrEmpty(result))
        {
            DP_Firewall.ShowResult(CheckState.Warning);
            AddDiagnosticLog("Warning", "Unable to determine the firewall state.");
            return false;
        }
        else
        {
            AddDiagnosticLog("Log", $"Fire wall diagnostic log: {result}");
            string resultreplace = result.Replace(" ", string.Empty);
            if (resultreplace.Contains("State") || resultreplace.Contains("状态"))
            {
                if (resultreplace.Contains("StateON") || resultreplace.Contains("状态启用"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                DP_Firewall.ShowResult(CheckState.Warning);
                AddDiagnosticLog("Warning", "Unable to determine the firewall state.");
                return false;
            }
        }
    }
    private bool FireWallActive_Liunx()
    {
        // 检查防火墙状态
        string result = ExecuteCommand("sudo ufw status", SudoPW.text);
        if (string.IsNullOrEmpty(result))
        {
            DP_Firewall.ShowResult(CheckState.Warning);
            AddDiagnosticLog("Warning", "Unable to determine the firewall state.");
            return false;
        }
        else
        {
            AddDiagnosticLog("Log", $"Fire wall diagnostic log: {result}");
            // After stripping spaces, "Status: inactive" contains inactive and returns false. Any
            // other output with the Status keyword, such as "Status: active", counts as active.
            string resultreplace = result.Replace(" ", string.Empty);
            if (resultreplace.Contains("Status") || resultreplace.Contains("状态"))
            {
                if (resultreplace.Contains("inactive") || resultreplace.Contains("不活动"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                DP_Firewall.ShowResult(CheckState.Warning);
                AddDiagnosticLog("Warning", "Unable to determine the firewall state.");
                return false;
            }
        }
    }
    private bool FireWallActive_Mac()
    {
        // 检查防火墙状态
        string result = ExecuteCommand("sudo /usr/libexec/ApplicationFirewall/socketfilterfw --getglobalstate", SudoPW.text);
        if (string.IsNullOrEmpty(result))
        {
            DP_Firewall.ShowResult(CheckState.Warning);
            AddDiagnosticLog("Warning", "Unable to determine the firewall state.");
            return false;
        }
        else
        {
            AddDiagnosticLog("Log", $"Fire wall diagnostic log: {result}");
            // Example: "Firewall is disabled. (State = 0)" strips to text containing State=0 and
            // disabled, so it returns false. Any other output with State or Firewall counts as
            // enabled.
            string resultreplace = result.Replace(" ", string.Empty);
            if (resultreplace.Contains("State") || resultreplace.Contains("Firewall"))
            {
                if (resultreplace.Contains("State=0") || resultreplace.Contains("disabled"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                DP_Firewall.ShowResult(CheckState.Warning);
                AddDiagnosticLog("Warning", "Unable to determine the firewall state.");
                return false;
            }
        }
    }
    /// <summary>
    /// Runs the command through bash with sudo -S and sends the password on standard input. It
    /// returns standard output, except when standard error contains "Examples"; that text is
    /// treated as usage help and returned instead. Other stderr text is logged unless it is only a
    /// "Password:" prompt.
    /// </summary>
    private string ExecuteCommand(string command, string password = null)
    {
        AddDiagnosticLog("Log", $"Ready to execute command: { command}");
        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = "/bin/bash";
        startInfo.Arguments = "-c \"sudo -S " + command + "\"";
        startInfo.StandardOutputEncoding = Encoding.UTF8;
        startInfo.StandardErrorEncoding = Encoding.UTF8;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        startInfo.RedirectStandardInput = true;
        startInfo.UseShellExecute = false;
        startInfo.CreateNoWindow = true;

        using (Process process = Process.Start(startInfo))
        {
            // WriteLine(null) writes only a line break, so a call without a password still sends
            // one empty line.
            process.StandardInput.WriteLine(password);
            process.StandardInput.Close();
            // Standard output is read to its end before standard error is read.
            string result = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();

            if (!string.IsNullOrEmpty(error)&&error.Contains("Examples"))
            {
                AddDiagnosticLog("Help", error);
                result = error;
            }
            else
            {
                if (!string.IsNullOrEmpty(error) && !error.Trim().Equals("Password:", StringComparison.OrdinalIgnoreCase))
                {
                    Debug.Log("Error: " + error);
                    AddDiagnosticLog("Error", error);
                }
            }
            Debug.Log(result);

            return result;
        }
    }
    /// <summary>
    /// The first attempt asks for "get_i_config network vlan". The retry asks for "get_i_config
    /// vlan" and resets CurrentTestCount, so DiagnosticFlow's VLAN timeout counts from the retry.
    /// </summary>
    [ContextMenu("VlanCheck")]
    void VlanCheck(bool doublecheck)
    {
        AddDiagnosticLog("Log", "Start vlan diagnostic" + (doublecheck ? " double check" : ""));
        string serverIP = $"{TargetIP.text}"; // IP you want to ping
        int serverPort = 8002; // port of tcp for send command
        string command = "get_i_config network vlan"; // Example command
        if (doublecheck)
        {
            command = "get_i_config vlan";
            CurrentTestCount = 0;
        }
        StartSendCommand(serverIP, serverPort, command, 2);
        StartCoroutine(CheckVlanResponse(doublecheck));
        DP_VLAN.StartTest();
    }
    IEnumerator CheckVlanResponse(bool doublecheck)
    {
        yield return new WaitForSeconds(1);
        AddDiagnosticLog("Log", $"Vlan diagnostic response: {CommandResponse}");

        // Substring matching, checked in order: a reply containing "vlan = 0" passes and "vlan =
        // 1" fails. Anything else triggers one retry with the other command, and an unclear second
        // answer ends in Warning.
        if (string.IsNullOrEmpty(CommandResponse))
        {
            DP_VLAN.ShowResult(CheckState.Fail);
            AddDiagnosticLog("Error", "No response from the connected host.");
        }
        else if (CommandResponse.Contains("vlan = 0"))
        {
            DP_VLAN.ShowResult(CheckState.Pass);
            AddDiagnosticLog("Pass", "VLAN is set to 0");
        }
        else if (CommandResponse.Contains("vlan = 1"))
        {
            DP_VLAN.ShowResult(CheckState.Fail);
            AddDiagnosticLog("Fail", "VLAN is set to 1, please close vlan");
        }
        else
        {
            if (doublecheck)
            {
                DP_VLAN.ShowResult(CheckState.Warning);
                AddDiagnosticLog("Fail", "VLAN value is unknown or not set, double check fail!");
            }
            else
            {
                AddDiagnosticLog("Warning", "VLAN diagnostic return unknow message, ready to double check!");
                // The retry goes through StartSendCommand, which clears CommandResponse first, so
                // the second evaluation sees only the second reply.
                VlanCheck(true);
            }
        }
    }
    void SDK_Lib_Check()
    {
        AddDiagnosticLog("Log", "Start SDK lib diagnostic");
        DP_SDK_Lib.StartTest();
        StartCoroutine(SDK_Lib_Behaviour());

    }
    /// <summary>
    /// Calls UDPClient's SDKExsitCheck and reads its SDKExsit flag half a second later. Matching
    /// files in /usr/lib/ come first: if any exist, the row is a Warning and SDKExsit is not
    /// consulted.
    /// </summary>
    IEnumerator SDK_Lib_Behaviour()
    {
        UDPClient.Instance.SDKExsitCheck();
        yield return WFS05;
        // linux special check
        if (CheckForLibInnolidarsdkclientFiles())
        {
            // 检查到文件存在
            // Linux检查有点复杂，系统中存在旧版本的SDK，会影响到项目的连接，这里需要额外检查/usr/lib/libinnolidarsdkclient.so文件是否存在
            DP_SDK_Lib.ShowResult(CheckState.Warning);
            AddDiagnosticLog("Warning", "An older version of the SDK exists in the system library, please check the /usr/lib/ folder");
            yield break;
        }
        else
        {
            AddDiagnosticLog("Log", "No lib files in usr/lib/,linux special check pass");
        }
        if (UDPClient.Instance.SDKExsit)
        {
            DP_SDK_Lib.ShowResult(CheckState.Pass);
            AddDiagnosticLog("Pass", "SDK lib exist");
        }
        else
        {
            DP_SDK_Lib.ShowResult(CheckState.Fail);
            AddDiagnosticLog("Fail", "Can't find SDK, please contact developer");
        }
    }
    /// <summary>
    /// Searches only the top level of /usr/lib/ with a wildcard pattern; a missing directory counts
    /// as no match.
    /// </summary>
    private bool CheckForLibInnolidarsdkclientFiles()
    {
        string directoryPath = "/usr/lib/";
        string searchPattern = "libinnolidarsdkclient*";
        if (Directory.Exists(directoryPath))
        {
            var matchingFiles = Directory.GetFiles(directoryPath, searchPattern);
            return matchingFiles.Any();
        }
        return false;
    }
    /// <summary>
    /// Runs two requests side by side. CheckSubnetMask's TCP query sets SubnetMaskPass after one
    /// second, and an HTTP query for the device's command line is sent after its own one-second
    /// wait. The HTTP callback reads SubnetMaskPass, so the subnet result has to be in place when
    /// the reply is handled.
    /// </summary>
    [ContextMenu("BroadcastCheck")]
    public void BroadcastCheck()
    {
        AddDiagnosticLog("Log", "Start broadcast diagnostic");
        DP_Broadcast.StartTest();
        CheckSubnetMask();
        string Get_commands = "get_command_line";
        StartCoroutine(ExecuteCURL(Get_commands));
    }
    IEnumerator ExecuteCURL(string command)
    {
        yield return new WaitForSeconds(1);
        request = new HTTPRequest(new Uri("http://" + TargetIP.text + ":" + TargetPort.text + "/command/?" + command), onCURLRequestFinished);
        request.Send();
        // Logged once the request is sent, not when it completes.
        AddDiagnosticLog("Log", $"Finish Execute Sending {command}");
    }
    /// <summary>
    /// When response is null nothing calls ShowResult, so inside DiagnosticFlow the broadcast row
    /// stays Testing until the flow marks it Timeout, and the placeholder stays in CommandResponse.
    /// </summary>
    void onCURLRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        CommandResponse = "No LiDAR Information For Now...\u200B\u200B"; // Placeholder for the response
        // Do something with the data
        if (response != null)
        {
            CommandResponse = response.DataAsText;
            ExtractUdpIp(CommandResponse);
            AddDiagnosticLog("Log", $"Broadcast diagnostic lidar response :{response.DataAsText}");
        }
        else
        {
            AddDiagnosticLog("Log", "No Lidar response");
        }
    }
    void ExtractUdpIp(string commandResult)
    {
        // Use regular expression to extract the udp-ip IP address
        Match match = Regex.Match(commandResult, @"--udp-ip\s+(\d+\.\d+\.\d+\.\d+|eth\d+)");
        if (match.Success)
        {
            Real_LiDAR_UDP_IP = match.Groups[1].Value;
            ProcessUdpIpOrInterface(Real_LiDAR_UDP_IP);
            AddDiagnosticLog("Log", "Extracted UDP IP: " + Real_LiDAR_UDP_IP);
        }
        else if (commandResult.Contains("/app/pointcloud/beltarix_pc_server"))
        {
            DP_Broadcast.ShowResult(CheckState.Warning);
            AddDiagnosticLog("Pass", "No ip is configured,LiDAR only sends data to the IP where the client-sdk is detected.");
        }else
        {
            DP_Broadcast.ShowResult(CheckState.Fail);
            AddDiagnosticLog("Fail", "UDP IP not found in the command result.");
        }
    }
    void ProcessUdpIpOrInterface(string udpIpOrInterface)
    {
        if (SubnetMaskPass)
        {
            // Check if the input is a valid IP address (IPv4 or IPv6)
            if (IPAddress.TryParse(udpIpOrInterface, out IPAddress ipAddress))
            {
                if (IsMulticastIPAddress(ipAddress))
                {
                    DP_Broadcast.ShowResult(CheckState.Pass);
                    AddDiagnosticLog("Pass", "UDP IP is a multicast address.");
                    // LiDAR message can reach all other Ubuntu terminal in same LAN (multicast address)
                }
                else if (IsLocalIPAddress(ipAddress))
                {
                    DP_Broadcast.ShowResult(CheckState.Pass);
                    AddDiagnosticLog("Pass", "UDP IP is a unicast address.");
                }
                else
                {
                    DP_Broadcast.ShowResult(CheckState.Warning);
                    AddDiagnosticLog("Warning", "UDP IP is a unicast address, but does not match the local IP address.");
                    // LiDAR message can only reach the server which has this ip
                }
            }
            else if (udpIpOrInterface == "eth0")
            {
                DP_Broadcast.ShowResult(CheckState.Pass);
                AddDiagnosticLog("Pass", "UDP IP is network interface name and is broadcast address.");
                // LiDAR message can reach all devices in same lan
            }
            else
            {
                // If it's an unknown format
                DP_Broadcast.ShowResult(CheckState.Fail);
                AddDiagnosticLog("Fail", "Unknown UDP IP address or interface name.");
            }
        }
        else
        {
            DP_Broadcast.ShowResult(CheckState.Fail);
            AddDiagnosticLog("Fail", "Failure broadcast check due to subnet mask problem.");
        }
    }
    bool IsMulticastIPAddress(IPAddress ip)
    {
        byte firstOctet = ip.GetAddressBytes()[0];
        return firstOctet >= 224 && firstOctet <= 239;
    }
    /// <summary>
    /// Compares against the addresses DNS returns for this machine's host name, so the result
    /// depends on the local resolver; IPAddress.Equals also requires the same address family.
    /// </summary>
    bool IsLocalIPAddress(IPAddress ip)
    {
        // Get the host name of the local machine
        string hostName = Dns.GetHostName();
        // Get the list of IP addresses associated with the host name
        IPAddress[] localIPs = Dns.GetHostEntry(hostName).AddressList;
        // Check if the provided IP address matches any of the local IP addresses
        foreach (IPAddress localIP in localIPs)
        {
            if (ip.Equals(localIP))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Sends the same get_network query as the dual-IP check. It marks no row itself and only sets
    /// SubnetMaskPass through CheckSubnetMaskResponse.
    /// </summary>
    [ContextMenu("CheckSubnetMask")]
    public void CheckSubnetMask()
    {
        string command = "get_network"; // Example command
        string serverIP = $"{TargetIP.text}"; // IP you want to ping
        int serverPort = 8002; // port of tcp for send command
        StartSendCommand(serverIP, serverPort, command, 2);
        StartCoroutine(CheckSubnetMaskResponse());
    }
    IEnumerator CheckSubnetMaskResponse()
    {
        yield return new WaitForSeconds(1);
        AddDiagnosticLog("Log", $"Subnet mask diagnostic response: {CommandResponse}");
        if (string.IsNullOrEmpty(CommandResponse))
        {
            SubnetMaskPass = false;
            AddDiagnosticLog("Error", "No response from the connected host, can't check subnet mask");
        }
        else
        {
            ExtractNetworkInfo(CommandResponse);

            // Validate and process the target IP address
            if (IPAddress.TryParse(TargetIP.text, out IPAddress targetIp))
            {
                string localSubnetMask = GetLocalSubnetMask(targetIp);

                // Compared as strings: the LiDAR's netmask text must equal the mask of the local
                // interface GetLocalSubnetMask found. When no interface matched, null never equals
                // it and the check fails.
                if (Real_LiDAR_Netmask == localSubnetMask)
                {
                    SubnetMaskPass = true;
                    AddDiagnosticLog("Pass", "Subnet mask matches.");
                    // no subnetmask problem
                }
                else
                {
                    SubnetMaskPass = false;
                    AddDiagnosticLog("Fail", "Subnet mask does not match.");
                }
            }
            else
            {
                SubnetMaskPass = false;
                AddDiagnosticLog("Error", "Invalid target IP address.");
            }
        }
    }
    /// <summary>
    /// Walks the IPv4 addresses of interfaces that are Up and returns the mask of the first one in
    /// the same network as the target. Real_LiDAR_Netmask must already hold a parsable address,
    /// which ExtractNetworkInfo sets from the same reply.
    /// </summary>
    string GetLocalSubnetMask(IPAddress targetIp)
    {
        var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

        foreach (var ni in networkInterfaces)
        {
            // Ensure the network interface is operational
            if (ni.OperationalStatus == OperationalStatus.Up)
            {
                Debug.Log($"Checking network interface: {ni.Name}, Status: {ni.OperationalStatus}");

                foreach (var ua in ni.GetIPProperties().UnicastAddresses)
                {
                    if (ua.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        IPAddress localIp = ua.Address;
                        IPAddress localSubnetMask = ua.IPv4Mask;

                        Debug.Log($"Checking local IP: {localIp}, local Netmask: {localSubnetMask}");

                        if (IsSameSubnet(localIp, targetIp, localSubnetMask, IPAddress.Parse(Real_LiDAR_Netmask)))
                        {
                            Debug.Log($"Match found: local IP: {localIp}, local Netmask: {localSubnetMask}");

                            return localSubnetMask.ToString();
                        }
                    }
                }
            }
        }
        Debug.Log("No matching subnet found.");
        return null;
    }
    /// <summary>
    /// Masks each address with its own netmask and compares byte by byte; netmasks of different
    /// lengths, such as IPv4 against IPv6, return false at once.
    /// </summary>
    bool IsSameSubnet(IPAddress ip1, IPAddress ip2, IPAddress netmask1, IPAddress netmask2)
    {
        byte[] ip1Bytes = ip1.GetAddressBytes();
        byte[] ip2Bytes = ip2.GetAddressBytes();
        byte[] netmask1Bytes = netmask1.GetAddressBytes();
        byte[] netmask2Bytes = netmask2.GetAddressBytes();

        if (netmask1Bytes.Length != netmask2Bytes.Length)
            return false;

        for (int i = 0; i < netmask1Bytes.Length; i++)
        {
            if ((ip1Bytes[i] & netmask1Bytes[i]) != (ip2Bytes[i] & netmask2Bytes[i]))
                return false;
        }

        return true;
    }
    /// <summary>
    /// Refreshes every 10 s for the life of the component. Figures are parsed only once the SDK row
    /// has passed and the buffered SDK log holds the key. ParseLossRates then empties that buffer,
    /// so each refresh reads only text logged since the last one.
    /// </summary>
    IEnumerator DropDataStatistics()
    {
        while (true)
        {
            if (DP_SDK_Lib.State == CheckState.Pass)
            {
                if (UDPClient.Instance.SDK_Logs_Temp.Contains("avage_loss_fraction"))
                {
                    ParseLossRates(UDPClient.Instance.SDK_Logs_Temp);
                }
            }
            else
            {
                // Any SDK row state other than Pass, including the Default of a new run, shows N/A
                // on both readouts.
                AvgDropRateValue.text = CurDropRateValue.text = "N/A";
            }
            yield return new WaitForSeconds(10);
        }
    }
    /// <summary>
    /// Each number needs digits on both sides of a dot; it is multiplied by 100 and shown with
    /// three decimals. Example: avage_loss_fraction:0.0234 becomes 2.340%, above 1 and at most 5,
    /// so it gets the caution colours. Up to 1% passes, above 5% fails, and cur_loss_fraction is
    /// handled the same way.
    /// </summary>
    public void ParseLossRates(string log)
    {
        // Regular expression to match "avage_loss_fraction" followed by a number
        string averageLossFractionPattern = @"avage_loss_fraction:(\d+\.\d+)";
        Match averageLossFractionMatch = Regex.Match(log, averageLossFractionPattern);

        float LossFraction;
        // Check if a match is found for avage_loss_fraction
        if (averageLossFractionMatch.Success)
        {
            string averageLossFraction = averageLossFractionMatch.Groups[1].Value;
            LossFraction = float.Parse(averageLossFraction) * 100;
            AvgDropRateValue.text = $"{LossFraction.ToString("F3")}{"%"}";

            // Log the parsed value to console
            AddDiagnosticLog("Log", $"Average loss fraction: {averageLossFraction}");
            if (LossFraction <= 1)
            {
                AvgDropRateValue.color = Color_Pass_Prue;
                AvgDropDataBG.color = Color_Pass;
            }
            else if (LossFraction > 1 && LossFraction <= 5)
            {
                AvgDropRateValue.color = Color_Caution_Prue;
                AvgDropDataBG.color = Color_Caution;
            }
            else
            {
                AvgDropRateValue.color = Color_Fail_Prue;
                AvgDropDataBG.color = Color_Fail;
            }
        }
        else
        {
            AvgDropRateValue.text = $"{"N/A"}";
            AvgDropDataBG.color = Color_Default;
            AvgDropRateValue.color = Color.white;

            AddDiagnosticLog("Log", "Fail to parse average loss fraction");
        }

        // Regular expression to match "cur_loss_fraction" followed by a number
        string curLossFractionPattern = @"cur_loss_fraction:(\d+\.\d+)";
        Match curLossFractionMatch = Regex.Match(log, curLossFractionPattern);

        // Check if a match is found for cur_loss_fraction
        if (curLossFractionMatch.Success)
        {
            string curLossFraction = curLossFractionMatch.Groups[1].Value;
            LossFraction = float.Parse(curLossFraction) * 100;
            CurDropRateValue.text = $"{LossFraction.ToString("F3")}{"%"}";

            // Log the parsed value to console
            AddDiagnosticLog("Log", $"Current loss fraction: {curLossFraction}");

            if (LossFraction <= 1)
            {
                CurDropRateValue.color = Color_Pass_Prue;
                CurDropDataBG.color = Color_Pass;
            }
            else if (LossFraction > 1 && LossFraction <= 5)
            {
                CurDropRateValue.color = Color_Caution_Prue;
                CurDropDataBG.color = Color_Caution;
            }
            else
            {
                CurDropRateValue.color = Color_Fail_Prue;
                CurDropDataBG.color = Color_Fail;
            }
        }
        else
        {
            CurDropRateValue.text = $"{"N/A"}";
            CurDropDataBG.color = Color_Default;
            CurDropRateValue.color = Color.white;
            AddDiagnosticLog("Log", "Fail to parse current loss fraction");
        }
        UDPClient.Instance.SDK_Logs_Temp = "";
    }
    /// <summary>
    /// Cached waits reused by every coroutine here, so a yield does not allocate a new
    /// WaitForSeconds each time.
    /// </summary>
    WaitForSeconds WFS05 = new WaitForSeconds(0.5f);
    WaitForSeconds WFS01 = new WaitForSeconds(0.1f);
    /// <summary>
    /// Connects, sends message with a line ending, and collects up to numberOfLines reply lines,
    /// stopping early when the server closes. Exceptions in the try block are caught, so the caller
    /// gets a string that may be partial or empty.
    /// </summary>
    async Task<string> SendTcpCommand(string server, int port, string message, int numberOfLines)
    {
        StringBuilder response = new StringBuilder();

        using (TcpClient client = new TcpClient())
        {
            try
            {
                await client.ConnectAsync(server, port);

                using (NetworkStream stream = client.GetStream())
                using (StreamWriter writer = new StreamWriter(stream))
                using (StreamReader reader = new StreamReader(stream))
                {
                    // Without AutoFlush the command could sit in the writer's buffer while the
                    // loop below waits for a reply.
                    writer.AutoFlush = true;

                    await writer.WriteLineAsync(message);

                    // Read the specified number of lines
                    for (int i = 0; i < numberOfLines; i++)
                    {
                        string line = await reader.ReadLineAsync();
                        if (line == null)
                        {
                            // The server closed the connection or there is no more data to read
                            break;
                        }
                        response.AppendLine(line);
                    }
                }
            }
            catch (Exception)
            {
                // Only the VLAN row is failed here; the other TCP-based checks get the empty
                // result and judge it in their own coroutines.
                if (DP_VLAN.State == CheckState.Testing)
                {
                    DP_VLAN.ShowResult(CheckState.Fail);
                    AddDiagnosticLog("Error", $"No correct reply or no response from the connected host.");
                }
            }
        }

        return response.ToString();
    }
    private void StartSendCommand(string server, int port, string message, int numberOfLines)
    {
        // The continuation runs on a thread-pool thread, not Unity's main thread, so it only
        // stores the text in CommandResponse. The coroutines read that field after a fixed
        // one-second wait, and a reply that comes later is not seen by that check. The field is
        // cleared first, so a check never reads the reply of an earlier TCP or HTTP command.
        CommandResponse = null;
        SendTcpCommand(server, port, message, numberOfLines).ContinueWith(task =>
        {
            if (task.Exception != null)
            {
                // Errors inside SendTcpCommand's try block are caught there and never reach this
                // branch.
                Debug.LogError("Error: " + task.Exception.InnerException.Message);
            }
            else
            {
                CommandResponse = task.Result; // Store the response
            }
        });
    }
    /// <summary>
    /// An empty field resets the background and leaves IPPass unchanged. Otherwise IPPass takes the
    /// parse result, and a valid address goes on to IPPortDoubleCheck to colour the background.
    /// </summary>
    public void UI_IsValidIPAddress()
    {
        if (string.IsNullOrEmpty(TargetIP.text))
        {
            IPPortBG.color = Color_Default;
            return;
        }
        IPPass = IPAddress.TryParse($"{TargetIP.text}", out _);
        if (!IPPass)
        {
            AddDiagnosticLog("Log", "Diagnostics suspend,IP invilid");
            Global.Instance.Notifications("无效IP地址", "当前输入的IP地址无效，请重新检查", "Invalid IP address", "The current IP address entered is invalid, please check again");
        }
        else
        {
            IPPortDoubleCheck();
        }
    }
    public void UI_IsValidPort()
    {
        if (string.IsNullOrEmpty(TargetPort.text))
        {
            IPPortBG.color = Color_Default;
            return;
        }
        // Valid ports are whole numbers from 0 to 65535 inclusive; 65536 or non-numeric text
        // fails.
        PortPass = int.TryParse($"{TargetPort.text}", out int port) && port >= 0 && port <= 65535;
        if (!PortPass)
        {
            AddDiagnosticLog("Log", "Diagnostics suspend,port invilid");
            Global.Instance.Notifications("无效端口号", "当前输入的端口无效，请重新检查", "Invalid Port Number", "The current port number entered is invalid, please check again");
        }
        else
        {
            IPPortDoubleCheck();
        }
    }
    /// <summary>
    /// Works with the two UI_IsValid methods through mutual calls, which end because each call back
    /// happens only after a flag became true. With both flags false and valid input, this calls
    /// UI_IsValidIPAddress, which sets IPPass and calls back here. That call validates the port,
    /// which sets PortPass and calls back once more; the innermost call sets the pass colour and
    /// the outer calls repeat it.
    /// </summary>
    void IPPortDoubleCheck()
    {
        if (!IPPass)
        {
            UI_IsValidIPAddress();
        }
        if (!PortPass)
        {
            UI_IsValidPort();
        }
        if (IPPass && PortPass)
        {
            IPPortBG.color = Color_Pass;
        }
        else
        {
            // An empty field returns early in its validator and leaves its flag false, so the
            // background ends in the fail colour here.
            IPPortBG.color = Color_Fail;
        }
    }
    /// <summary>
    /// Puts every row back to Default and clears the three pass flags; the loss-rate texts stay as
    /// they are and only their colours are reset.
    /// </summary>
    public void ResetDiagnostic()
    {
        DP_IP.ResetResult();
        DP_Dual_IP.ResetResult();
        DP_Firewall.ResetResult();
        DP_VLAN.ResetResult();
        DP_SDK_Lib.ResetResult();
        DP_Broadcast.ResetResult();
        IPPortBG.color = CurDropDataBG.color = AvgDropDataBG.color = Color_Default;
        AvgDropRateValue.color = CurDropRateValue.color = Color.white;
        IPPass = PortPass = SubnetMaskPass = false;
    }
    List<string> diagnosticLogs = new List<string>();
    /// <summary>
    /// Each entry looks like "[time]  &lt; Fail &gt;  content", with the time in the current
    /// culture's format; entries stay in memory until UI_OutputDiagnosticLog writes them.
    /// </summary>
    public void AddDiagnosticLog(string logLevel, string content)
    {
        string logEntry = $"[{DateTime.Now}] { " < " + logLevel + " > "} {content}";
        diagnosticLogs.Add(logEntry);
        Debug.Log($"{logEntry}");
    }
    public void UI_OutputDiagnosticLog()
    {
        // Logged first, so the export itself is the last line of the file.
        AddDiagnosticLog("Log", "Output diagnostic log");
        // Written under Application.dataPath, replacing any earlier DiagnosticLog.txt;
        // FileBrowser.ShowFolder then opens its location.
        string path = System.IO.Path.Combine(Application.dataPath, "DiagnosticLog.txt");
        System.IO.File.WriteAllLines(path, diagnosticLogs);
        Debug.Log($"日志已输出到：{path}");
        FileBrowser.ShowFolder(path);
    }
    /// <summary>
    /// Runs a helper from StreamingAssets chosen by platform. The single quotes keep a path with
    /// spaces as one bash word, and on other platforms nothing runs.
    /// </summary>
    [ContextMenu("Get PCD Double Check")]
    void GetPCDDoubleCheck()
    {
        string app_path = "";
        string result = "";
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                app_path = Application.streamingAssetsPath + "/get_pcd/get_pcd.exe";
                result = ExecuteCommand("'" + app_path + "'");
                Debug.Log("Get PCD Double Check: \n" + result);
                break;
            case RuntimePlatform.LinuxEditor:
            case RuntimePlatform.LinuxPlayer:
                app_path = Application.streamingAssetsPath + "/get_pcd/get_pcd";
                result = ExecuteCommand("'" + app_path + "'");
                Debug.Log("Get PCD Double Check: \n" + result);
                break;
        }
    }
}
