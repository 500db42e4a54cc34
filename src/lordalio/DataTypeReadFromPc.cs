namespace lordalio
{
    /// <summary>
    /// Data type code of a point field in a bag point cloud message (stdMsgPoint.datatype), as
    /// LocalDataPlayer.GetAttributeValue decodes it.
    /// </summary>
    public enum DataTypeReadFromPc
    {
        SByte = 1,
        Byte = 2,
        Int16 = 3,
        Uint16 = 4,
        Int32 = 5,
        Uint32 = 6,
        Float32 = 7,
        Float64 = 8,
    }
}
