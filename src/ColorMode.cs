/// <summary>
/// Global.ColorMode, as Global.Color_ChangeColorMode takes it: 0 preset gradient, 1 single colour,
/// 2 custom gradient (these three colour by intensity and are handled alike by PointCloud),
/// 3 per-type colours, 4 camera image.
/// </summary>
public enum ColorMode
{
    Intensity_Type = 0,
    IntensityCurve = 1,
    Intensity_Type_Reflective = 2,
    Type_color_mode = 3,
    TrueColor = 4,
}
