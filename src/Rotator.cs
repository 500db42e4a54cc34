using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float speed = 1f;
    public Vector3 direction = new Vector3(1,0,0);

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Euler degrees per second scaled by speed; deltaTime keeps the rate frame-independent.
        transform.Rotate(direction * speed * Time.deltaTime);
    }
}
