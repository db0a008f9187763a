// Stand-in for UnityEngine's asset types: TextAsset, Texture, Texture2D, RenderTexture, Sprite,
// Material, AudioClip, AnimationClip. Nothing is rendered: textures keep their size (read from the
// PNG/JPEG header) and EncodeToPNG writes a valid PNG of that size with blank pixels.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
            text = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
        }
        public string text { get; }
        public byte[] bytes { get; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// format and mipChain are ignored. Unity's texture takes that pixel format and, when
        /// asked, a mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Copies from RenderTexture.active; there is no renderer, so nothing changes.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Unity uploads changed pixels to the GPU here. This stub keeps no pixels, so the call
        /// does nothing.
        /// </summary>
        public void Apply() { }

        /// <summary>Takes the size of a PNG or JPEG image; false (size unchanged) for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h))
                return false;
            width = w;
            height = h;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] ihdr = new byte[13];
            BE(ihdr, 0, width);
            BE(ihdr, 4, height);
            ihdr[8] = 8; // bit depth
            ihdr[9] = 6; // RGBA
            Chunk(png, "IHDR", ihdr);
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 4]; // filter byte 0, then transparent pixels
                for (int y = 0; y < height; y++)
                    zs.Write(row);
            }
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BE(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] tail = new byte[4];
            BE(tail, 0, (int)~crc);
            s.Write(tail);
        }

        /// <summary>Width and height from a PNG's IHDR or a JPEG's SOF marker.</summary>
        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24)
                return false;
            if (d[0] == 137 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8)
                return false;
            for (int i = 2; i + 8 < d.Length && d[i] == 0xFF;)
            {
                byte m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// rect and pivot are dropped and only the texture is kept, unlike Unity, whose sprite
        /// keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
        internal Renderer owner;
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (var kv in source.mFloats) mFloats[kv.Key] = kv.Value;
        }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) { mFloats[name] = value; }
    }

    public class AudioClip : Object { }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; 0 unless set (the player sets the clips' lengths).</summary>
        public float length { get; set; }
    }
}
