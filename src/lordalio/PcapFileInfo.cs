namespace lordalio
{
    /// <summary>
    /// Facts of a pcap file: the link type from its global header (1 Ethernet, 113 Linux cooked
    /// capture), which sets where the packet headers sit.
    /// </summary>
    public struct PcapFileInfo
    {
        public int linkType;
    }
}
