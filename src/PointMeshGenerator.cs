/*
 * Builds a point-topology mesh for a cloud in one of two ways: from points added one at a time to
 * lists (AddPoint, then ActivePoint_L), or from a whole array (AddPoints, which colours each point
 * by ROI and then calls ActivePoint_A). Both activators split the vertices into submeshes of at
 * most 65535 points, each indexed from zero with a base-vertex offset and drawn with PMG.
 * ReplaceColor followed by UpdatePointColor recolours the list-built points without rebuilding
 * indices.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PointMeshGenerator : MonoBehaviour
{
    public Material PMG;

    private List<Vector3> vertices_L = new List<Vector3>();
    private Mesh mesh;
    private List<int> indices = new List<int>();
    private List<Color> colors_L = new List<Color>();
    private int[] extra_A;
    private Vector3[] vertices_A;
    private Color[] colors_A;

    /// <summary>
    /// Submesh count the renderer's material array was last built for; starts at 2 and is not reset
    /// by ClearMesh.
    /// </summary>
    private int SubMeshCountRecord = 2;

    void Awake()
    {
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        // The 655350 slots of colors_A cap how many points AddPoints can colour; vertices_A is
        // replaced by the caller's array there.
        vertices_A = new Vector3[655350];
        colors_A = new Color[655350];
    }

    public void AddPoint(Vector3 position, Color color)
    {
        vertices_L.Add(position);
        colors_L.Add(color);
        // The index list grows with the vertex list, so index n always names the n-th added point.
        indices.Add(vertices_L.Count - 1);
    }

    public void ReplaceColor(int index, Color color)
    {
        colors_L[index] = color;
    }

    //使用点数组赋予
    public void AddPoints(Vector3[] positions, int[] extra, int maxPoints)
    {
        // The caller's array itself is kept, so hidden points are zeroed inside that array.
        vertices_A = positions;
        for (int i = 0; i < maxPoints; i++)
        {
            // extra holds four ints per point and the fourth is the ROI number, so point 2 reads
            // extra[11]. ROIs 0–3 become white, green, yellow and red when BlindZoneAnalysis
            // enables them; disabled ROIs turn clear and move to the origin, and any other value
            // keeps the slot's earlier colour.
            int ROI = extra[i * 4 + 3];
            switch (ROI)
            {
                case 0:
                    if (BlindZoneAnalysis.Instance.ROI0)
                    {
                        colors_A[i] = Color.white;
                    }
                    else
                    {
                        colors_A[i] = Color.clear;
                        vertices_A[i] = Vector3.zero;
                    }
                    break;
                case 1:
                    if (BlindZoneAnalysis.Instance.ROI1)
                    {
                        colors_A[i] = Color.green;
                    }
                    else
                    {
                        colors_A[i] = Color.clear;
                        vertices_A[i] = Vector3.zero;
                    }
                    break;
                case 2:
                    if (BlindZoneAnalysis.Instance.ROI2)
                    {
                        colors_A[i] = Color.yellow;
                    }
                    else
                    {
                        colors_A[i] = Color.clear;
                        vertices_A[i] = Vector3.zero;
                    }
                    break;
                case 3:
                    if (BlindZoneAnalysis.Instance.ROI3)
                    {
                        colors_A[i] = Color.red;
                    }
                    else
                    {
                        colors_A[i] = Color.clear;
                        vertices_A[i] = Vector3.zero;
                    }
                    break;
            }
            indices.Add(i);
        }
        BlindZoneAnalysis.Instance.CapturePreview = false;
        ActivePoint_A();
    }

    public void ActivePoint_A()
    {
        mesh.vertices = vertices_A;
        mesh.colors = colors_A;

        int total = vertices_A.Length;
        // Ceiling of total / 65535: 150000 points give 2 + 1 = 3 submeshes of 65535, 65535 and
        // 18930 points.
        mesh.subMeshCount = (total / 65535) + (total % 65535 > 0 ? 1 : 0);
        // Materials are rebuilt only when the submesh count changes, with one PMG entry per
        // submesh.
        if (SubMeshCountRecord != mesh.subMeshCount)
        {
            MeshRenderer renderer = this.gameObject.GetComponent<MeshRenderer>();
            Material[] material = new Material[mesh.subMeshCount];
            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                material[i] = PMG;
            }
            renderer.materials = material;

            SubMeshCountRecord = mesh.subMeshCount;
            Debug.Log("Reset SubMesh materials to " + SubMeshCountRecord);
        }
        int meshIndex = 0, baseIndex = 0;
        while (total > 0)
        {
            int currentMax = 65535;
            if (total < 65535)
            {
                // For the last partial chunk, total is below 65535, so the modulo equals total.
                currentMax = total % 65535;
            }
            int[] currentIndices = mesh.GetIndices(meshIndex);
            // Index buffers are rewritten only when their length changes; each holds
            // 0..currentMax-1, and baseIndex shifts them onto the chunk's vertices, e.g. chunk 2
            // starts at vertex 131070.
            if (currentIndices == null || currentIndices.Length != currentMax)
            {
                int[] tmpArr = new int[currentMax];
                for (int i = 0; i < currentMax; i++)
                {
                    tmpArr[i] = i;
                }
                mesh.SetIndices(tmpArr, MeshTopology.Points, meshIndex, false, baseIndex);
            }
            baseIndex += 65535;
            total -= 65535;
            meshIndex++;
        }
        // SetIndices is called without bounds calculation, so bounds are recomputed once here.
        mesh.RecalculateBounds();
    }

    public void ActivePoint_L()
    {
        // Same chunking as ActivePoint_A, applied to the list-built points.
        mesh.vertices = vertices_L.ToArray();
        mesh.colors = colors_L.ToArray();

        int total = vertices_L.Count;
        mesh.subMeshCount = (total / 65535) + (total % 65535 > 0 ? 1 : 0);
        if (SubMeshCountRecord != mesh.subMeshCount)
        {
            MeshRenderer renderer = this.gameObject.GetComponent<MeshRenderer>();
            Material[] material = new Material[mesh.subMeshCount];
            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                material[i] = PMG;
            }
            renderer.materials = material;

            SubMeshCountRecord = mesh.subMeshCount;
            Debug.Log("Reset SubMesh materials to " + SubMeshCountRecord);
        }
        int meshIndex = 0, baseIndex = 0;
        while (total > 0)
        {
            int currentMax = 65535;
            if (total < 65535)
            {
                currentMax = total % 65535;
            }
            int[] currentIndices = mesh.GetIndices(meshIndex);
            if (currentIndices == null || currentIndices.Length != currentMax)
            {
                int[] tmpArr = new int[currentMax];
                for (int i = 0; i < currentMax; i++)
                {
                    tmpArr[i] = i;
                }
                mesh.SetIndices(tmpArr, MeshTopology.Points, meshIndex, false, baseIndex);
            }
            baseIndex += 65535;
            total -= 65535;
            meshIndex++;
        }
        mesh.RecalculateBounds();
        Debug.Log("Finish mesh generate");
    }

    public void UpdatePointColor()
    {
        // Only colours are pushed, so ReplaceColor edits show without touching vertices or
        // indices; this reads colors_L, not colors_A.
        mesh.colors = colors_L.ToArray();
        mesh.RecalculateBounds();
        Debug.Log("Mesh Updated");
    }

    [ContextMenu("ClearMesh")]
    public void ClearMesh()
    {
        vertices_L.Clear();
        colors_L.Clear();
        vertices_A = null;
        colors_A = new Color[655350];
        indices.Clear();
        // A fresh mesh is assigned, so the next activation sets up submeshes and indices from
        // scratch.
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
    }
}
