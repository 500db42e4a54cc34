/*
 * Each frame, sets the first material's _Cutoff to sin(t × speed), then advances t, so the cutoff
 * swings between -1 and 1 every 2π/speed seconds.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_DissolveOverTime : MonoBehaviour
{
    public float speed = 0.5f;
    private MeshRenderer meshRenderer;
    private float t; // Store the time

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();//Find MeshRenderer
    }

    void Update()
    {
        var materials = meshRenderer.materials;//Gets the MeshRenderer's material.
        materials[0].SetFloat("_Cutoff", Mathf.Sin(t * speed));

        t += Time.deltaTime;//time
        meshRenderer.materials = materials;
    }
}
