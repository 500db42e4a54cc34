namespace lordalio
{
    /// <summary>
    /// Item type byte (offset 38) of a beltarix data packet in a pcap, as LocalDataPlayer sorts
    /// them: sphere point cloud packets are decoded, waveform packets are passed on as they are.
    /// </summary>
    public enum BeltarixPacketType
    {
        BeltarixPointCloudType = 1,     // Draverix.BeltarixItemType.BELTARIX_ITEM_TYPE_SPHERE_POINTCLOUD
        BeltarixWaveType = 32,
        BeltarixWaveIdType = 33,
        BeltarixWaveReserved1Type = 34,
        BeltarixWaveReserved2Type = 35,
        BeltarixWaveMaskType = 36,
        BeltarixWaveHdrType = 37,
        BeltarixWaveAngleType = 38,
    }
}
