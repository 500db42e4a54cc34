/*
 * Serializable value type pairing one Unity SystemLanguage with one Texture2D.
 */
using UnityEngine;

namespace TRS.CaptureTool
{
    [System.Serializable]
    public struct LanguageTexturePair
    {
        public SystemLanguage language;
        public Texture2D texture;
    }
}
