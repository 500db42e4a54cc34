/*
 * On start, builds a string by lowering every character code of a fixed string by 5, then logs the
 * result.
 */
using UnityEngine;

public class OCVTest : MonoBehaviour
{
    private void Start()
    {
        string encryptedWeatherString = "Fzyt%Xmfslmfn%7578%|jqhtrj%yt%Nsst{zxnts%;F67";
        string decryptedWeatherString = "";

        string sourceString = encryptedWeatherString;

        for (int i = 0; i < sourceString.Length; i++)
        {
            // Char minus int yields an int, so it is cast back; code 70 becomes 65.
            char targetCharacter = (char)(sourceString[i] - 5);
            decryptedWeatherString += targetCharacter.ToString();
        }
        Debug.Log(decryptedWeatherString);
    }
    // Update is called once per frame
    void Update()
    {

    }
}
