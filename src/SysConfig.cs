/*
 * Loads key:value settings from a SysConfig.txt text file into public string fields and writes
 * them back to the same file on request. ReadFileAndApply splits each line at its first colon and
 * hands the pair to ConfigCheckAndSync, whose switch copies the value into the matching field.
 * Rewrite serialises every field in a fixed order under section headers, and RewriteConfig runs it
 * as a coroutine one write at a time. The file-browser callbacks let the user load another config
 * file, copy it into these fields and the default file, then reload the app; saving copies the
 * default file to a chosen path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Crosstales.FB;
using DG.Tweening;
using PacketDotNet;
using SharpPcap;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SysConfig : MonoBehaviour
{
    //State
    public bool IsStandalone;

    //Local Data
    private string[] Configs;
    /// <summary>
    /// Keys and values of the accepted lines, as parallel lists. Both are rebuilt on each read, and
    /// index j in the parsers points at the same entry in each.
    /// </summary>
    private List<string> ConfigsType;
    private List<string> ConfigsValue;

    /// <summary>
    /// Path of the default config file under StreamingAssets. Rewrite writes here and
    /// onSaveFileComplete copies from here; the string overload of ReadFileAndApply does not change
    /// it.
    /// </summary>
    [HideInInspector]public string FileAddress;

    //Release Info
    public string Version;
    public string ReleaseTime;
    public string SDK;
    public string FirstTimeStartUp;

    //System
    public string Edition;
    public string Complexity;
    public string UseAI;
    public string UseMarketing;
    public string Language;
    public string ScreenMode;
    public string ResolutionIndex;
    public string DynamicDecay;
    public string StaticDecay;
    public string NoLogo;

    //Network
    public string IPLock;
    public string RecordIP;
    public string PortLock;
    public string RecordPort;

    //Zalvitix Network
    public string O_IPLock;
    public string O_RecordIP;
    public string O_PortLock;
    public string O_RecordPort;


    //Grid
    public string EnableGrid;
    public string GridSpace;
    public string GridLimit;
    public string GridFloat;
    public string GridAlpha;
    public string GridSize;
    public string GridTextSize;
    public string GridVRotation;
    public string GridHRotation;
    public string GridTextAbove;

    //Label
    public string LinkAlways;
    public string LabelMode;
    public string EnableLabel;
    public string FontSize;
    public string AlignLabels;
    public string IgnoreList;
    public string TextLength64;

    //Color
    public string ColorMode;
    public string TextureIndex;
    public string IntensityRangeLimit;
    public string DistanceRangeLimit;
    public string BGIntensity;
    public string AIAlpha;
    public string PixelSize;
    public string DefaultCustomGradientIndex;
    public string CustomGradient0;
    public string CustomGradient1;
    public string CustomGradient2;
    public string CustomGradient3;
    public string CustomGradient4;
    public string CustomGradient5;
    public string CustomTypeColors;

    //Custom Functions
    public string CustomShotcutFunctions;

    //Webcam
    public string WebCamLink;
    public string WebCamPosition;
    public string WebCamRotation;
    public string WebCamFOV;
    public string WebCamWH;
    public string LiDARFrameRate;
    public string FiltrationFlyBack;
    public string DelaySync;
    public string CamFrameSkipValue;

    //Cooridnate Rotate
    public string Coordinate;
    public string Custom0;
    public string Custom1;
    public string Custom2;

    //Point Cloud Filter ---
    public string FilterBoxMin;
    public string FilterBoxMax;
    public string FilterFOVMin;
    public string FilterFOVMax;


    //Debug mode Debug_min Debug_max
    public string DebugScanline;
    public string DebugIndex;
    public string DebugScanlineSequence;
    public string DebugAxisDistance;
    public string DebugUniversal;

    public string MaxPoints;
    /// <summary>
    /// Replaced in Awake by parsing MaxPoints; Rewrite writes this integer, not the MaxPoints
    /// string, under the MAX_POINTS key.
    /// </summary>
    public int MAXPOINTS = 655350;

    public string MaxBytesArray;
    /// <summary>
    /// Replaced in Awake by parsing MaxBytesArray, and written back by Rewrite under MAX_BYTES.
    /// </summary>
    public int MAXBYTES = 10000000;

    //Debug Output Reserved 
    public string DebugInfo;


    //CameraFusion
    public string camMatrixData;
    public string distCoeffsData;
    public string roi;
    public string LiDARAIP_Port;
    public string LiDARBIP_Port;
    public string LiDARCIP_Port;
    public string LiDARDIP_Port;
    public string LiDARATransform;
    public string LiDARBTransform;
    public string LiDARCTransform;
    public string LiDARDTransform;


    /// <summary>
    /// Set to the first instance that wakes; later instances leave it alone but still read the file
    /// themselves.
    /// </summary>
    public static SysConfig Instance;
    
    //File Save and Load
    private string SysConfigSavePath;
    private string SysConfigLoadPath;

    
    //State
    [HideInInspector]public bool EditingSysConfig;
    /// <summary>
    /// Faded out by ReloadScene while ApplyingTip fades in.
    /// </summary>
    public CanvasGroup Buttons;
    public CanvasGroup ApplyingTip;

    /// <summary>
    /// Runs the file read before the two int.Parse calls, so MAX_POINTS and MAX_BYTES from the file
    /// take effect. If the file has no such key, the serialized string is parsed instead. A null
    /// string makes int.Parse throw ArgumentNullException, and a non-numeric one makes it throw
    /// FormatException.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        IsStandalone = true;
        Debug.Log("Current is standalone version");
        
        ReadFileAndApply();

        MAXPOINTS = int.Parse(MaxPoints);
        MAXBYTES = int.Parse(MaxBytesArray);
    }


    private void Start()
    {
        // FileBrowser raises these events for every caller, so each handler first checks
        // CurrentFileUser to react only to dialogs this class opened.
        FileBrowser.Instance.OnOpenFilesComplete += onOpenFilesComplete;
        FileBrowser.Instance.OnOpenFoldersComplete += onOpenFoldersComplete;
        FileBrowser.Instance.OnSaveFileComplete += onSaveFileComplete;
        SysConfigSavePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
    }

    /// <summary>
    /// Parses the default StreamingAssets file; if it is missing, every field keeps its current
    /// value. A line is used only if it has a colon and no '#' anywhere, so header lines and any
    /// value containing '#' are skipped. Keys and values are not trimmed, so "Version: 1" gives the
    /// value " 1". Duplicate keys are all applied in file order, which means the last one wins.
    /// </summary>
    public void ReadFileAndApply()
    {
        ConfigsType = new List<string>();
        ConfigsValue = new List<string>();
        FileAddress = Path.Combine(Application.streamingAssetsPath,"SysConfig.txt");
        FileInfo ConfigFile = new FileInfo(FileAddress);
        if (ConfigFile.Exists)
        {
            Configs = File.ReadAllLines(FileAddress);
            int j = 0;
            for (int i = 0; i < Configs.Length; i++)
            {
                // A line such as "A" has no colon and is skipped. A line such as "Grid#2:x" is
                // also skipped because of the '#'.
                if (!Configs[i].Contains("#") && Configs[i].Contains(":"))
                {
                    string[] thisConfig = Configs[i].Split(':');
                    ConfigsType.Add(thisConfig[0]);
                    // Because the line contains ':', Split always gives at least two parts; a key
                    // line with nothing after the colon gives an empty value.
                    if (thisConfig.Length == 2)
                    {
                        ConfigsValue.Add(thisConfig[1]);
                    }
                    else if (thisConfig.Length > 2)
                    {
                        // Rejoins parts 1..n with ':' so a value may contain colons. For example,
                        // "A:b:c" splits into [A, b, c] and is stored as key A with value "b:c".
                        string thisValue = "";
                        for (int k = 1; k < thisConfig.Length; k++)
                        {
                            if (k != thisConfig.Length - 1)
                            {
                                thisValue += thisConfig[k] + ":";
                            }
                            else
                            {
                                thisValue += thisConfig[k];
                            }
                        }
                        
                        ConfigsValue.Add(thisValue);
                    }
                    // j counts only accepted lines, while i counts all lines, so j is the index of
                    // the pair just added.
                    ConfigCheckAndSync(ConfigsType[j], ConfigsValue[j]);
                    j++;
                }
            }
        }
    }
    
    /// <summary>
    /// Same parsing as the parameterless overload for any path; string.Join over parts 1..n
    /// restores colons inside the value. The parameter hides the FileAddress field, so a later
    /// Rewrite still targets the default file. That is how a loaded file's values end up replacing
    /// the default file.
    /// </summary>
    public void ReadFileAndApply(string FileAddress)
    {
        ConfigsType = new List<string>();
        ConfigsValue = new List<string>();
        FileInfo ConfigFile = new FileInfo(FileAddress);
        if (ConfigFile.Exists)
        {
            Configs = File.ReadAllLines(FileAddress);
            int j = 0;
            for (int i = 0; i < Configs.Length; i++)
            {
                if (!Configs[i].Contains("#") && Configs[i].Contains(":"))
                {
                    string[] thisConfig = Configs[i].Split(':');
                    ConfigsType.Add(thisConfig[0]);
                    ConfigsValue.Add(string.Join(":", thisConfig, 1, thisConfig.Length - 1));
                    ConfigCheckAndSync(ConfigsType[j], ConfigsValue[j]);
                    j++;
                }
            }
        }
    }

    /// <summary>
    /// Matching is case-sensitive and exact. Unknown keys fall to default and are ignored, and only
    /// the field whose name matches is changed.
    /// </summary>
    void ConfigCheckAndSync(string Code, string Value)
    {
        switch (Code)
        {
            case "Version":
                Version = Value;
                break;
            case "ReleaseTime":
                ReleaseTime = Value;
                break;
            case "SDK":
                SDK = Value;
                break;
            case "FirstTimeStartUp":
                FirstTimeStartUp = Value;
                break;
            
            case "Edition":
                Edition = Value;
                break;
            case "Complexity":
                Complexity = Value;
                break;
            case "UseMarketing":
                UseMarketing = Value;
                break;
            case "UseAI":
                UseAI = Value;
                break;
            case "Language":
                Language = Value;
                break;
            case "ScreenMode":
                ScreenMode = Value;
                break;
            case "ResolutionIndex":
                ResolutionIndex = Value;
                break;
            case "DynamicDecay":
                DynamicDecay = Value;
                break;
            case "StaticDecay":
                StaticDecay = Value;
                break;
            case "NoLogo":
                NoLogo = Value;
                break;
            
            case "IPLock":
                IPLock = Value;
                break;
            case "RecordIP":
                RecordIP = Value;
                break;
            case "PortLock":
                PortLock = Value;
                break;
            case "RecordPort":
                RecordPort = Value;
                break;
            
            case "O_IPLock":
                O_IPLock = Value;
                break;
            case "O_RecordIP":
                O_RecordIP = Value;
                break;
            case "O_PortLock":
                O_PortLock = Value;
                break;
            case "O_RecordPort":
                O_RecordPort = Value;
                break;
            
            case "EnableGrid":
                EnableGrid = Value;
                break;
            case "GridSpace":
                GridSpace = Value;
                break;
            case "GridLimit":
                GridLimit = Value;
                break;
            case "GridFloat":
                GridFloat = Value;
                break;
            case "GridAlpha":
                GridAlpha = Value;
                break;
            case "GridSize":
                GridSize = Value;
                break;
            case "GridTextSize":
                GridTextSize = Value;
                break;
            case "GridVRotation":
                GridVRotation = Value;
                break;
            case "GridHRotation":
                GridHRotation = Value;
                break;
            case "GridTextAbove":
                GridTextAbove = Value;
                break;
            
            case "LinkAlways":
                LinkAlways = Value;
                break;
            case "LabelMode":
                LabelMode = Value;
                break;
            case "EnableLabel":
                EnableLabel = Value;
                break;
            case "FontSize":
                FontSize = Value;
                break;
            case "AlignLabels":
                AlignLabels = Value;
                break;
            case "IgnoreList":
                IgnoreList = Value;
                break;
            case "TextLength64":
                TextLength64 = Value;
                break;
            
            case "ColorMode":
                ColorMode = Value;
                break;
            case "TextureIndex":
                TextureIndex = Value;
                break;
            case "BGIntensity":
                BGIntensity = Value;
                break;
            case "IntensityRangeLimit":
                IntensityRangeLimit = Value;
                break;
            case "DistanceRangeLimit":
                DistanceRangeLimit = Value;
                break;
            case "AIAlpha":
                AIAlpha = Value;
                break;
            case "PixelSize":
                PixelSize = Value;
                break;
            case "DefaultCustomGradientIndex":
                DefaultCustomGradientIndex = Value;
                break;
            case "CustomGradient0":
                CustomGradient0 = Value;
                break;
            case "CustomGradient1":
                CustomGradient1 = Value;
                break;
            case "CustomGradient2":
                CustomGradient2 = Value;
                break;
            case "CustomGradient3":
                CustomGradient3 = Value;
                break;
            case "CustomGradient4":
                CustomGradient4 = Value;
                break;
            case "CustomGradient5":
                CustomGradient5 = Value;
                break;
            case "CustomTypeColors":
                CustomTypeColors = Value;
                break;
            
            case "CustomShotcutFunctions":
                CustomShotcutFunctions = Value;
                break;
            
            case "WebCamLink":
                WebCamLink = Value;
                break;
            case "WebCamPosition":
                WebCamPosition = Value;
                break;
            case "WebCamRotation":
                WebCamRotation = Value;
                break;
            case "WebCamFOV":
                WebCamFOV = Value;
                break;
            case "WebCamWH":
                WebCamWH = Value;
                break;
            case "LiDARFrameRate":
                LiDARFrameRate = Value;
                break;
            
            case "FiltrationFlyBack":
                FiltrationFlyBack = Value;
                break;
            case "DelaySync":
                DelaySync = Value;
                break;
            case "CamFrameSkipValue":
                CamFrameSkipValue = Value;
                break;
            
            case "Coordinate":
                Coordinate = Value;
                break;
            case "Custom0":
                Custom0 = Value;
                break;
            case "Custom1":
                Custom1 = Value;
                break;
            case "Custom2":
                Custom2 = Value;
                break;
            case "FilterBoxMin":
                FilterBoxMin = Value;
                break;
            case "FilterBoxMax":
                FilterBoxMax = Value;
                break;
            case "FilterFOVMin":
                FilterFOVMin = Value;
                break;
            case "FilterFOVMax":
                FilterFOVMax = Value;
                break;
            
            case "DebugScanline":
                DebugScanline = Value;
                break;
            case "DebugIndex":
                DebugIndex = Value;
                break;
            case "DebugScanlineSequence":
                DebugScanlineSequence = Value;
                break;
            case "DebugAxisDistance":
                DebugAxisDistance = Value;
                break;
            case "DebugUniversal":
                DebugUniversal = Value;
                break;
            // The file key MAX_POINTS fills the MaxPoints string; MAXPOINTS itself is only set
            // from it in Awake.
            case "MAX_POINTS":
                MaxPoints = Value;
                break;
            // The file key MAX_BYTES fills MaxBytesArray, which Awake parses into MAXBYTES.
            case "MAX_BYTES":
                MaxBytesArray = Value;
                break;
            
            case "DebugInfo":
                DebugInfo = Value;
                break;
            
            case "camMatrixData":
                camMatrixData = Value;
                break;
            case "distCoeffsData":
                distCoeffsData = Value;
                break;
            case "roi":
                roi = Value;
                break;
            case "LiDARAIP_Port":
                LiDARAIP_Port = Value;
                break;
            case "LiDARBIP_Port":
                LiDARBIP_Port = Value;
                break;
            case "LiDARCIP_Port":
                LiDARCIP_Port = Value;
                break;
            case "LiDARDIP_Port":
                LiDARDIP_Port = Value;
                break;
            case "LiDARATransform":
                LiDARATransform = Value;
                break;
            case "LiDARBTransform":
                LiDARBTransform = Value;
                break;
            case "LiDARCTransform":
                LiDARCTransform = Value;
                break;
            case "LiDARDTransform":
                LiDARDTransform = Value;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Non-null while a write is scheduled or running; it is cleared at the end of Rewrite.
    /// </summary>
    private Coroutine RewriteCoroutine;
    /// <summary>
    /// Calls made while a write is pending are dropped rather than queued. The write happens one
    /// second later, so every field change made in that window is included.
    /// </summary>
    public void RewriteConfig()
    {
        if (RewriteCoroutine == null)
        {
            RewriteCoroutine = StartCoroutine(Rewrite());
        }
    }
    /// <summary>
    /// Recreates the file with FileMode.Create, which truncates any existing content. Each header
    /// starts with "####", so the parsers skip it. Each "Key:" prefix must match a case in
    /// ConfigCheckAndSync for the value to load again. A null field is written as "Key:" and reads
    /// back as an empty string.
    /// </summary>
    IEnumerator Rewrite()
    {
        yield return new WaitForSeconds(1);
            FileStream file = new FileStream(FileAddress, FileMode.Create);
        // Uses the platform's default encoding; the parsers read with File.ReadAllLines, which
        // detects a BOM and otherwise assumes UTF-8.
        StreamWriter writer = new StreamWriter(file, Encoding.Default);
        
        //Version
        
        writer.WriteLine("####Release Info####");
        writer.WriteLine("Version:" + Version);
        writer.WriteLine("ReleaseTime:" + ReleaseTime);
        writer.WriteLine("SDK:" + SDK);
        writer.WriteLine("FirstTimeStartUp:" + FirstTimeStartUp);
        writer.WriteLine("####System####");
        writer.WriteLine("Edition:" + Edition);
        writer.WriteLine("Complexity:" + Complexity);
        writer.WriteLine("UseMarketing:" + UseMarketing);
        writer.WriteLine("UseAI:" + UseAI);
        writer.WriteLine("Language:" + Language);
        writer.WriteLine("ScreenMode:" + ScreenMode);
        writer.WriteLine("ResolutionIndex:" + ResolutionIndex);
        writer.WriteLine("DynamicDecay:" + DynamicDecay);
        writer.WriteLine("StaticDecay:" + StaticDecay);
        writer.WriteLine("NoLogo:" + NoLogo);
        writer.WriteLine("####Network####");
        writer.WriteLine("IPLock:" + IPLock);
        writer.WriteLine("RecordIP:" + RecordIP);
        writer.WriteLine("PortLock:" + PortLock);
        writer.WriteLine("RecordPort:" + RecordPort);
        writer.WriteLine("####Zalvitix Network####");
        writer.WriteLine("O_IPLock:" + O_IPLock);
        writer.WriteLine("O_RecordIP:" + O_RecordIP);
        writer.WriteLine("O_PortLock:" + O_PortLock);
        writer.WriteLine("O_RecordPort:" + O_RecordPort);
        writer.WriteLine("####Grid####");
        writer.WriteLine("EnableGrid:" + EnableGrid);
        writer.WriteLine("GridSpace:" + GridSpace);
        writer.WriteLine("GridLimit:" + GridLimit);
        writer.WriteLine("GridFloat:" + GridFloat);
        writer.WriteLine("GridAlpha:" + GridAlpha);
        writer.WriteLine("GridSize:" + GridSize);
        writer.WriteLine("GridTextSize:" + GridTextSize);
        writer.WriteLine("GridVRotation:" + GridVRotation);
        writer.WriteLine("GridHRotation:" + GridHRotation);
        writer.WriteLine("GridTextAbove:" + GridTextAbove);
        writer.WriteLine("####Label####");
        writer.WriteLine("LinkAlways:" + LinkAlways);
        writer.WriteLine("LabelMode:" + LabelMode);
        writer.WriteLine("EnableLabel:" + EnableLabel);
        writer.WriteLine("FontSize:" + FontSize);
        writer.WriteLine("AlignLabels:" + AlignLabels);
        writer.WriteLine("IgnoreList:" + IgnoreList);
        writer.WriteLine("TextLength64:" + TextLength64);
        writer.WriteLine("####Color####");
        writer.WriteLine("ColorMode:" + ColorMode);
        writer.WriteLine("TextureIndex:" + TextureIndex);
        writer.WriteLine("IntensityRangeLimit:" + IntensityRangeLimit);
        writer.WriteLine("DistanceRangeLimit:" + DistanceRangeLimit);
        writer.WriteLine("BGIntensity:" + BGIntensity);
        writer.WriteLine("AIAlpha:" + AIAlpha);
        writer.WriteLine("PixelSize:" + PixelSize);
        writer.WriteLine("DefaultCustomGradientIndex:" + DefaultCustomGradientIndex);
        writer.WriteLine("CustomGradient0:" + CustomGradient0);
        writer.WriteLine("CustomGradient1:" + CustomGradient1);
        writer.WriteLine("CustomGradient2:" + CustomGradient2);
        writer.WriteLine("CustomGradient3:" + CustomGradient3);
        writer.WriteLine("CustomGradient4:" + CustomGradient4);
        writer.WriteLine("CustomGradient5:" + CustomGradient5);
        writer.WriteLine("CustomTypeColors:" + CustomTypeColors);
        writer.WriteLine("####CustomFunctions####");
        writer.WriteLine("CustomShotcutFunctions:" + CustomShotcutFunctions);
        writer.WriteLine("####Web Cam Config####");
        writer.WriteLine("WebCamLink:" + WebCamLink);
        writer.WriteLine("WebCamPosition:" + WebCamPosition);
        writer.WriteLine("WebCamRotation:" + WebCamRotation);
        writer.WriteLine("WebCamFOV:" + WebCamFOV);
        writer.WriteLine("WebCamWH:" + WebCamWH);
        writer.WriteLine("LiDARFrameRate:" + LiDARFrameRate);
        writer.WriteLine("FiltrationFlyBack:" + FiltrationFlyBack);
        writer.WriteLine("DelaySync:" + DelaySync);
        writer.WriteLine("CamFrameSkipValue:" + CamFrameSkipValue);
        writer.WriteLine("####Coordinate Rotate####");
        writer.WriteLine("Coordinate:" + Coordinate);
        writer.WriteLine("Custom0:" + Custom0);
        writer.WriteLine("Custom1:" + Custom1);
        writer.WriteLine("Custom2:" + Custom2);
        writer.WriteLine("####Point Cloud Filter####");
        writer.WriteLine("FilterBoxMin:" + FilterBoxMin);
        writer.WriteLine("FilterBoxMax:" + FilterBoxMax);
        writer.WriteLine("FilterFOVMin:" + FilterFOVMin);
        writer.WriteLine("FilterFOVMax:" + FilterFOVMax);
        writer.WriteLine("####Debug mode min max####");
        writer.WriteLine("DebugScanline:" + DebugScanline);
        writer.WriteLine("DebugIndex:" + DebugIndex);
        writer.WriteLine("DebugScanlineSequence:" + DebugScanlineSequence);
        writer.WriteLine("DebugAxisDistance:" + DebugAxisDistance);
        writer.WriteLine("DebugUniversal:" + DebugUniversal);
        writer.WriteLine("####MAX_POINTS####");
        // Writes the parsed integers, so a MaxPoints or MaxBytesArray string changed after Awake
        // is not what reaches the file.
        writer.WriteLine("MAX_POINTS:" + MAXPOINTS.ToString());
        writer.WriteLine("MAX_BYTES:" + MAXBYTES.ToString());
        writer.WriteLine("####Debug Output (reserved) ####");
        writer.WriteLine("DebugInfo:" + DebugInfo);
        writer.WriteLine("####Camera Fusion####");
        writer.WriteLine("camMatrixData:" + camMatrixData);
        writer.WriteLine("distCoeffsData:" + distCoeffsData);
        writer.WriteLine("roi:" + roi);
        writer.WriteLine("LiDARAIP_Port:" + LiDARAIP_Port);
        writer.WriteLine("LiDARBIP_Port:" + LiDARBIP_Port);
        writer.WriteLine("LiDARCIP_Port:" + LiDARCIP_Port);
        writer.WriteLine("LiDARDIP_Port:" + LiDARDIP_Port);
        writer.WriteLine("LiDARATransform:" + LiDARATransform);
        writer.WriteLine("LiDARBTransform:" + LiDARBTransform);
        writer.WriteLine("LiDARCTransform:" + LiDARCTransform);
        writer.WriteLine("LiDARDTransform:" + LiDARDTransform);
        // Closing the writer flushes buffered text; file.Close then releases the stream handle.
        writer.Close();
        
        
        file.Close();
        Debug.Log("Finish Rewrite Config");
        RewriteCoroutine = null;
    }


    /// <summary>
    /// Resets FileAddress to the default path before showing it, undoing any other value assigned
    /// to it.
    /// </summary>
    public void OpenSysConfigDefaultFolder()
    {
        FileAddress = Path.Combine(Application.streamingAssetsPath,"SysConfig.txt");
        FileBrowser.ShowFile(FileAddress);
    }
    public void OpenSysConfigFile()
    {
        // The selected path arrives later through onOpenFilesComplete. CurrentFileUser is set on
        // the next line, before that callback can accept it.
        FileBrowser.Instance.OpenSingleFileAsync("txt");
        LocalDataController.Instance.CurrentFileUser = LocalDataController.FileUser.SysConfig;
    }

    public void SaveSysConfigFile()
    {
        // On web platforms the save dialog writes CurrentSaveFileData, so a fixed byte payload is
        // set here. On other platforms onSaveFileComplete copies the file instead.
        if(Crosstales.Common.Util.BaseHelper.isWebPlatform) {
            FileBrowser.Instance.CurrentSaveFileData = Encoding.UTF8.GetBytes("Content created with File Browser PRO: https://assetstore.unity.com/packages/slug/98713?aid=1011lNGT");
        }
        LocalDataController.Instance.CurrentFileUser = LocalDataController.FileUser.SysConfig;
        // Opens with SysConfigSavePath as the folder and "SysConfig" as the default name, filtered
        // to txt.
        FileBrowser.Instance.SaveFileAsync("Choose your save path", SysConfigSavePath, "SysConfig", new string[] {"txt"});
    }
    
    /// <summary>
    /// Accepts the file only if its full path contains "SysConfig"; a folder named that way also
    /// matches. After loading, ReloadScene requests a rewrite and restarts the app. Any other path
    /// only shows a notice, and only Chinese and English have one.
    /// </summary>
    private void onOpenFilesComplete(bool selected, string singleFile, string[] files)
    {
        if(LocalDataController.Instance.CurrentFileUser != LocalDataController.FileUser.SysConfig){return;}
        if (singleFile.Contains("SysConfig"))
        {
            ReadFileAndApply(singleFile);
            StartCoroutine(ReloadScene());
        }
        else
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    Global.Instance.Notifications("配置文件加载", "请确保不要非常规修改配置文件!", true);
                    break;
                case MultiLanguage.PresetLanguage.English:
                    Global.Instance.Notifications("Load SysConfig", "Be sure not to modify the configuration file unconventionally!", true);
                    break;
            }
        }
    }

    /// <summary>
    /// Buttons fade out and the tip fades in over 0.3 s, both run by DOTween. The rewrite request
    /// starts its own one-second delay, while this coroutine reloads the app after 0.5 s.
    /// </summary>
    IEnumerator ReloadScene()
    {
        Buttons.DOFade(0, 0.3f);
        ApplyingTip.DOFade(1, 0.3f);
        RewriteConfig();
        yield return new WaitForSeconds(0.5f);
        Global.Instance.ReloadApp();
    }
    /// <summary>
    /// Only logs the result; no folder dialog is opened in this class.
    /// </summary>
    private void onOpenFoldersComplete(bool selected, string singleFolder, string[] folders)
    {
        if(LocalDataController.Instance.CurrentFileUser != LocalDataController.FileUser.SysConfig){return;}
        Debug.Log(string.Format("onOpenFoldersComplete: {0} - '{1}'", selected, singleFolder), this);
    }
    
    private void onSaveFileComplete(bool selected, string file)
    {
        // Ignores other callers' dialogs and cancelled saves.
        if(LocalDataController.Instance.CurrentFileUser != LocalDataController.FileUser.SysConfig || !selected){return;}

        SysConfigSavePath= file;
        // Checks for ".txt" anywhere in the path, not only at the end. For example,
        // "D:\cfg\SysConfig" becomes "D:\cfg\SysConfig.txt", while "D:\a.txt\b" is left unchanged.
        if (!SysConfigSavePath.Contains(".txt"))
        {
            SysConfigSavePath += ".txt";
            Debug.Log("No .txt, We add one for it");
        }
        // Copies the file on disk, not the in-memory fields, so changes still waiting in
        // RewriteConfig's delay are not included. The true argument overwrites an existing target.
        File.Copy(FileAddress, SysConfigSavePath,true);
        Debug.Log("Finish Save Config");
    }
}
