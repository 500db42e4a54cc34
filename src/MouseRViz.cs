/*
 * Drives an orbit camera around a focal point from keyboard, mouse and a few UI calls, and adds
 * rectangle selection of points on screen. Each of six tracking-selection modes keeps its own full
 * pose (focal point, yaw, pitch, roll, distance, forward value) in parallel arrays, and the public
 * properties read and write the slot of the active mode. Start seeds every mode from URL query
 * values. Each Update collects input into angle and focal-point deltas, optionally picks and
 * follows a moving object as a base position, and then calls set_transform, which puts the camera
 * on a sphere around base plus focal point. Number-key bookmarks are stored in PlayerPrefs and
 * either jumped to or flown toward over a set number of frames by update_position.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using System;
using BestHTTP.Examples.Websockets;

[AddComponentMenu("Camera-Control/RViz mouse control")]
public class MouseRViz : MonoBehaviour
{
    /// <summary>
    /// Current pose, one slot per tracking-selection mode; the properties below index these with
    /// trackingSelectionMode, so switching mode swaps the whole pose at once.
    /// </summary>
    private Vector3[] _focalPoint = new Vector3[NumTrackingSelectionMode];
    private float[] _yaw = new float[NumTrackingSelectionMode];
    private float[] _pitch = new float[NumTrackingSelectionMode];
    private float[] _roll = new float[NumTrackingSelectionMode];
    private float[] _distance = new float[NumTrackingSelectionMode];
    private float[] _forward_world = new float[NumTrackingSelectionMode];

    /// <summary>
    /// Bookmark targets per mode, filled by load_position_target and consumed step by step by
    /// update_position during a flight.
    /// </summary>
    private Vector3[] _focalPoint_target = new Vector3[NumTrackingSelectionMode];
    private float[] _yaw_target = new float[NumTrackingSelectionMode];
    private float[] _pitch_target = new float[NumTrackingSelectionMode];
    private float[] _roll_target = new float[NumTrackingSelectionMode];
    private float[] _distance_target = new float[NumTrackingSelectionMode];
    private float[] _forward_world_target = new float[NumTrackingSelectionMode];
    /// <summary>
    /// Remaining frames of a bookmark flight per mode; 0 means no flight is in progress.
    /// </summary>
    private int[] _cnt_to_target = new int[NumTrackingSelectionMode];
    /// <summary>
    /// A const may be used by the field initializers above even though it is declared after them,
    /// so every array has six slots.
    /// </summary>
    const int NumTrackingSelectionMode = 6;
    /// <summary>
    /// Consecutive Update frames in which the followed object was absent from movingObjs; at 100
    /// the object is dropped and a new one is selected.
    /// </summary>
    private int missingTracking = 0;
    /// <summary>
    /// World position of the followed object, added to the per-mode focalPoint in set_transform; in
    /// mode 0 Update passes a zero base, so focalPoint is then a world position.
    /// </summary>
    private Vector3 focalPointBase = new Vector3(0, 0, 0);
    /// <summary>
    /// Base used by the last set_transform; kept as the fallback while the followed object is
    /// missing, and compared each frame to detect base movement.
    /// </summary>
    private Vector3 focalPointBaseLast = new Vector3(0, 0, 0);


    /// <summary>
    /// Assigned only in Awake, by the first instance that wakes.
    /// </summary>
    public static MouseRViz Instance { get; private set; }

    /// <summary>
    /// Offset of the orbit centre from focalPointBase, for the active mode only.
    /// </summary>
    [HideInInspector]
    public Vector3 focalPoint
    {
        get { return _focalPoint[trackingSelectionMode]; }
        set { _focalPoint[trackingSelectionMode] = value; }
    }

    /// <summary>
    /// Angles are wrapped into [0, 360) on every write, e.g. -10 is stored as 350 and 370 as 10.
    /// </summary>
    public float yaw
    {
        get { return _yaw[trackingSelectionMode]; }
        set { _yaw[trackingSelectionMode] = Mathf.Repeat(value, 360); }
    }
    /// <summary>
    /// Pitch is the angle from the world up axis: 0 puts the camera straight above the focus, 90
    /// level with it, 180 straight below; values past 180 take the camera over the pole, which
    /// set_transform handles by flipping the up vector.
    /// </summary>
    public float pitch
    {
        get { return _pitch[trackingSelectionMode]; }
        set { _pitch[trackingSelectionMode] = Mathf.Repeat(value, 360); }
    }
    public float roll
    {
        get { return _roll[trackingSelectionMode]; }
        set { _roll[trackingSelectionMode] = Mathf.Repeat(value, 360); }
    }

    /// <summary>
    /// Clamped to [distanceMin, distanceMax] on every write, so a requested 0 becomes 0.1.
    /// </summary>
    public float Distance
    {
        get { return _distance[trackingSelectionMode]; }
        set { _distance[trackingSelectionMode] = Mathf.Clamp(value, distanceMin, distanceMax); }
    }

    /// <summary>
    /// Uses the same clamp as Distance, so the default start value of 0 is stored as 0.1.
    /// </summary>
    private float ForwardWorld
    {
        get { return _forward_world[trackingSelectionMode]; }
        set { _forward_world[trackingSelectionMode] = Mathf.Clamp(value, distanceMin, distanceMax); }
    }

    /// <summary>
    /// Index into every per-mode array: 0 keeps a fixed world focus; 1 follows the highest id; 2
    /// the object nearest the origin; 3 the farthest; 4 a random one; 5 steps round-robin through
    /// the list.
    /// </summary>
    private int trackingSelectionMode = 0;
    /// <summary>
    /// Proxy for the active mode's flight frame counter.
    /// </summary>
    private int cnt_to_target
    {
        get { return _cnt_to_target[trackingSelectionMode]; }
        set { _cnt_to_target[trackingSelectionMode] = value; }
    }
    private int[] _trackingObj = new int[NumTrackingSelectionMode];
    /// <summary>
    /// Id picked last in mode 5; starts at -1, so the first round-robin pick falls back to the
    /// first object in the list.
    /// </summary>
    private int lastRRTrackingObj = -1;

    /// <summary>
    /// Id of the object followed in the active mode; -1 asks Update to pick a new one. The array
    /// starts at 0, so a nonzero mode first looks for id 0 and only reselects after 100 frames
    /// without it.
    /// </summary>
    private int trackingObj
    {
        get { return _trackingObj[trackingSelectionMode]; }
        set { _trackingObj[trackingSelectionMode] = value; }
    }

    /// <summary>
    /// Bounds applied by the Distance and ForwardWorld setters.
    /// </summary>
    private float distanceMin = 0.1f;
    private float distanceMax = 3000f;

    /// <summary>
    /// Update enumerates this list whenever a nonzero tracking mode is active, so it has to be
    /// assigned through setMovingObjs before such a mode is chosen.
    /// </summary>
    private List<MovingObject> movingObjs;
    /// <summary>
    /// Dirty flag: set_transform runs in Update only when it is true; it is cleared at the end of
    /// every processed Update unless Global reports Focusing.
    /// </summary>
    private bool changed;
    /// <summary>
    /// Replaces the object list and, when the active mode already follows an object with a positive
    /// id that is present in the new list, moves the camera onto that object's position right away
    /// instead of waiting for the next Update.
    /// </summary>
    public void setMovingObjs(List<MovingObject> m)
    {
        movingObjs = m;
        // focus already following a Vehicle; update its position
        if (trackingSelectionMode != 0 && trackingObj > 0)
        {
            // Stops at the first match; when nothing matches, the camera is left alone and
            // Update's missing-object counting takes over.
            foreach (MovingObject mo in movingObjs)
            {
                if (mo.id == trackingObj)
                {
                    Debug.Log("found base for obj " + mo.id);
                    set_transform(mo.position);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Per-frame scale factors for orbit, dolly, screen-space pan and scroll-wheel zoom.
    /// </summary>
    private float rotationSensitivity = 1f;
    private float zoomSensitivity = 0.1f;
    private float moveSensitivity = 2000f;
    private float mouseScrollSpeed = 0.3f;
    
    /// <summary>
    /// Lets one Update pass run even while ControlPause is set; ResetPose, LidarView, BirdView and
    /// ThreeViewAnime raise it, and Update clears it at the end of that pass.
    /// </summary>
    [HideInInspector]
    public bool NeedReset = false;

    public GameObject pivotMesh;

    public bool ControlPause;
    /// <summary>
    /// Start pose shared by all modes; Start may override these from the page URL and then converts
    /// yaw and pitch into the internal convention before seeding every mode.
    /// </summary>
    float initX = 0.0f; float initY = 0.0f; float initRoll = 0.0f; float initDist = 10.0f;
    float initForwardWorld = 0.0f;
    float initPanWS = 0.0f;
    float initPanQE = 0.0f;
    float initPanAD = 0.0f;
    /// <summary>
    /// Auto-play speed is initAutoSpeed times 1.2 raised to autoSpeedScale; the scale is stepped by
    /// the Equals and Minus keys.
    /// </summary>
    float initAutoSpeed = 1.0f;
    float autoSpeedScale = 0.0f;
    bool autoPlay = false;
    /// <summary>
    /// Auto-play offsets accumulated per axis, index 0 for yaw and 1 for forward motion; when an
    /// offset leaves its min/max range its direction flips, giving a back-and-forth sweep. At speed
    /// 1 the yaw offset grows by 0.05 per frame and first exceeds 30 after about 600 frames.
    /// </summary>
    float[] autoPlaySteps = new float[2];
    float[] autoPlayDirection = new float[2] { 0.05f, 0.015f };
    float[] autoPlayStepsMin = new float[2]{ -30, -1 };
    float[] autoPlayStepsMax = new float[2] { 30, 60f };

    /// <summary>
    /// True from a mouse press while Z or C is held until the drag ends; OnPostRender draws the
    /// selection rectangle only while it is set.
    /// </summary>
    bool draggingMouse = false;
    [HideInInspector]
    public Vector3 downMousePosition;
    [HideInInspector]
    public Vector3 upMousePosition;
    public Material rectMat;
    [HideInInspector]
    public Color rectColor=Color.green;

    /// <summary>
    /// Exponential speed from the integer step count: scale 2 gives 1.44 times the base speed,
    /// scale -1 gives about 0.83.
    /// </summary>
    float GetAutoPlaySpeed()
    {
        return initAutoSpeed * Mathf.Pow(1.2f, autoSpeedScale);
    }

	/// <summary>
	/// A later instance does not overwrite Instance, so the static always refers to the first
	/// controller that woke.
	/// </summary>
	void Awake ()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

	/// <summary>
	/// Reads optional start values from the page URL query string, converts them, resets all six
	/// modes and sets up the selection material.
	/// </summary>
	void Start ()
    {
        string absoluteURL = Application.absoluteURL;
        if (!string.IsNullOrEmpty(absoluteURL))
        {
            // Only the text after the last '?' is parsed; it is split on '&' into pairs and each
            // pair on '='.
            int num = absoluteURL.LastIndexOf('?');
            Debug.Log(num);
            if (num != -1)
            {
                // Substring keeps the '?', and Remove(0, 1) then drops it before splitting.
                string[] array = absoluteURL.Substring(num).Remove(0, 1).Split(new char[] { '&' });
                foreach (string text in array)
                {
                    string[] array3 = text.Split(new char[]
                        {
                        '='
                        });
                    // Pieces that do not split into exactly two parts are ignored. Keys match
                    // case-insensitively, and float.TryParse writes 0 on failure, so a key with an
                    // unparsable value resets its start value to 0.
                    if (array3.Length == 2)
                    {
                        if (string.Compare(array3[0], "yaw", true) == 0)
                        {
                            float.TryParse(array3[1], out initX);
                        }
                        if (string.Compare(array3[0], "pitch", true) == 0)
                        {
                            float.TryParse(array3[1], out initY);
                        }
                        if (string.Compare(array3[0], "roll", true) == 0)
                        {
                            float.TryParse(array3[1], out initRoll);
                        }
                        if (string.Compare(array3[0], "distance", true) == 0)
                        {
                            float.TryParse(array3[1], out initDist);
                        }
                        if (string.Compare(array3[0], "forward", true) == 0)
                        {
                            float.TryParse(array3[1], out initForwardWorld);
                        }
                        if (string.Compare(array3[0], "panWS", true) == 0)
                        {
                            float.TryParse(array3[1], out initPanWS);
                        }
                        if (string.Compare(array3[0], "panQE", true) == 0)
                        {
                            float.TryParse(array3[1], out initPanQE);
                        }
                        if (string.Compare(array3[0], "panAD", true) == 0)
                        {
                            float.TryParse(array3[1], out initPanAD);
                        }
                        // A positive autoplay value turns auto-play on at that speed; a negative
                        // one keeps it off but stores its absolute value as the speed later used
                        // by Ctrl+Space; 0 leaves speed 0, so auto-play has no effect.
                        if (string.Compare(array3[0], "autoplay", true) == 0)
                        {
                            float.TryParse(array3[1], out initAutoSpeed);
                            if (initAutoSpeed > 0)
                                autoPlay = true;
                            else
                                initAutoSpeed = -initAutoSpeed;
                        }
                    }
                }
            }
        }
        // Converts the URL convention to the internal one: URL yaw 0 and pitch 0 become yaw 270
        // and pitch 90, which with set_transform's formula puts the camera at (0, 0, -distance)
        // relative to the focus, level and looking along +z.
        initX = -initX;
        initX += 270;
        initY += 90;
        // Walks the modes from 5 down to 0 so that each one gets the start pose and the active
        // mode ends up as 0.
        for (int i = NumTrackingSelectionMode - 1; i >= 0; i--)
        {
            trackingSelectionMode = i;
            ResetPose();
        }
        // rectMat has to be assigned in the inspector before Start runs; its shader is replaced
        // here.
        rectMat.shader = Shader.Find("Sprites/Default");
    }

    /// <summary>
    /// Resets only the active mode's pose plus the shared base, auto-play offsets and speed scale.
    /// The start pan is rotated by the camera's orientation at the moment of the call, that is, the
    /// view from before the reset. Clearing cnt_to_target cancels any bookmark flight, and
    /// NeedReset lets the next Update apply the pose even while ControlPause is set.
    /// </summary>
    [ContextMenu("ResetPose")]
    public void ResetPose()
    {
        // calculate rotation
        focalPoint = new Vector3(0f, 0f, 0f);
        // The base values are cleared too, so the next set_transform starts from the new focal
        // point alone.
        focalPointBase = new Vector3(0f, 0f, 0f);
        focalPointBaseLast = new Vector3(0f, 0f, 0f);

        yaw = initX;
        pitch = initY;
        roll = initRoll;
        Distance = initDist;
        ForwardWorld = initForwardWorld;
        autoPlaySteps[0] = 0.0f;
        autoPlaySteps[1] = 0.0f;
        autoSpeedScale = 0.0f;

        // calculate movement with pan
        float valWS = initPanWS;
        // The pan components map to camera-local axes: AD to right, QE to up and WS to forward.
        float valQE = initPanQE;
        float valAD = initPanAD;
        Vector3 pan_vec = new Vector3(valAD, valQE, valWS);
        focalPoint = focalPoint + Camera.main.transform.rotation * pan_vec;

        // Cancels any bookmark flight still running in this mode, which would otherwise pull the
        // pose back toward its target.
        cnt_to_target = 0;
        changed = true;
        NeedReset = true;
    }

    /// <summary>
    /// Same steps as ResetPose except that Distance is set to 0, which the setter clamps to 0.1, so
    /// the camera sits almost on the focal point and looks from there.
    /// </summary>
    [ContextMenu("LidarView")]
    public void LidarView()
    {
        focalPoint = new Vector3(0f, 0f, 0f);
        focalPointBase = new Vector3(0f, 0f, 0f);
        focalPointBaseLast = new Vector3(0f, 0f, 0f);
        yaw = initX;
        pitch = initY;
        roll = initRoll; 
        Distance = 0f; 
        ForwardWorld = initForwardWorld;
        autoPlaySteps[0] = 0.0f;
        autoPlaySteps[1] = 0.0f;
        autoSpeedScale = 0.0f;
        float valWS = initPanWS;
        float valQE = initPanQE;
        float valAD = initPanAD;
        Vector3 pan_vec = new Vector3(valAD, valQE, valWS);
        focalPoint = focalPoint + Camera.main.transform.rotation * pan_vec;
        cnt_to_target = 0;
        changed = true;
        NeedReset = true;
    }

    /// <summary>
    /// Places the focus at (0, 10, -10) with minimal distance and pitch 75, so the camera sits
    /// nearly at that point and looks 15 degrees below the horizontal. In mode 0 the next Update
    /// still passes a zero base to set_transform, so only focalPoint keeps the offset.
    /// </summary>
    public void BirdView()
    {
        focalPoint = new Vector3(0f, 10f, -10f);
        focalPointBase = new Vector3(0f, 10f, -10f);
        focalPointBaseLast = new Vector3(0f, 10f, -10f);
        yaw = initX;
        pitch = 75f;
        roll = initRoll; 
        Distance = 0f; 
        ForwardWorld = initForwardWorld;
        autoPlaySteps[0] = 0.0f;
        autoPlaySteps[1] = 0.0f;
        autoSpeedScale = 0.0f;
        //初始的偏移角度
        float valWS = initPanWS;
        // Start pan, applied as in ResetPose in the camera's current orientation.
        float valQE = initPanQE;
        float valAD = initPanAD;

        Vector3 pan_vec = new Vector3(valAD, valQE, valWS);
        focalPoint = focalPoint + Camera.main.transform.rotation * pan_vec;

        cnt_to_target = 0;
        changed = true;
        NeedReset = true;
    }

    /// <summary>
    /// Holds the yaw (x) and pitch (y) of the last requested preset view; z is not read.
    /// </summary>
    Vector3 TargetView;
    /// <summary>
    /// Tweens the active mode's yaw and pitch to one of six preset directions over 0.3 s. Case 0
    /// looks straight down (pitch 0); case 3 looks straight up from below (pitch 180); cases 1, 2,
    /// 4 and 5 are level views from +x, +z, -x and -z. An unknown index reuses the previous target.
    /// </summary>
    public void ThreeView(int View)
    {
        // Targets pass through the wrapping setters, so -90 is stored as 270.
        switch (View)
        {
            case 0:
                TargetView = new Vector3(270f - 360f, 0, 0);
                break;
            case 1:
                TargetView = new Vector3(0f, 90, 0);
                break;
            case 2:
                TargetView = new Vector3(90f, 90, 0);
                break;
            case 3:
                TargetView = new Vector3(90f, 180, 0);
                break;
            case 4:
                TargetView = new Vector3(180, 90, 0);
                break;
            case 5:
                TargetView = new Vector3(270f - 360f, 90, 0);
                break;
            default:
                break;
        }
        // DOTween writes through the properties on every tween step, so values land in whichever
        // mode is active at that moment.
        DOTween.To(() => yaw, x => yaw = x, TargetView.x, .3f);
        DOTween.To(() => pitch, y => pitch = y, TargetView.y, .3f);
        // The coroutine keeps changed raised for 0.4 s so that Update redraws the camera during
        // the whole 0.3 s tween.
        StartCoroutine(ThreeViewAnime());
    }
    /// <summary>
    /// Shared by every running ThreeViewAnime and reset to 0 when one of them finishes.
    /// </summary>
    float AnimeTimer = 0f;
    /// <summary>
    /// Raises changed and NeedReset each frame until the timer passes 0.4 s, then once more on the
    /// final frame so the end pose is applied.
    /// </summary>
    IEnumerator ThreeViewAnime()
    {
        while (AnimeTimer < 0.4f)
        {
            AnimeTimer += Time.deltaTime;
            changed = true;
            NeedReset = true;
            yield return null;
        }
        AnimeTimer = 0f;
        changed = true;
        NeedReset = true;
        yield return null;
    }

    public void TeleportToHere(Transform TP)
    {
    }

    /// <summary>
    /// Resets the active mode's pose and then asks the WebSockets component to reset its connection
    /// with an argument of 0.
    /// </summary>
    public void Reset()
    {
        ResetPose();
        ws_script.Instance.ResetConnection(0f);
    }

    // Draw a rectangle frame, with a width, of a color
    public void DrawRectangle( Rect area, int frameWidth, Color color ) {
        // Builds a new 1x1 texture of the colour on every call and draws four strips inside the
        // area, each frameWidth thick. GUI.DrawTexture only draws during the OnGUI phase, so
        // callers must be in OnGUI.
        Texture2D background = new Texture2D(1, 1);    
        background.SetPixel(0, 0, color);
        background.Apply();
        // For area (10, 10, 100, 50) and width 2, this gives top (10, 10, 100, 2), bottom (10, 58,
        // 100, 2), left (10, 10, 2, 50) and right (108, 10, 2, 50).
        Rect topLine = new Rect(area.x, area.y, area.width, frameWidth);
        Rect bottomLine = new Rect(area.x, area.yMax- frameWidth, area.width, frameWidth);
        Rect leftLine = new Rect(area.x, area.y, frameWidth, area.height);
        Rect rightLine = new Rect(area.xMax- frameWidth, area.y, frameWidth, area.height);
        GUI.DrawTexture( topLine, background );
        GUI.DrawTexture( bottomLine, background ); 
        GUI.DrawTexture( leftLine, background ); 
        GUI.DrawTexture( rightLine, background ); 
    }

    private void OnGUI()
    {
    }

    /// <summary>
    /// Base sensitivities; the Boost values become MaxSensitiveBoost while LeftShift is held and 1
    /// otherwise.
    /// </summary>
    public float MouseSensitive = 1f;
    private float MouseSensitiveBoost = 1f;
    public float KeyboardSensitive = 1f;
    private float KeyboardSensitiveBoost = 1f;
    public float MaxSensitiveBoost = 5f;
    /// <summary>
    /// Handle of the running point search; a new Z selection starts one only while this is null,
    /// otherwise a notification is shown.
    /// </summary>
    public Coroutine FindPoints;
    /// <summary>
    /// Runs the per-frame input pipeline: selection keys, view and bookmark keys, display keys,
    /// movement and rotation deltas, tracking-target choice and base lookup, and finally a single
    /// set_transform when anything changed.
    /// </summary>
    void Update()
    {
        // Paused control skips the frame unless a reset is pending: ControlPause true with
        // NeedReset false skips; with NeedReset true one pass runs and clears NeedReset at its
        // end.
        if (!(ControlPause && !NeedReset))
        {
            // Input is processed only while the terminal is closed.
            if (GlobalRef.Instance.Terminal.IsClosed)
            {
            //在框选时停止摄像头运动
                if (Input.GetKey(KeyCode.Z))
                {//左键框选
                    // With Z held, pressing the left button starts a green rectangle whose first
                    // corner is the press position.
                    if (Input.GetMouseButtonDown(0))
                    {
                        downMousePosition = Input.mousePosition;
                        draggingMouse = true;
                        rectColor = Color.green;
                    }
                    // The second corner tracks the mouse each frame so OnPostRender can draw the
                    // live rectangle.
                    if (Input.GetMouseButton(0))
                    {
                        upMousePosition = Input.mousePosition;
                    }
                    // On release, the point search runs through DilateQuantification when that is
                    // enabled, otherwise through MeshesManager's coroutine; only the second branch
                    // records the rectangle corners through WebConnection.
                    if (Input.GetMouseButtonUp(0) && draggingMouse)
                    {
                        upMousePosition = Input.mousePosition;
                        draggingMouse = false;
                        var cam = GetComponent<Camera>();
                        // In highlight mode the point playback is paused before selecting.
                        if (Global.Instance.HightlightMode)
                        {
                            Global.Instance.PointsPlayPause(true);
                        }
                        if (DilateQuantification.Instance.EnableDilateQuantification)
                        {
                            DilateQuantification.Instance.FindPointsInRect();
                        }
                        else
                        {
                            // Only one MeshesManager search can run at once; later requests get a
                            // notification instead.
                            if (FindPoints == null)
                            {
                                FindPoints = StartCoroutine(MeshesManager.Instance.FindPointsInRect_Cor());
                            }
                            else
                            {
                                Global.Instance.Notifications("点云框选", "正在统计中,请稍后重试", "Points Selector", "Counting now, please try again later", true);
                            }
                            // Corners are passed in screen pixels, with the origin at the bottom
                            // left as Input.mousePosition reports it.
                            WebConnection.Instance.BSInfoCheckAndRecord(downMousePosition.x, downMousePosition.y, upMousePosition.x, upMousePosition.y);
                        }
                    }
                    // Returning here skips all camera movement for every frame in which Z is held,
                    // including the frame-end clearing of changed.
                    return;
                }
                else if (Input.GetKeyUp(KeyCode.Z))
                {
                    // Releasing Z during a drag finishes the selection with the current mouse
                    // position as the second corner, through the same branches as a button
                    // release.
                    if (draggingMouse)
                    {
                        upMousePosition = Input.mousePosition;
                        draggingMouse = false;
                        var cam = GetComponent<Camera>();
                        if (Global.Instance.HightlightMode)
                        {
                            Global.Instance.PointsPlayPause(true);
                        }
                        if (DilateQuantification.Instance.EnableDilateQuantification)
                        {
                            DilateQuantification.Instance.FindPointsInRect();
                        }
                        else
                        {
                            if (FindPoints == null)
                            {
                                FindPoints = StartCoroutine(MeshesManager.Instance.FindPointsInRect_Cor());
                            }
                            else
                            {
                                Global.Instance.Notifications("点云框选", "正在统计中,请稍后重试", "Points Selector", "Counting now, please try again later", true);
                            }
                            WebConnection.Instance.BSInfoCheckAndRecord(downMousePosition.x, downMousePosition.y, upMousePosition.x, upMousePosition.y);
                        }
                    }
                    // The start corner is cleared whenever Z goes up, whether or not a drag was
                    // running.
                    downMousePosition = new Vector3(0, 0, 0);
                }

                // C works like Z but draws blue and, on release, hands the camera and both corners
                // to the RANSAC search, with no single-search guard.
                if (Input.GetKey(KeyCode.C))
                {//左键框选+算法
                    if (Input.GetMouseButtonDown(0))
                    {
                        downMousePosition = Input.mousePosition;
                        draggingMouse = true;
                        rectColor = Color.blue;
                    }
                    if (Input.GetMouseButton(0))
                    {
                        upMousePosition = Input.mousePosition;
                    }
                    // Requires draggingMouse, so a release without a matching press while C was
                    // held does nothing.
                    if (Input.GetMouseButtonUp(0) && draggingMouse)
                    {
                        upMousePosition = Input.mousePosition;
                        draggingMouse = false;
                        var cam = GetComponent<Camera>();
                        // Each release starts a new coroutine, so several RANSAC searches can
                        // overlap.
                        StartCoroutine(MeshesManager.Instance.FindPointsInRectToRANSAC(cam, downMousePosition, upMousePosition));
                    }
                    return;
                }
                else if (Input.GetKeyUp(KeyCode.C))
                {
                    // Only the start corner is cleared here; draggingMouse is left as it is.
                    downMousePosition = new Vector3(0, 0, 0);
                }

                // Home resets the active mode's pose; End additionally resets the WebSockets
                // connection.
                if (Input.GetKeyDown(KeyCode.Home))
                {//往前看
                    ResetPose();
                    changed = true;
                }

                if (Input.GetKeyDown(KeyCode.End))
                {//重置并重连
                    Reset();
                    changed = true;
                }

                // k is the position in myNumKeys, which equals the digit, so Alpha3 gives 3. Only
                // the first digit pressed this frame is handled, because every branch ends with
                // the break below.
                int k = 0;
                foreach (KeyCode tmp in myNumKeys)
                {
                    if (Input.GetKeyDown(tmp))
                    {
                        // V plus a digit switches the tracking mode; digits 6 to 9 are beyond the
                        // six modes and are ignored.
                        if (Input.GetKey(KeyCode.V))
                        {//按住V + 数字键： 切换可视化中心
                            if (k >= NumTrackingSelectionMode)
                            {
                                break;
                            }
                            Debug.Log("change tracking mode " + k);
                            // The pose shown changes at once to that mode's stored slot, since
                            // every pose property indexes by this field.
                            trackingSelectionMode = k;
                            changed = true;
                        }
                        else if (Input.GetKey(KeyCode.B))
                        {//按住B + 数字键： 记录视角
                            Debug.Log("save bookmark " + k);
                            // B plus a digit saves the active pose as bookmark k.
                            save_position(k);
                        }
                        else
                        {//直接按数字键： 切换视角
                            Debug.Log("load bookmark " + k);
                            // A plain digit loads bookmark k as the active mode's target.
                            load_position_target(k);
                            // Shift selects a flight: the frame counter is set from Global, and
                            // the update_position(1) call below starts the movement this same
                            // frame. Without Shift the pose jumps to the target at once.
                            if (Input.GetKey(KeyCode.LeftShift))
                            {
                                Debug.Log("fast fly mode");
                                _cnt_to_target[trackingSelectionMode] = Global.Instance.HighSpeedFlyValue;
                            }
                            else if (Input.GetKey(KeyCode.RightShift))
                            {
                                Debug.Log("slow fly mode");
                                _cnt_to_target[trackingSelectionMode] = Global.Instance.LowSpeedFlyValue;
                            }
                            else
                            {
                                // Cancels any flight before the immediate jump.
                                cnt_to_target = 0;
                                update_position(0);
                            }
                            changed = true;
                        }
                        // Stops the scan after the first digit pressed this frame.
                        break;
                    }
                    ++k;
                }

                // Advances any running flight by one frame; with no frames left it does nothing.
                update_position(1);

                // T drops the followed object so the selection pass below picks a new one, which
                // only happens in a nonzero mode.
                if (Input.GetKeyDown(KeyCode.T))
                {
                    trackingObj = -1;
                }
                if (Input.GetKeyDown(KeyCode.Y))
                {
                    LidarView();//直接上帝俯瞰激光雷达点云运动的状态
                }
                if (Input.GetKeyDown(KeyCode.O))
                {
                    // O looks up the WebSockets object on every press and passes -1 with LeftShift
                    // held, otherwise 1.
                    GameObject.Find("WebSockets").GetComponent<ws_script>().AdjChannelEmphasize(Input.GetKey(KeyCode.LeftShift) ? -1 : 1);
                }

                //setup
                bool triggered = false;
                // Rotation deltas collect in these copies and are written back to the pose only
                // when changed is set later in the frame.
                float t_yaw = yaw, t_pitch = pitch, t_roll = roll;

                // Equals and Minus also step autoSpeedScale further down, so one press changes the
                // frame decay and the auto-play speed together.
                if (Input.GetKeyDown(KeyCode.Equals)) //decay + 
                {
                    if (Input.GetKey(KeyCode.LeftShift))
                    {
                        MeshesManager.Instance.ChangeFrameDecay(1, true);
                    }
                    else if (Input.GetKey(KeyCode.RightShift))
                    {
                        MeshesManager.Instance.ChangeFrameDecay(0, false);//ALL
                        MeshesManager.Instance.ChangeFrameDecay(0, true);//ALL
                    }
                    else
                    {
                        MeshesManager.Instance.ChangeFrameDecay(1, false);
                    }
                }
                if (Input.GetKeyDown(KeyCode.Minus))
                {
                    if (Input.GetKey(KeyCode.LeftShift))
                    {
                        MeshesManager.Instance.ChangeFrameDecay(-1, true);
                    }
                    else if (Input.GetKey(KeyCode.RightShift))
                    {
                        MeshesManager.Instance.ChangeFrameDecay(0, false);//ALL
                        MeshesManager.Instance.ChangeFrameDecay(0, true);//ALL
                    }
                    else
                    {
                        MeshesManager.Instance.ChangeFrameDecay(-1, false);
                    }
                }

                // LeftShift turns the size and rainbow adjustments below into decrements.
                int keyOffsetValue = Input.GetKey(KeyCode.LeftShift) ? -1 : 1;
                // RightShift swaps the relative steps for a call with -10.
                bool isRightShift = Input.GetKey(KeyCode.RightShift);
                if (Input.GetKeyDown(KeyCode.Comma))//change point size -
                {
                    if (isRightShift)
                    {
                        MeshesManager.Instance.SetPCSize(0, -10);
                        Debug.Log(", with Right Down ");
                    }
                    else
                    {
                        MeshesManager.Instance.ChangePCSize(0, keyOffsetValue);
                        Debug.Log(", with Left " + keyOffsetValue.ToString());
                    }
                }
                if (Input.GetKeyDown(KeyCode.Period))//change point size，,
                {
                    if (isRightShift)
                    {
                        MeshesManager.Instance.SetPCSize(1, -10);
                        Debug.Log(". with Right Down ");
                    }
                    else
                    {
                        MeshesManager.Instance.ChangePCSize(1, keyOffsetValue);
                        Debug.Log(". with Left " + keyOffsetValue.ToString());
                    }
                }
                if (Input.GetKeyDown(KeyCode.K))
                {
                    if (isRightShift)
                    {
                        Global.Instance.RainbowChange(0, -10);
                    }
                    else
                    {
                        Global.Instance.RainbowChange(0, keyOffsetValue);
                    }
                }
                if (Input.GetKeyDown(KeyCode.L))
                {//修改点云的rainbow map范围
                    if (isRightShift)
                    {
                        Global.Instance.RainbowChange(1, -10);
                    }
                    else
                    {
                        Global.Instance.RainbowChange(1, keyOffsetValue);
                    }
                }
                if (Input.GetKeyDown(KeyCode.R)&& Input.GetKey(KeyCode.LeftShift))
                {
                    GameObject.Find("WebSockets").GetComponent<ws_script>().ToggleFalcon();
                }

                // adjust logarithmic change
                if (Input.GetKeyDown(KeyCode.Equals))
                {
                    // One step multiplies the auto-play speed by 1.2; Minus divides it by the same
                    // factor.
                    autoSpeedScale += 1f;
                }
                if (Input.GetKeyDown(KeyCode.Minus))
                {
                    autoSpeedScale -= 1f;
                }

                // move autoplay
                bool keyCtrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                // Space without Ctrl toggles point playback and leaves highlight mode; Ctrl with
                // Space or Return toggles camera auto-play.
                if (!keyCtrl && Input.GetKeyDown(KeyCode.Space))
                {
                    Global.Instance.PointsPlayPause();
                    if (Global.Instance.HightlightMode)
                    {
                        Global.Instance.Analysis_BoxSelectorHighlightMode(false);
                    }
                }
                if (keyCtrl)
                {
                    if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
                    {
                        autoPlay = !autoPlay;
                    }
                }

                // sensitivity boost
                if (Input.GetKey(KeyCode.LeftShift))
                {
                    // Shift multiplies mouse and keyboard speeds, e.g. 5 times with the default
                    // MaxSensitiveBoost.
                    MouseSensitiveBoost = MaxSensitiveBoost;
                    KeyboardSensitiveBoost = MaxSensitiveBoost;
                }

                else
                {
                    MouseSensitiveBoost = 1.0f;
                    KeyboardSensitiveBoost = 1.0f;
                }

                // triggered marks frames with active user input; it decides whether the pivot mesh
                // is shown when the pose is applied.
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2)
                    || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
                {
                    triggered = true;
                }

                // Horizontal mouse motion is inverted while the middle button is held, which
                // reverses the pan direction.
                float dx = Input.GetAxis("Mouse X") * MouseSensitive * MouseSensitiveBoost * (Input.GetMouseButton(2) ? -1 : 1);
                float dy = Input.GetAxis("Mouse Y") * MouseSensitive * MouseSensitiveBoost;
                // Scroll is scaled by the same sensitivity and boost as the mouse axes.
                float mouseScroll = Input.GetAxis("Mouse ScrollWheel") * MouseSensitive * MouseSensitiveBoost;

                // placeholders..
                float dforward = 0f;
                // dforward, dup and dLateral are the camera-local forward, up and right movement
                // for this frame.
                float dup = 0f;

                float dLateral = 0f;

                #region movement
                
                // movement
                float k_movement = zoomSensitivity * 0.8f * KeyboardSensitive * KeyboardSensitiveBoost;
                // Keyboard movement is a per-frame step, not scaled by frame time: 0.1 * 0.8 =
                // 0.08 units for E/Q/D/A and twice that for W/S, or 0.4 and 0.8 with Shift at the
                // default boost. Auto-play adds a forward sweep whose offset oscillates between -1
                // and 60.
                if (autoPlay)
                {
                    // The direction flips after the offset leaves its range, so it may overshoot
                    // by one step before turning back.
                    if (autoPlaySteps[1] > autoPlayStepsMax[1] || autoPlaySteps[1] < autoPlayStepsMin[1])
                    {
                        autoPlayDirection[1] = -autoPlayDirection[1];
                    }
                    autoPlaySteps[1] += autoPlayDirection[1] * GetAutoPlaySpeed();
                    dforward += autoPlayDirection[1] * GetAutoPlaySpeed();
                }
                // Opposite keys held together cancel out, leaving no movement.
                if (Input.GetKey(KeyCode.W))
                {
                    dforward += k_movement * 2f;
                    triggered = true;
                }
                if (Input.GetKey(KeyCode.S))
                {
                    dforward -= k_movement * 2f;
                    triggered = true;
                }
                if (Input.GetKey(KeyCode.E))
                {
                    dup += k_movement;
                    triggered = true;
                }
                if (Input.GetKey(KeyCode.Q))
                {
                    dup -= k_movement;
                    triggered = true;
                }
                if (Input.GetKey(KeyCode.D))
                {
                    dLateral += k_movement;
                    triggered = true;
                }
                if (Input.GetKey(KeyCode.A))
                {
                    dLateral -= k_movement;
                    triggered = true;
                }

                // change focal point after movement
                if (dLateral != 0 || dup != 0 || dforward !=0)
                {
                    // Camera-local axes are x right, y up and z forward; rotating by the camera
                    // orientation turns the step into a world-space offset of the focal point.
                    changed = true;
                    Vector3 pan_vec = new Vector3(dLateral, dup, dforward);
                    focalPoint = focalPoint + Camera.main.transform.rotation * pan_vec;
                }

                #endregion

                #region keyboard rotation
                
                // keyboard rotations
                float d_yaw = 0f, d_pitch = 0f, d_roll = 0f;
                // Arrow-key rotation is 0.3 degrees per frame, or 1.5 with Shift at the default
                // boost.
                float mouse_k = 0.3f * KeyboardSensitive * KeyboardSensitiveBoost;
                // automatically do camera's spin rotation
                if (autoPlay)
                {
                    // Auto-play yaw uses the same bounce rule as the forward sweep, over -30 to
                    // 30.
                    if (autoPlaySteps[0] > autoPlayStepsMax[0] || autoPlaySteps[0] < autoPlayStepsMin[0])
                    {
                        autoPlayDirection[0] = -autoPlayDirection[0];
                    }
                    autoPlaySteps[0] += autoPlayDirection[0] * GetAutoPlaySpeed();

                    // This assigns rather than adds, and runs before the arrow keys, so arrows add
                    // on top of the auto-play spin.
                    d_yaw = autoPlayDirection[0] * rotationSensitivity * GetAutoPlaySpeed();
                }
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    // Only LeftControl turns the horizontal arrows into roll.
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        d_roll += mouse_k;
                    }
                    else
                    {
                        d_yaw += mouse_k;
                    }
                    triggered = true;
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        d_roll -= mouse_k;
                    }
                    else
                    {//apply the yaw
                        d_yaw -= mouse_k;
                    }
                    triggered = true;
                }
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    d_pitch += mouse_k;
                    triggered = true;
                }
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    d_pitch -= mouse_k;
                    triggered = true;
                }

                // Deltas are added to the copies; pitch is not clamped, and the wrapping setter
                // lets it pass 180.
                if (d_pitch != 0)
                {
                    t_pitch += d_pitch;
                    changed = true;
                }
                if (d_yaw != 0)
                {
                    t_yaw += d_yaw;
                    changed = true;
                }
                if (d_roll != 0)
                {
                    t_roll += d_roll;
                    changed = true;
                }
                #endregion

                #region mouse operations
                // mousewheel, left/right, left/right+ctrl
                if (Input.GetMouseButton(0))
                {
                    // Left drag orbits: horizontal motion changes yaw, vertical changes pitch, and
                    // with LeftControl vertical motion rolls at a tenth of the rate. With LeftAlt
                    // also held, the next block additionally dollies the focal point.
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        t_roll += dy * rotationSensitivity * 0.1f;
                    }
                    else
                    {
                        // yaw decreases as the mouse moves in the positive X direction.
                        t_yaw -= dx * rotationSensitivity;
                        t_pitch += dy * rotationSensitivity;
                    }
                    changed = true;
                }
                
                // Middle drag, or left drag with LeftAlt, pans; with LeftAlt the focal point is
                // moved along the view direction instead.
                if (Input.GetMouseButton(2) || (Input.GetMouseButton(0) && Input.GetKey(KeyCode.LeftAlt)))
                {
                    triggered = true;
                    if (Input.GetKey(KeyCode.LeftAlt))
                    {
                        // The forward step scales with distance: at Distance 10 and dy 1 the focus
                        // moves 0.1 * 10 = 1 unit.
                        Vector3 forward = new Vector3(0, 0, dy * zoomSensitivity * Distance);
                        focalPoint = focalPoint + Camera.main.transform.rotation * forward;
                    }
                    else
                    {
                        // Horizontal FOV is derived from the vertical FOV and the aspect ratio: 60
                        // degrees vertical at 16:9 gives atan(tan 30 * 1.78), about 45.7, so about
                        // 91.5 degrees across.
                        float VerticalFOV = Camera.main.fieldOfView * Mathf.Deg2Rad;
                        float HorizontalFOV = 2 * Mathf.Atan(Mathf.Tan(VerticalFOV / 2) * Camera.main.aspect);
                        float ScreenW = Screen.width;
                        float ScreenH = Screen.height;
                        // The pan is the mouse delta as a fraction of the screen, times the
                        // half-extent of the view at the focal distance, times frame time and
                        // moveSensitivity, so farther views pan faster.
                        Vector3 up = new Vector3(-(dx / ScreenW) * Distance * Mathf.Tan(HorizontalFOV / 2) * Time.deltaTime * moveSensitivity,
                            (dy / ScreenH) * Distance * Mathf.Tan(VerticalFOV / 2) * Time.deltaTime * moveSensitivity, 0);
                        // Subtracting in camera axes turns screen motion into a world offset of
                        // the focal point.
                        focalPoint = focalPoint - Camera.main.transform.rotation * up;
                    }
                    changed = true;
                }
                // Right drag zooms by 1% of the distance per unit of dy: Distance 10 and dy 2 give
                // 10 - 2 * 0.1 * 1 = 9.8; with LeftAlt it dollies the focus as with middle drag.
                if (Input.GetMouseButton(1))
                {
                    triggered = true;
                    if (Input.GetKey(KeyCode.LeftAlt))
                    {
                        Vector3 forward = new Vector3(0, 0, dy * zoomSensitivity * Distance);
                        focalPoint = focalPoint + Camera.main.transform.rotation * forward;
                    }
                    else
                    {
                        Distance -= dy * zoomSensitivity * (Distance / 10);
                    }
                    changed = true;
                }
                
                // Scroll zooms proportionally: a scroll of 0.1 removes 3% of the distance. With
                // LeftAlt the focus moves along the view direction instead.
                if (mouseScroll != 0)
                {
                    if (Input.GetKey(KeyCode.LeftAlt))
                    {
                        Vector3 forward = new Vector3(0, 0, mouseScroll * mouseScrollSpeed * Distance);
                        focalPoint = focalPoint + Camera.main.transform.rotation * forward;
                    }
                    else
                    {
                        Distance -= mouseScroll * mouseScrollSpeed * Distance;
                        if (Camera.main.orthographic)
                        {
                            // An orthographic camera shrinks its size by the same fraction, and
                            // the marker is told the new size.
                            Camera.main.orthographicSize -= mouseScroll * mouseScrollSpeed * Camera.main.orthographicSize;
                            DirectionMarker.Instance.SetLiDAR(Camera.main.orthographicSize);
                        }
                    }
                    changed = true;
                    triggered = true;
                }
                #endregion

                // Picks a new object for the active mode when none is followed. Each mode applies
                // its own rule in a single pass; an empty list leaves trackingObj at -1, so the
                // pick is retried next frame.
                if (trackingObj == -1 && trackingSelectionMode != 0)
                {
                    int maxID = -1;
                    float tmpDistance = -1.0f;
                    bool next = false;
                    foreach (MovingObject mo in movingObjs)
                    {
                        if (trackingSelectionMode == 1)
                        {
                            if (mo.id > maxID)
                            {
                                maxID = mo.id;
                            }
                        }
                        else if (trackingSelectionMode == 2 || trackingSelectionMode == 3)
                        {
                            // The squared length from the origin is enough for the nearest and
                            // farthest comparisons.
                            float tmp = mo.position[0] * mo.position[0] + mo.position[1] * mo.position[1] + mo.position[2] * mo.position[2];
                            // The first object seeds the choice; after that mode 2 keeps the
                            // smaller value and mode 3 the larger.
                            if (maxID == -1 || (tmpDistance > tmp && trackingSelectionMode == 2) || (tmpDistance < tmp && trackingSelectionMode == 3))
                            {
                                maxID = mo.id;
                                tmpDistance = tmp;
                            }
                        }
                        else if (trackingSelectionMode == 4)
                        {
                            // Any object may be chosen, including the one just dropped.
                            maxID = movingObjs[new System.Random().Next(movingObjs.Count)].id;
                            break;
                        }
                        else if (trackingSelectionMode == 5)
                        {
                            // Mode 5 takes the object after the last pick. With ids [3, 7, 9] and
                            // last 7 it picks 9; with last 9, or a last id no longer present, the
                            // loop ends without a pick and the fallback below chooses 3.
                            if(next)
                            {
                                maxID = mo.id;
                                lastRRTrackingObj = maxID;
                                break;
                            }
                            else
                            {
                                if (mo.id == lastRRTrackingObj)
                                    next = true;
                            }
                        }
                    }
                    // The fallback applies only to round-robin and needs at least one object.
                    if(maxID==-1 && trackingSelectionMode==5 && movingObjs.Count >= 1)
                    {
                        maxID = movingObjs[0].id;
                        lastRRTrackingObj = maxID;
                    }
                    if (maxID != -1)
                    {
                        trackingObj = maxID;
                        Debug.Log("select obj #" + trackingObj + " from " + movingObjs.Count + "objs, mode=" + trackingSelectionMode);
                    }
                }

                // http://wiki.unity3d.com/index.php/MouseOrbitImproved
                var newBase = new Vector3();
                // Following an object: the base defaults to last frame's base, so the camera holds
                // still while the object is absent. In mode 0 the base stays at zero.
                if (trackingObj != -1 && trackingSelectionMode != 0)
                {
                    newBase = focalPointBaseLast;
                    bool match = false;
                    foreach (var mo in movingObjs)
                    {
                        if (mo.id == trackingObj)
                        {
                            newBase = mo.position;
                            match = true;
                            break;
                        }
                    }
                    // A match resets the miss counter; 100 misses in a row drop the object, and
                    // the selection pass picks another one next frame.
                    if(match)
                    {
                        missingTracking = 0;
                    }
                    else
                    {
                        missingTracking++;
                        if(missingTracking>=100)
                        {
                            Debug.Log("Cannot track obj " + trackingObj);
                            trackingObj = -1;
                        }
                        
                    }
                }
                
                // A moving base forces a redraw even without input.
                if (!newBase.Equals(focalPointBaseLast)) {
                    changed = true;
                }

                // Applies the pose once per frame: clears the selection corners, writes the
                // rotated angles, takes any pending focus sync from Global and then places the
                // camera.
                if (changed)
                {
                    // Clearing the corners means a frame that moves the camera also resets any
                    // stored selection rectangle.
                    downMousePosition.x = 0;
                    upMousePosition.x = 0;
                    downMousePosition.y = 0;
                    upMousePosition.y = 0;

                    // Writing through the setters wraps the angles into [0, 360).
                    yaw = t_yaw;
                    pitch = t_pitch;
                    roll = t_roll;

                    // A focus sync moves the orbit centre and keeps the camera where it is by
                    // taking the distance from its current position; a gizmo sync moves only the
                    // centre.
                    if (Global.Instance.NeedSyncFocusCamera)
                    {
                        focalPoint = Global.Instance.CameraFocusCenter;
                        Distance = Vector3.Distance(Camera.main.transform.position, focalPoint);
                        Global.Instance.NeedSyncFocusCamera = false;
                    }

                    if (Global.Instance.NeedSyncGizmoCamera)
                    {
                        focalPoint = Global.Instance.CameraFocusCenter;
                        Global.Instance.NeedSyncGizmoCamera = false;
                    }

                    if (Global.Instance.PivotMeshActive)
                    {
                        // With the pivot feature enabled, the mesh is shown only in frames with
                        // active input.
                        pivotMesh?.SetActive(triggered);
                    }

                    set_transform(newBase);
                } else if (Global.Instance.PivotMeshActive)
                {
                    pivotMesh?.SetActive(false);
                }

                // changed is cleared for the next frame; Global's Focusing state raises it again
                // so the camera keeps updating while that state lasts.
                changed = false;
                if (NeedReset)
                {
                    NeedReset = false;
                }
                if(Global.Instance.Focusing)
                {
                    changed = true;
                }
            }
        }
    }
    
    //系统自动调用
    void OnPostRender()
    {
        // Unity calls OnPostRender after this camera renders; it draws the selection rectangle
        // only while a drag is running.
        if (draggingMouse)
        {
            GL.PushMatrix();

            if (!rectMat)
            {
                Debug.LogError("Please Assign a material on the inspector");
                return;
            }

            // The material pass has to be set before GL drawing so the quad and lines use its
            // shader.
            rectMat.SetPass(0);

            // Pixel coordinates match Input.mousePosition, so the stored corners can be used
            // directly.
            GL.LoadPixelMatrix();

            //Fill
            GL.Begin(GL.QUADS);
            // The fill uses the selection colour at alpha 0.2; the edges below keep the last GL
            // colour.
            GL.Color(new Color(rectColor.r, rectColor.g, rectColor.b, 0.2f));
            GL.Vertex3(downMousePosition.x, downMousePosition.y, 0f);
            GL.Vertex3(upMousePosition.x, downMousePosition.y, 0f);
            GL.Vertex3(upMousePosition.x, upMousePosition.y, 0f);
            GL.Vertex3(downMousePosition.x, upMousePosition.y, 0f);
            GL.End();

            //Draw Edge
            GL.Begin(GL.LINES);
            // GL.LINES takes vertex pairs, so these eight vertices draw the four edges of the
            // rectangle.
            GL.Vertex3(downMousePosition.x, downMousePosition.y, 0);
            GL.Vertex3(upMousePosition.x, downMousePosition.y, 0);
            GL.Vertex3(upMousePosition.x, downMousePosition.y, 0);
            GL.Vertex3(upMousePosition.x, upMousePosition.y, 0);
            GL.Vertex3(upMousePosition.x, upMousePosition.y, 0);
            GL.Vertex3(downMousePosition.x, upMousePosition.y, 0);
            GL.Vertex3(downMousePosition.x, upMousePosition.y, 0);
            GL.Vertex3(downMousePosition.x, downMousePosition.y, 0);
            GL.End();
            
            GL.PopMatrix();
        }
    }

    /// <summary>
    /// Positions the camera on a sphere of radius Distance around basev plus focalPoint and aims it
    /// at that point, then moves the pivot mesh and the direction marker. Callers can pass any
    /// base; it is remembered as focalPointBaseLast.
    /// </summary>
    public void set_transform(Vector3 basev)
    {
        focalPointBase = basev;

        // f is the world-space orbit centre.
        Vector3 f = focalPointBase + focalPoint;
        focalPointBaseLast = focalPointBase;

        // set the pivot mesh position
        if (pivotMesh != null)
        {
            if (Global.Instance.PivotMeshActive)
            {
                pivotMesh.transform.position = f;
            }
        }

        // get camera position
        float x = Distance * Mathf.Cos(Mathf.Deg2Rad * yaw) * Mathf.Sin(Mathf.Deg2Rad * pitch) + f.x;
        // Spherical coordinates: pitch is the angle from +y and yaw the azimuth in the xz plane.
        // Distance 10, yaw 270 and pitch 90 around the origin give x = 0, z = -10, y = 0; pitch 0
        // gives (0, 10, 0), directly above.
        float z = Distance * Mathf.Sin(Mathf.Deg2Rad * yaw) * Mathf.Sin(Mathf.Deg2Rad * pitch) + f.z;
        float y = Distance * Mathf.Cos(Mathf.Deg2Rad * pitch) + f.y;
        var pos = new Vector3(x, y, z); //after sincos--pos
        transform.position = pos;

        // https://answers.unity.com/questions/1380552/rotation-in-matrix-to-quaternion.html
        if (this.pitch <= 180f)
        {
            // Roll turns the up hint about the world z axis, so its visual effect depends on yaw.
            var upDir = Quaternion.Euler(0, 0, roll) * Vector3.up;
            transform.localRotation = Quaternion.LookRotation(f - pos, upDir);
        }
        else
        {
            // For pitch above 180, sin(pitch) is negative and the camera has passed over the pole;
            // using down as the up hint keeps the view from turning upside down at the crossing.
            var upDir = Quaternion.Euler(0, 0, roll) * Vector3.down;
            transform.localRotation = Quaternion.LookRotation(f - pos, upDir);
        }

        // Keeps the direction marker in step with every camera placement.
        DirectionMarker.Instance.SyncLiDARMarker();
    }

    /// <summary>
    /// Moves pre toward target by 1/step of the shorter way around the circle. pre 350, target 10,
    /// step 4: delta -340, bias 340, so 350 + 20/4 = 355. pre 10, target 350: delta 340, so 10 - 5
    /// = 5. Results may fall outside [0, 360); the setters wrap them.
    /// </summary>
    float cal_position_angle_change(float pre, float target, float step)
    {
        float delta = target - pre;
        // Reduces the raw difference into the open range (-360, 360) before picking a direction.
        while(delta  >= 360)
        {
            delta -= 360;
        }
        while(delta  <= -360)
        {
            delta += 360;
        }

        // A difference of exactly 180 takes the wrap-around branch.
        float bias = Mathf.Abs(delta);
        if (bias < 180)
            return pre + delta / step;
        else if (delta > 0)
            return pre - (360 - bias) / step;
        else
            return pre + (360 - bias) / step;
    }

    /// <summary>
    /// fly 0 jumps straight to the active mode's target. A positive fly closes 1/k of the remaining
    /// gap, where k is the frames left before decrementing, so the path is linear and lands on the
    /// target at k = 1. Example: gap 8 with 4 frames left gives steps of 2, 2, 2, 2.
    /// </summary>
    void update_position(int fly)
    {
        if (fly != 0)
        {
            // k is read before the counter is decremented, so the last step divides by 1 and lands
            // exactly on the target.
            float k = cnt_to_target;
            if (k > 0)
            {
                // The counter cannot go below zero even if fly is larger than the frames left.
                if ((int)k >= fly)
                {
                    cnt_to_target = ((int)k - fly);
                    Debug.Log("k - fly : " + cnt_to_target);
                }
                else
                {
                    cnt_to_target = 0;
                }
                
                // Focal point, pitch, distance and forward value move linearly; only yaw and roll
                // take the shorter way around the circle.
                focalPoint += (_focalPoint_target[trackingSelectionMode] - focalPoint) / k;
                yaw = cal_position_angle_change(yaw, _yaw_target[trackingSelectionMode], k);
                roll= cal_position_angle_change(roll, _roll_target[trackingSelectionMode], k);
                // Pitch takes the linear path, so going from 350 to 10 sweeps back through 180
                // instead of crossing 0.
                pitch += (_pitch_target[trackingSelectionMode] - pitch) / k;
                Distance += (_distance_target[trackingSelectionMode] - Distance) / k;
                ForwardWorld += (_forward_world_target[trackingSelectionMode] - ForwardWorld) / k;
                changed = true;
            }
        }
        else
        {
            // The jump writes through the setters, so angles are wrapped and distances clamped as
            // usual.
            focalPoint = _focalPoint_target[trackingSelectionMode];
            yaw = _yaw_target[trackingSelectionMode];
            pitch = _pitch_target[trackingSelectionMode];
            roll = _roll_target[trackingSelectionMode];
            Distance = _distance_target[trackingSelectionMode];
            ForwardWorld = _forward_world_target[trackingSelectionMode];
            changed = true;
        }
    }

    /// <summary>
    /// Reads bookmark idx into the active mode's targets only; each key missing from PlayerPrefs
    /// falls back to the origin for the focal point and to the converted start values for the rest.
    /// </summary>
    void load_position_target(int idx)
    {
        // The focal point is stored as three separate floats, one per component.
        float x = load_position_kv(idx, "vp_focal_point_0", 0f);
        float y = load_position_kv(idx, "vp_focal_point_1", 0f);
        float z = load_position_kv(idx, "vp_focal_point_2", 0f);

        // Bookmarks are not keyed by mode, so a bookmark saved in one mode can be loaded into any
        // other, where its focal point is taken relative to that mode's base.
        _focalPoint_target[trackingSelectionMode]   = new Vector3(x, y, z);
        _yaw_target[trackingSelectionMode]          = load_position_kv(idx, "vp_yaw", initX);
        _pitch_target[trackingSelectionMode]        = load_position_kv(idx, "vp_pitch", initY);
        _roll_target[trackingSelectionMode]         = load_position_kv(idx, "vp_roll", initRoll);
        _distance_target[trackingSelectionMode]     = load_position_kv(idx, "vp_distance", initDist);
        _forward_world_target[trackingSelectionMode] = load_position_kv(idx, "vp_forward_world", initForwardWorld);
    }

    /// <summary>
    /// Appends the slot number, e.g. ("vp_yaw", 3) gives "vp_yaw_3".
    /// </summary>
    string get_real_key(int idx, string key)
    {
        return key + "_" + idx;
    }

    /// <summary>
    /// Writes through PlayerPrefs.SetFloat; persistence to disk is left to PlayerPrefs.
    /// </summary>
    void save_position_kv(int idx, string key, float v)
    {
        PlayerPrefs.SetFloat(get_real_key(idx, key), v);
    }
    /// <summary>
    /// dv is returned when the key has never been saved.
    /// </summary>
    float load_position_kv(int idx, string key, float dv)
    {
        return PlayerPrefs.GetFloat(get_real_key(idx, key), dv);
    }

    /// <summary>
    /// Saves the active mode's pose. focalPoint is the offset from the tracking base, so in a
    /// following mode the bookmark records a position relative to the followed object.
    /// </summary>
    void save_position(int idx)
    {
        // Vector3 indexing: 0, 1 and 2 are x, y and z.
        save_position_kv(idx, "vp_focal_point_0", focalPoint[0]);
        save_position_kv(idx, "vp_focal_point_1", focalPoint[1]);
        save_position_kv(idx, "vp_focal_point_2", focalPoint[2]);
        save_position_kv(idx, "vp_yaw", yaw);
        save_position_kv(idx, "vp_pitch", pitch);
        save_position_kv(idx, "vp_roll", roll);
        save_position_kv(idx, "vp_distance", Distance);
        save_position_kv(idx, "vp_forward_world", ForwardWorld);
    }

    /// <summary>
    /// Order matters: the index of each key is the bookmark or mode number it selects in Update,
    /// from Alpha0 as 0 to Alpha9 as 9.
    /// </summary>
    KeyCode[] myNumKeys = {
        KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5,
        KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9 };
}
