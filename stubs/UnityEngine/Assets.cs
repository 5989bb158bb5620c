// Stand-in for UnityEngine's assets: TextAsset, Texture/Texture2D (PNG size and bytes), Sprite, AudioClip, Material, Shader, Mesh.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
        public byte[] bytes { get { return data; } }
        public string text { get { return Web.Utf8(data); } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        byte[] image;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height;
        }

        // Reads the size of PNG (IHDR) or JPEG (SOF) data and keeps the bytes.
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            width = w; height = h; image = data;
            return true;
        }
        public byte[] EncodeToPNG() { return image != null && IsPng(image) ? (byte[])image.Clone() : BlankPng(width, height); }

        static bool IsPng(byte[] d) { return d != null && d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G'; }
        static int BE32(byte[] d, int o) { return d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]; }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (IsPng(d)) { w = BE32(d, 16); h = BE32(d, 20); return w > 0 && h > 0; }
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int m = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6]; w = d[i + 7] << 8 | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        // A fully transparent RGBA PNG of the given size.
        static byte[] BlankPng(int w, int h)
        {
            w = Math.Max(1, w); h = Math.Max(1, h);
            var ms = new MemoryStream();
            ms.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Put32(ihdr, 0, w); Put32(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(ms, "IHDR", ihdr);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) z.Write(row);
            }
            Chunk(ms, "IDAT", raw.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
        static void Put32(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put32(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint c = Crc(0xFFFFFFFFu, head, 4, 4);
            c = Crc(c, data, 0, data.Length) ^ 0xFFFFFFFFu;
            var cb = new byte[4]; Put32(cb, 0, (int)c); s.Write(cb);
        }
        static uint[] crcTable;
        static uint Crc(uint c, byte[] b, int o, int n)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { uint k = i; for (int j = 0; j < 8; j++) k = (k & 1) != 0 ? 0xEDB88320u ^ (k >> 1) : k >> 1; t[i] = k; }
                crcTable = t;
            }
            for (int i = o; i < o + n; i++) c = crcTable[(c ^ b[i]) & 0xFF] ^ (c >> 8);
            return c;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class AudioClip : Object
    {
        internal byte[] data;
        internal float length;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!known.TryGetValue(name, out var s) || !s) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        internal Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public Vector3[] normals { get; private set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; private set; }

        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors32 = new Color32[0]; normals = new Vector3[0]; triangles = new int[0]; bounds = default(Bounds); }
        public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
        public void SetUVs(int channel, List<Vector2> v) { if (channel == 0) uv = v.ToArray(); }
        public void SetColors(List<Color32> c) { colors32 = c.ToArray(); }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default(Bounds); return; }
            Vector3 a = vertices[0], b = vertices[0];
            foreach (var v in vertices)
            {
                a = new Vector3(Math.Min(a.x, v.x), Math.Min(a.y, v.y), Math.Min(a.z, v.z));
                b = new Vector3(Math.Max(b.x, v.x), Math.Max(b.y, v.y), Math.Max(b.z, v.z));
            }
            bounds = new Bounds((a + b) * 0.5f, b - a);
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int i0 = triangles[i], i1 = triangles[i + 1], i2 = triangles[i + 2];
                var f = Vector3.Cross(vertices[i1] - vertices[i0], vertices[i2] - vertices[i0]);
                n[i0] += f; n[i1] += f; n[i2] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }
}
