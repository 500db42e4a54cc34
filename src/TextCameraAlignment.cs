/*
 * Billboard that each frame turns a label to face the same way as the main camera, or back to
 * fixed world forward, chosen by Global.Instance.TextDirectionForword.
 */
using UnityEngine;

public class TextCameraAlignment : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Global.Instance.TextDirectionForword)
        {
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);
        }
        else
        {
            transform.LookAt(transform.position + Vector3.forward, Vector3.up);
        }
    }
}
