using UnityEngine;

public class GradientToPNG : MonoBehaviour
{

    /// <summary>
    /// One gradient sample per column; every row repeats it.
    /// </summary>
    public int width = 4096;
    public int height = 4;

    public Gradient DIYColor;
    // Start is called before the first frame update
    void Start()
    {
        
    }


    /// <summary>
    /// Runs from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("DoIt")]
    public void DoIt()
    {

        Texture2D texture = new Texture2D(width, height);

        for (int x = 0; x < width; x++)
        {
            // Samples 0 up to (width-1)/width, so the colour at exactly 1 is never used.
            Color pixelColor = DIYColor.Evaluate((float)x / (float)width);


            for (int y = 0; y < height; y++)
            {
                texture.SetPixel(x, y, pixelColor);
            }
        }


        // Apply changes to the texture
        texture.Apply();

        // Save the texture as a PNG file
        byte[] bytes = texture.EncodeToPNG();

        // Get the desktop path
        string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

        // Construct the file path for the output PNG
        string fileName = "DIYColorGradient.png";
        // An existing desktop file with this name is overwritten.
        string filePath = System.IO.Path.Combine(desktopPath, fileName);

        // Save the PNG file
        System.IO.File.WriteAllBytes(filePath, bytes);

        Debug.Log("PNG image saved to desktop: " + filePath);
        
    }
}
