/// <summary>
/// Global.RenderMode, the index of the render mode selector. 0 to 2 colour by a measured value
/// through ColorMode (Global switches the shader's distance path on for 2); from 3 up the debug
/// modes colour by point attributes. The labels in Global.Color_UpdateRenderModeUI follow this
/// order: reflectance, intensity, distance, channel, scanline, index, ROI, facet, entire
/// sequence, scanline sequence, axial direction.
/// </summary>
public enum RenderMode
{
    Intensity_mode = 0,             // colours by the reflectance array
    Height_mode = 1,                // colours by the "intensity" attribute
    Distance_mode = 2,
    Channel_mode = 3,
    Scanline_mode = 4,
    Index_mode = 5,
    Roi_mode = 6,
    Facet_mode = 7,
    Serialnumber_mode = 8,
    Scanline_SerialNumber_mode = 9,
    AxisDistance_mode = 10,
    Topic_mode = 11,
    is_2nd_return = 12,
}
