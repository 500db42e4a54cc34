using System.Collections.Generic;
using System.IO;

/// <summary>
/// One frame of a split PCD conversion: the open output file, its point records in order, and
/// their count for the header. LocalDataConvertor.WritePCD writes and closes it.
/// </summary>
public struct Pcdpc
{
    public FileStream pcdfs;
    public List<byte[]> pointDataList;
    public int count;
}
