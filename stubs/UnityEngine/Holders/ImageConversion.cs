// Stand-in for Unity's ImageConversion (Texture2D.EncodeToPNG / LoadImage): a small real PNG
// encoder (8-bit RGB or RGBA, no filter, zlib from System.IO.Compression) and a decoder for
// ordinary 8-bit non-interlaced PNGs (grey, grey+alpha, RGB, RGBA, palette). Rows are flipped,
// as a PNG starts at the top and a Unity texture at the bottom.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ImageConversion
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var alpha = tex.format != TextureFormat.RGB24;
            var channels = alpha ? 4 : 3;
            var pixels = tex.GetPixels32();

            var raw = new byte[h * (1 + w * channels)];
            var o = 0;
            for (var row = h - 1; row >= 0; row--)
            {
                raw[o++] = 0;
                for (var x = 0; x < w; x++)
                {
                    var c = pixels[row * w + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    if (alpha) raw[o++] = c.a;
                }
            }

            using var png = new MemoryStream();
            png.Write(Signature);
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)w);
            WriteBigEndian(header, 4, (uint)h);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", header);
            using (var compressed = new MemoryStream())
            {
                using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true)) z.Write(raw);
                WriteChunk(png, "IDAT", compressed.ToArray());
            }
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        /// <summary>Replaces the texture's size and pixels with the decoded PNG; false, and the texture unchanged, when the data is not a PNG this decoder reads.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            // markNonReadable is ignored, so the texture stays readable, whereas Unity frees its
            // CPU copy when it is true. Unity also reads JPG data, which gives false here.
            if (!TryDecodePng(data, out var w, out var h, out var pixels)) return false;
            tex.Resize(w, h);
            tex.format = TextureFormat.ARGB32;
            tex.SetPixels32(pixels);
            return true;
        }

        internal static bool TryDecodePng(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            try
            {
                return Decode(data, out width, out height, out pixels);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                return false;
            }
        }

        private static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature)) return false;

            int bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, transparency = null;
            using var idat = new MemoryStream();
            var p = 8;
            while (p + 8 <= data.Length)
            {
                var length = (int)ReadBigEndian(data, p);
                var type = Encoding.ASCII.GetString(data, p + 4, 4);
                var body = p + 8;
                if (length < 0 || body + length + 4 > data.Length) return false;
                switch (type)
                {
                    case "IHDR":
                        width = (int)ReadBigEndian(data, body);
                        height = (int)ReadBigEndian(data, body + 4);
                        bitDepth = data[body + 8];
                        colorType = data[body + 9];
                        interlace = data[body + 12];
                        break;
                    case "PLTE":
                        palette = data.AsSpan(body, length).ToArray();
                        break;
                    case "tRNS":
                        transparency = data.AsSpan(body, length).ToArray();
                        break;
                    case "IDAT":
                        idat.Write(data, body, length);
                        break;
                }
                p = body + length + 4;
                if (type == "IEND") break;
            }

            var channels = colorType switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (width <= 0 || height <= 0 || bitDepth != 8 || interlace != 0 || channels == 0) return false;
            if (colorType == 3 && palette == null) return false;

            var stride = width * channels;
            var raw = new byte[height * stride];
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                var previous = new byte[stride];
                var line = new byte[stride + 1];
                for (var row = 0; row < height; row++)
                {
                    ReadExactly(z, line);
                    Unfilter(line[0], line, previous, channels);
                    Array.Copy(line, 1, raw, row * stride, stride);
                    Array.Copy(line, 1, previous, 0, stride);
                }
            }

            pixels = new Color32[width * height];
            for (var row = 0; row < height; row++)
            for (var x = 0; x < width; x++)
            {
                var i = row * stride + x * channels;
                pixels[(height - 1 - row) * width + x] = colorType switch
                {
                    0 => new Color32(raw[i], raw[i], raw[i], 255),
                    2 => new Color32(raw[i], raw[i + 1], raw[i + 2], 255),
                    3 => new Color32(palette[raw[i] * 3], palette[raw[i] * 3 + 1], palette[raw[i] * 3 + 2],
                                     transparency != null && raw[i] < transparency.Length ? transparency[raw[i]] : (byte)255),
                    4 => new Color32(raw[i], raw[i], raw[i], raw[i + 1]),
                    _ => new Color32(raw[i], raw[i + 1], raw[i + 2], raw[i + 3]),
                };
            }
            return true;
        }

        /// <summary>Undoes a scanline filter in place; line[0] is the filter byte, the bytes follow it.</summary>
        private static void Unfilter(byte filter, byte[] line, byte[] previous, int bpp)
        {
            for (var i = 1; i < line.Length; i++)
            {
                int a = i > bpp ? line[i - bpp] : 0;
                int b = previous[i - 1];
                int c = i > bpp ? previous[i - 1 - bpp] : 0;
                line[i] = filter switch
                {
                    0 => line[i],
                    1 => (byte)(line[i] + a),
                    2 => (byte)(line[i] + b),
                    3 => (byte)(line[i] + ((a + b) >> 1)),
                    4 => (byte)(line[i] + Paeth(a, b, c)),
                    _ => throw new InvalidDataException("Unknown PNG filter " + filter),
                };
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static void ReadExactly(Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) throw new InvalidDataException("PNG image data ends early");
                read += n;
            }
        }

        private static void WriteChunk(Stream stream, string type, byte[] body)
        {
            var chunk = new byte[12 + body.Length];
            WriteBigEndian(chunk, 0, (uint)body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Array.Copy(body, 0, chunk, 8, body.Length);
            WriteBigEndian(chunk, 8 + body.Length, Crc32.Compute(chunk, 4, 4 + body.Length));
            stream.Write(chunk);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint ReadBigEndian(byte[] buffer, int offset) =>
            (uint)(buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3]);
    }
}
