public partial class LocalDataConvertor
{
    // Device calibration data (metre offsets per [xz, channel, h, v]) isn't available, so all zeros: no adjustment.
    public static double[,,,] kBeltarixPs2Nps = new double[kXZSize_, kBeltarixChannelNumber, 13, 45];
}
