using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The bounding boxes of the 3D view, pooled per topic as CachedManager does. A box is a unit
/// solid (MeshRenderer, coloured through "_Color"/"_AlphaScale") with its wireframe as child 0
/// ("_Color"/"_EmissionColor"); ws_script and LocalDataPlayer place, scale, turn and colour it.
/// Box types 7 and 9 are cylinders (the callers scale them by radius and height) and carry a
/// WarningMark in their TopicType; every other type is a box. Global shows or hides `root`.
/// </summary>
public class BoundingBoxesManager : CachedManager
{
    public static BoundingBoxesManager Instance { get; private set; }

    // One shared solid and wireframe mesh per shape.
    private readonly Dictionary<int, Mesh> solids = new Dictionary<int, Mesh>();
    private readonly Dictionary<int, Mesh> wireframes = new Dictionary<int, Mesh>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Global toggles root before any box exists.
        Root();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// A box for a frame of this type holding a box of boxType. The frame type does not change the
    /// shape; boxes are pooled by boxType. (GetTypeMesh(int) alone, for frames that give no box
    /// type, pools under the frame type and gives a plain box.)
    /// </summary>
    public GameObject GetTypeMesh(int type, int boxType)
    {
        return GetTypeMesh(boxType);
    }

    public GameObject GetTypeMesh(MeshType type, int boxType)
    {
        return GetTypeMesh((int)type, boxType);
    }

    // Boxes of local playback (MeshType) are filed apart from the live topics, which count from 0.
    private static int TopicOf(MeshType type)
    {
        return -1 - (int)type;
    }

    public void AddTopicMesh(MeshType type, GameObject go)
    {
        AddTopicMesh(TopicOf(type), go);
    }

    public void ClearTopic(MeshType type)
    {
        ClearTopic(TopicOf(type));
    }

    protected override GameObject CreateMesh(int type)
    {
        bool cylinder = type == 7 || type == 9;
        int sides = cylinder ? 16 : 4;

        GameObject box = new GameObject("BBox");
        box.transform.SetParent(Root(), false);
        box.AddComponent<MeshFilter>().sharedMesh = Shape(sides, false);
        box.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));

        GameObject frame = new GameObject("Wireframe");
        frame.transform.SetParent(box.transform, false);
        frame.AddComponent<MeshFilter>().sharedMesh = Shape(sides, true);
        frame.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));

        TopicType tt = box.AddComponent<TopicType>();
        tt.UseBox = true;
        if (cylinder)
        {
            // A "!" above the cylinder; ws_script places it for type 7 and hides it for type 9.
            GameObject mark = new GameObject("WarningMark");
            mark.transform.SetParent(box.transform, false);
            TextMeshPro t = mark.AddComponent<TextMeshPro>();
            t.text = "!";
            t.color = Color.yellow;
            mark.AddComponent<TextCameraAlignment>();
            tt.WarningMark = mark;
        }
        return box;
    }

    /// <summary>
    /// A prism along y from -0.5 to 0.5 with `sides` corners on each cap: 4 gives the unit cube
    /// (corners at ±0.5: 8 vertices, 12 triangles, 12 edges), 16 a cylinder of radius 1. The
    /// solid's triangles face outwards; the wireframe has both cap outlines and 4 upright edges.
    /// </summary>
    private Mesh Shape(int sides, bool wire)
    {
        Dictionary<int, Mesh> meshes = wire ? wireframes : solids;
        if (meshes.TryGetValue(sides, out Mesh cached)) return cached;

        float radius = sides == 4 ? Mathf.Sqrt(0.5f) : 1f;
        float start = sides == 4 ? 45f : 0f;
        // Vertices 0..sides-1 are the top cap, sides..2*sides-1 the bottom cap.
        Vector3[] v = new Vector3[sides * 2];
        for (int i = 0; i < sides; i++)
        {
            float a = (start + 360f * i / sides) * Mathf.Deg2Rad;
            float x = Mathf.Cos(a) * radius, z = Mathf.Sin(a) * radius;
            v[i] = new Vector3(x, 0.5f, z);
            v[sides + i] = new Vector3(x, -0.5f, z);
        }

        List<int> idx = new List<int>();
        for (int i = 0; i < sides; i++)
        {
            int n = (i + 1) % sides;
            if (wire)
            {
                idx.Add(i); idx.Add(n);
                idx.Add(sides + i); idx.Add(sides + n);
                if (i % (sides / 4) == 0)
                {
                    idx.Add(i); idx.Add(sides + i);
                }
            }
            else
            {
                // Side quad as two triangles.
                idx.Add(sides + i); idx.Add(i); idx.Add(n);
                idx.Add(sides + i); idx.Add(n); idx.Add(sides + n);
                // Cap fans from corner 0.
                if (i >= 1 && i <= sides - 2)
                {
                    idx.Add(0); idx.Add(n); idx.Add(i);
                    idx.Add(sides); idx.Add(sides + i); idx.Add(sides + n);
                }
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = (sides == 4 ? "Box" : "Cylinder") + (wire ? "Wireframe" : "");
        mesh.vertices = v;
        mesh.SetIndices(idx.ToArray(), wire ? MeshTopology.Lines : MeshTopology.Triangles, 0);
        meshes[sides] = mesh;
        return mesh;
    }
}
