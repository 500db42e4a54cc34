/*
 * UI callbacks that set one TextMeshPro label's text from an input field, its font size from a
 * slider, and its color from colors at a selector's index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BannerController : MonoBehaviour
{
    public TextMeshProUGUI BannerText;
    public List<Color> colors;


    public void ChangeBannerText(TMP_InputField content)
    {
        BannerText.text = content.text;
    }

    public void ChangeBannerSize(Slider size)
    {
        BannerText.fontSize = size.value;
    }

    public void ChangeBannerColor(Michsky.UI.Shift.HorizontalSelector color)
    {
        BannerText.color = colors[color.index];
    }
}
