using UnityEngine;

public class ShotBehavior : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Fixed 1000 units per second along the object's own forward axis.
        transform.position += transform.forward * Time.deltaTime * 1000;
    }
}
