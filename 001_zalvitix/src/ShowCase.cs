using UnityEngine;

public class ShowCase : MonoBehaviour
{
    public float speed;
    public int childc;
    public GameObject grandChild;
    private int index;

    // Start is called before the first frame update
    void Start()
    {
        // Counted once, so children added later are never shown or hidden.
        childc = transform.childCount;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            index++;
        }
        if (Input.GetMouseButtonDown(1)) { index--; }
        // index is never clamped, so outside 0..childc-1 every child stays hidden.
        for(int i=0;i<childc;i++)
        {
            if (i == index)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            
        }
    }
}
