// Stand-in of the app's backend: hand-written WAV and PNG helpers.
using System.IO.Compression;
using System.Text;

namespace StandInServer;

public static class Media
{
    /// <summary>Parses a 16-bit PCM WAV; returns false when it is not one.</summary>
    public static bool TryParseWav(byte[] b, out double seconds, out double peak)
    {
        seconds = 0; peak = 0;
        if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return false;
        int channels = 0, rate = 0, bits = 0, pos = 12;
        while (pos + 8 <= b.Length)
        {
            string id = Encoding.ASCII.GetString(b, pos, 4);
            long size = BitConverter.ToUInt32(b, pos + 4);
            int start = pos + 8;
            int len = (int)Math.Min(size, b.Length - start);
            if (id == "fmt " && len >= 16)
            {
                channels = BitConverter.ToUInt16(b, start + 2);
                rate = BitConverter.ToInt32(b, start + 4);
                bits = BitConverter.ToUInt16(b, start + 14);
            }
            else if (id == "data")
            {
                if (channels <= 0 || rate <= 0 || bits != 16) return false;
                int frames = len / (2 * channels);
                seconds = (double)frames / rate;
                int max = 0;
                for (int i = start; i + 1 < start + frames * 2 * channels; i += 2)
                    max = Math.Max(max, Math.Abs((int)BitConverter.ToInt16(b, i)));
                peak = Math.Min(1.0, max / 32768.0);
                return true;
            }
            pos = start + len + (len & 1);
        }
        return false;
    }

    /// <summary>16-bit mono 16 kHz sine tone (440 Hz) with a 44-byte header.</summary>
    public static byte[] SineWav(double seconds)
    {
        const int rate = 16000;
        int n = (int)(Math.Max(1.0, seconds) * rate), dataLen = n * 2;
        var ms = new MemoryStream(44 + dataLen);
        var w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + dataLen); w.Write(Encoding.ASCII.GetBytes("WAVE"));
        w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(dataLen);
        for (int i = 0; i < n; i++) w.Write((short)(Math.Sin(2 * Math.PI * 440 * i / rate) * 0.3 * short.MaxValue));
        w.Flush();
        return ms.ToArray();
    }

    /// <summary>A width x height RGBA PNG filled with one colour.</summary>
    public static byte[] Png(int width, int height, byte r, byte g, byte b, byte a)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0); // filter: none
            for (int x = 0; x < width; x++) { raw.WriteByte(r); raw.WriteByte(g); raw.WriteByte(b); raw.WriteByte(a); }
        }
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, leaveOpen: true)) raw.WriteTo(zs);
        var ihdr = new byte[13];
        BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
        ihdr[8] = 8; ihdr[9] = 6; // 8-bit RGBA
        var png = new MemoryStream();
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", []);
        return png.ToArray();
    }

    /// <summary>Width and height from the IHDR chunk, or null when not a PNG.</summary>
    public static (int W, int H)? PngSize(byte[] b)
    {
        if (b.Length < 24 || b[0] != 137 || b[1] != 80 || b[2] != 78 || b[3] != 71) return null;
        return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var head = new byte[8];
        BE(head, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
        s.Write(head); s.Write(data);
        var crc = new byte[4];
        BE(crc, 0, Crc32(head.AsSpan(4).ToArray().Concat(data).ToArray()));
        s.Write(crc);
    }

    static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

    static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        uint c = (uint)n;
        for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    static uint Crc32(byte[] data)
    {
        uint c = 0xFFFFFFFFu;
        foreach (var x in data) c = CrcTable[(c ^ x) & 0xFF] ^ (c >> 8);
        return c ^ 0xFFFFFFFFu;
    }
}
