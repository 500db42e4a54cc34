/*
 * Writes a UTF-8 text header built from the point count, then each stored point byte array in list
 * order, to the data's stream, and closes it.
 */
using UnityEngine;

public partial class LocalDataConvertor : MonoBehaviour
{
    public static int kBeltarixDistanceUnitPerMeter = 200;
    public static double[,,,] nps_adjustment_ = new double[kVTableSize_, kHTableSize_, kBeltarixChannelNumber, kXZSize_];
    public static byte[] anglehv_table = new byte[300000];
    private void WritePCD(ref Pcdpc pcdData)
    {
        // With no stream open, nothing is written or closed.
        if(pcdData.pcdfs != null)
        {
            // The header takes pcdData.count, not the list length, so callers must keep the two in
            // step.
            string privateDataHeader = Write_Header(pcdData.count);
            byte[] privateDataHeaderBytes = System.Text.Encoding.UTF8.GetBytes(privateDataHeader);
            pcdData.pcdfs.Write(privateDataHeaderBytes, 0, privateDataHeaderBytes.Length);

            for (int j = 0; j < pcdData.pointDataList.Count; j++)
            {
                pcdData.pcdfs.Write(pcdData.pointDataList[j], 0, pcdData.pointDataList[j].Length);
            }
            pcdData.pcdfs.Close();
        }

    }
}
