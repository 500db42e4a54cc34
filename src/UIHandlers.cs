/*
 * Settings menu that loads grid, label alignment, font size and point colour schemes from
 * PlayerPrefs at Start and saves each change back. Colour scheme changes go to MeshesManager's
 * texture indexes and point materials, and font changes go to TextsManager, so both singletons
 * must exist before this Start runs. The menu object hides itself in Start, and ShowMenu and
 * CloseButton show and hide it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using Draverix;
using PacketDotNet;
using UnityEngine.UI;
using Crosstales.FB;

public class UIHandlers : MonoBehaviour
{

    public static UIHandlers Instance { get; private set; }

    #region UIHandler-declaration

    public MouseRViz CameraRViz;
    public GameObject grid;
    public Texture2D[] textures;
    public RawImage image;
    public TMP_Dropdown fontSizes;
    /// <summary>
    /// Font point sizes, indexed by the dropdown value and by the saved FontSize index; valid
    /// indexes run from 0 to 12.
    /// </summary>
    int[] sizes = { 3, 4, 5, 6, 8, 10, 12, 14, 16, 18, 20, 24, 36 };
    public Toggle showGrid;
    public Toggle alignLabelsToggle;
    public int fontSize = 0;
    public int fontSizeIdx = 0;
    public bool alignLabels = true;

    #endregion
    private void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        if(Instance == this)
        {
            Instance = null;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        gameObject.SetActive(false);
        // With nothing saved, index 3 selects size 6.
        fontSizeIdx = PlayerPrefs.GetInt("FontSize", 3);

        int _showGrid = PlayerPrefs.GetInt("ShowGrid", 0);
        int _alignLabels = PlayerPrefs.GetInt("AlignLabels", 1);

        // Schemes 0 and 1 are each restored, defaulting to texture 0, and UpdateTexture writes the
        // value back to PlayerPrefs.
        for (int i = 0; i < 2; i++)
        {
            int t = PlayerPrefs.GetInt("ColorScheme_" + i, 0);
            UpdateTexture(i, t);
        }

        showGrid.isOn = _showGrid != 0;
        alignLabels = _alignLabels != 0;

        grid.SetActive(showGrid.isOn);
        alignLabelsToggle.isOn = alignLabels;

        fontSizes.value = fontSizeIdx;
        fontSize = sizes[fontSizeIdx];

    }

    // Update is called once per frame
    void Update()
    {
    }


    public void ShowGrid(Toggle show)
    {
        PlayerPrefs.SetInt("ShowGrid", show.isOn ? 1 : 0);
        grid.SetActive(show.isOn);
    }

    public void AlignLabels(Toggle show)
    {
        alignLabels = show.isOn;
        PlayerPrefs.SetInt("AlignLabels", alignLabels ? 1 : 0);
    }

    public void CloseButton()
    {
        gameObject.SetActive(false);
    }

    public void ShowMenu()
    {
        gameObject.SetActive(true);
    }

    void UpdateTexture(int i, int tidx)
    {
        MeshesManager.Instance.pcTextureIdx[i] = tidx;
        PlayerPrefs.SetInt("ColorScheme_" + i, tidx);
        // The index must be below textures.Length, or this lookup throws.
        MeshesManager.Instance.pointsMaterial[i].SetTexture("_RainbowTex", textures[tidx]);

        if (i == 0) // change only first one
        {
            image.texture = textures[tidx];
        }
    }
    public void ImagesLeft()
    {
        RainbowChange(0, -1);
    }

    public void ImagesRight()
    {
        RainbowChange(0, 1);
    }

    public void RainbowChange(int i, int diff)
    {
        int t = MeshesManager.Instance.pcTextureIdx[i] + diff;
        // Clamping stops at the ends: with 5 textures and index 4, a step of +1 stays at 4.
        t = Mathf.Clamp(t, 0, textures.Length - 1);
        Debug.Log("pcTextureIdx[i]: " + MeshesManager.Instance.pcTextureIdx[i] + " t: " + t);
        UpdateTexture(i, t);
    }

    public void FontSizeChange(TMP_Dropdown d)
    {
        fontSizeIdx = d.value;
        Debug.Log("=====>" + fontSizeIdx +"<=====");
        PlayerPrefs.SetInt("FontSize", fontSizeIdx);
        // Dropdown value 6 gives size 12, which is then applied to every text TextsManager holds.
        fontSize = sizes[d.value];

        TextsManager.Instance.UpdateTextsSize(sizes[d.value]);
    }

    public void ResetCamera()
    {
        CameraRViz.Reset();
    }

}
