namespace lordalio
{
    /// <summary>
    /// Item type byte (offset 38) of a beltarix data packet in a pcap, as LocalDataPlayer sorts
    /// them: sphere point cloud packets (1) are decoded by the player's own parser; the other point
    /// packet types read_pcap_line keeps are passed on as they are, for the SDK to convert.
    /// </summary>
    public enum BeltarixPacketType
    {
        BeltarixPointCloudType = 1,     // Draverix.BeltarixItemType.BELTARIX_ITEM_TYPE_SPHERE_POINTCLOUD
        BeltarixWaveType = 5,
        BeltarixWaveIdType = 7,
        BeltarixWaveReserved1Type = 9,
        BeltarixWaveReserved2Type = 11,
        BeltarixWaveMaskType = 13,
        BeltarixWaveHdrType = 14,
        BeltarixWaveAngleType = 16,
    }
}
