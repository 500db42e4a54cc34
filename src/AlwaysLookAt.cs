/*
 * Turns this object each frame to face a target; objects on layer 0 face the main camera.
 */
using UnityEngine;

public class AlwaysLookAt : MonoBehaviour
{
    public Transform AlwaysLookAtObject;

    void Start()
    {
        if(gameObject.layer == 0)
        {
            AlwaysLookAtObject = Camera.main.transform;
        }
    }

    void Update()
    {
        transform.LookAt(AlwaysLookAtObject);
    }
}
