using UnityEngine;

/// <summary>
/// The cars of visual enhancement: for each box of a bbox frame, ws_script hands SpawnCar the
/// box's points (taken from the frame's mesh) and gets back a car object under carGrandParent.
/// Child 0 holds the points, child 1 the model drawn through them (lines or a surface); which one
/// shows follows VisualEnhancement.BBOXRenderMode (0 points, 1 lines, 2 planes). PointCloud shows
/// carGrandParent while enhancement is on.
/// </summary>
public class InitializeCarsMesh : MonoBehaviour
{
    public static InitializeCarsMesh Instance { get; private set; }

    /// <summary>Parent of every car.</summary>
    public Transform carGrandParent;

    /// <summary>Set with the line and plane modes: SetMeshModel then rebuilds each car's model.</summary>
    public bool IsChangePointMode;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        if (carGrandParent == null)
        {
            carGrandParent = new GameObject("Cars").transform;
            carGrandParent.SetParent(transform, false);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>Applies the current render mode to every car.</summary>
    public void SetMeshModel()
    {
        for (int i = 0; i < carGrandParent.childCount; i++)
        {
            ApplyMode(carGrandParent.GetChild(i), IsChangePointMode);
        }
        IsChangePointMode = false;
    }

    /// <summary>
    /// A car for one box: an unused car (one ws_script hid) is reused, else a new one is made. The
    /// points are mesh coordinates of the frame (as PointsMeshInstance holds them); the children
    /// turn them as the point cloud mesh does. Points farther from the box centre than
    /// msg.limitDistance (half the box's longest side plus 1) are left out; the model takes the
    /// box's colour. The car is returned at bboxPos; ws_script then offsets the children by
    /// -bboxPos, so the points stay where they are while the car follows its box.
    /// </summary>
    public GameObject SpawnCar(Vector3 bboxPos, Vector3[] pointsPos, Color[] colors, Vector2[] uvs, int pointCount, BBoxMsg msg)
    {
        GameObject car = null;
        for (int i = 0; i < carGrandParent.childCount; i++)
        {
            if (!carGrandParent.GetChild(i).gameObject.activeSelf)
            {
                car = carGrandParent.GetChild(i).gameObject;
                break;
            }
        }
        if (car == null)
        {
            car = NewCar();
        }
        car.SetActive(true);
        car.transform.localRotation = Quaternion.identity;
        car.transform.position = bboxPos;

        // The point cloud mesh is turned by (0, 0, 90): mesh point (x, y, z) is at (-y, x, z).
        Quaternion toWorld = Quaternion.Euler(0f, 0f, 90f);
        int n = 0;
        Vector3[] v = new Vector3[pointCount];
        Color[] c = new Color[pointCount];
        Vector2[] uv = new Vector2[pointCount];
        Color[] modelColors = new Color[pointCount];
        for (int i = 0; i < pointCount; i++)
        {
            if (msg.limitDistance > 0 && Vector3.Distance(toWorld * pointsPos[i], bboxPos) > msg.limitDistance) continue;
            v[n] = pointsPos[i];
            c[n] = colors[i];
            uv[n] = uvs[i];
            modelColors[n] = msg.boxColor;
            n++;
        }
        System.Array.Resize(ref v, n);
        System.Array.Resize(ref c, n);
        System.Array.Resize(ref uv, n);
        System.Array.Resize(ref modelColors, n);

        int[] pointIdx = new int[n];
        for (int i = 0; i < n; i++) pointIdx[i] = i;

        Mesh points = car.transform.GetChild(0).GetComponent<MeshFilter>().mesh;
        points.Clear();
        points.vertices = v;
        points.colors = c;
        points.uv = uv;
        points.SetIndices(pointIdx, MeshTopology.Points, 0);

        Mesh model = car.transform.GetChild(1).GetComponent<MeshFilter>().mesh;
        model.Clear();
        model.vertices = v;
        model.colors = modelColors;
        model.uv = uv;

        ApplyMode(car.transform, true);
        return car;
    }

    private GameObject NewCar()
    {
        GameObject car = new GameObject("Car");
        car.transform.SetParent(carGrandParent, false);
        foreach (string part in new[] { "Points", "Model" })
        {
            GameObject child = new GameObject(part);
            child.transform.SetParent(car.transform, false);
            child.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
            child.AddComponent<MeshFilter>().mesh = new Mesh();
            child.AddComponent<MeshRenderer>();
        }
        car.transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = MeshesManager.Instance.pointsMaterial[0];
        return car;
    }

    /// <summary>
    /// Shows the points (mode 0) or the model (modes 1 and 2). With rebuild, the model's indices are
    /// made again from its vertices, in their scan order: a line strip through them (mode 1) or a
    /// strip of triangles over each three consecutive ones (mode 2, as VisualEnhancement.DrawGroud).
    /// </summary>
    private void ApplyMode(Transform car, bool rebuild)
    {
        int mode = VisualEnhancement.Instance.BBOXRenderMode;
        car.GetChild(0).gameObject.SetActive(mode == 0);
        car.GetChild(1).gameObject.SetActive(mode != 0);
        if (mode == 0 || !rebuild) return;

        Mesh model = car.GetChild(1).GetComponent<MeshFilter>().mesh;
        int n = model.vertexCount;
        int[] idx;
        if (mode == 1)
        {
            idx = new int[n];
            for (int i = 0; i < n; i++) idx[i] = i;
            model.SetIndices(idx, MeshTopology.LineStrip, 0);
        }
        else
        {
            idx = new int[Mathf.Max(0, n - 2) * 3];
            for (int i = 0; i < n - 2; i++)
            {
                // Every other triangle is flipped, so all face the same way.
                idx[i * 3] = i;
                idx[i * 3 + 1] = i % 2 == 0 ? i + 2 : i + 1;
                idx[i * 3 + 2] = i % 2 == 0 ? i + 1 : i + 2;
            }
            model.SetIndices(idx, MeshTopology.Triangles, 0);
        }
        car.GetChild(1).GetComponent<MeshRenderer>().sharedMaterial = mode == 1 ? VisualEnhancement.Instance.LineMat : VisualEnhancement.Instance.PlaneMat;
    }
}
