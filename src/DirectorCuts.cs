using UnityEngine;

/// <summary>
/// The director panel's camera cuts. While Playing, Global.ControllerSwitch keeps CameraRViz off so
/// the cut drives the camera.
/// </summary>
public class DirectorCuts : MonoBehaviour
{
    public static DirectorCuts Instance;

    public bool Playing;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
    }
}
