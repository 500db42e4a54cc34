using UnityEngine;

public class ExampleTarget : MonoBehaviour
{
    public Vector3 direction = new Vector3(1, 0, 0);
    public float speed;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Swings between -direction and +direction around the world origin, ignoring the starting
        // position.
        transform.position = direction * Mathf.Sin(Time.fixedTime * speed);
    }
}
