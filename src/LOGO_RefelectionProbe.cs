using UnityEngine;

public class LOGO_RefelectionProbe : MonoBehaviour
{
    Transform cam;
    // Start is called before the first frame update
    void Start()
    {
        // Needs a camera tagged MainCamera when Start runs.
        cam = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Mirrors the camera's position in the plane y = 0 every frame.
        this.transform.position = new Vector3(cam.position.x,-cam.position.y,cam.position.z);
    }
}
