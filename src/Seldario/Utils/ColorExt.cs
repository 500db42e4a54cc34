/*
 * Converts between Unity Color and Vector4 by copying r, g, b, a to x, y, z, w and back.
 */
using UnityEngine;

namespace Seldario.Utils
{
    public static class ColorExt
    {
        public static Color ToColor(this Vector4 v)
        {
            return new Color(v.x, v.y, v.z, v.w);
        }
        public static Vector4 ToVector4(this Color v)
        {
            return new Vector4(v.r, v.g, v.b, v.a);
        }
    }
}
