// Stand-in for the LiDAR maker's native SDK library (libinnolidarsdkclient) that UDPClient's static
// beltarix_lidar_* calls reach: it turns raw LiDAR data packets into xyz packets, as the project's
// readers (LocalDataConvertor*, LocalDataPlayer.FormatSwitch/.CoBeltarixPc) read them back. The
// library is not on this machine. Packets are little-endian and start with the magic 0x176A.
// Raw packet (as the project's own raw decoders read it, LocalDataPlayer's PcapPacketParser and
// LocalDataConvertor.cs): header of 54 bytes, or 70 when byte 2 (version) > 1 and bytes 68-69 are 0;
// u32 size at 10 (header included), f64 start time (us) at 16, u64 frame index at 26, u16 sub_idx at
// 34, item type at 38 (point types 1, 5, 7, 9, 11, 13, 14, 16), 24-bit item count at 39, u16 item
// size at 42 (>= 33), u16 status at 48 (bit 1 reflectance mode, bit 12 channels 4-7, bit 13 100
// distance units a metre instead of 200). Each item is a block: s16 azimuth and s16 elevation (pi/32768
// rad units), u16 ts_10us, u16 scan_idx, 9-bit scan_id at 8, and from bit 1 of byte 9 the packed
// offsets of beams 1-3 (h 9/10/11 bits signed, v 8/9/9 bits unsigned, v plus 196 a beam), roi (2
// bits at 57) and facet (3 bits at 59); then 4 beams x returns of u32 (17-bit distance, 8-bit value,
// 2nd-return bit, 2-bit type, 4-bit elongation) at 17 + 4*beam + 16*return.
// Xyz packet: a 70-byte header (the raw one, with size, type, count and item size 40 rewritten) and
// 40-byte points: f32 x, y, z, radius (m) at 0-15, u16 ts_10us 16, u16 scan_id 18, u16 scan_idx 20,
// the older 30-byte fields (u16 refl 22, u16 intensity 24, elongation | 2nd-return<<7 at 26, channel
// 27, ring 28) and the newer ones (u16 refl 30, u16 intensity 32, facet 34, channel 35, roi 37,
// is_2nd_return 38, multi_return 39). x = r sin v, y = r cos v sin h, z = r cos v cos h, as the
// project's decoders compute them (its calibration table is not applied). Raw types 5, 7, 9, 11, 14
// give xyz types 6, 8, 10, 12, 15; 1, 13 and 16 give 6. Xyz packets are copied as they are. The
// angle table of convert2 is not read: the blocks carry their own angles.
using System;
using System.Buffers.Binary;

namespace LidarSdk
{
    public static class BeltarixSdk
    {
        public const ushort Magic = 0x176A;
        public const int XyzHeaderSize = 70;
        public const int XyzItemSize = 40;
        const double RadPerAngleUnit = Math.PI / 32768;

        static bool IsXyzType(byte type) => type == 4 || type == 6 || type == 8 || type == 10 || type == 12 || type == 15;
        static bool IsRawPointType(byte type) => type == 1 || type == 5 || type == 7 || type == 9 || type == 11 || type == 13 || type == 14 || type == 16;
        static byte XyzTypeOf(byte raw) => raw switch { 5 => 6, 7 => 8, 9 => 10, 11 => 12, 14 => 15, _ => 6 };

        /// <summary>The size of the whole packet at src[at], or 0 if none is there.</summary>
        static int PacketSize(byte[] src, int at)
        {
            if (src == null || at < 0 || src.Length - at < 54 || BinaryPrimitives.ReadUInt16LittleEndian(src.AsSpan(at)) != Magic)
                return 0;
            uint size = BinaryPrimitives.ReadUInt32LittleEndian(src.AsSpan(at + 10));
            return size >= 54 && size <= src.Length - at ? (int)size : 0;
        }

        static int HeaderSize(byte[] p, int at, int size) =>
            p[at + 2] > 1 && size >= 70 && p[at + 68] == 0 && p[at + 69] == 0 ? 70 : 54;

        /// <summary>Points the packet at src[at] gives: its returns with a distance, or the count of an xyz packet.</summary>
        static int CountPoints(byte[] src, int at, int size)
        {
            byte type = src[at + 38];
            int count = src[at + 39] | src[at + 40] << 8 | src[at + 41] << 16;
            if (IsXyzType(type))
                return count;
            if (!IsRawPointType(type))
                return 0;
            int hs = HeaderSize(src, at, size), itemSize = BinaryPrimitives.ReadUInt16LittleEndian(src.AsSpan(at + 42));
            if (itemSize < 33)
                return 0;
            int n = 0;
            for (int i = 0; i < count && hs + (i + 1) * itemSize <= size; i++)
                for (int k = 0; k <= (itemSize - 33) / 16; k++)
                    for (int beam = 0; beam < 4; beam++)
                        if ((BinaryPrimitives.ReadUInt32LittleEndian(src.AsSpan(at + hs + i * itemSize + 17 + 4 * beam + 16 * k)) & 0x1FFFF) > 0)
                            n++;
            return n;
        }

        /// <summary>Converts the packet at src[at] into dst[dstAt..dstEnd); the bytes written, 0 if it is no point packet or does not fit.</summary>
        static int ConvertPacket(byte[] src, int at, int size, byte[] dst, int dstAt, int dstEnd)
        {
            byte type = src[at + 38];
            if (IsXyzType(type))
            {
                if (dstEnd - dstAt < size)
                    return 0;
                Buffer.BlockCopy(src, at, dst, dstAt, size);
                return size;
            }
            if (!IsRawPointType(type) || dstEnd - dstAt < XyzHeaderSize)
                return 0;
            int hs = HeaderSize(src, at, size);
            int count = src[at + 39] | src[at + 40] << 8 | src[at + 41] << 16;
            int itemSize = BinaryPrimitives.ReadUInt16LittleEndian(src.AsSpan(at + 42));
            if (itemSize < 33)
                return 0;
            ushort status = BinaryPrimitives.ReadUInt16LittleEndian(src.AsSpan(at + 48));
            bool reflectanceMode = (status >> 1 & 1) == 1;
            int channelBase = (status >> 12 & 1) * 4;
            double unitsPerMetre = (status >> 13 & 1) == 1 ? 100 : 200;

            Array.Clear(dst, dstAt, XyzHeaderSize);
            Buffer.BlockCopy(src, at, dst, dstAt, hs);
            dst[dstAt + 68] = dst[dstAt + 69] = 0;
            if (dst[dstAt + 2] < 2)
                dst[dstAt + 2] = 2;

            int n = 0, o = dstAt + XyzHeaderSize;
            short[] angleH = new short[4], angleV = new short[4];
            for (int i = 0; i < count && hs + (i + 1) * itemSize <= size; i++)
            {
                int b = at + hs + i * itemSize;
                short h = (short)(src[b] | src[b + 1] << 8), v = (short)(src[b + 2] | src[b + 3] << 8);
                ushort ts10us = (ushort)(src[b + 4] | src[b + 5] << 8), scanIdx = (ushort)(src[b + 6] | src[b + 7] << 8);
                ushort scanId = (ushort)((src[b + 8] | src[b + 9] << 8) & 0x1FF);
                long bits = (long)BinaryPrimitives.ReadUInt64LittleEndian(src.AsSpan(b + 9));
                int h1 = (int)(bits >> 1 & 0x1FF), h2 = (int)(bits >> 10 & 0x3FF), h3 = (int)(bits >> 20 & 0x7FF);
                int v1 = (int)(bits >> 31 & 0xFF), v2 = (int)(bits >> 39 & 0x1FF), v3 = (int)(bits >> 48 & 0x1FF);
                byte roi = (byte)(bits >> 57 & 3), facet = (byte)(bits >> 59 & 7);
                if (h1 >= 256) h1 -= 512;
                if (h2 >= 512) h2 -= 1024;
                if (h3 >= 1024) h3 -= 2048;
                if (v1 >= 128) v1 = 0;
                if (v2 >= 256) v2 = 0;
                if (v3 >= 256) v3 = 0;
                angleH[0] = h; angleH[1] = (short)(h + h1); angleH[2] = (short)(h + h2); angleH[3] = (short)(h + h3);
                angleV[0] = v; angleV[1] = (short)(v + v1 + 196); angleV[2] = (short)(v + v2 + 392); angleV[3] = (short)(v + v3 + 588);

                for (int k = 0; k <= (itemSize - 33) / 16; k++)
                    for (int beam = 0; beam < 4; beam++)
                    {
                        uint word = BinaryPrimitives.ReadUInt32LittleEndian(src.AsSpan(b + 17 + 4 * beam + 16 * k));
                        uint distance = word & 0x1FFFF;
                        if (distance == 0)
                            continue;
                        if (dstEnd - o < XyzItemSize)
                            goto full;
                        double r = distance / unitsPerMetre, hr = angleH[beam] * RadPerAngleUnit, vr = angleV[beam] * RadPerAngleUnit;
                        ushort value = (ushort)(word >> 17 & 0xFF), refl = reflectanceMode ? value : (ushort)0, intensity = reflectanceMode ? (ushort)0 : value;
                        byte second = (byte)(word >> 25 & 1), elongation = (byte)(word >> 28 & 0xF), channel = (byte)(beam + channelBase);
                        Span<byte> p = dst.AsSpan(o, XyzItemSize);
                        p.Clear();
                        BinaryPrimitives.WriteSingleLittleEndian(p, (float)(r * Math.Sin(vr)));
                        BinaryPrimitives.WriteSingleLittleEndian(p.Slice(4), (float)(r * Math.Cos(vr) * Math.Sin(hr)));
                        BinaryPrimitives.WriteSingleLittleEndian(p.Slice(8), (float)(r * Math.Cos(vr) * Math.Cos(hr)));
                        BinaryPrimitives.WriteSingleLittleEndian(p.Slice(12), (float)r);
                        BinaryPrimitives.WriteUInt16LittleEndian(p.Slice(16), ts10us);
                        BinaryPrimitives.WriteUInt16LittleEndian(p.Slice(18), scanId);
                        BinaryPrimitives.WriteUInt16LittleEndian(p.Slice(20), scanIdx);
                        BinaryPrimitives.WriteUInt16LittleEndian(p.Slice(22), refl);
                        BinaryPrimitives.WriteUInt16LittleEndian(p.Slice(24), intensity);
                        p[26] = (byte)(elongation | second << 7);
                        p[27] = channel;
                        BinaryPrimitives.WriteUInt16LittleEndian(p.Slice(30), refl);
                        BinaryPrimitives.WriteUInt16LittleEndian(p.Slice(32), intensity);
                        p[34] = facet;
                        p[35] = channel;
                        p[37] = roi;
                        p[38] = p[39] = second;
                        o += XyzItemSize;
                        n++;
                    }
            }
        full:
            BinaryPrimitives.WriteUInt32LittleEndian(dst.AsSpan(dstAt + 10), (uint)(o - dstAt));
            dst[dstAt + 38] = XyzTypeOf(type);
            dst[dstAt + 39] = (byte)n; dst[dstAt + 40] = (byte)(n >> 8); dst[dstAt + 41] = (byte)(n >> 16);
            BinaryPrimitives.WriteUInt16LittleEndian(dst.AsSpan(dstAt + 42), XyzItemSize);
            return o - dstAt;
        }

        /// <summary>Points the conversion of src gives: of its first packet, or of all its packets one after another.</summary>
        public static int CountXyzPoints(byte[] src, bool allPackets)
        {
            int n = 0;
            for (int at = 0, size; (size = PacketSize(src, at)) > 0; at += size)
            {
                n += CountPoints(src, at, size);
                if (!allPackets)
                    break;
            }
            return n;
        }

        /// <summary>
        /// Converts the first packet of src (or all, one after another) into dst's first dstLen bytes;
        /// the bytes written. When nothing is written, dst's magic is cleared so callers skip it.
        /// </summary>
        public static int ConvertToXyz(byte[] src, byte[] dst, int dstLen, bool allPackets, byte[] angleTable = null)
        {
            int end = Math.Min(dstLen, dst.Length), written = 0;
            for (int at = 0, size; (size = PacketSize(src, at)) > 0; at += size)
            {
                written += ConvertPacket(src, at, size, dst, written, end);
                if (!allPackets)
                    break;
            }
            if (written == 0 && end >= 2)
                dst[0] = dst[1] = 0;
            return written;
        }
    }
}
