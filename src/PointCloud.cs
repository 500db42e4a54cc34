/*
 * Turns raw LiDAR frames into point meshes and colours them by the active render mode. It also
 * holds the toggles that the debug icons flip. A frame enters through LoadMeshFromWSWithTopic: its
 * bytes are copied into the shared points buffer (four floats per point), an instance is taken
 * from MeshesManager as CurrentFramePMI, and UpdateMesh writes positions, UVs and colours into it
 * before filtering, counting and handing it to the static, dynamic or road-enhancement display
 * path. The buffers, numPoints, ppc and CurrentFramePMI are shared between these steps, so Start
 * must have sized the buffers and each frame must be loaded before it is meshed. The slow-motion
 * UpdateMesh reuses the last frame's ppc and CurrentFramePMI to rewrite its uv2 values.
 */
using Draverix;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PointCloud : MonoBehaviour
{
    /// <summary>
    /// Starting cap on points per frame. Start replaces it with SysConfig's MAXPOINTS before the
    /// buffers are sized, and being static it is shared by every instance of the class.
    /// </summary>
    public static int MAX_POINTS = 655350;
    /// <summary>
    /// One show flag per channel, read in Channel mode through the channel number in extra slot 0.
    /// Start recreates it with all 12 set to true, and ChannelDebug toggles single entries.
    /// </summary>
    [HideInInspector]
    public bool[] Channel_X = new bool[12];

    /// <summary>
    /// Region flags for Roi mode: a point whose extra slot 3 is 0 to 3 keeps its region colour
    /// while the matching flag is true and turns black when it is false. ROIDebug flips them.
    /// </summary>
    [HideInInspector]
    public bool ROI0 = true;
    [HideInInspector]
    public bool ROI1 = true;
    [HideInInspector]
    public bool ROI2 = true;
    [HideInInspector]
    public bool ROI3 = true;

    /// <summary>
    /// Facet flags for Facet mode, matched against "facet" byte attribute values 0 to 4. FacetDebug
    /// flips them.
    /// </summary>
    [HideInInspector]
    public bool Facet0 = true;
    [HideInInspector]
    public bool Facet1 = true;
    [HideInInspector]
    public bool Facet2 = true;
    [HideInInspector]
    public bool Facet3 = true;
    [HideInInspector]
    public bool Facet4 = true;

    /// <summary>
    /// Topic flags for Topic mode, one for each of the four LiDAR topics held by UDPClient.
    /// TopicDebug flips them.
    /// </summary>
    [HideInInspector]
    public bool Topic0 = true;
    [HideInInspector]
    public bool Topic1 = true;
    [HideInInspector]
    public bool Topic2 = true;
    [HideInInspector]
    public bool Topic3 = true;

    /// <summary>
    /// Flags for the is_2nd_return mode, matched against attribute values 0 and 1. Is2ndReturnDebug
    /// flips them.
    /// </summary>
    [HideInInspector]
    public bool FirstReturn = true;
    [HideInInspector]
    public bool SecondReturn = true;

    /// <summary>
    /// Icon colours that the Debug handlers set and compare against to tell an enabled icon from a
    /// grey one. Color_Shift marks the selected axis icon.
    /// </summary>
    public Color Color_CustomRed = new Color(1f, 0.2f, 0, 1f);
    public Color Color_CustomBlue = new Color(1f, 0.2f, 0f, 1f);
    public Color Color_Shift = new Color(0.387f, 0.773f, 1, 1);
    /// <summary>
    /// Colour for each channel in Channel mode, indexed by the channel number just like Channel_X.
    /// ChannelDebug also compares icon colours against it.
    /// </summary>
    public List<Color> ChannelColor_X = new List<Color>();


    bool test = true;
    public int DynamicFramesCount = 1;
    public int StaticFramesCount = 1;
    Vector3 minValue;
    private float distanceStartSize = 1.02f;

    public static PointCloud Instance { get; private set; }
    public float RepeatDistance = 300f;
    private float colorDistanceDivider = 255f;
    /// <summary>
    /// Intensity range used when the frame's attributes give no upper limit. Intensities are taken
    /// modulo it and scaled by its inverse, so with 256 an intensity of 128 becomes a uv y of 0.5.
    /// </summary>
    public int IntensityUpperLimit = 256;
    /// <summary>
    /// Shared staging buffer for the current frame, four floats per point (x, y, z, then a fourth
    /// value). Start sizes it to MAX_POINTS * 4, and each LoadPointsFromMemory overwrites it.
    /// </summary>
    [HideInInspector]
    public float[] points;
    /// <summary>
    /// Point count of the last frame copied into points, set by LoadPointsFromMemory as the byte
    /// length divided by 16.
    /// </summary>
    int numPoints;
    int numPointGroups;
    int idx;
    float lastTime;
    /// <summary>
    /// Kept between calls and frames by Scanline_SerialNumber mode, which counts consecutive points
    /// on the same scanline. A frame whose first scanline equals the last one seen continues that
    /// count.
    /// </summary>
    int scanline = 0;
    int count = 0;
    /// <summary>
    /// When set, every frame is shown as a dynamic mesh and both the static and dynamic meshes are
    /// switched on, whatever the frame's topic.
    /// </summary>
    [HideInInspector]
    public bool dataFromLocalFile;
    public Transform FusionLiDAR;
    /// <summary>
    /// Counts loaded frames. The first 15 calls only increase it; once it has reached 15, each
    /// further frame hides all bounding boxes and texts.
    /// </summary>
    public int BBOXHideCounter = 0;

    private Vector2 DefaultUV2 = new Vector2(1f, 0f);

    /// <summary>
    /// Mesh instance receiving the frame being built. UpdateMesh and the PMIUpdate helpers write
    /// into it, and the slow-motion UpdateMesh rewrites whichever instance was left here.
    /// </summary>
    [HideInInspector]
    public PointsMeshInstance CurrentFramePMI;

    [HideInInspector]
    public int CurrentFramePMIIndex;

    private float PI = 3.1415926f;

    /// <summary>
    /// Keeps the first instance as the shared Instance; a later instance leaves it unchanged.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    /// <summary>
    /// Clears Instance only when this object is the registered one, so destroying another copy
    /// leaves it in place.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
    /// <summary>
    /// Wraps the frame bytes in a Converter and returns its float array, which LoadPointsFromMemory
    /// then copies from.
    /// </summary>
    private static float[] Convert(byte[] input)
    {
        Converter converter = new Converter();
        converter.mybytes = input;
        return converter.myfloats;
    }

    /// <summary>
    /// Sizes the buffers from the configured point limit. It must have run before any frame
    /// arrives, since loading writes into points and colouring can fall back to ZeroColors.
    /// </summary>
    void Start()
    {
        MAX_POINTS = SysConfig.Instance.MAXPOINTS;
        points = new float[MAX_POINTS * 4];
        ZeroColors = new int[MAX_POINTS];
        // Recreated here so all 12 channels start visible, whatever the field held before.
        Channel_X = new bool[12];
        for (int i = 0; i < Channel_X.Length; i++)
        {
            Channel_X[i] = true;
        }
    }

    void Update()
    {

    }

    private float distanceMult;
    /// <summary>
    /// Point count of the frame being meshed, copied from numPoints. Every per-point loop runs to
    /// it, the details panel shows it, and the slow-motion UpdateMesh reuses it.
    /// </summary>
    int ppc;
    private bool useDistance;
    private int p;
    private float size;
    private int intensity;
    private int intIntensity;
    private float s;
    private float dis;
    private int PointCountAfterFilter;

    /// <summary>
    /// Screen and camera figures cached by RecalculateCamModeValue for the TrueColor UV mapping.
    /// They stay 0 until that method has run.
    /// </summary>
    float ScreenWidth, ScreenHeight;
    float HalfScreenWidth, HalfScreenHeight;
    float cameraAspect, screenAspect;
    float FixedScreenWidth, FixedScreenHeight;
    float WidthRate, HeightRate;
    float v2v3_1, v2v3_2;
    float v1v2v3_1, v1v2v3_2;
    public float TestValue;
    /// <summary>
    /// Holds the frame instead of showing it when visual enhancement is on for an ordinary dynamic
    /// topic.
    /// </summary>
    public PointsMeshInstance tempPointsMeshInstance;

    /// <summary>
    /// Loads a frame that carries a separate distance array and no PointAttributes; the float[]
    /// UpdateMesh overload builds attributes from the frame's fourth values. The steps run in this
    /// order because UpdateMesh reads the points buffer, numPoints, and CurrentFramePMI with its
    /// extra array, all of which are set just before it.
    /// </summary>
    public void LoadMeshFromWSWithTopic(byte[] frame, int length, int[] extra, int extra_len, int topic, int type, int FrameIndex, int[] reflectance, float[] distance)
    {
        if (BBOXHideCounter < 15)
        {
            BBOXHideCounter++;
        }
        else
        {
            BoundingBoxesManager.Instance.HideAllData();
            TextsManager.Instance.HideAllData();
        }
        // Copies the frame into points and sets numPoints; nothing below works until this is done.
        LoadPointsFromMemory(frame, length);

        // Takes a mesh instance for this topic and type from MeshesManager. All later writes for
        // the frame go to it.
        CurrentFramePMI = MeshesManager.Instance.GetFreeFrameInstanceByConut(topic, type, null);

        // extra feeds the channel, scanline, index and region modes. A frame without it gets
        // extra_len 0, and those modes paint it black.
        if (extra == null)
        {
            CurrentFramePMI.extra = null;
            CurrentFramePMI.extra_len = 0;
        }
        else
        {
            CurrentFramePMI.extra = extra;
            CurrentFramePMI.extra_len = extra_len;
        }

        bool IsStaticPoint = (2 <= topic && topic <= 100);
        // Resolves to the float[] overload, which builds the attributes and then colours and shows
        // the frame.
        UpdateMesh(topic, FrameIndex, reflectance, distance);
        // Marked active only after its data has been written.
        CurrentFramePMI.active = true;
        DetailsPanel.Instance.UpdatePointCount(ppc);
    }
    /// <summary>
    /// Loads a frame together with its PointAttributes, which UpdateMesh reads directly for
    /// intensity, facet, return and timestamp data. For multi-LiDAR feeds the topic also picks
    /// which LiDAR the instance belongs to.
    /// </summary>
    public void LoadMeshFromWSWithTopic(byte[] frame, int length, int[] extra, int extra_len, int topic, int type, int FrameIndex, int[] reflectance, bool HasDistance, PointAttributes pat = null, int MultiLiDARCount=0)
    {
        if (BBOXHideCounter < 15)
        {
            BBOXHideCounter++;
        }
        else
        {
            BoundingBoxesManager.Instance.HideAllData();
            TextsManager.Instance.HideAllData();
        }
        LoadPointsFromMemory(frame, length);
        CurrentFramePMI = MeshesManager.Instance.GetFreeFrameInstanceByConut(topic, type, pat);

        // Topics 101 to 104 map to LiDAR 0 to 3. With multi-LiDAR on, any other topic leaves
        // MultiLiDAR as the instance already had it.
        if (MultiLiDARCount > 0)
        {
            switch (topic)
            {
                case 101://points0 //points, is + multi
                    CurrentFramePMI.MultiLiDAR = 0;
                    break;
                case 102://points1 //points1, is + multi
                    CurrentFramePMI.MultiLiDAR = 1;
                    break;
                case 103://points2 //points2, is + multi
                    CurrentFramePMI.MultiLiDAR = 2;
                    break;
                case 104://points3 //points3, is + multi
                    CurrentFramePMI.MultiLiDAR = 3;
                    break;
                default:
                    break;
            }
        }
        else
        {
            CurrentFramePMI.MultiLiDAR = -1; // single LiDAR FC  //no point from a different LiDAR
        }
        

        if (extra == null) 
        {
            CurrentFramePMI.extra = null;
            CurrentFramePMI.extra_len = 0;
        }
        else
        {
            CurrentFramePMI.extra = extra;
            CurrentFramePMI.extra_len = extra_len;
        }
        // UpdateMesh reads pat's upper limit, intensity attribute and timestamp, so this path
        // needs pat set.
        UpdateMesh(topic, FrameIndex, reflectance, HasDistance, pat);
        if (reflectance == null)
        {
            Debug.LogError("wtfffffffffffffffffff");
        }
        CurrentFramePMI.active = true;
        DetailsPanel.Instance.UpdatePointCount(ppc);
    }
    /// <summary>
    /// Per-point values that PMIUpdate turns into intensities. UpdateMesh points it at the
    /// reflectance, the intensity attribute or ZeroColors, depending on the render mode.
    /// </summary>
    private int[] colorModeValue;
    private int[] ZeroColors;

    
    /// <summary>
    /// Caches the factors that turn a FusionCamera screen position into a texture coordinate for
    /// TrueColor mode; rerun it when the screen or camera size changes. Example with a 1920x1080
    /// screen and camera: FixedScreenWidth is 1080, FixedScreenHeight 607.5 and both rates 1, so
    /// v1v2v3_1 is 1.0 and v1v2v3_2 about -1.08, and the screen centre (960, 540) maps to (0.5,
    /// 0.5).
    /// </summary>
    public void RecalculateCamModeValue() //when ScreenWidth/ScreenHeight != aspect in player settings is true
    {
        ScreenWidth = Screen.width;
        ScreenHeight = Screen.height;
        HalfScreenWidth = ScreenWidth / 2;
        HalfScreenHeight = ScreenHeight / 2;
        cameraAspect = CamViewConfig.Instance.CamWidth / (float)CamViewConfig.Instance.CamHeight;
        screenAspect = ScreenWidth / ScreenHeight;
        // Equals ScreenHeight, since ScreenWidth is divided by ScreenWidth / ScreenHeight.
        FixedScreenWidth = ScreenWidth / screenAspect;
        FixedScreenHeight = FixedScreenWidth / cameraAspect;
        // Rates relative to a 1920x1080 layout; on a 960x540 screen both are 2.
        WidthRate = 1920 / ScreenWidth;
        HeightRate = 1080 / ScreenHeight;
        v2v3_1 = HeightRate / FixedScreenWidth;
        v2v3_2 = WidthRate / FixedScreenHeight;


        // Offsets that put the screen centre at 0.5 once the scaled screen position is subtracted
        // (uv x) or added (uv y).
        v1v2v3_1 = 0.5f + HalfScreenHeight * HeightRate / FixedScreenWidth;
        v1v2v3_2 = 0.5f - HalfScreenWidth * WidthRate / FixedScreenHeight;
    }
    private float[] srcData;
    /// <summary>
    /// Copies point i from the staging buffer into the mesh, flipping y, and stores its intensity
    /// from colorModeValue. Example: with IntensityUpperLimit 256, a value of 300 is stored as 44.
    /// </summary>
    public void PMIUpdate(int i)
    {
        CurrentFramePMI.points[i].x = points[i * 4];
        // y is negated here, so the mesh holds the mirror of the frame's y; AxisDistance mode
        // negates it back.
        CurrentFramePMI.points[i].y = -points[i * 4 + 1];
        CurrentFramePMI.points[i].z = points[i * 4 + 2];
        CurrentFramePMI.Finalintensities[i] = colorModeValue[i] % IntensityUpperLimit;
        if (Global.Instance.ActiveNROIScale && CurrentFramePMI.extra != null)
        {
            // extra holds four ints per point, as the render modes below read them: slot 0
            // channel, 1 scanline, 2 index, 3 region. Frames without extra keep their region.
            CurrentFramePMI.uv3s[i].x = CurrentFramePMI.extra[4 * i + 3];
        }
    }
    /// <summary>
    /// Same as PMIUpdate, but writes no intensity, for modes that colour points through colors
    /// rather than the intensity UV.
    /// </summary>
    public void PMIUpdateWithoutIntensity(int i)
    {
        CurrentFramePMI.points[i].x = points[i * 4];
        CurrentFramePMI.points[i].y = -points[i * 4 + 1];
        CurrentFramePMI.points[i].z = points[i * 4 + 2];
             
        if (Global.Instance.ActiveNROIScale && CurrentFramePMI.extra != null)
        {
            CurrentFramePMI.uv3s[i].x = CurrentFramePMI.extra[4 * i + 3];
        }
    }
    /// <summary>
    /// Writes the point and colours it from a value on the universal gradient at (extra -
    /// StartPoint) / DistanceRange, where callers pass the minimum and the max-minus-min range.
    /// Example: minimum 10, range 40 and value 30 give 0.5. A frame without extra is painted black,
    /// even when the value came from elsewhere such as the topic or facet.
    /// </summary>
    public void PMIUpdateWithoutIntensity(int i, int extra, float StartPoint, float DistanceRange)
    {
        CurrentFramePMI.points[i].x = points[i * 4];
        CurrentFramePMI.points[i].y = -points[i * 4 + 1];
        CurrentFramePMI.points[i].z = points[i * 4 + 2];

        if (Global.Instance.ActiveNROIScale && CurrentFramePMI.extra != null)
        {
            CurrentFramePMI.uv3s[i].x = CurrentFramePMI.extra[4 * i + 3];
        }

        // A zero range is replaced by 1 so the division stays finite.
        if(DistanceRange == 0)
        {
            DistanceRange = 1;
        }
        CurrentFramePMI.colors[i] = CurrentFramePMI.extra != null ? Global.Instance.UniversalColorSpace.Evaluate((extra - StartPoint) / DistanceRange) : Color.black;
    }
    /// <summary>
    /// Restores the instance's uv2 values from its defaults and pushes them to the mesh, undoing
    /// slow-motion changes. The array is cloned so later writes to uv2s leave DefaultUV2s intact,
    /// and UploadMeshData(false) keeps the mesh data readable on the CPU.
    /// </summary>
    public void ResetUV2(PointsMeshInstance PMI)
    {
        PMI.uv2s = (Vector2[])PMI.DefaultUV2s.Clone();
        PMI._mesh.uv2 = PMI.uv2s;
        PMI._mesh.UploadMeshData(false);
    }
    /// <summary>
    /// Builds the current frame's mesh from the staging buffer. It writes each point's position and
    /// a colour chosen by Global's render mode and colour mode, then filters, updates counters, may
    /// capture the frame for slow motion, and hands the instance to the display path that matches
    /// the topic. pa must be non-null, since its upper limit, intensity attribute and timestamp are
    /// read without a check; the float[] overload supplies one for frames that have no attributes.
    /// </summary>
    public void UpdateMesh(int topic, int FrameIndex, int[] reflectance, bool HaveDistance= false, PointAttributes pa =null)
    {
        // Topic ranges decide the display path: 2 to 100 are static, 200 and 201 road lines, 202
        // and 203 ground points, and anything else is dynamic.
        bool IsStatic = (2 <= topic && topic <= 100);
        bool IsRoadLine = (topic == 200 || topic == 201);
        bool IsPointGroudInWS = (topic == 202);
        bool IsPointGroudInKIS = (topic == 203);

        // Fixed here from the last load; it bounds every loop below.
        ppc = numPoints;



        bool IsUpperLimit = pa.upperLimit > 0;
        // Inverse of the intensity range: the frame's own upper limit when positive,
        // IntensityUpperLimit otherwise. Example: an upper limit of 0 with IntensityUpperLimit 256
        // gives 1/256.
        float intensityWeight = 1.0f / (IsUpperLimit ? pa.upperLimit : IntensityUpperLimit);
        useDistance = Global.Instance.RenderMode == (int)RenderMode.Distance_mode;
        p = 0; //count up to ppc


        CurrentFramePMI.FrameIndex = FrameIndex;
        CurrentFramePMI.intensities = pa.intAttributeDic["intensity"];
        CurrentFramePMI.reflectances = reflectance;
        float intensityWeight2 = 1.0f / ((IsUpperLimit ? pa.upperLimit : IntensityUpperLimit) - 1);

            // Height mode colours by the "intensity" attribute, every other mode (distance
            // included) by the reflectance. ZeroColors is all zeros and sized to MAX_POINTS, so a
            // missing array colours every point as intensity 0.
            if (Global.Instance.RenderMode != (int)RenderMode.Height_mode)
        {
            colorModeValue = reflectance != null ? reflectance : ZeroColors;
        }
        else if (Global.Instance.RenderMode == (int)RenderMode.Height_mode)
        {
            colorModeValue =  pa.intAttributeDic["intensity"] != null ? pa.intAttributeDic["intensity"] : ZeroColors;
        }

        float MAXVALUE, MINVALUE;
        // Default normalisation from the universal range, used when a mode's universal-value
        // switch is on. Scanline, Index, Scanline_SerialNumber and AxisDistance replace it with
        // their own range.
        float MaxValueRangeNormalizer = DebugMode.Instance.MaxUniversalValue - DebugMode.Instance.MinUniversalValue, MinValueRangeNormalizer = DebugMode.Instance.MinUniversalValue;
        // Intensity, Height and Distance share the colour-mode switch; every other render mode
        // colours directly through colors.
        switch (Global.Instance.RenderMode)
        {
            case (int)RenderMode.Intensity_mode:
            case (int)RenderMode.Height_mode:
            case (int)RenderMode.Distance_mode:
                switch (Global.Instance.ColorMode)
                {
                    case (int)ColorMode.Intensity_Type:
                    case (int)ColorMode.IntensityCurve:
                    case (int)ColorMode.Intensity_Type_Reflective:
                        // Distance mode writes only positions (and region) here, leaving the
                        // intensity UVs untouched.
                        if (useDistance)
                        {
                            for (var i = 0; i < ppc; i++)
                            {
                                PMIUpdateWithoutIntensity(i);
                            }
                        }
                        else
                        {
                            for (var i = 0; i < ppc; i++)
                            {
                                PMIUpdate(i);
                                // Intensity goes into uv y as a fraction of the range. Static
                                // frames are scaled further by the background intensity, so with a
                                // factor of 0.5 an intensity of 128 out of 256 becomes 0.25.
                                if(IsStatic)
                                    CurrentFramePMI.uvs[i].y = CurrentFramePMI.Finalintensities[i] * Global.Instance.BackGroundColorIntensity* intensityWeight; // 255 + upper serve for the top
                                else
                                    CurrentFramePMI.uvs[i].y = CurrentFramePMI.Finalintensities[i] * intensityWeight; // 255 + upper serve for the top
                            }
                        }
                        break;
                    // Type colours: an intensity of 0 to 15 picks that entry of TypeColorImages,
                    // and anything from 16 up is black.
                    case (int)ColorMode.Type_color_mode:
                        for (var i = 0; i < ppc; i++)
                        {
                            PMIUpdate(i);
                            if (CurrentFramePMI.Finalintensities[i] < 16)
                            {
                                CurrentFramePMI.colors[i] = ColorManager.Instance.TypeColorImages[(int)CurrentFramePMI.Finalintensities[i]].color;
                            }
                            else
                            {
                                CurrentFramePMI.colors[i] = Color.black;
                            }

                        }
                        break;
                    // TrueColor projects each point through FusionCamera and uses the screen
                    // position as the texture coordinate, with the axes swapped: uv x comes from
                    // screen y and uv y from screen x, scaled by the factors from
                    // RecalculateCamModeValue.
                    case (int)ColorMode.TrueColor:



                        for (var i = 0; i < ppc; i++)
                        {
                            CurrentFramePMI.points[i].x = points[i * 4];
                            CurrentFramePMI.points[i].y = -points[i * 4 + 1];
                            CurrentFramePMI.points[i].z = points[i * 4 + 2];
                            Vector3 screenPos = GlobalRef.Instance.FusionCamera.WorldToScreenPoint(CurrentFramePMI.points[i]);
                            CurrentFramePMI.uvs[i].x = v1v2v3_1 - screenPos.y * v2v3_1;
                            CurrentFramePMI.uvs[i].y = v1v2v3_2 + screenPos.x * v2v3_2;
                        }
                        // Called once, after all UVs are written.
                        CamViewConfig.Instance.OnPlayerImageReady_Task();
                        break;
                    default:
                        break;
                }
                break;
            // Channel mode colours by extra slot 0. With universal values on, the value goes
            // through the gradient; otherwise each channel gets its ChannelColor_X colour, or
            // black when its Channel_X flag is off.
            case (int)RenderMode.Channel_mode:
                // Declared here but also used by later cases, since a switch shares one scope
                // across its sections.
                int colormode;
                if (DebugMode.Instance.UseUniversalValue)
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        colormode = CurrentFramePMI.extra != null ? CurrentFramePMI.extra[i * 4 + 0] : 0;
                        PMIUpdateWithoutIntensity(i, colormode, MinValueRangeNormalizer, MaxValueRangeNormalizer);
                    }
                }
                else
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i);
                        if (CurrentFramePMI.extra != null)
                        {
                            colormode = CurrentFramePMI.extra[i * 4 + 0];
                            // The channel number indexes both Channel_X (12 entries) and
                            // ChannelColor_X, so it must be below the smaller of their sizes.
                            CurrentFramePMI.colors[i] = Channel_X[colormode] ? ChannelColor_X[colormode] : Color.black;
                        }
                        else
                        {
                            CurrentFramePMI.colors[i] = Color.black;
                        }
                    }
                }
                
                break;
            // Scanline mode reads extra slot 1 and normalises with the scanline range unless
            // universal values are on. Example: a range of 0 to 64 puts scanline 16 at 0.25.
            case (int)RenderMode.Scanline_mode:
                if (DebugMode.Instance.UseUniversalValue)
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        colormode = CurrentFramePMI.extra != null ? CurrentFramePMI.extra[i * 4 + 1] : 0;
                        PMIUpdateWithoutIntensity(i, colormode, MinValueRangeNormalizer, MaxValueRangeNormalizer);
                    }
                }
                else
                {
                    MAXVALUE = DebugMode.Instance.MaxScanlineValue;
                    MINVALUE = DebugMode.Instance.MinScanlineValue;    
                    MaxValueRangeNormalizer = MAXVALUE - MINVALUE;
                    MinValueRangeNormalizer = MINVALUE;
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i);
                        if (CurrentFramePMI.extra != null)
                        {
                            CurrentFramePMI.colors[i] = Global.Instance.UniversalColorSpace.Evaluate((CurrentFramePMI.extra[i * 4 + 1] - MinValueRangeNormalizer) / MaxValueRangeNormalizer);
                        }
                        else
                        {
                            CurrentFramePMI.colors[i] = Color.black;
                        }
                    }
                }
                break;
            // Index mode follows the same pattern on extra slot 2, with the index range.
            case (int)RenderMode.Index_mode:

                if (DebugMode.Instance.UseUniversalValue)
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        colormode = CurrentFramePMI.extra != null ? CurrentFramePMI.extra[i * 4 + 2] : 0;
                        PMIUpdateWithoutIntensity(i, colormode, MinValueRangeNormalizer, MaxValueRangeNormalizer);
                    }
                }
                else
                {
                    MAXVALUE = DebugMode.Instance.MaxIndexValue;
                    MINVALUE = DebugMode.Instance.MinIndexValue;               
                    MaxValueRangeNormalizer = MAXVALUE - MINVALUE;
                    MinValueRangeNormalizer = MINVALUE;
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i);
                        if (CurrentFramePMI.extra != null)
                        {
                            CurrentFramePMI.colors[i] = Global.Instance.UniversalColorSpace.Evaluate((CurrentFramePMI.extra[i * 4 + 2] - MinValueRangeNormalizer) / MaxValueRangeNormalizer);
                        }
                        else
                        {
                            CurrentFramePMI.colors[i] = Color.black;
                        }
                    }
                }
                break;
            // Region mode reads extra slot 3: regions 0 to 3 get green, blue, yellow and red while
            // their flag is on. Any other value leaves the colour as it was.
            case (int)RenderMode.Roi_mode:
                if (DebugMode.Instance.UseUniversalValue)
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        colormode = CurrentFramePMI.extra != null ? CurrentFramePMI.extra[i * 4 + 3] : 0;
                        PMIUpdateWithoutIntensity(i, colormode, MinValueRangeNormalizer, MaxValueRangeNormalizer);
                    }
                }
                else
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i);
                        if (CurrentFramePMI.extra != null)
                        {
                            if (CurrentFramePMI.extra[i * 4 + 3] == 0)
                                CurrentFramePMI.colors[i] = (ROI0 ? Color.green : Color.black);
                            else if (CurrentFramePMI.extra[i * 4 + 3] == 1)
                                CurrentFramePMI.colors[i] = (ROI1 ? Color.blue : Color.black);
                            else if (CurrentFramePMI.extra[i * 4 + 3] == 2)
                                CurrentFramePMI.colors[i] = (ROI2 ? Color.yellow : Color.black);
                            else if (CurrentFramePMI.extra[i * 4 + 3] == 3)
                                CurrentFramePMI.colors[i] = (ROI3 ? Color.red : Color.black);
                        }
                        else
                        {
                            CurrentFramePMI.colors[i] = Color.black;
                        }
                    }
                    break;
                }
                break;
            // Facet mode reads the "facet" byte attribute; values 0 to 4 get green, blue, yellow,
            // red and cyan when enabled.
            case (int)RenderMode.Facet_mode:
                if (DebugMode.Instance.UseUniversalValue)
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        colormode = pa.byteAttributeDic["facet"][i];
                        PMIUpdateWithoutIntensity(i, colormode, MinValueRangeNormalizer, MaxValueRangeNormalizer);
                    }
                }
                else
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i);
                        if (pa.byteAttributeDic["facet"]!= null)
                        {
                            if (pa.byteAttributeDic["facet"][i] == 0)
                                CurrentFramePMI.colors[i] = (Facet0 ? Color.green : Color.black);
                            else if (pa.byteAttributeDic["facet"][i] == 1)
                                CurrentFramePMI.colors[i] = (Facet1 ? Color.blue : Color.black);
                            else if (pa.byteAttributeDic["facet"][i] == 2)
                                CurrentFramePMI.colors[i] = (Facet2 ? Color.yellow : Color.black);
                            else if (pa.byteAttributeDic["facet"][i] == 3)
                                CurrentFramePMI.colors[i] = (Facet3 ? Color.red : Color.black);
                            else if (pa.byteAttributeDic["facet"][i] == 4)
                                CurrentFramePMI.colors[i] = (Facet4 ? Color.cyan : Color.black);
                        }
                        else
                        {
                            CurrentFramePMI.colors[i] = Color.black;
                        }
                    }
                }
                break;
            // Colours by position in the frame: point i gets i / ppc, so with 1000 points, point
            // 250 sits at 0.25 on the gradient.
            case (int)RenderMode.Serialnumber_mode:
                for (var i = 0; i < ppc; i++)
                {
                    PMIUpdateWithoutIntensity(i);
                    CurrentFramePMI.colors[i] = Global.Instance.UniversalColorSpace.Evaluate((float)i / ppc);
                }
                break;
            // Colours each point by its place along its scanline, counted with the scanline and
            // count fields. Example: scanlines 5, 5, 5, 6 following a different one give counts 0,
            // 1, 2, 0.
            case (int)RenderMode.Scanline_SerialNumber_mode:
                MAXVALUE = DebugMode.Instance.MaxScanlineSequenceValue;
                MINVALUE = DebugMode.Instance.MinScanlineSequenceValue;
                MaxValueRangeNormalizer = MAXVALUE - MINVALUE;
                MinValueRangeNormalizer = MINVALUE;
                for (var i = 0; i < ppc; i++)
                {
                    PMIUpdateWithoutIntensity(i);
                    if (CurrentFramePMI.extra != null)
                    {
                        if (scanline != CurrentFramePMI.extra[i * 4 + 1])
                        {
                            count = 0;
                        }
                        else
                        {
                            count += 1;
                        }
                        scanline = CurrentFramePMI.extra[i * 4 + 1];
                        CurrentFramePMI.colors[i] = Global.Instance.UniversalColorSpace.Evaluate((count - MinValueRangeNormalizer) / MaxValueRangeNormalizer);
                    }
                    else
                    {
                        CurrentFramePMI.colors[i] = Color.black;
                    }
                }
                break;
            // Colours by one coordinate chosen in AxisDebug, normalised by the axis-distance
            // range. Mode 0 uses the frame's original y (the mesh y negated back), 1 uses x and 2
            // uses z; any other mode leaves colours unchanged.
            case (int)RenderMode.AxisDistance_mode:
                MAXVALUE = DebugMode.Instance.MaxAxisDistanceValue;
                MINVALUE = DebugMode.Instance.MinAxisDistanceValue;
                MaxValueRangeNormalizer = MAXVALUE - MINVALUE;
                MinValueRangeNormalizer = MINVALUE;
                for (var i = 0; i < ppc; i++)
                {
                    PMIUpdateWithoutIntensity(i);
                    switch (AxisDebugMode)
                    {
                        case 0:
                            CurrentFramePMI.colors[i] = Global.Instance.UniversalColorSpace.Evaluate(((-CurrentFramePMI.points[i].y) - MinValueRangeNormalizer) / MaxValueRangeNormalizer);
                            break;
                        case 1:
                            CurrentFramePMI.colors[i] = Global.Instance.UniversalColorSpace.Evaluate((CurrentFramePMI.points[i].x - MinValueRangeNormalizer) / MaxValueRangeNormalizer);
                            break;
                        case 2:
                            CurrentFramePMI.colors[i] = Global.Instance.UniversalColorSpace.Evaluate((CurrentFramePMI.points[i].z - MinValueRangeNormalizer) / MaxValueRangeNormalizer);
                            break;
                        default:
                            break;
                    }
                }
                break;
            // Colours the whole frame by which of the four configured LiDAR topics it came from.
            // With universal values on, the topic number itself goes through the gradient.
            case (int)RenderMode.Topic_mode:
                if (DebugMode.Instance.UseUniversalValue)
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i, topic, MinValueRangeNormalizer, MaxValueRangeNormalizer);
                    }
                }
                else
                {
                    
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i);
                        // The topic is fixed for the whole frame, so every point gets the same
                        // colour, and an unmatched topic is cyan.
                        if (topic == UDPClient.Instance.lidarAMsg.LidarTopic)
                            CurrentFramePMI.colors[i] = (Topic0 ? Color.green : Color.black);
                        else if (topic == UDPClient.Instance.lidarBMsg.LidarTopic)
                            CurrentFramePMI.colors[i] = (Topic1 ? Color.blue : Color.black);
                        else if (topic == UDPClient.Instance.lidarCMsg.LidarTopic)
                            CurrentFramePMI.colors[i] = (Topic2 ? Color.yellow : Color.black);
                        else if (topic == UDPClient.Instance.lidarDMsg.LidarTopic)
                            CurrentFramePMI.colors[i] = (Topic3 ? Color.red : Color.black);
                        else
                            CurrentFramePMI.colors[i] = Color.cyan;
                    }
                }
                break;
            // Return mode reads the "is_2nd_return" attribute: 0 is green, 1 is blue and any other
            // value is cyan. The flags black out disabled returns.
            case (int)RenderMode.is_2nd_return:
                if (DebugMode.Instance.UseUniversalValue)
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i, pa.intAttributeDic["is_2nd_return"][i], MinValueRangeNormalizer, MaxValueRangeNormalizer);
                    }
                }
                else
                {
                    for (var i = 0; i < ppc; i++)
                    {
                        PMIUpdateWithoutIntensity(i);
                        if (pa.intAttributeDic["is_2nd_return"][i] == 0)
                            CurrentFramePMI.colors[i] = (FirstReturn ? Color.green : Color.black);
                        else if (pa.intAttributeDic["is_2nd_return"][i] == 1)
                            CurrentFramePMI.colors[i] = (SecondReturn ? Color.blue : Color.black);
                        else
                            CurrentFramePMI.colors[i] = Color.cyan;
                    }
                }
                break;
            default:
                break;
        }




        // The filter gets the finished instance and returns a count, kept in
        // PointCountAfterFilter; the display code below uses ppc.
        if (PointCloudFilter.Instance.EnableFilter)
        {
            PointCountAfterFilter = PointCloudFilter.Instance.Startfilter(CurrentFramePMI,ppc);
        }
        else
        {

                PointCountAfterFilter = ppc;


        }
        // Points are counted only while the data monitor or performance page is open, split
        // between static and dynamic topics.
        if (DataMonitor.Instance.IsDataMonitorPage || PointCloudPerformance.Instance.IsPerformancePage)
        {
            if (IsStatic)
            {
                DataMonitor.Instance.Static_FrameProcessedCount += ppc;
            }
            else
            {
                DataMonitor.Instance.Dynamic_FrameProcessedCount += ppc;
            }
            DataMonitor.Instance.Overall_PointsCount += ppc;
        }

        // A pending capture request stores this frame once and then clears itself.
        if (SuperSlowMotion.Instance.NeedCapture)
        {
            SuperSlowMotion.Instance.StoreCurrentFrame(ppc,FrameIndex);
            SuperSlowMotion.Instance.NeedCapture = false;
        }

        // Local playback shows every frame as dynamic, switches on both mesh groups and hides the
        // car model.
        if (dataFromLocalFile)
        {
            CurrentFramePMI.SetPoints(ppc);
            CurrentFramePMI.isStaticPointMeshInstance = false;
            InitializeCarsMesh.Instance.carGrandParent.gameObject.SetActive(false);

            MeshesManager.Instance.ShowOrHideDynamicMeshInstance(true);
            MeshesManager.Instance.ShowOrHideStaticMeshInstance(true);
        }
        else
        {
            // Static topics are set up and flagged static, with no change to which groups are
            // shown.
            if (IsStatic)
            {
                CurrentFramePMI.SetPoints(ppc);
                CurrentFramePMI.isStaticPointMeshInstance = true;
            }
            else
            {
                // Road lines, and topics 202 and 203, go to VisualEnhancement instead; on these
                // paths CurrentFramePMI is not given its points.
                if (IsRoadLine)
                {
                    if (VisualEnhancement.Instance.EnableRoadEnhancement)
                    {
                        // Road render mode 0 draws topic 201 as ground points, and modes 1 and 2
                        // both pass topic 200's positions as a list to DrawGroud. Other modes, or
                        // the other topic, draw nothing.
                        switch (VisualEnhancement.Instance.RoadRenderMode)
                        {
                            case 0:
                                if (topic == 201)       //PointGroud
                                {
                                    VisualEnhancement.Instance.DrawPointGroud(CurrentFramePMI.points, CurrentFramePMI.uvs, CurrentFramePMI.colors, ppc);
                                }
                                break;
                            case 1:
                                if (topic == 200)       //RoadLine
                                {
                                    // This local list shadows the points field only inside this
                                    // block.
                                    List<Vector3> points = new List<Vector3>();
                                    for (int i = 0; i < ppc; i++)
                                    {
                                        points.Add(new Vector3(CurrentFramePMI.points[i].x, CurrentFramePMI.points[i].y, CurrentFramePMI.points[i].z));
                                    }
                                    VisualEnhancement.Instance.DrawGroud(points);
                                }
                                break;

                            case 2:
                                {
                                    if (topic == 200)       //RoadLine
                                    {
                                        List<Vector3> points = new List<Vector3>();
                                        for (int i = 0; i < ppc; i++)
                                        {
                                            points.Add(new Vector3(CurrentFramePMI.points[i].x, CurrentFramePMI.points[i].y, CurrentFramePMI.points[i].z));
                                        }
                                        VisualEnhancement.Instance.DrawGroud(points);
                                    }
                                    
                                }
                                break;

                        }
                    }

                }
                else if (IsPointGroudInWS)
                {
                    // Topic 202 goes to DrawRoadLine and topic 203 to DrawPointGroud, each with
                    // the colours just built.
                    VisualEnhancement.Instance.DrawRoadLine(CurrentFramePMI.points, CurrentFramePMI.colors, ppc);
                }
                else if(IsPointGroudInKIS)
                {
                    VisualEnhancement.Instance.DrawPointGroud(CurrentFramePMI.points, CurrentFramePMI.uvs, CurrentFramePMI.colors, ppc);
                }
                else
                {
                    // Ordinary dynamic frames are shown directly when enhancement is off. When it
                    // is on, the instance is parked in tempPointsMeshInstance, the car model is
                    // shown and the dynamic mesh is hidden.
                    if (!VisualEnhancement.Instance.EnableVisualEnhancement) 
                    {
                        CurrentFramePMI.SetPoints(ppc);
                        CurrentFramePMI.isStaticPointMeshInstance = false;
                        InitializeCarsMesh.Instance.carGrandParent.gameObject.SetActive(false);

                        MeshesManager.Instance.ShowOrHideDynamicMeshInstance(true);
                    }
                    else
                    {
                        tempPointsMeshInstance = CurrentFramePMI;
                        InitializeCarsMesh.Instance.carGrandParent.gameObject.SetActive(true);
                        MeshesManager.Instance.ShowOrHideDynamicMeshInstance(false);
                    }
                }
            }
        }
        
        // Shows the attributes' timestamp and the frame index, cast to ulong.
        DetailsPanel.Instance.UpdateTimestamp(pa.timestamp);
        DetailsPanel.Instance.UpdateFrameIndex((ulong)FrameIndex);

    }

    /// <summary>
    /// Entry point without attributes or distance. The null argument binds to the float[] overload,
    /// since null cannot convert to bool.
    /// </summary>
    public void UpdateMesh(int topic, int FrameIndex, int[] reflectance)
    {
        UpdateMesh(topic, FrameIndex, reflectance, null);
    }

    /// <summary>
    /// For frames that come without PointAttributes (ws_script's PS31 frames): each 16-byte point
    /// holds x, y, z and its reflectance as a float, so that fourth value becomes the intensity,
    /// and the reflectance too when none is given. The frame is then coloured, filtered and shown
    /// by the UpdateMesh above; its timestamp shows as none (0). A distance array, when given, is
    /// kept with the attributes as "distance".
    /// </summary>
    public void UpdateMesh(int topic, int FrameIndex, int[] reflectance, float[] distance)
    {
        PointAttributes pa = new PointAttributes(numPoints);
        // No upper limit of its own: the intensity range limit (IntensityUpperLimit) applies.
        pa.upperLimit = 0;
        int[] intensity = pa.intAttributeDic["intensity"];
        for (int i = 0; i < numPoints; i++)
        {
            // The fourth float of each point is truncated to an int, so 12.7 becomes 12.
            intensity[i] = (int)points[i * 4 + 3];
        }
        if (distance != null)
        {
            // Stored only when given; the bool passed below then tells UpdateMesh that a distance
            // is present.
            pa.floatAttributeDic["distance"] = distance;
        }
        CurrentFramePMI.PA = pa;
        // With no reflectance array, the intensities double as reflectance, so every render mode
        // has values to read.
        UpdateMesh(topic, FrameIndex, reflectance ?? intensity, distance != null, pa);
    }

    /// <summary>
    /// Replays the last built frame for slow motion. Using the ppc and CurrentFramePMI left from
    /// that frame, it writes each point's uv2 x from its position relative to
    /// CurrentSlowMotionIndex, then sets the points again. Call it only after a frame has been
    /// meshed.
    /// </summary>
    public void UpdateMesh(int CurrentSlowMotionIndex)
    {

        p = 0; //count up to ppc
        useDistance = Global.Instance.RenderMode == (int)RenderMode.Distance_mode;
        // Length of the fading trail; with SlowMotionUpdateLength 10 it is 380.
        int PhantomLength = 200 + 18 * SuperSlowMotion.Instance.SlowMotionUpdateLength;
        for (var i = 0; i < ppc; i++)
        {
            // In phantom mode, points well before the index get 0.75, the trail from index minus
            // length up to the index falls linearly from 0.75 to -0.25, and later points get 1.
            // Example with length 380 and index 1000: point 620 gets 0.75, 810 gets 0.25, 1000
            // gets -0.25 and 1001 gets 1.
            if (SuperSlowMotion.Instance.PhantomMode)
            {
                if (i < CurrentSlowMotionIndex - PhantomLength)
                {
                    CurrentFramePMI.uv2s[i].x = 0.75f;
                }
                else if (i >=  CurrentSlowMotionIndex - PhantomLength && i <= CurrentSlowMotionIndex)
                {
                    CurrentFramePMI.uv2s[i].x = 0.75f - (i - (CurrentSlowMotionIndex - PhantomLength)) / (float)PhantomLength * 1f;
                }
                else
                {
                    CurrentFramePMI.uv2s[i].x = 1f;
                }
            }
            else
            {
                // Without phantom mode, points before the index get 0 and the rest 0.75.
                if (i < CurrentSlowMotionIndex)
                {
                    CurrentFramePMI.uv2s[i].x = 0f;
                }
                else
                {
                    CurrentFramePMI.uv2s[i].x = 0.75f;
                }
            }

            CurrentFramePMI.uv2s[i].y = 0;

        }
        CurrentFramePMI.UpdateUV2 = true;
        CurrentFramePMI.SetPoints(ppc);
    }

    // function to load data from a memory block
    void LoadPointsFromMemory(byte[] frame, int length)
    {
        // Each point is 16 bytes, or four floats. A length of 1600 gives 100 points, and bytes
        // past the last whole point are left out.
        numPoints = length / 16; //16 bytes per point

        srcData = Convert(frame);

        // Copies whole points as raw bytes. numPoints * 16 must fit both the converted array and
        // points (MAX_POINTS * 16 bytes); otherwise Buffer.BlockCopy throws an ArgumentException.
        Buffer.BlockCopy(srcData, 0, points, 0, numPoints * 16);
    }


    /// <summary>
    /// Maps a unit direction to spherical coordinates. u is the angle from atan2(-x, y), shifted by
    /// a quarter turn, divided by a full turn and moved by a fixed offset; v is acos(z) / PI,
    /// running from 0 at +z to 1 at -z. A z outside -1 to 1 gives NaN.
    /// </summary>
    Vector2 toUV(in Vector3 n)
    {
        Vector2 uv = new Vector2();
        uv.x = Mathf.Atan2(-n.x, n.y);
        uv.x = (float)((uv.x + (PI / 2.0)) / (PI * 2.0) + PI * 0.0796388888888889);
        uv.y = Mathf.Acos(n.z) / PI;
        return uv;
    }

    Vector3 toPolar(in Vector2 uv)
    {
        float s = (float)(2.0 * PI * uv.x - PI / 2.0);
        float t = PI * uv.y;
        Vector3 n;
        n.x = Mathf.Acos(s) * Mathf.Asin(t);
        n.y = Mathf.Asin(s) * Mathf.Asin(t);
        n.z = Mathf.Acos(t);
        return n;
    }
    /// <summary>
    /// Toggles one channel from its icon. The name picks the channel; the icon turns grey when it
    /// showed the channel colour and goes back to that colour otherwise, and Channel_X follows, so
    /// Channel mode blacks out or restores that channel.
    /// </summary>
    public void ChannelDebug(Image ID)
    {
        int ChannelID = 0;
        switch (ID.name)
        {
            case "Channel0Icon":
                ChannelID = 0;
                break;
            case "Channel1Icon":
                ChannelID = 1;
                break;
            case "Channel2Icon":
                ChannelID = 2;
                break;
            case "Channel3Icon":
                ChannelID = 3;
                break;
            case "Channel4Icon":
                ChannelID = 4;
                break;
            case "Channel5Icon":
                ChannelID = 5;
                break;
            case "Channel6Icon":
                ChannelID = 6;
                break;
            case "Channel7Icon":
                ChannelID = 7;
                break;
            case "Channel8Icon":
                ChannelID = 8;
                break;
            case "Channel9Icon":
                ChannelID = 9;
                break;
            case "Channel10Icon":
                ChannelID = 10;
                break;
            case "Channel11Icon":
                ChannelID = 11;
                break;
            default:
                break;
        }
        if (ChannelID >= 0)
        {


            // True when the icon was not showing the channel colour, that is, when it was grey, so
            // each click flips the state.
            Channel_X[ChannelID] = ID.color != ChannelColor_X[ChannelID];
          
            ID.color = (Channel_X[ChannelID] ? ChannelColor_X[ChannelID] : Color.grey);

        }
    }
    public GameObject ChannelGroupA;
    public GameObject ChannelGroupB;
    public GameObject ChannelGroupC;
    /// <summary>
    /// Cycles the three channel groups from A to B to C and back to A. The active group decides the
    /// index, and the next one in turn is the only one left active.
    /// </summary>
    public void ChangeChannelGroup()
    {
        int ChannelGroupAIndex = -1;

        // 0 when A is active, 1 when B is, 2 otherwise.
        ChannelGroupAIndex = ChannelGroupA.activeSelf ? 0 : ChannelGroupB.activeSelf?1:2;

        ChannelGroupA.SetActive(ChannelGroupAIndex == 2);
        ChannelGroupB.SetActive(ChannelGroupAIndex == 0);
        ChannelGroupC.SetActive(ChannelGroupAIndex == 1);
    }
    /// <summary>
    /// Each region icon click flips the icon between its colour and grey and sets the region flag
    /// to match; an unknown name changes nothing.
    /// </summary>
    public void ROIDebug(Image ID)
    {
        int ROIID = -1;

        switch (ID.name)
        {
            case "ROI0Icon":
                ROIID = 0;
                if (ID.color == Color.green)
                {
                    ID.color = Color.grey;
                    ROI0 = false;
                }
                else
                {
                    ID.color = Color.green;
                    ROI0 = true;
                }
                break;
            case "ROI1Icon":
                ROIID = 1;
                if (ID.color == Color_CustomBlue)
                {
                    ID.color = Color.grey;
                    ROI1 = false;
                }
                else
                {
                    ID.color = Color_CustomBlue;
                    ROI1 = true;
                }
                break;
            case "ROI2Icon":
                ROIID = 2;

                if (ID.color == Color.yellow)
                {
                    ID.color = Color.grey;
                    ROI2 = false;
                }
                else
                {
                    ID.color = Color.yellow;
                    ROI2 = true;
                }
                break;
            case "ROI3Icon":
                ROIID = 3;
                if (ID.color == Color_CustomRed)
                {
                    ID.color = Color.grey;
                    ROI3 = false;
                }
                else
                {
                    ID.color = Color_CustomRed;
                    ROI3 = true;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Same toggle for the five facet icons and their flags.
    /// </summary>
    public void FacetDebug(Image ID)
    {
        int FacetID = -1;

        switch (ID.name)
        {
            case "Facet0Icon":
                FacetID = 0;
                if (ID.color == Color.green)
                {
                    ID.color = Color.grey;
                    Facet0 = false;
                }
                else
                {
                    ID.color = Color.green;
                    Facet0 = true;
                }
                break;
            case "Facet1Icon":
                FacetID = 1;
                if (ID.color == Color_CustomBlue)
                {
                    ID.color = Color.grey;
                    Facet1 = false;
                }
                else
                {
                    ID.color = Color_CustomBlue;
                    Facet1 = true;
                }
                break;
            case "Facet2Icon":
                FacetID = 2;

                if (ID.color == Color.yellow)
                {
                    ID.color = Color.grey;
                    Facet2 = false;
                }
                else
                {
                    ID.color = Color.yellow;
                    Facet2 = true;
                }
                break;
            case "Facet3Icon":
                FacetID = 3;
                if (ID.color == Color_CustomRed)
                {
                    ID.color = Color.grey;
                    Facet3 = false;
                }
                else
                {
                    ID.color = Color_CustomRed;
                    Facet3 = true;
                }
                break;
            case "Facet4Icon":
                FacetID = 4;
                if (ID.color == Color.cyan)
                {
                    ID.color = Color.grey;
                    Facet4 = false;
                }
                else
                {
                    ID.color = Color.cyan;
                    Facet4 = true;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Compact form of the same toggle: value records whether the icon showed its colour, and the
    /// flag becomes the opposite.
    /// </summary>
    public void TopicDebug(Image ID)
    {
        bool value;
        switch (ID.name)
        {
            case "Topic0Icon":
                value = ID.color == Color.green;
                ID.color = value ? Color.grey : Color.green;
                Topic0 = !value;
                break;
            case "Topic1Icon":
                value = ID.color == Color_CustomBlue;
                ID.color = value ? Color.grey : Color_CustomBlue;
                Topic1 = !value;
                break;
            case "Topic2Icon":
                value = ID.color == Color.yellow;
                ID.color = value ? Color.grey : Color.yellow;
                Topic2 = !value;
                break;
            case "Topic3Icon":
                value = ID.color == Color_CustomRed;
                ID.color = value ? Color.grey : Color_CustomRed;
                Topic3 = !value;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Same toggle for the first-return and second-return icons.
    /// </summary>
    public void Is2ndReturnDebug(Image ID)
    {
        bool value;
        switch (ID.name)
        {
            case "FirstReturnIcon":
                value = ID.color == Color.green;
                ID.color = value ? Color.grey : Color.green;
                FirstReturn = !value;
                break;
            case "SecondReturnIcon":
                value = ID.color == Color_CustomBlue;
                ID.color = value ? Color.grey : Color_CustomBlue;
                SecondReturn = !value;
                break;
            default:
                break;
        }
    }
    public Image AxisXIcon;
    public Image AxisYIcon;
    public Image AxisZIcon;
    /// <summary>
    /// Axis read by AxisDistance mode; it stays 0 until an axis icon is chosen.
    /// </summary>
    private int AxisDebugMode = 0;

    /// <summary>
    /// Highlights the chosen axis icon with Color_Shift, greys the other two and stores the axis
    /// number 0 to 2; an unknown name changes nothing.
    /// </summary>
    public void AxisDebug(Image ID)
    {
        switch (ID.name)
        {
            case "AxisXIcon":
                AxisXIcon.color = Color_Shift;
                AxisYIcon.color = Color.grey;
                AxisZIcon.color = Color.grey;
                AxisDebugMode = 0;
                break;
            case "AxisYIcon":
                AxisXIcon.color = Color.grey;
                AxisYIcon.color = Color_Shift;
                AxisZIcon.color = Color.grey;
                AxisDebugMode = 1;
                break;
            case "AxisZIcon":
                AxisXIcon.color = Color.grey;
                AxisYIcon.color = Color.grey;
                AxisZIcon.color = Color_Shift;
                AxisDebugMode = 2;
                break;
            default:
                break;
        }
    }

    // Translate point coordinates to video coordinates given camera paramaters
    Vector2 GetVideoUV(Vector3 point, float camFOV, Vector3 camPos, Vector3 camEuler, float camWidth, float camHeight, float mapWidth, float mapHeight, Vector2 mapCenter)
    {
        // Only the camera's yaw (Euler y) is applied below. The point ends in the camera's frame,
        // with z pointing ahead.
        Vector3 root2PointVect = point - camPos;

        // Convert camera orientation angle to radian
        float camEulerRadY = Mathf.Deg2Rad * camEuler.y;

        // Rotate the vector using camera's facing (root2PointVect has been translated to be in camera's coordinates)
        root2PointVect = new Vector3(root2PointVect.x * Mathf.Cos(camEulerRadY) + root2PointVect.z * Mathf.Sin(camEulerRadY),
                                        root2PointVect.y,
                                        root2PointVect.z * Mathf.Cos(camEulerRadY) - root2PointVect.x * Mathf.Sin(camEulerRadY));

        // Now try to bring point into a video space

        /* We want to transform camera projected vector to an unit size square to be able to apply offsets, 
         * For this end we need to calculate largest vectors that can fit into camera's FOV (unit square), 
         * in our case X and Y dimensions are limitted by camera's frustum, 
         * The angles between center of camera's space (which is a straight forward vector) is equal to half of camera's FOV
         */

        float camDistance = root2PointVect.magnitude;

        // Knowing FOV and camera aspect ratio calculate part of camera's vector exceeding unit square
        float camAspect = (float)camWidth / (float)camHeight;
        float camFOVrad = camFOV * Mathf.Deg2Rad;
        // Horizontal FOV derived from the vertical one and the aspect: 60 degrees at 16:9 gives
        // about 91.5 degrees.
        float camAngleX = 2 * Mathf.Atan(Mathf.Tan(camFOVrad / 2) * camAspect);

        // calulcating angles (based on dot product)
        float angleBtwY = Mathf.Atan(root2PointVect.x / root2PointVect.z);
        float angleBtwZ = Mathf.Atan(root2PointVect.y / root2PointVect.z);

        // Apply angles to frustum proportions to get coordinates in 0..1 region, 
        // also one adding an offset to teleport from -0.5..+0.5 to 0..1
        float pU = Mathf.Clamp01((angleBtwY + (camAngleX / 2)) / camAngleX);
        // Clamp01 pins points outside the view to the border; a point straight ahead gives 0.5 on
        // both axes.
        float pV = Mathf.Clamp01((angleBtwZ + camFOVrad / 2) / camFOVrad);

        // Calculating map offsets
        float mOX = mapWidth * (0.5f - mapCenter.x);
        // These offsets move the result so mapCenter sits at the middle; with mapCenter (0.5, 0.5)
        // they are 0.
        float mOY = mapHeight * (0.5f - mapCenter.y);

        // Applying all calculations to get point's position on a map
        float mpX = pU * mapWidth + mOX;
        float mpY = (1 - pV) * mapHeight + mOY;

        // Dividing back by the map size leaves pU + 0.5 - mapCenter.x, so pU 0.5 with mapCenter.x
        // 0.4 gives 0.6. v is flipped the same way, as 1 - pV plus its offset.
        float mpU = mpX / mapWidth;
        float mpV = mpY / mapHeight;

        return new Vector2(mpU, mpV);
    }
}
