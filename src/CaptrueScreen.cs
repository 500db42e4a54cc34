using UnityEngine;

/// <summary>
/// Screen capture settings: the size in pixels of the rectangle cut out of the screen.
/// ResolutionControl moves it along with the resolution while it still equals the old one.
/// </summary>
public class CaptrueScreen : MonoBehaviour
{
    public int cutoutRectH = 1920;  // width
    public int cutoutRectV = 1080;  // height

    public void UI_SetCutOutH(int width)
    {
        cutoutRectH = width;
    }

    public void UI_SetCutOutV(int height)
    {
        cutoutRectV = height;
    }
}
