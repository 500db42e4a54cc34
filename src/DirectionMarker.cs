using UnityEngine;

/// <summary>
/// The marker at the LiDAR's origin in the 3D view: a flat arrow along the LiDAR's forward axis
/// (+z, the depth the points run along) that keeps the same size on screen while the camera
/// orbits and zooms (MouseRViz), changes its field of view (Global) or its orthographic size.
/// Global's advanced settings hide it.
/// </summary>
public class DirectionMarker : MonoBehaviour
{
    public static DirectionMarker Instance { get; private set; }

    /// <summary>The marker object.</summary>
    public Transform LiDARMarker;

    /// <summary>Set when a LiDAR connects: the marker's mesh is built again at the next sync.</summary>
    public bool NeedChangeMesh = true;

    /// <summary>Share of the view's height the arrow's length keeps.</summary>
    public float ScreenShare = 0.08f;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        if (LiDARMarker == null)
        {
            LiDARMarker = new GameObject("LiDARMarker").transform;
            LiDARMarker.SetParent(transform, false);
        }
        // The marker draws the mesh BuildMesh makes.
        if (LiDARMarker.GetComponent<MeshFilter>() == null)
        {
            LiDARMarker.gameObject.AddComponent<MeshFilter>();
        }
        if (LiDARMarker.GetComponent<MeshRenderer>() == null)
        {
            LiDARMarker.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// A perspective camera's field of view changed (fieldOfView vertical, as Camera holds it;
    /// the horizontal one is the slider's value): the view height at the marker is
    /// 2 * distance * tan(fieldOfView / 2).
    /// </summary>
    public void AdjustMarkerByFOV(float fieldOfView, float horizontalFieldOfView)
    {
        Camera cam = Camera.main;
        if (cam == null) return;
        ResizeForPerspective(cam, fieldOfView);
    }

    /// <summary>An orthographic camera zoomed: the view height is twice its orthographic size.</summary>
    public void SetLiDAR(float orthographicSize)
    {
        Resize(2f * orthographicSize);
    }

    /// <summary>After the camera moved: rebuilds the mesh if asked, then keeps the on-screen size.</summary>
    public void SyncLiDARMarker()
    {
        if (NeedChangeMesh)
        {
            BuildMesh();
            NeedChangeMesh = false;
        }
        Camera cam = Camera.main;
        if (cam == null) return;
        if (cam.orthographic)
        {
            SetLiDAR(cam.orthographicSize);
        }
        else
        {
            ResizeForPerspective(cam, cam.fieldOfView);
        }
    }

    private void ResizeForPerspective(Camera cam, float fieldOfView)
    {
        float distance = Vector3.Distance(cam.transform.position, LiDARMarker.position);
        Resize(2f * distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));
    }

    private void Resize(float viewHeight)
    {
        LiDARMarker.localScale = Vector3.one * (viewHeight * ScreenShare);
    }

    /// <summary>
    /// An arrow of length 1 on the ground plane (y up), facing up: a shaft 0.1 wide to z = 0.6 and
    /// a head 0.3 wide to z = 1. 7 vertices, 3 triangles.
    /// </summary>
    private void BuildMesh()
    {
        Mesh mesh = LiDARMarker.GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = new Vector3[]
        {
            new Vector3(-0.05f, 0f, 0f), new Vector3(-0.05f, 0f, 0.6f), new Vector3(0.05f, 0f, 0.6f), new Vector3(0.05f, 0f, 0f),
            new Vector3(-0.15f, 0f, 0.6f), new Vector3(0f, 0f, 1f), new Vector3(0.15f, 0f, 0.6f),
        };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3, 4, 5, 6 };
    }
}
