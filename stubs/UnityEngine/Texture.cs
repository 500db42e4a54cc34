// Stand-in for the Unity engine's textures: Texture2D keeps its pixels in memory (SetPixel,
// GetPixel, Apply) and EncodeToPNG writes a real PNG. RenderTexture holds a size, and the pixels of
// a texture Graphics.Blit copied into it; nothing else is drawn into it (the renderer is not
// rebuilt), so ReadPixels reads those copied pixels or black. Unity is not on this machine.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps its pixels in one Color array, indexed y * width + x with row 0 at the
    /// bottom, which the pixel calls, ReadPixels and both PNG routines share.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63, RG16 = 62 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            base.width = width; base.height = height; format = textureFormat;
            m_Pixels = new Color[width * height];
        }
        protected internal override void OnCloned() { m_Pixels = (Color[])m_Pixels.Clone(); }
        static Color[] Fill(int n, Color c) { var a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, whatever wrapMode holds,
        /// while Unity repeats them when the wrap mode is Repeat; GetPixelBilinear inherits this
        /// clamping.
        /// </summary>
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.LerpUnclamped(a, b, fy);
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public Color32[] GetPixels32() { var r = new Color32[m_Pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i]; return r; }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++) m_Pixels[i] = colors[i]; }
        /// <summary>
        /// These do nothing here, because writes land in the array at once; Unity needs Apply to
        /// upload them to the GPU before rendering sees them.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Reinitialize(int width, int height) { base.width = width; base.height = height; m_Pixels = new Color[width * height]; return true; }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Reinitialize(width, height); }
        public bool Resize(int width, int height) => Reinitialize(width, height);
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Reinitialize(width, height, format, hasMipMap);
        /// <summary>Reads from the active render target: what Graphics.Blit copied into it, else black (nothing is rendered).</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++) for (int x = 0; x < (int)source.width; x++)
                SetPixel(destX + x, destY + y, rt != null && rt.m_Copy != null ? rt.m_Copy.GetPixel((int)source.x + x, (int)source.y + y) : Color.black);
        }

        /// <summary>A real PNG (8-bit RGBA, rows from the top as PNG stores them).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = m_Pixels[y * width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }
        static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            var c = new byte[4]; BE(c, 0, crc); s.Write(c);
        }
        static uint Crc(byte[] b, int o, int n, uint crc)
        {
            for (int i = o; i < o + n; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }

        /// <summary>Reads an 8-bit PNG (grey, RGB or RGBA, not interlaced) into the texture.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG is parsed here; Unity's LoadImage also decodes JPEG.
            try
            {
                int pos = 8, w = 0, h = 0, type = 0;
                var idat = new MemoryStream();
                while (pos + 8 <= data.Length)
                {
                    int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                    string t = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                    if (t == "IHDR") { w = (data[pos + 8] << 24) | (data[pos + 9] << 16) | (data[pos + 10] << 8) | data[pos + 11]; h = (data[pos + 12] << 24) | (data[pos + 13] << 16) | (data[pos + 14] << 8) | data[pos + 15]; type = data[pos + 17]; }
                    else if (t == "IDAT") idat.Write(data, pos + 8, len);
                    pos += 12 + len;
                }
                int bpp = type == 6 ? 4 : type == 2 ? 3 : type == 4 ? 2 : 1;
                idat.Position = 0;
                var raw = new MemoryStream();
                using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
                byte[] r = raw.ToArray();
                Reinitialize(w, h);
                var prev = new byte[w * bpp];
                for (int y = 0; y < h; y++)
                {
                    int f = r[y * (w * bpp + 1)], o = y * (w * bpp + 1) + 1;
                    var cur = new byte[w * bpp];
                    for (int i = 0; i < cur.Length; i++)
                    {
                        int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = r[o + i];
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        cur[i] = (byte)(f == 1 ? x + a : f == 2 ? x + b : f == 3 ? x + (a + b) / 2 : f == 4 ? x + (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : x);
                    }
                    for (int x = 0; x < w; x++)
                    {
                        int q = x * bpp;
                        Color32 col = bpp >= 3 ? new Color32(cur[q], cur[q + 1], cur[q + 2], bpp == 4 ? cur[q + 3] : (byte)255) : new Color32(cur[q], cur[q], cur[q], bpp == 2 ? cur[q + 1] : (byte)255);
                        m_Pixels[(h - 1 - y) * w + x] = col;
                    }
                    prev = cur;
                }
                return true;
            }
            catch (Exception) { return false; }
        }
    }


    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        /// <summary>The pixels Graphics.Blit copied in (null until then).</summary>
        internal Texture2D m_Copy;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary keeps nothing, while Unity's pair
        /// reuses textures from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
        public bool Create() => true;
        public void Release() { }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    // PointAttributes.cs imports this namespace and uses none of its types.
    internal enum GraphicsFormat { None }
}
