/*
 * Holds one point-cloud frame in large per-point arrays and pushes them into a Unity Mesh drawn as
 * points, split into submeshes of at most 65535 points each. Start must run first, because it
 * allocates every array at SysConfig.Instance.MAXPOINTS length. Callers then fill points, colors
 * and the UV arrays and call SetPoints with the valid count. On first use SetPoints builds the
 * GameObject through CreateGameObject, then uploads the data. SetPoints_HighLight re-uploads the
 * same points with HighlightColors, and ReplaceElement_UV2 swaps only the second UV channel;
 * SetPoints also hands the raw arrays to BlindZoneAnalysis and DilateQuantification while they
 * capture.
 */
using System.IO;
using UnityEngine;
using Draverix;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class PointsMeshInstance
{
    public GameObject gameObject;
    /// <summary>
    /// Sized to MAXPOINTS by Start; only the first pointsNum entries belong to the current frame,
    /// and the rest are uploaded but never indexed.
    /// </summary>
    public Vector3[] points;
    public List<Vector3> FilterPoints;
    /// <summary>
    /// Valid point count set by SetPoints and reused by SetPoints_HighLight and SavePMIAsCSV.
    /// </summary>
    public int pointsNum;
    public int LastpointsNum;
    public Vector2[] uvs;
    public Vector2[] uv2s;
    public Vector2[] DefaultUV2s;
    public Vector2[] uv3s;
    public int[] intensities;
    public int[] reflectances;
    public float[] Finalintensities;
    public float FrameIndex;
    public int[] extra;
    public int extra_len;
    public float creationTime;
    public bool active;
    public int type;

    public Color[] colors;
    public Color[] HighlightColors;
    [HideInInspector]
    public MeshFilter _filter;

    [HideInInspector]
    public Mesh _mesh;

    int subMeshIdx = 0;
    int subMeshPoints = 0;
    int baseVertex = 0;
    int remainingPoints;

    /// <summary>
    /// Set by CreateGameObject; SetPoints replaces its materials when the submesh count changes.
    /// </summary>
    MeshRenderer renderer;
    Material[] mat;

    /// <summary>
    /// Cap per submesh, which keeps every index inside a submesh between 0 and 65534 while
    /// baseVertex shifts it onto the right vertices.
    /// </summary>
    int maxSubmeshPoints = 65535;
    public bool isStaticPointMeshInstance = false;
    public int DecayCounter = -1;
    int MAX_POINTS = 655350;


    /// <summary>
    /// Submesh count the renderer's materials were last built for; a new mesh starts with one.
    /// </summary>
    int SubMeshCountRecord = 1;

    public int MultiLiDAR = -1; //determine the parent to instantialize this PointsMesh

    /// <summary>
    /// One-shot flag: SetPoints uploads uv2s only when it is set, then clears it.
    /// </summary>
    public bool UpdateUV2 = false;
    public PointAttributes PA;

    public PointsMeshInstance(int type_in)
    {
        type = type_in;
    }
    int[] submeshIndices;
    int[] indices;
    /// <summary>
    /// Earliest Time.time at which SetPoints may rebuild the materials array again.
    /// </summary>
    float NextUpdateLimitTime;
    public void Start()
    {
        points = new Vector3[SysConfig.Instance.MAXPOINTS];
        colors = new Color[SysConfig.Instance.MAXPOINTS];
        HighlightColors = new Color[SysConfig.Instance.MAXPOINTS];
        uvs = new Vector2[SysConfig.Instance.MAXPOINTS];
        uv2s = new Vector2[SysConfig.Instance.MAXPOINTS];
        DefaultUV2s = new Vector2[SysConfig.Instance.MAXPOINTS];
        uv3s = new Vector2[SysConfig.Instance.MAXPOINTS];
        intensities = new int[SysConfig.Instance.MAXPOINTS];
        reflectances = new int[SysConfig.Instance.MAXPOINTS];
        Finalintensities = new float[SysConfig.Instance.MAXPOINTS];

        extra = new int[SysConfig.Instance.MAXPOINTS*4];

        for (int i = 0; i < SysConfig.Instance.MAXPOINTS; i++)
        {
            DefaultUV2s[i] = Vector2.zero;
        }

    }
    int LowCount = 0;
    public Coroutine SetPointsCoroutine;
    public void SetPoints(int maxPoints)
    {
        
        #region fusion lidar
        if (gameObject == null)
        {
            // CreateGameObject also sets _filter, _mesh and renderer, which the rest of this
            // method relies on.
            gameObject = CreateGameObject("PointCloudMesh");
            gameObject.layer = 9;


            // The first instance to create its object is registered as the camera view's mesh
            // object; later ones leave it unchanged.
            if (CamViewConfig.Instance.MeshObj == null)
            {
                CamViewConfig.Instance.MeshObj = gameObject;
            }
        }
        #endregion

        creationTime = Time.time;
        _mesh.Clear();
        // The whole MAXPOINTS-long array is uploaded each frame; the submesh indices below decide
        // how many vertices are drawn.
        _mesh.vertices = points;
        // Vertex colors are sent only in shader mode 2; otherwise none are set here.
        if (Global.Instance.CurrentShaderMode == 2)
        {
            _mesh.colors = colors;
        }

        _mesh.uv = uvs;

        if (UpdateUV2)
        {
            _mesh.uv2 = uv2s;
            UpdateUV2 = false;
        }
        

        if (Global.Instance.ActiveNROIScale)
        {
            _mesh.uv3 = uv3s;
        }

        pointsNum = maxPoints;

        remainingPoints = maxPoints;
        // Ceiling division: 150000 points give 150000/65535 = 2 plus 1 for the remainder 18930, so
        // 3 submeshes; 0 points give 0 and the loop below never runs.
        _mesh.subMeshCount = remainingPoints / maxSubmeshPoints + (remainingPoints % maxSubmeshPoints > 0 ? 1 : 0);

        if (SubMeshCountRecord != _mesh.subMeshCount)
        {
            // Material rebuilds happen at most once a second; a change inside that second leaves
            // SubMeshCountRecord stale, so a later call retries it.
            if (Time.time > NextUpdateLimitTime)
            {
                mat = new Material[_mesh.subMeshCount];

                for (int i = 0; i < _mesh.subMeshCount; i++)
                {
                    mat[i] = MeshesManager.Instance.pointsMaterial[type];
                }

                renderer.materials = mat;
                SubMeshCountRecord = _mesh.subMeshCount;
                NextUpdateLimitTime = Time.time + 1f;
                Debug.Log("Reset SubMesh materials to " + SubMeshCountRecord.ToString());
            }
        }
        

        subMeshIdx = 0;
        baseVertex = 0;
        // With 150000 points the passes cover 65535, 65535 and 18930 points at base vertices 0,
        // 65535 and 131070.
        while (remainingPoints > 0)
        {
            subMeshPoints = Mathf.Min(remainingPoints, maxSubmeshPoints);

            submeshIndices = _mesh.GetIndices(subMeshIdx);
            // Index buffers are rebuilt only when the stored length differs, since a full submesh
            // always holds the same 0..65534 list.
            if (submeshIndices == null || submeshIndices.Length != subMeshPoints)
            {
                
                indices = new int[subMeshPoints];
                for (int i = 0; i < subMeshPoints; i++)
                {
                    indices[i] = i;
                }

                _mesh.SetIndices(indices, MeshTopology.Points, subMeshIdx, false, baseVertex);
            }


            baseVertex += subMeshPoints;
            remainingPoints -= subMeshPoints;
            subMeshIdx++;
        }
        // Passing false keeps the CPU-side copy, so later calls can still read indices and
        // overwrite vertices.
        _mesh.UploadMeshData(false); //Works fine without recalculate Bounds
        
        // The arrays are passed as they are, with maxPoints telling the receivers the valid
        // length.
        if (BlindZoneAnalysis.Instance.CurrentProgress == BlindZoneAnalysis._CurrentProgress.StorePoints)
        {
          
            BlindZoneAnalysis.Instance.Progress_StorePoints(points, intensities, reflectances, extra, maxPoints);
        }

        if (BlindZoneAnalysis.Instance.ShowPreview && BlindZoneAnalysis.Instance.CapturePreview)
        {
            BlindZoneAnalysis.Instance.PreviewPointsFilter(points, extra, maxPoints);
        }

        // One-shot capture: the flag is cleared after a single stored frame.
        if (DilateQuantification.Instance.Captrue1Frame)
        {
            Debug.Log("Start store points");
            DilateQuantification.Instance.StorePoints(points, colors, extra, maxPoints);
            DilateQuantification.Instance.Captrue1Frame = false;
        }

        DilateQuantification.Instance.CurrentPMI = this;
    }
    public float PCDelayTimer =0;
    IEnumerator PCDelay()
    {
        yield return new WaitForSeconds(PCDelayTimer);
    }



    public void SetPoints_HighLight()
    {
        if (gameObject == null)
        {
            gameObject = CreateGameObject("PointCloudMesh");
            gameObject.layer = 9;
        }
        creationTime = Time.time;

        // Unlike SetPoints, this fetches the filter and mesh itself when they are unset.
        if (_filter == null)
        {
            _filter = gameObject.GetComponent<MeshFilter>();
        }

        if (_mesh == null)
        {
            _mesh = _filter.mesh;
        }

        _mesh.Clear();
        _mesh.vertices = points;

        if (Global.Instance.ColorMode > 1 || Global.Instance.RenderMode > 2)
        {
            _mesh.colors = HighlightColors;
        }
        _mesh.uv = uvs;
        _mesh.uv2 = uv2s;

        // Draws the count kept from the last SetPoints, not a new one.
        int numParticles = pointsNum;
        _mesh.subMeshCount = numParticles / maxSubmeshPoints + (numParticles % maxSubmeshPoints > 0 ? 1 : 0);

        int subMeshIdx = 0;
        int baseVertex = 0;
        while (numParticles > 0)
        {
            int subMeshPoints = maxSubmeshPoints;
            if (numParticles < maxSubmeshPoints)
            {
                // Only reached when fewer than maxSubmeshPoints remain, so this equals
                // numParticles.
                subMeshPoints = numParticles % maxSubmeshPoints;
            }
            int[] submeshIndices = _mesh.GetIndices(subMeshIdx);
            if (submeshIndices == null || submeshIndices.Length != subMeshPoints)
            {
                int[] indices = new int[subMeshPoints];
                for (int i = 0; i < subMeshPoints; i++)
                {
                    indices[i] = i;
                }

                _mesh.SetIndices(indices, MeshTopology.Points, subMeshIdx, false, baseVertex);
            }
            baseVertex += subMeshPoints;
            numParticles -= subMeshPoints;
            subMeshIdx++;
        }

        _mesh.UploadMeshData(false); //Works fine without recalculate Bounds
    }
    public void ReplaceElement_UV2()
    {
        // Needs _mesh from an earlier SetPoints or CreateGameObject; only the uv2 channel is
        // replaced and re-uploaded.
        _mesh.uv2 = uv2s;
        _mesh.UploadMeshData(false);
    }

    public GameObject CreateGameObject(string name)
    {
        GameObject go = new GameObject(name);
        Mesh mesh = new Mesh();
        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.mesh = mesh;
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = false;
        this.renderer = renderer;
        // A new Mesh has one submesh, so this starts with a single material slot that SetPoints
        // widens later.
        Material[] mats = new Material[mesh.subMeshCount];
        mats[0] = MeshesManager.Instance.pointsMaterial[type];
        renderer.materials = mats;

        if (MultiLiDAR != -1)
        {
            // MultiLiDAR picks which FusionLiDAR child holds this cloud; -1 falls back to the
            // first child.
            go.transform.parent = PointCloud.Instance.FusionLiDAR.GetChild(MultiLiDAR);
        }
        else
        {
            go.transform.parent = PointCloud.Instance.FusionLiDAR.GetChild(0);
        }
        go.transform.localPosition = Vector3.zero;

        go.transform.localEulerAngles = new Vector3(0f, 0f, 90f);

        // Bounds are set once here and never recomputed; MarkDynamic tells Unity the buffers
        // change often.
        mesh.bounds = new Bounds(new Vector3(0f, 0f, 250f), new Vector3(500f, 500f, 500f));
        mesh.MarkDynamic();

        _filter = filter;
        _mesh = mesh;

        return go;
    }

    public void SavePMIAsCSV()

    {
        string extPath = Application.streamingAssetsPath + "/PMIData.csv";

        // An empty frame writes nothing and creates no file.
        if (pointsNum <= 0)
        {
            return;
        }

        int i = 0;

        // FileMode.Create overwrites the previous export.
        using (FileStream fs = new FileStream(extPath, FileMode.Create, FileAccess.Write))
        {
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine("Current Frame Points Limit: " + SysConfig.Instance.MAXPOINTS);
            sw.WriteLine("Current Frame Points Count: " + pointsNum);
            for (int j = 0; j < pointsNum; j++)
            {
                // Rows read index,x,y,z with three decimals, e.g. 0,1.234,-0.500,2.000.
                sw.WriteLine(i + "," + points[j].x.ToString("F3") + "," + points[j].y.ToString("F3") + "," + points[j].z.ToString("F3"));
                i++;
            }
            sw.Close();
        }
        Crosstales.FB.FileBrowser.ShowFile(extPath);
    }
}
