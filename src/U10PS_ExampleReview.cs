/*
 * Shows one group of example objects at a time with a name label. Start steps from the -1 sentinel
 * to the first example, and the arrow keys move through the array by hiding the current group's
 * objects, showing the next group's, then updating the text. Stepping stops at either end and does
 * not wrap.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Example
{
    public GameObject[] objects;
    public string name;
}

public class U10PS_ExampleReview : MonoBehaviour
{
    public Text exampleName;
    public Example[] examples;

    /// <summary>
    /// -1 means nothing is shown yet, so Next skips the hide step.
    /// </summary>
    private int currentIndex = -1;

    void Start()
    {
        Next();
    }

    public void Update()
    {
        // Left
        if (Input.GetKeyDown(KeyCode.LeftArrow)) Previous();
        // Right
        if (Input.GetKeyDown(KeyCode.RightArrow)) Next();
    }

    public void Next()
    {
        // With 3 examples, index 2 returns here, so the last group stays shown.
        if (currentIndex + 1 >= examples.Length) return;
        // Disable current object
        if (currentIndex != -1)
            for (int i=0;i< examples[currentIndex].objects.Length;i++)
            {
                examples[currentIndex].objects[i].gameObject.SetActive(false);
            } 
        // Increase currentObject
        currentIndex++;
        // Enable new object
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(true);
        }
        exampleName.text = examples[currentIndex].name;
    }

    public void Previous()
    {
        // Index 0 never drops to -1, so the first group stays shown.
        if (currentIndex - 1 < 0) return;
        // Disable current object
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(false);
        }
        // Decrease currentObject
        currentIndex--;
        // Enable new object
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(true);
        }
        exampleName.text = examples[currentIndex].name;
    }
}
