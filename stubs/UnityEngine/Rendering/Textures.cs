// Stand-in for the Unity engine (headless): textures with real pixel buffers (RGBA bytes), read back and encoded to PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        internal byte[] m_Pixels;   // RGBA, rows from the bottom up as Unity keeps them
        public int width { get; }
        public int height { get; }

        protected Texture() : this(0, 0) { }
        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new byte[Math.Max(0, width) * Math.Max(0, height) * 4];
        }

        internal void Fill(Color c)
        {
            byte r = To8(c.r), g = To8(c.g), b = To8(c.b), a = To8(c.a);
            for (int i = 0; i < m_Pixels.Length; i += 4) { m_Pixels[i] = r; m_Pixels[i + 1] = g; m_Pixels[i + 2] = b; m_Pixels[i + 3] = a; }
        }
        static byte To8(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
    }

    public class RenderTexture : Texture
    {
        /// The texture that ReadPixels reads; null means the screen.
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : base(width, height) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height) { }
    }

    public class Texture2D : Texture
    {
        readonly bool m_Alpha;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            m_Alpha = textureFormat != TextureFormat.RGB24;
        }

        /// Copies a block of the active render texture into this texture at (destX, destY). Headless the
        /// screen itself is never drawn, so reading it gives black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    int to = (ty * width + tx) * 4;
                    if (src == null || sx + x >= src.width || sy + y >= src.height || sx + x < 0 || sy + y < 0)
                    {
                        m_Pixels[to] = m_Pixels[to + 1] = m_Pixels[to + 2] = 0; m_Pixels[to + 3] = 255;
                        continue;
                    }
                    Buffer.BlockCopy(src.m_Pixels, ((sy + y) * src.width + sx + x) * 4, m_Pixels, to, 4);
                    if (!m_Alpha) m_Pixels[to + 3] = 255;
                }
        }

        /// Uploads to the graphics card in Unity; the pixels are already where they are read from here.
        public void Apply() { }

        /// A PNG (8-bit RGBA, no filtering) of the pixels, top row first as PNG wants it.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(m_Pixels, y * width * 4, width * 4);
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            WriteBE(ihdr, 0, (uint)width); WriteBE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;   // 8 bits, RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            WriteBE(tail, 0, ~crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }

        static void WriteBE(byte[] a, int o, uint v) { a[o] = (byte)(v >> 24); a[o + 1] = (byte)(v >> 16); a[o + 2] = (byte)(v >> 8); a[o + 3] = (byte)v; }
    }
}
