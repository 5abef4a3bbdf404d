// Stand-in for Mono.Android (the Android device): colours, bitmaps (size and bytes only).
using System;
using System.IO;

namespace Android.Graphics;

public struct Color
{
    public byte R, G, B;
    public static Color Rgb(int red, int green, int blue) => new Color { R = (byte)red, G = (byte)green, B = (byte)blue };
}

public class Bitmap : Java.Lang.Object
{
    internal byte[] Bytes;
    public int Width { get; internal set; }
    public int Height { get; internal set; }
    public enum CompressFormat { Jpeg, Png, Webp }
    /// <summary>
    /// Only the reported size changes here, and the original bytes are kept.
    /// </summary>
    public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        => new Bitmap { Bytes = src.Bytes, Width = dstWidth, Height = dstHeight };
    /// <summary>
    /// Writes the original file bytes whatever the format and quality, whereas Android encodes the
    /// pixels.
    /// </summary>
    public bool Compress(CompressFormat format, int quality, Stream stream) { stream.Write(Bytes, 0, Bytes.Length); return true; }
    public void Recycle() { }
}

public static class BitmapFactory
{
    public class Options : Java.Lang.Object
    {
        public bool InJustDecodeBounds;
        public int InSampleSize, OutWidth, OutHeight;
    }

    public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

    public static Bitmap DecodeFile(string pathName, Options opts)
    {
        if (!File.Exists(pathName)) return null;
        var b = File.ReadAllBytes(pathName);
        int w = 0, h = 0;
        if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
        {
            w = Be(b, 16) << 16 | Be(b, 18);
            h = Be(b, 20) << 16 | Be(b, 22);
        }
        else if (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8)
            for (int i = 2; i + 8 < b.Length;)
            {
                int m = b[i + 1];
                if (b[i] != 0xFF || m == 0xFF) i++;
                else if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = Be(b, i + 5); w = Be(b, i + 7); break; }
                else i += m == 0x01 || m >= 0xD0 && m <= 0xD8 ? 2 : 2 + Be(b, i + 2);
            }
        if (w == 0 || h == 0) return null;
        if (opts != null)
        {
            if (opts.InJustDecodeBounds) { opts.OutWidth = w; opts.OutHeight = h; return null; }
            // Divides by the exact sample size, whereas Android rounds it down to a power of two,
            // so 5 behaves like 4 on a device.
            int s = Math.Max(1, opts.InSampleSize);
            opts.OutWidth = w = Math.Max(1, w / s);
            opts.OutHeight = h = Math.Max(1, h / s);
        }
        return new Bitmap { Bytes = b, Width = w, Height = h };
    }

    static int Be(byte[] b, int i) => b[i] << 8 | b[i + 1];
}
