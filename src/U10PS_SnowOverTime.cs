/*
 * Each frame, sets the first material's _SnowAmount to (sin(totalTime × speed) + 1) / 2, which
 * lies between 0 and 1, then advances totalTime.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]//Specify related components
public class U10PS_SnowOverTime : MonoBehaviour
{
    public float speed = 0.6f;
    private MeshRenderer meshRenderer;
    private float totalTime;

    void Start()
    {
        meshRenderer = gameObject.GetComponent<MeshRenderer>();//Find MeshRenderer
        // Starts the phase at 4.71 radians, where the sine is about -1, so the snow amount begins
        // near 0.
        totalTime = 1 / speed * 4.71f;// Total time
    }

    void Update()
    {
        var materials = meshRenderer.materials;//Gets the MeshRenderer's material.
        materials[0].SetFloat("_SnowAmount", (Mathf.Sin(totalTime * speed) + 1) / 2);

        totalTime += Time.deltaTime;
        meshRenderer.materials = materials;
    }
}
