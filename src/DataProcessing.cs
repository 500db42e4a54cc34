using UnityEngine;


public class DataProcessing : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        PCDDataCheck();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PCDDataCheck()
    {
        // Throws if Resources holds no TextAsset named pcd_0, since the cast then yields null.
        Debug.Log((Resources.Load("pcd_0") as TextAsset).text);
    }
}
