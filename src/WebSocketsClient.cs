/*
 * Streams point-cloud frames over a WebSocket and keeps the newest frame's points in Points. Start
 * opens the connection, and Connect then starts LoadData, which reads one frame through
 * LoadPTCD120 and then calls itself, so frames are read strictly one after another. Every read
 * goes through ReceiveFull, which fills a whole buffer or throws when the server closes, and that
 * exception ends the chain. Header sizes are read big-endian with the helper methods, while frame
 * fields use BitConverter directly.
 */
using UnityEngine;
using System.Net.WebSockets;
using System;
using System.Threading;
using System.Threading.Tasks;

public class WebSocketsClient : MonoBehaviour
{
    Uri u = new Uri("ws://127.0.0.1:8080/stream");
    ClientWebSocket cws;
    /// <summary>
    /// Set once the first eight bytes match ptcsMarker; after that the marker is no longer read,
    /// and each frame starts at the size fields.
    /// </summary>
    bool newFormat = false;
    readonly byte[] ptcsMarker = new byte[] { 0x50, 0x54, 0x43, 0x44, 0x20, 0x31, 0x32, 0x30 }; // PTCD 120
    /// <summary>The last frame's points, 16 bytes a point (x, y, z, intensity as floats).</summary>
    public byte[] Points;

    // Start is called before the first frame update
    void Start()
    {

        Connect();
        Debug.Log("Connect");
    }

    void OnApplicationQuit()
    {
        Disconnect();
        Debug.Log("Quit");
    }
    /// <summary>
    /// Equal only when the lengths match and every byte matches in order; used to test the received
    /// header against ptcsMarker.
    /// </summary>
    private bool ByteArrayCompare(byte[] a1, byte[] a2)
    {
        if (a1.Length != a2.Length)
            return false;
        for (int i = 0; i < a1.Length; i++)
            if (a1[i] != a2[i])
                return false;
        return true;
    }

    public uint SwapBytes(uint x)
    {
        // Reverses the four bytes, so 0x11223344 becomes 0x44332211.
        x = (x >> 24) | ((x & 0x00FF0000) >> 8) | ((x & 0x0000FF00) << 8) | (x << 24);
        return x;
    }

    public static int ToInt32BigEndian(byte[] buf, int i)
    {
        // Most significant byte first, so bytes 00 00 00 04 give 4; a first byte of 0x80 or more
        // gives a negative result.
        return (buf[i] << 24) | (buf[i + 1] << 16) | (buf[i + 2] << 8) | (buf[i + 3]);
    }
    public static uint ToUInt32BigEndian(byte[] buf, int i)
    {
        uint u0 = (uint)buf[i];
        uint u1 = (uint)buf[i + 1];
        uint u2 = (uint)buf[i + 2];
        uint u3 = (uint)buf[i + 3];
        return ((u0 << 24) + (u1 << 16) + (u2 << 8) + u3);
    }
    public static ulong ToUInt64BigEndian(byte[] buf, int i)
    {
        uint ul0 = buf[i];
        uint ul1 = (uint)buf[i + 1];
        uint ul2 = (uint)buf[i + 2];
        uint ul3 = (uint)buf[i + 3];
        uint ul4 = (uint)buf[i + 4];
        uint ul5 = (uint)buf[i + 5];
        uint ul6 = (uint)buf[i + 6];
        uint ul7 = (uint)buf[i + 7];

        return ((ulong)ul0 << 56) | ((ulong)ul1 << 48) | ((ulong)ul2 << 40) | ((ulong)ul3 << 32) |
               ((ulong)ul4 << 24) | ((ulong)ul5 << 16) | ((ulong)ul6 << 8) | ul7;
    }
    public static double ToDoubleBigEndian(byte[] buf, int i)
    {
        // The eight bytes are reversed into a temporary buffer because BitConverter reads them in
        // the machine's byte order.
        byte[] byteBuffer = new byte[8];
        byteBuffer[7] = buf[i];
        byteBuffer[6] = buf[i + 1];
        byteBuffer[5] = buf[i + 2];
        byteBuffer[4] = buf[i + 3];
        byteBuffer[3] = buf[i + 4];
        byteBuffer[2] = buf[i + 5];
        byteBuffer[1] = buf[i + 6];
        byteBuffer[0] = buf[i + 7];

        return BitConverter.ToDouble(byteBuffer, 0);
    }
    private async void Connect()
    {
        // A new socket is made on each call. After a successful connect, LoadData starts the read
        // chain whether or not the state check logs, and any failure is only logged.
        cws = new ClientWebSocket();
        try
        {
            await cws.ConnectAsync(u, CancellationToken.None);
            if (cws.State == WebSocketState.Open)
            {
                Debug.Log("connected");
            }
            LoadData();
        }
        catch (Exception e)
        {
            Debug.Log("woe " + e.Message);
        }
    }

    private void Disconnect()
    {
    }

    async void LoadData()
    {
        try
        {
            await LoadPTCD120();
            // Calling again only after the awaited frame keeps exactly one read pending. An early
            // return from LoadPTCD120 on a bad size still leads to the next call.
            LoadData();
        }
        catch(Exception e)
        {
            Debug.Log("woe " + e.Message);
        }
    }

    async Task LoadPTCD120()
    {
        byte[] startHeaderBff = new byte[8];
        ArraySegment<byte> startHeader = new ArraySegment<byte>(startHeaderBff);
        // If the marker does not match, nothing else is read in this call; the next call reads
        // another eight bytes and compares again.
        if (!newFormat)
        {
            //Detect new format
            await ReceiveFull(startHeader);
            newFormat = ByteArrayCompare(startHeader.Array, ptcsMarker);
        }

        if (newFormat)
        {
            int longSize = 4;
            byte[] longReadBff = new byte[longSize];
            ArraySegment<byte> longRead = new ArraySegment<byte>(longReadBff);
            await ReceiveFull(longRead);
            int toReceiveSize = ToInt32BigEndian(longRead.Array, 0);
            // The first size field must be 4, or the frame is abandoned.
            if (toReceiveSize != longSize)
            {
                Debug.Log("Wrong packet handle size " + toReceiveSize);
                return;
            }
            await ReceiveFull(longRead);
            int toReceiveFrameStructureSize = ToInt32BigEndian(longRead.Array, 0);
            await ReceiveFull(longRead);
            int toReceivePointsDataSize = ToInt32BigEndian(longRead.Array, 0);

            //FrameStructure
            if (toReceivePointsDataSize < 32)
            {
                Debug.Log("Wrong frame structure size " + toReceivePointsDataSize);
                return;
            }
            // The frame structure holds the timestamp (8 bytes at 0), the frame number (4 at 8),
            // doubles at 12 and 20, and the point count (4 at 28), 32 bytes in all, which is why
            // smaller sizes are rejected above.
            byte[] frameStructureBytes = new byte[toReceivePointsDataSize];
            ArraySegment<byte> frameStructure = new ArraySegment<byte>(frameStructureBytes);
            await ReceiveFull(frameStructure);

            ulong timestamp = BitConverter.ToUInt64(frameStructure.Array, 0);
            uint frameNumber = BitConverter.ToUInt32(frameStructure.Array, 8);
            double capture_offset_secs = BitConverter.ToDouble(frameStructure.Array, 12);
            double frame_interval_secs = BitConverter.ToDouble(frameStructure.Array, 20);
            uint pointsCount = BitConverter.ToUInt32(frameStructure.Array, 28);

            await ReceiveFull(longRead);
            int pointsSize = ToInt32BigEndian(longRead.Array, 0);
            // Each point takes 26 bytes, so the count may not exceed pointsSize / 26. With
            // pointsSize 2600, at most 100 points pass, which keeps every read below inside
            // pointsData. A negative size from the big-endian read is also rejected.
            if (pointsSize < 0 || pointsCount > (uint)(pointsSize / 26))
            {
                Debug.Log("Wrong points data size " + pointsSize + " for " + pointsCount + " points");
                return;
            }

            //PointsData
            byte[] pointsDataBytes = new byte[pointsSize];
            ArraySegment<byte> pointsData = new ArraySegment<byte>(pointsDataBytes);
            await ReceiveFull(pointsData);

            byte[] points = new byte[pointsCount * 16];
            for (int i = 0; i < pointsCount; i++)
            {
                // For point 2, the source offset s is 52 and the target offset t is 32, so bytes
                // 52 to 63 are copied to 32 to 43.
                int s = i * 26;
                int t = i * 4 * 4;
                for (int j = 0; j < 12; j++)
                {
                    points[t + j] = pointsData.Array[s + j];
                }

                //intensity
                byte[] fvalue = System.BitConverter.GetBytes((float)pointsData.Array[s + 16 + 8]);
                // Intensity is the single byte at offset 24 within the point, turned into a float
                // and written as its four bytes; for point 2 that is source byte 76 into target
                // bytes 44 to 47.
                points[t + 12] = fvalue[0];
                points[t + 13] = fvalue[1];
                points[t + 14] = fvalue[2];
                points[t + 15] = fvalue[3];
            }
            // Points is replaced by the fully built array in one assignment.
            Points = points;
        }
    }

    // ReceiveAsync may return fewer bytes than asked (at a message's end, or before the rest has
    // arrived), so it is called until the segment is full.
    async Task ReceiveFull(ArraySegment<byte> segment)
    {
        int read = 0;
        while (read < segment.Count)
        {
            // The slice starts after the bytes already read, so each partial receive appends to
            // the same segment.
            WebSocketReceiveResult result = await cws.ReceiveAsync(new ArraySegment<byte>(segment.Array, segment.Offset + read, segment.Count - read), CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                // Thrown so that the catch in LoadData stops the read chain.
                throw new WebSocketException("closed by the server");
            }
            read += result.Count;
        }
    }
}
