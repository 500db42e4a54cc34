/*
 * Replaces the object's mesh at Start with a wireframe cube: eight corners of a 2-unit cube
 * centred on the origin, and twelve edges drawn as line pairs.
 */
using UnityEngine;

public class WireframeCubeGen : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        MeshFilter filter = gameObject.GetComponent<MeshFilter>();
        Mesh mesh = filter.mesh;

        Vector3[] v = new Vector3[]
        {
            new Vector3(-1, -1, -1),
            new Vector3(1, -1, -1),
            new Vector3(1, 1, -1),
            new Vector3(-1, 1, -1),
            new Vector3(-1, -1, 1),
            new Vector3(1, -1, 1),
            new Vector3(1, 1, 1),
            new Vector3(-1, 1, 1)
        };

        // Edges are index pairs: the z = -1 face (0 to 3), the link 0-4, the z = +1 face (4 to 7),
        // then the links 1-5, 2-6 and 3-7.
        int[] llEdges = new int[24]
        {
            0, 1,
            1, 2,
            2, 3,
            3, 0,
            0, 4,
            4, 5,
            5, 6,
            6, 7,
            7, 4,
            1, 5,
            2, 6,
            3, 7
        };
        mesh.vertices = v;
        mesh.subMeshCount = 1;

        // Lines topology draws each index pair as one segment; bounds are not recalculated here.
        mesh.SetIndices(llEdges, MeshTopology.Lines, 0, false, 0);
        mesh.UploadMeshData(false);
    }

    // Update is called once per frame
    void Update()
    {}
}
