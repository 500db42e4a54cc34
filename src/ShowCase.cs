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
        // index is clamped to 0..childc-1 so one child always stays shown.
        index = Mathf.Clamp(index, 0, childc - 1);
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
