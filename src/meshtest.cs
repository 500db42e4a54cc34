using UnityEngine;

public class meshtest : MonoBehaviour
{
    private MeshFilter meshfilter;

    // Start is called before the first frame update
    void Start()
    {
        meshfilter = GetComponent<MeshFilter>();
        // Reading .mesh gives a per-object mesh; without a MeshFilter this fails.
        foreach(var i in meshfilter.mesh.vertices)
        {
            Debug.Log(i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
