using System.IO;

namespace lordalio
{
    /// <summary>
    /// Read state of a pcap being played: the open stream that LocalDataPlayer.KeyFrame_file_offset
    /// seeks to the packet of the wanted frame.
    /// </summary>
    public struct PcapReadState
    {
        public FileStream fs_ReadPcap;
    }
}
