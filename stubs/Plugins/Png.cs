// Helper for the camera, gallery and screenshot stand-ins: builds a solid-colour PNG image.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Plugins
{
    static class Png
    {
        static readonly uint[] crcTable = new uint[256];

        static Png()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                crcTable[n] = c;
            }
        }

        public static byte[] Solid(int width, int height, byte r, byte g, byte b)
        {
            var row = new byte[1 + width * 3];
            for (int i = 1; i < row.Length; i += 3) { row[i] = r; row[i + 1] = g; row[i + 2] = b; }
            var z = new MemoryStream();
            z.WriteByte(0x78);
            z.WriteByte(0x9C);
            uint s1 = 1, s2 = 0;
            using (var d = new DeflateStream(z, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++)
                {
                    d.Write(row, 0, row.Length);
                    foreach (var v in row) { s1 = (s1 + v) % 65521; s2 = (s2 + s1) % 65521; }
                }
            Write(z, (s2 << 16) | s1);
            var head = new MemoryStream();
            Write(head, (uint)width);
            Write(head, (uint)height);
            head.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", head.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var t = Encoding.ASCII.GetBytes(type);
            Write(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            uint c = 0xFFFFFFFF;
            foreach (var v in t) c = crcTable[(c ^ v) & 0xFF] ^ (c >> 8);
            foreach (var v in data) c = crcTable[(c ^ v) & 0xFF] ^ (c >> 8);
            Write(s, ~c);
        }

        static void Write(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }
    }
}
