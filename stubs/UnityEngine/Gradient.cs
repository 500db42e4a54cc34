// Stand-in for the Unity engine's Gradient: colour keys and alpha keys, evaluated for real as Unity
// does (Blend: linear between the keys around t, the end keys' values beyond them; Fixed: the value
// of the first key at or after t). A new Gradient runs white to white, opaque.
// Unity is not on this machine.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode { get; set; }
        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_ColorKeys.Clone(); set => m_ColorKeys = (value ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_AlphaKeys.Clone(); set => m_AlphaKeys = (value ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray(); }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length, i = 0;
            if (n > 0)
            {
                while (i < n && m_ColorKeys[i].time < time) i++;
                if (i == n) c = m_ColorKeys[n - 1].color;
                else if (i == 0 || mode == GradientMode.Fixed) c = m_ColorKeys[i].color;
                else c = Color.LerpUnclamped(m_ColorKeys[i - 1].color, m_ColorKeys[i].color, Fraction(m_ColorKeys[i - 1].time, m_ColorKeys[i].time, time));
            }
            n = m_AlphaKeys.Length; i = 0;
            c.a = 1f;
            if (n > 0)
            {
                while (i < n && m_AlphaKeys[i].time < time) i++;
                if (i == n) c.a = m_AlphaKeys[n - 1].alpha;
                else if (i == 0 || mode == GradientMode.Fixed) c.a = m_AlphaKeys[i].alpha;
                else c.a = Mathf.LerpUnclamped(m_AlphaKeys[i - 1].alpha, m_AlphaKeys[i].alpha, Fraction(m_AlphaKeys[i - 1].time, m_AlphaKeys[i].time, time));
            }
            return c;
        }
        static float Fraction(float t0, float t1, float t) => t1 > t0 ? (t - t0) / (t1 - t0) : 1f;
    }
}
