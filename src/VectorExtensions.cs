using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// Horizontal and vertical angle in degrees of a point in the LiDAR's own axes (x vertical,
    /// y sideways, z forward), the inverse of how the players build points from angles:
    /// x = r sin(v), y = r cos(v) sin(h), z = r cos(v) cos(h). The zero vector gives (0, 0).
    /// </summary>
    public static Vector2 ToHV(this Vector3 p)
    {
        float h = Mathf.Atan2(p.y, p.z) * Mathf.Rad2Deg;
        float v = Mathf.Atan2(p.x, Mathf.Sqrt(p.y * p.y + p.z * p.z)) * Mathf.Rad2Deg;
        return new Vector2(h, v);
    }

    /// <summary>
    /// "x/y/z" (w is dropped), the form SysConfig stores and PointCloudFilter splits on '/'.
    /// </summary>
    public static string ToCustomString(this Vector4 v)
    {
        return v.x + "/" + v.y + "/" + v.z;
    }
}
