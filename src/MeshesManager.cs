/*
 * Keeps pools of reusable point-cloud mesh instances grouped by slot index, owns one point
 * material per point-cloud type, and turns a screen-rectangle drag into selected-point rows, CSV
 * output, a paged text table, a single nearest point, or input for plane fitting. Callers obtain
 * an instance from one of the GetFreeFrameInstance methods and fill it. Update then hides
 * instances whose decay counter has run out while playback is normal. Every selection method walks
 * all active instances and rotates each mesh-local point by localRotation combined with a 90° turn
 * about Z. It then projects the point through a camera and tests it against the normalised
 * rectangle. CSVRecorder is shared by both rectangle selections and SaveCSV, and selectedDataList
 * with startLine and endLine is shared by the coroutine and the two paging handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Michsky.UI.Shift;
using UnityEngine;
using Random = System.Random;

public class MeshesManager : MonoBehaviour
{
    /// <summary>
    /// One material per point-cloud type, indexed by type; Awake fills it and every shader setter
    /// in this class reads it by that index.
    /// </summary>
    public List<Material> pointsMaterial = new List<Material>();
    /// <summary>
    /// Outer index is a slot (a raw topic or a mapped topic, depending on which getter is used);
    /// inner list is that slot's pool. Unused slots stay null, so every loop over it null-checks
    /// the inner list.
    /// </summary>
    private List<List<PointsMeshInstance>> PointsMeshInstances = new List<List<PointsMeshInstance>>();
    /// <summary>
    /// Sized from MAX_PC_TYPE when the component is constructed, so the arrays keep that length
    /// even if the static is changed later.
    /// </summary>
    public float[] pcSize = new float[MAX_PC_TYPE];
    public int[] pcTextureIdx = new int[MAX_PC_TYPE];

    public Material PureColorMaterial;

    /// <summary>
    /// Set in Awake only when no instance exists yet, and cleared in OnDestroy only by the object
    /// that holds it.
    /// </summary>
    public static MeshesManager Instance { get; private set; }

    private float frame_decay_second_Dynamic;
    private float frame_decay_second_Static;
    /// <summary>
    /// Number of point-cloud types: the length of pcSize, pcTextureIdx and the number of materials
    /// Awake creates.
    /// </summary>
    public static int MAX_PC_TYPE = 2;
    /// <summary>
    /// Upper bound SetPCSize clamps to; DEFAULT_PC_SIZE is used when nothing is saved and for the
    /// -10 reset value.
    /// </summary>
    public static int MAX_PC_SIZE = 20;
    public static int DEFAULT_PC_SIZE = 3;

    public Texture2D LerpTex;

    Camera cam;
    /// <summary>
    /// Scratch fields reused by the selection methods instead of locals; they are overwritten on
    /// every point visited.
    /// </summary>
    private Vector3 v;

    /// <summary>
    /// Applied to a point before localRotation, because combinedRotation is built as localRotation
    /// * BeltarixRotation.
    /// </summary>
    private Quaternion BeltarixRotation = Quaternion.Euler(0, 0, 90);

    [HideInInspector] public Quaternion localRotation = Quaternion.Euler(0, 0, 0);

    Vector3 camDir;
    Vector3 camToPosDir;
    private Vector3 screenPos;

    /// <summary>
    /// Fixed-width text rows built by FindPointsInRect_Cor; startLine and endLine are an inclusive
    /// window into it that the paging handlers move.
    /// </summary>
    List<string> selectedDataList = new List<string>();
    int startLine;
    int endLine;
    /// <summary>
    /// Page step used by the paging handlers and the threshold for showing the paging controls.
    /// </summary>
    int MaxShowLine = 16;
    public SliderManager PSSlider;
    public GameObject NextPage;
    public GameObject LastPage;

    private Vector3 t1;
    private Vector3 t2;

    /// <summary>
    /// Transform of the first instance in slot 0, or null when that slot, its pool or the
    /// instance's GameObject does not exist yet.
    /// </summary>
    public Transform PivotTransform
    {
        get
        {
            if (PointsMeshInstances.Count > 0 && PointsMeshInstances[0] != null &&
                PointsMeshInstances[0].Count > 0 && PointsMeshInstances[0][0].gameObject != null)
                return PointsMeshInstances[0][0].gameObject.transform;
            else return null;
        }
    }

    /// <summary>
    /// Builds slot 0 and the per-type materials. It must run before SetPCSize or any shader setter,
    /// since those index pointsMaterial directly.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
            Instance = this;

        // Called with slot 0 and type 0; besides creating the slot-0 pool it adds one instance to
        // it and reads PointCloud.Instance, so that singleton must already exist.
        GetFreeFrameInstanceByConut(0, 0);//Create meshContainer 

        for(int i = 0; i < MAX_PC_TYPE; i++)
        {
            //create and set material
            Shader shader;
            shader = Shader.Find("Custom/PointCloud_GL_R_D");
            if (shader == null)
                Debug.Log("no shader1");
            Material pointsM = new Material(shader);

            // Each new material also goes into Global.Instance.PCMaterials, so the same objects
            // are shared with that list.
            pointsM.SetTexture("_LerpTex", LerpTex);
            Global.Instance.PCMaterials.Add(pointsM);

            if (pointsM == null)
                Debug.Log("no material");
            // The placeholder is added and then overwritten so the new material lands at index i.
            pointsMaterial.Add(null);
            pointsMaterial[i] = pointsM;
            Debug.Log("load shader done");

            //initial point cloud properties
            pcTextureIdx[i] = 0;
            // Comes after the material is stored because SetPCSize writes _PointSize into
            // pointsMaterial[i]. The saved value is read from the key "PCSize_" plus the type
            // index, defaulting to DEFAULT_PC_SIZE.
            SetPCSize(i, PlayerPrefs.GetFloat("PCSize_" + i.ToString(), DEFAULT_PC_SIZE));
        }
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    void Start()
    {
        cam = Camera.main;
    }

    /// <summary>
    /// While super slow motion is on, no instance is hidden or re-shown, so the scene keeps
    /// whatever active states it had.
    /// </summary>
    void Update()
    {
        if (SuperSlowMotion.Instance.IsSuperSlowMotionMode == false)
            DisableNotActiveInstances();
    }

    /// <summary>
    /// Empties each mesh's geometry but keeps every instance and pool, so later getters reuse them.
    /// It then clears the bounding-box and text managers too.
    /// </summary>
    public void ClearAllMeshData()
    {
        for (int i = 0; i < PointsMeshInstances.Count; i++)
        { //topic idx
            if (PointsMeshInstances[i] != null)
            {
                for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                { //instance idx
                    if (PointsMeshInstances[i][j]._mesh != null)
                    {
                        PointsMeshInstances[i][j]._mesh.Clear();
                    }
                }
            }
        }
        Debug.Log("Clear all mesh data done");
        BoundingBoxesManager.Instance.ClearAllData();
        TextsManager.Instance.ClearAllData();
    }

    /// <summary>
    /// Out-of-range type indexes are ignored. -10 is a reset request that becomes DEFAULT_PC_SIZE.
    /// Any other value is clamped to 0..MAX_PC_SIZE (e.g. 25 becomes 20). The result goes to the
    /// slider, the type's material, the enhancement material and PlayerPrefs.
    /// </summary>
    public void SetPCSize(int idx, float value)
    {
        if (idx < 0 || idx >= MAX_PC_TYPE)
        {
            return;
        }
        if (value == -10)
            value = DEFAULT_PC_SIZE;

        value = Mathf.Clamp(value, 0, MAX_PC_SIZE);
        GlobalRef.Instance.PixelSizeSlider.mainSlider.value = value;
        pcSize[idx] = value;
        pointsMaterial[idx].SetFloat("_PointSize", pcSize[idx]);
        VisualEnhancement.Instance.PointMat.SetFloat("_PointSize", pcSize[idx]);
        PlayerPrefs.SetFloat("PCSize_" + idx.ToString(), value);
    }

    public void SetNROIScale(SliderManager SM)
    {
        // Flag is on whenever the slider reads anything other than exactly 1.
        Global.Instance.ActiveNROIScale = !(SM.mainSlider.value == 1);
        for (int i = 0; i < MAX_PC_TYPE; i++)
        {
            pointsMaterial[i].SetFloat("_NROIScale", SM.mainSlider.value);
        }
    }

    public void SetDistanceScale(SliderManager SM)
    {
        for (int i = 0; i < MAX_PC_TYPE; i++)
        {
            // Shader receives the slider value minus one, so a slider at 1 sends 0.
            pointsMaterial[i].SetFloat("_DistanceScale", SM.mainSlider.value - 1);
        }
    }

    /// <summary>
    /// Adds diff to the stored size and passes it through SetPCSize's clamp, e.g. 3 with diff -5
    /// gives -2 and then 0. A sum of exactly -10 (size 0, diff -10) hits SetPCSize's reset case and
    /// yields DEFAULT_PC_SIZE.
    /// </summary>
    public void ChangePCSize(int idx, int diff)
    {
        if (idx < 0 || idx >= MAX_PC_TYPE)
        {
            return;
        }

        float value = pcSize[idx] + diff;
        SetPCSize(idx, value);
    }

    /// <summary>
    /// The three overloads push one named shader property to every type's material, choosing
    /// SetFloat, SetInt or SetVector by argument type.
    /// </summary>
    public void UniformShaderSetting(string parameter, float value)
    {
        for(int i = 0; i < MAX_PC_TYPE; i++)
        {
            pointsMaterial[i].SetFloat(parameter, value);
        }
    }

    public void UniformShaderSetting(string parameter, int value)
    {
        for (int i = 0; i < MAX_PC_TYPE; i++)
        {
            pointsMaterial[i].SetInt(parameter, value);
        }
    }

    public void UniformShaderSetting(string parameter, Vector4 value)
    {
        for (int i = 0; i < MAX_PC_TYPE; i++)
        {
            pointsMaterial[i].SetVector(parameter, value);
        }
    }

    /// <summary>
    /// Two passes per instance. First it clears the active flag when the decay counter is at or
    /// below zero during normal playback. Then it syncs the GameObject to the flag. Nothing here
    /// sets the flag back to true.
    /// </summary>
    public void DisableNotActiveInstances()
    {
        bool IsPlaying = GlobalRef.Instance.WebSocket_Default.IsNormalPlaying();
        for (int i = 0; i < PointsMeshInstances.Count; i++)
        { //topic idx
            if (PointsMeshInstances[i] != null)
            {
                for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                { //instance idx
                    if (PointsMeshInstances[i][j].DecayCounter <= 0 & IsPlaying)
                        PointsMeshInstances[i][j].active = false;

                    if (PointsMeshInstances[i][j].gameObject != null)
                    {
                        // SetActive is only called when the flag and the object's state differ,
                        // which avoids the call for unchanged instances.
                        if (PointsMeshInstances[i][j].active != PointsMeshInstances[i][j].gameObject.activeSelf)
                        {
                            //setActive is cost a lot
                            PointsMeshInstances[i][j].gameObject.SetActive(PointsMeshInstances[i][j].active);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps raw topic ids to fixed slots: 200 to 5 go to slots 2 to 5, 2 to 100 to slot 0, anything
    /// else to slot 1 (e.g. 50 → 0, 201 → 3, 150 → 1). It then reuses the first instance created
    /// before the decay cutoff, or appends a new one.
    /// </summary>
    public PointsMeshInstance GetFreeFrameInstance(int topic, int type)
    {
        int tempTopic;

        if (topic == 200) //motor
            tempTopic = 2;
        else if (topic == 201) //robot pos
            tempTopic = 3;
        else if (topic == 202) //pos
            tempTopic = 4;
        else if (topic == 203) //pose
            tempTopic = 5;
        else if (topic >= 2 && topic <= 100) //static map
            tempTopic = 0;
        else //other point cloud
            tempTopic = 1;

        // The slot index, not the raw topic, is passed, so slots 2 to 5 fall in get_decay_thresh's
        // static range and slots 0 and 1 in the dynamic one.
        float decayThreshold = get_decay_thresh(tempTopic);
        // Pads with null entries so the slot index becomes valid, e.g. Count 1 and slot 3 adds
        // entries at 1, 2 and 3.
        if (tempTopic >= PointsMeshInstances.Count)
        {
            for (int i = PointsMeshInstances.Count; i < tempTopic + 1; i++)
                PointsMeshInstances.Add(null);
        }
        if (PointsMeshInstances[tempTopic] == null)
        {
            PointsMeshInstances[tempTopic] = new List<PointsMeshInstance>();
        }
        for (int i = 0; i < PointsMeshInstances[tempTopic].Count; i++)
        {
            if (PointsMeshInstances[tempTopic][i].creationTime < decayThreshold)
            {
                //free to use mesh storage
                return PointsMeshInstances[tempTopic][i];
            }
        }

        //no free mesh storages to use -> allocate a new mesh and flag it to use.
        PointsMeshInstance MI = new PointsMeshInstance(type);
        // Start is called by hand, so a new instance is initialised before it is stored and
        // returned.
        MI.Start();
        PointsMeshInstances[tempTopic].Add(MI);
        return MI;
    }

    /// <summary>
    /// Uses the topic as the slot directly, reuses an instance older than the decay cutoff, and
    /// otherwise grows the pool up to a size tied to the decay seconds.
    /// </summary>
    public PointsMeshInstance GetFreeFrameInstanceByTime(int topic, int type)
    {
        int tempTopic = topic;

        float decayThreshold = get_decay_thresh(tempTopic);
        if (tempTopic >= PointsMeshInstances.Count)
        {
            for (int i = PointsMeshInstances.Count; i < tempTopic + 1; i++)
                PointsMeshInstances.Add(null);
        }
        if (PointsMeshInstances[tempTopic] == null)
        {
            PointsMeshInstances[tempTopic] = new List<PointsMeshInstance>();
        }
        for (int i = 0; i < PointsMeshInstances[tempTopic].Count; i++)
        {
            if (PointsMeshInstances[tempTopic][i].creationTime < decayThreshold)
            {
                //free to use mesh storage
                return PointsMeshInstances[tempTopic][i];
            }
        }

        bool IsStatic = tempTopic >= 2 && tempTopic <= 100; 
        // Growth is allowed while Count is at most seconds × 10, so with 2 seconds the pool can
        // reach 21 instances.
        if (PointsMeshInstances[tempTopic].Count <= ((IsStatic) ? frame_decay_second_Static * 10 : frame_decay_second_Dynamic * 10f))
        {
            //no free mesh storages to use -> allocate a new mesh and flag it to use.
            PointsMeshInstance MI = new PointsMeshInstance(type);
            MI.Start();
            PointsMeshInstances[tempTopic].Add(MI);
            return MI;
        }
        else
        {
            Debug.Log("DO NOT CREATE USELESS MESH!!!!!");
            // When the cap is hit the first pooled instance is handed back and its current
            // contents are shared with the caller.
            return PointsMeshInstances[tempTopic][0];
        }
    }

    /// <summary>
    /// Count-based pooling for one slot: each call ages that slot's instances by one, then reuses
    /// one whose counter reached zero or appends a new one. With decayCount 3: call 1 creates A(3);
    /// call 2 makes A 2 and creates B; call 3 creates C; call 4 finds A at 0 and reuses it, so the
    /// pool settles at three instances.
    /// </summary>
    public PointsMeshInstance GetFreeFrameInstanceByConut(int topic, int type, Draverix.PointAttributes pat = null)
    {
        int tempTopic = topic;
        bool IsStatic = tempTopic >= 2 && tempTopic <= 100;
        // Slots 2 to 100 use the static frame count and all others the dynamic one.
        int decayCount = (IsStatic) ? PointCloud.Instance.StaticFramesCount : PointCloud.Instance.DynamicFramesCount;

        //decay points count automatically
        for (int i = 0; i < PointsMeshInstances.Count; i++)
        { //topic idx
            if (PointsMeshInstances[i] != null)
            {
                // Only the requested slot is aged; the loop visits the other slots without
                // touching them.
                if (i == tempTopic)
                {
                    for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                    { //instance idx
                        if (PointsMeshInstances[i][j].DecayCounter > 0)
                            PointsMeshInstances[i][j].DecayCounter--;
                    }
                }
            }
        }

        if (tempTopic >= PointsMeshInstances.Count)
        {
            for (int i = PointsMeshInstances.Count; i < tempTopic + 1; i++)
                PointsMeshInstances.Add(null);
        }
        if (PointsMeshInstances[tempTopic] == null)
        {
            PointsMeshInstances[tempTopic] = new List<PointsMeshInstance>();
        }
        for (int i = 0; i < PointsMeshInstances[tempTopic].Count; i++)
        {
            // A reused instance gets a fresh counter and the caller's attribute set, replacing
            // whatever PA it held.
            if (PointsMeshInstances[tempTopic][i].DecayCounter == 0)
            {
                //free to use mesh storage
                PointsMeshInstances[tempTopic][i].DecayCounter = decayCount;
                PointsMeshInstances[tempTopic][i].PA = pat;
                return PointsMeshInstances[tempTopic][i];
            }
        }

        // The pool may grow to decayCount + 1 instances. When decayCount is 0 the first instance
        // is returned with counter 0 on every call.
        if (PointsMeshInstances[tempTopic].Count <= decayCount)
        {
            //no free mesh storages to use -> allocate a new mesh and flag it to use.
            PointsMeshInstance MI = new PointsMeshInstance(type);
            MI.Start();
            MI.DecayCounter = decayCount;
            MI.PA = pat;
            PointsMeshInstances[tempTopic].Add(MI);
            return MI;
        }
        else
        {
            // Reached when every instance is still counting down but the pool is already larger
            // than decayCount, e.g. after the frame count was lowered. The first instance is then
            // taken over.
            Debug.Log("DO NOT CREATE USELESS MESH!!!!!");
            PointsMeshInstances[tempTopic][0].DecayCounter = decayCount;
            PointsMeshInstances[tempTopic][0].PA = pat;
            return PointsMeshInstances[tempTopic][0];
        }
    }

    /// <summary>
    /// Only enables or disables MeshRenderers of instances not flagged static; GameObject active
    /// state and the active flag are left alone, and instances without a GameObject are skipped.
    /// </summary>
    public void ShowOrHideDynamicMeshInstance(bool show)
    {
        for (int i = 0; i < PointsMeshInstances.Count; i++)
        { //topic idx
            if (PointsMeshInstances[i] != null)
            {
                for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                { //instance idx
                    if (PointsMeshInstances[i][j].gameObject == null) continue;

                    if (!PointsMeshInstances[i][j].isStaticPointMeshInstance)
                        PointsMeshInstances[i][j].gameObject.GetComponent<MeshRenderer>().enabled = show;
                }
            }
        }
    }
    /// <summary>
    /// Same as the dynamic toggle, but only for instances flagged static.
    /// </summary>
    public void ShowOrHideStaticMeshInstance(bool show)
    {
        for (int i = 0; i < PointsMeshInstances.Count; i++)
        { //topic idx
            if (PointsMeshInstances[i] != null)
            {
                for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                { //instance idx
                    if (PointsMeshInstances[i][j].gameObject == null) continue;

                    if (PointsMeshInstances[i][j].isStaticPointMeshInstance)
                        PointsMeshInstances[i][j].gameObject.GetComponent<MeshRenderer>().enabled = show;
                }
            }
        }
    }

    /// <summary>
    /// Returns the cutoff time: an instance whose creationTime is below it counts as free. Indexes
    /// 2 to 100 use the static decay seconds, others the dynamic.
    /// </summary>
    public float get_decay_thresh(int idx)
    {
        if (idx >= 2 && idx <= 100)
            return Time.time - frame_decay_second_Static;
        return Time.time - frame_decay_second_Dynamic;
    }

    /// <summary>
    /// Direction 0 resets the frame count to 1; any other value is added. The result is clamped,
    /// dynamic to 0..20 and static to 0..200 (e.g. dynamic 20 plus 1 stays 20), and mirrored to the
    /// matching slider.
    /// </summary>
    public void ChangeFrameDecay(int direction, bool IsStatic)
    {
        if (IsStatic == false)
        {
            if (direction == 0)
                PointCloud.Instance.DynamicFramesCount = 1;
            else PointCloud.Instance.DynamicFramesCount += direction;

            PointCloud.Instance.DynamicFramesCount = Mathf.Clamp(PointCloud.Instance.DynamicFramesCount, 0, 20);
            GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value = PointCloud.Instance.DynamicFramesCount;
        }
        else
        {
            if (direction == 0)
                PointCloud.Instance.StaticFramesCount = 1;
            else PointCloud.Instance.StaticFramesCount += direction;

            PointCloud.Instance.StaticFramesCount = Mathf.Clamp(PointCloud.Instance.StaticFramesCount, 0, 200);
            GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value = PointCloud.Instance.StaticFramesCount;
        }
    }

    /// <summary>
    /// Truncates toward zero (3.9 becomes 3) with no clamp and no slider update, unlike the step
    /// overload.
    /// </summary>
    public void ChangeFrameDecay(float value, bool IsStatic)
    {
        if (IsStatic == false)
        {
                PointCloud.Instance.DynamicFramesCount = (int)value;
        }
        else
        {
                PointCloud.Instance.StaticFramesCount = (int)value;

        }
    }

    /// <summary>
    /// Puts the text on the system clipboard through IMGUI's TextEditor by focusing, selecting all
    /// and copying.
    /// </summary>
    void CopyText(string textToCopy)
    {
        TextEditor te = new TextEditor();
        te.text = textToCopy;
        te.text = textToCopy;
        te.OnFocus();
        te.SelectAll();
        te.Copy();
    }

    /// <summary>
    /// Selects points whose screen position falls in the drag rectangle. It records at most 5000
    /// CSV rows and, in highlight mode, brightens selected points and dims the rest.
    /// </summary>
    public void FindPointsInRect()
    {
        Vector3 a = MouseRViz.Instance.downMousePosition;
        Vector3 b = MouseRViz.Instance.upMousePosition;
        // Normalises the two corners into bounds, e.g. a=(100,300) and b=(40,120) give left 40,
        // right 100, down 120, up 300.
        float up = (a.y > b.y) ? a.y : b.y;
        float down = (a.y > b.y) ? b.y : a.y;
        float left = (a.x > b.x) ? b.x : a.x;
        float right = (a.x > b.x) ? a.x : b.x;

        string selectedText = "";

        int selected = 0;
        String axisX, axisY, axisZ, reflectance, intensity, channel, scanline, Index, extra_distance, extra_object;
        float MaxCount = 0;
        bool changeShowText = false;
        CSVRecorder.Clear();

        MaxCount = 5000;
        camDir = cam.transform.forward;
        // Same point-to-world rotation used by every selection method here; keeping it identical
        // keeps their results consistent with each other.
        Quaternion combinedRotation = localRotation * BeltarixRotation;
        for (int i = 0; i < PointsMeshInstances.Count; i++)
        { //topic idx

            if (PointsMeshInstances[i] != null)
            {
                for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                { //instance
                    if (PointsMeshInstances[i][j].active && PointsMeshInstances[i][j].gameObject.activeSelf)
                    {
                        for (int k = 0; k < PointsMeshInstances[i][j].pointsNum; k++)
                        {
                            // Points at exactly the origin are treated as empty and are neither
                            // selected nor recoloured.
                            if (PointsMeshInstances[i][j].points[k] == Vector3.zero)
                                continue;
                            v = combinedRotation * PointsMeshInstances[i][j].points[k];
                            camToPosDir = v - cam.transform.position;
                            // Points behind the camera are skipped because WorldToScreenPoint
                            // would still map them into the rectangle.
                            if (Vector3.Dot(camDir, camToPosDir) < 0)
                                continue;

                            screenPos = cam.WorldToScreenPoint(v);
                            // Once 5000 rows are recorded, further points inside the rectangle
                            // take the else branch and are dimmed like unselected ones.
                            if (screenPos.x >= left && screenPos.x <= right && screenPos.y >= down && screenPos.y <= up && selected < MaxCount)
                            {
                                axisX = selected.ToString();
                                axisY = v.x.ToString("F2");
                                axisZ = v.y.ToString("F2");

                                reflectance = v.z.ToString("F2");
                                intensity = PointsMeshInstances[i][j].reflectances[k].ToString();

                                // The extra array holds four values per point, so point k uses
                                // extra[4k] to extra[4k+3], e.g. k=10 needs extra_len of at least
                                // 44. Otherwise all four fields are written as "0".
                                if ((PointsMeshInstances[i][j].extra != null) && ((k * 4 + 3) < PointsMeshInstances[i][j].extra_len))
                                {
                                    channel = PointsMeshInstances[i][j].extra[k * 4].ToString();
                                    scanline = PointsMeshInstances[i][j].extra[k * 4 + 1].ToString();
                                    Index = PointsMeshInstances[i][j].extra[k * 4 + 2].ToString();
                                    extra_object = PointsMeshInstances[i][j].extra[k * 4 + 3].ToString();
                                }
                                else
                                {
                                    channel = "0";
                                    scanline = "0";
                                    Index = "0";
                                    extra_object = "0";
                                }
                                extra_distance = Vector3.Distance(Vector3.zero, v).ToString("F2");


                                // Row order as built: index, v.y, v.x, v.z (held in the variable
                                // named reflectance), reflectances[k], intensities[k], channel,
                                // scanline, Index, extra_object, distance from the origin, which
                                // matches the 11 columns SaveCSV writes.
                                CSVRecorder.Add(axisX + "," + axisZ + "," + axisY + "," + reflectance + "," + intensity
                                    + "," + PointsMeshInstances[i][j].intensities[k] + "," + channel + "," + scanline + "," + Index + "," + extra_object + "," + extra_distance);

                                selected++;
                                if (Global.Instance.HightlightMode)
                                    PointsMeshInstances[i][j].HighlightColors[k] = PointsMeshInstances[i][j].colors[k] * 1.25f;

                                // BoxSelectedDataFontAreaChanges is called once: here at the
                                // 1000th selection, or after the loops when fewer were selected,
                                // using changeShowText to tell which.
                                if (selected == 1000)
                                {
                                    Global.Instance.BoxSelectedDataFontAreaChanges(selectedText);
                                    changeShowText = true;
                                }
                            }
                            else
                            {
                                if (Global.Instance.HightlightMode)
                                    PointsMeshInstances[i][j].HighlightColors[k] = PointsMeshInstances[i][j].colors[k] * 0.25f;
                            }
                        }

                        // The modified HighlightColors only reach the mesh through this call, once
                        // per scanned instance.
                        if (Global.Instance.HightlightMode)
                            PointsMeshInstances[i][j].SetPoints_HighLight();
                    }
                }
            }
        }

        if (!changeShowText)
            Global.Instance.BoxSelectedDataFontAreaChanges(selectedText);
    }

    /// <summary>
    /// Coroutine version of the rectangle selection. Every point inside the rectangle goes to the
    /// CSV, up to 100000 also become padded table rows, and in highlight mode selection is marked
    /// through uv2 x values. It finishes by showing the first page of rows.
    /// </summary>
    public IEnumerator FindPointsInRect_Cor()
    {
        Vector3 a = MouseRViz.Instance.downMousePosition;
        Vector3 b = MouseRViz.Instance.upMousePosition;
        float up = (a.y > b.y) ? a.y : b.y;
        float down = (a.y > b.y) ? b.y : a.y;
        float left = (a.x > b.x) ? b.x : a.x;
        float right = (a.x > b.x) ? a.x : b.x;

        int selected = 0;
        float MaxCount = 0;
        CSVRecorder.Clear();

        // One WaitForSeconds object is reused for every pause of 0.1 seconds of scaled time.
        YieldInstruction wfs = new WaitForSeconds(0.1f);

        selectedDataList.Clear();
        Global.Instance.BoxSelectedDataNew("");
        MaxCount = 100000;
        camDir = cam.transform.forward;
        Quaternion combinedRotation = localRotation * BeltarixRotation;
        for (int i = 0; i < PointsMeshInstances.Count; i++)
        { //topic idx

            if (PointsMeshInstances[i] != null)
            {
                for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                { //instance
                    if (PointsMeshInstances[i][j].active && PointsMeshInstances[i][j].gameObject.activeSelf)
                    {
                        for (int k = 0; k < PointsMeshInstances[i][j].pointsNum; k++)
                        {
                            if (PointsMeshInstances[i][j].points[k] == Vector3.zero)
                                continue;
                            v = combinedRotation * PointsMeshInstances[i][j].points[k];
                            camToPosDir = v - cam.transform.position;
                            if (Vector3.Dot(camDir, camToPosDir) < 0)
                                continue;

                            screenPos = cam.WorldToScreenPoint(v);
                            if (screenPos.x >= left && screenPos.x <= right && screenPos.y >= down && screenPos.y <= up)
                            {
                                String axisX = selected.ToString();
                                String axisY = v.x.ToString("F2");
                                String axisZ = v.y.ToString("F2");

                                String reflectance = v.z.ToString("F2");
                                string intensity = PointsMeshInstances[i][j].reflectances[k].ToString();
                                // Requires each scanned instance to carry a PA holding entries
                                // under both "intensity" and "facet"; instances handed out through
                                // GetFreeFrameInstanceByConut receive it from the caller.
                                string btm = PointsMeshInstances[i][j].PA.intAttributeDic["intensity"][k].ToString();
                                String setBtmNumber = PointsMeshInstances[i][j].PA.byteAttributeDic["facet"][k].ToString();

                                String channel, scanline, Index, extra_distance, extra_object;
                                if ((PointsMeshInstances[i][j].extra != null) && ((k * 4 + 3) < PointsMeshInstances[i][j].extra_len))
                                {
                                    channel = PointsMeshInstances[i][j].extra[k * 4].ToString();
                                    scanline = PointsMeshInstances[i][j].extra[k * 4 + 1].ToString();
                                    Index = PointsMeshInstances[i][j].extra[k * 4 + 2].ToString();
                                    extra_object = PointsMeshInstances[i][j].extra[k * 4 + 3].ToString();
                                }
                                else
                                {
                                    channel = "0";
                                    scanline = "0";
                                    Index = "0";
                                    extra_object = "0";
                                }

                                extra_distance = Vector3.Distance(Vector3.zero, v).ToString("F2");
                                if (selected < MaxCount)
                                {
                                    if (Global.Instance.HightlightMode)
                                        PointsMeshInstances[i][j].uv2s[k].x = -0.25f;
                                    // Column widths are 6, 8, 8, 8, 6, 6, 4, 4, 4, 4, 4 and 7. The
                                    // facet value appears here but not in the CSV row below.
                                    selectedDataList.Add(axisX.PadRight(6) + axisZ.PadRight(8) + axisY.PadRight(8) + reflectance.PadRight(8)
                                        + intensity.PadRight(6) + btm.PadRight(6) + setBtmNumber.PadRight(4) + channel.PadRight(4) + scanline.PadRight(4)
                                        + Index.PadRight(4) + extra_object.PadRight(4) + extra_distance.PadRight(7) + "\n");
                                }

                                CSVRecorder.Add(axisX + "," + axisZ + "," + axisY + "," + reflectance + "," + intensity
                                    + "," + btm + "," + channel + "," + scanline + "," + Index + "," + extra_object + "," + extra_distance);
                                selected++;
                            }
                            else
                            {
                                if (Global.Instance.HightlightMode)
                                    PointsMeshInstances[i][j].uv2s[k].x = 0.5f;
                            }

                            // Points skipped by continue bypass this check, so a pause happens
                            // only when point 0, 50000, 100000 and so on was itself processed.
                            if (k % 50000 == 0)
                            {
                                yield return wfs;
                                Debug.Log("wait a moment");
                            }
                        }

                        if (Global.Instance.HightlightMode)
                        {
                            // Flags the uv2 buffer for upload before SetPoints rebuilds the mesh
                            // with the same point count.
                            PointsMeshInstances[i][j].UpdateUV2 = true;
                            PointsMeshInstances[i][j].SetPoints(PointsMeshInstances[i][j].pointsNum);
                        }
                    }
                }
            }
        }

        // Paging controls appear only when there are more rows than one page.
        if (selectedDataList.Count <= MaxShowLine)
        {
            PSSlider.gameObject.SetActive(false);
            NextPage.gameObject.SetActive(false);
            LastPage.gameObject.SetActive(false);
        }
        else
        {
            PSSlider.gameObject.SetActive(true);
            NextPage.gameObject.SetActive(true);
            LastPage.gameObject.SetActive(true);
        }
        PSSlider.mainSlider.value = 0;

        startLine = 0;
        // The window is inclusive, so with 40 rows the first page shows indices 0 through 16. With
        // no rows endLine would be -1, which is why the empty case is handled separately below.
        endLine = (selectedDataList.Count <= MaxShowLine) ? selectedDataList.Count - 1 : MaxShowLine;

        if (selectedDataList.Count == 0)
        {
            Global.Instance.BoxSelectedDataNew("");
        }
        else
        {
            StringBuilder sb2 = new StringBuilder();
            for (int i = startLine; i <= endLine; i++)
            {
                sb2.Append(selectedDataList[i]);
            }

            Global.Instance.BoxSelectedDataNew(sb2.ToString());
        }
        // The handle stays set for the whole scan, across every yield.
        // A frame's wait lets StartCoroutine store it first even when the scan reached no yield.
        yield return null;
        MouseRViz.Instance.FindPoints = null;
    }

    /// <summary>
    /// Maps the slider to a start row, e.g. 56 rows at 0.5 gives 0.5 × 40 = 20, so rows 20 to 36.
    /// At 1.0 the start is 40 and the end 56 clamps to 55.
    /// </summary>
    public void UI_DragSlider()
    {
        int start = (int)(PSSlider.mainSlider.value * (selectedDataList.Count - MaxShowLine));

        startLine = start;

        // Both branches reach the same window; the start < 2 branch only assigns endLine after
        // checking the overflow.
        if (start < 2)
        {
            startLine = start;
            if (start + MaxShowLine > selectedDataList.Count) //当起点+MaxShowLine 大于总行数时，终点 = 最大行数 
            {
                startLine = selectedDataList.Count - MaxShowLine;
                endLine = selectedDataList.Count - 1;
            }
            else
            {
                endLine = start + MaxShowLine;
            }


        }
        else
        {
            endLine = start + MaxShowLine;
            if (start + MaxShowLine > selectedDataList.Count) //当起点+MaxShowLine 大于总行数时，终点 = 最大行数 
            {
                startLine = selectedDataList.Count - MaxShowLine;
                endLine = selectedDataList.Count - 1;
            }
        }

        StringBuilder sb = new StringBuilder();
        // Mathf.Clamp tests the minimum first, so with fewer rows than MaxShowLine the negative
        // upper bound is ignored and startLine becomes 0.
        startLine = Mathf.Clamp(startLine, 0, selectedDataList.Count - MaxShowLine);
        endLine = Mathf.Clamp(endLine, 0, selectedDataList.Count - 1);


        for (int i = startLine; i <= endLine; i++)
        {
            sb.Append(selectedDataList[i]);
        }

        Global.Instance.BoxSelectedDataNew(sb.ToString());
    }

    /// <summary>
    /// Moves the window by one page, e.g. 40 rows, start 16 and Next give 32, clamped to 24, with
    /// endLine 40 clamped to 39.
    /// </summary>
    public void UI_LastNextPage(bool Next)
    {
        startLine += (Next) ? MaxShowLine : -MaxShowLine;
        startLine = Mathf.Clamp(startLine, 0, selectedDataList.Count - MaxShowLine);
        endLine = startLine + MaxShowLine;
        endLine = Mathf.Clamp(endLine, 0, selectedDataList.Count - 1);

        StringBuilder sb2 = new StringBuilder();
        for (int i = startLine; i <= endLine; i++)
        {
            sb2.Append(selectedDataList[i]);
        }

        Global.Instance.BoxSelectedDataNew(sb2.ToString());
    }

    /// <summary>
    /// Despite its name, returns the in-rectangle point nearest to the given camera, or
    /// Vector3.zero if none is found. Each time the best point changes, its position, intensities
    /// value and frame index are written to SinglePointInformations.
    /// </summary>
    public Vector3 GetFirstPointsInRect(Camera cam, Vector3 a, Vector3 b)
    {
        float up = (a.y > b.y) ? a.y : b.y;
        float down = (a.y > b.y) ? b.y : a.y;
        float left = (a.x > b.x) ? b.x : a.x;
        float right = (a.x > b.x) ? a.x : b.x;
        // Mesh-local points to world positions, as FindPointsInRect_Cor turns them.
        Quaternion specialRotation = localRotation * Quaternion.Euler(0, 0, 90);

        Vector3 first = Vector3.zero;
        Vector3 cam_Pos = Vector3.zero;
        Vector3 ConsideredPoint = Vector3.zero;
        Vector3 closestPoint = Vector3.zero;

        cam_Pos = cam.transform.position;
        camDir = cam.transform.forward;
        for (int i = 0; i < PointsMeshInstances.Count; i++)
        { //topic idx

            if (PointsMeshInstances[i] != null)
            {
                for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                { //instance idx
                    if (PointsMeshInstances[i][j].active && PointsMeshInstances[i][j].gameObject.activeSelf)
                    {
                        // Unlike the other rectangle scans, points at the origin are not skipped
                        // here.
                        for (int k = 0; k < PointsMeshInstances[i][j].pointsNum; k++)
                        {
                            first = specialRotation * PointsMeshInstances[i][j].points[k];
                            camToPosDir = first - cam.transform.position;
                            if (Vector3.Dot(camDir, camToPosDir) < 0)
                                continue;
                            Vector3 screenPos = cam.WorldToScreenPoint(first);
                            if (screenPos.x >= left && screenPos.x <= right && screenPos.y >= down && screenPos.y <= up)
                            {
                                ConsideredPoint = first;
                                // Vector3.zero marks "nothing found yet", so the first
                                // in-rectangle point is taken without a distance test.
                                if (closestPoint == Vector3.zero)
                                {
                                    closestPoint = ConsideredPoint;
                                    SinglePointInformations.SPI_Position = closestPoint;
                                    SinglePointInformations.SPI_Reflectance = PointsMeshInstances[i][j].intensities[k];
                                    SinglePointInformations.SPI_FrameIndex = PointsMeshInstances[i][j].FrameIndex;
                                }
                                else
                                {
                                    if (Vector3.Distance(cam_Pos, ConsideredPoint) < Vector3.Distance(cam_Pos, closestPoint))
                                    {
                                        closestPoint = ConsideredPoint;
                                        SinglePointInformations.SPI_Position = closestPoint;
                                        SinglePointInformations.SPI_Reflectance = PointsMeshInstances[i][j].intensities[k];
                                        SinglePointInformations.SPI_FrameIndex = PointsMeshInstances[i][j].FrameIndex;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return closestPoint;
    }

    /// <summary>
    /// Collects up to 5000 in-rectangle points into FitPlane's RANSAC and OLS lists and starts
    /// plane fitting when at least three were found. On the performance page it also gathers
    /// intensity statistics, scan line and index values.
    /// </summary>
    public IEnumerator FindPointsInRectToRANSAC(Camera cam, Vector3 a, Vector3 b)
    {
        float up = (a.y > b.y) ? a.y : b.y;
        float down = (a.y > b.y) ? b.y : a.y;
        float left = (a.x > b.x) ? b.x : a.x;
        float right = (a.x > b.x) ? a.x : b.x;
        Quaternion specialRotation = localRotation * Quaternion.Euler(0, 0, 90);


        int selected = 0;

        Vector3 second = Vector3.zero;

        var tpms = FitPlane.Instance.Vector3List_RANSAC;
        var tmpols = FitPlane.Instance.Vector3List_OLS;

        tpms.Clear();
        tmpols.Clear();
        PointCloudPerformance.Instance.ARVec3List.Clear();
        PointCloudPerformance.Instance.ARScanLineList.Clear();
        PointCloudPerformance.Instance.ARScanIndexList.Clear();

        // The corners become world points 10 units in front of the camera, and these converted
        // values are what CarculatePPD2 receives.
        a = new Vector3(a.x, a.y, 10.0f);
        a = cam.ScreenToWorldPoint(a);
        b = new Vector3(b.x, b.y, 10.0f);
        b = cam.ScreenToWorldPoint(b);

        t1 = a;
        t2 = b;

        int MaxCount = 5000;
        List<float> IntensityList = new List<float>();
        float SumIntensity = 0f;
        float StdevIntensity = 0f;

        camDir = cam.transform.forward;
        if (PointCloudPerformance.Instance.IsPerformancePage)
        {
            for (int i = 0; i < PointsMeshInstances.Count; i++)
            { //topic idx

                if (PointsMeshInstances[i] != null)
                {
                    for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                    { //instance idx
                        if (PointsMeshInstances[i][j].active && PointsMeshInstances[i][j].gameObject.activeSelf)
                        {
                            for (int k = 0; k < PointsMeshInstances[i][j].pointsNum; k++)
                            {
                                second = specialRotation * PointsMeshInstances[i][j].points[k];
                                camToPosDir = second - cam.transform.position;
                                if (Vector3.Dot(camDir, camToPosDir) < 0)
                                    continue;
                                Vector3 screenPos = cam.WorldToScreenPoint(second);
                                if (screenPos.x >= left && screenPos.x <= right && screenPos.y >= down && screenPos.y <= up && selected < MaxCount)
                                {
                                    IntensityList.Add(PointsMeshInstances[i][j].Finalintensities[k]);
                                    SumIntensity += PointsMeshInstances[i][j].Finalintensities[k];

                                    tpms.Add(second);
                                    tmpols.Add(second);

                                    PointCloudPerformance.Instance.ARVec3List.Add(second);
                                    // Reads extra[4k+1] and extra[4k+2] without the length check
                                    // the other scans use, so on this page each instance's extra
                                    // array must cover all its points.
                                    PointCloudPerformance.Instance.ARScanLineList.Add(PointsMeshInstances[i][j].extra[k * 4 + 1]);
                                    PointCloudPerformance.Instance.ARScanIndexList.Add(PointsMeshInstances[i][j].extra[k * 4 + 2]);

                                    selected++;
                                }
                            }
                        }
                    }
                }
            }

            // Mean then population standard deviation (dividing by the count), e.g. 2, 4 and 6
            // give mean 4 and sqrt(8/3) ≈ 1.63. With no points both divide by zero, but the
            // results are only used when at least three points were collected.
            SumIntensity = SumIntensity / selected;
            for (int s = 0; s < selected; s++)
            {
                StdevIntensity += Mathf.Pow(IntensityList[s] - SumIntensity, 2f);
            }
            StdevIntensity = StdevIntensity / selected;
            StdevIntensity = Mathf.Sqrt(StdevIntensity);

            if (selected >= 3)
            {
                float DistanceBetweenPoints = PointCloudPerformance.Instance.CarculatePPD2(a, b, selected);
                FitPlane.Instance.FitPlaneForPerformance(0.1f, 0.5f, 500, DistanceBetweenPoints, SumIntensity, StdevIntensity);
                PointCloudPerformance.Instance.CalculateAngleResolution();
            }
        }
        else
        {
            for (int i = 0; i < PointsMeshInstances.Count; i++)
            { //topic idx

                if (PointsMeshInstances[i] != null)
                {
                    for (int j = 0; j < PointsMeshInstances[i].Count; j++)
                    { //instance idx
                        if (PointsMeshInstances[i][j].active && PointsMeshInstances[i][j].gameObject.activeSelf)
                        {
                            for (int k = 0; k < PointsMeshInstances[i][j].pointsNum; k++)
                            {
                                second = specialRotation * PointsMeshInstances[i][j].points[k];
                                camToPosDir = second - cam.transform.position;
                                if (Vector3.Dot(camDir, camToPosDir) < 0)
                                    continue;
                                Vector3 screenPos = cam.WorldToScreenPoint(second);
                                if (screenPos.x >= left && screenPos.x <= right && screenPos.y >= down && screenPos.y <= up && selected < MaxCount)
                                {
                                    tpms.Add(second);
                                    tmpols.Add(second);
                                    selected++;
                                }
                            }
                        }
                    }
                }
            }


            if (selected >= 3)
            {
                FitPlane.Instance.FitPlaneWithMultiAlgorithm(0.1f, 0.5f, 500);
                FitPlane.Instance.FitPlaneWithOLS();
            }
        }
        // The whole scan and fit run before this single yield, so all work is done in the
        // coroutine's first step.
        yield return 0;
    }

    public SinglePointInformation SinglePointInformations = new SinglePointInformation();
    /// <summary>
    /// Holds the point chosen by the most recent GetFirstPointsInRect call.
    /// </summary>
    public class SinglePointInformation
    {
        public Vector3 SPI_Position;
        public float SPI_Reflectance;
        public float SPI_FrameIndex;
    }

    /// <summary>
    /// Rows of the latest rectangle selection; each selection clears it at the start and SaveCSV
    /// clears it after writing.
    /// </summary>
    List<string> CSVRecorder = new List<string>();
    string CSVFilePath;
    /// <summary>
    /// Writes the recorded rows under StreamingAssets with a name stamped to the second. It returns
    /// early when there are no rows, and a second save without a new selection finds the list
    /// empty.
    /// </summary>
    public void SaveCSV()
    {
        string dateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
        string filename = "SelectedData" + dateTime + ".csv";
        CSVFilePath = Path.Combine(Application.streamingAssetsPath, filename);

        if (CSVRecorder.Count == 0)
        {
            return;
        }

        // FileMode.Create replaces a file of the same name; the header is written first, then one
        // line per recorded row.
        using (FileStream fs = new FileStream(CSVFilePath, FileMode.Create, FileAccess.ReadWrite))
        {
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine("Number,X,Y,Z,Reflectance,Intensity,Channel,Scanline,Index,ROI,Distance");
            for (int i = 0; i < CSVRecorder.Count; i++)
            {
                sw.WriteLine(CSVRecorder[i]);
            }
            sw.Close();
        }
        CSVRecorder.Clear();
    }
}
