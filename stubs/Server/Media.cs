// Stand-in of the app's backend: WAV and PNG helpers, handed on to NAudio.Core and StbImageSharp/StbImageWriteSharp.
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace StandInServer;

public static class Media
{
    /// <summary>Reads a 16-bit PCM WAV's length and loudest sample; returns false when it is not one.</summary>
    public static bool TryParseWav(byte[] b, out double seconds, out double peak)
    {
        seconds = 0; peak = 0;
        try
        {
            using var reader = new WaveFileReader(new MemoryStream(b));
            if (reader.WaveFormat.Encoding != WaveFormatEncoding.Pcm || reader.WaveFormat.BitsPerSample != 16) return false;
            seconds = (double)reader.SampleCount / reader.WaveFormat.SampleRate;
            ISampleProvider samples = reader.ToSampleProvider();
            var buffer = new float[4096];
            for (int n; (n = samples.Read(buffer)) > 0;)
                for (int i = 0; i < n; i++) peak = Math.Max(peak, Math.Abs(buffer[i]));
            peak = Math.Min(1.0, peak);
            return true;
        }
        catch (Exception e) when (e is FormatException or EndOfStreamException) { return false; }
    }

    /// <summary>16-bit mono 16 kHz sine tone (440 Hz), at least a second long.</summary>
    public static byte[] SineWav(double seconds)
    {
        var tone = new SignalGenerator(16000, 1) { Frequency = 440, Gain = 0.3 }.Take(TimeSpan.FromSeconds(Math.Max(1.0, seconds)));
        var ms = new MemoryStream();
        WaveFileWriter.WriteWavFileToStream(ms, tone.ToWaveProvider16());
        return ms.ToArray();
    }

    /// <summary>A width x height RGBA PNG filled with one colour.</summary>
    public static byte[] Png(int width, int height, byte r, byte g, byte b, byte a)
    {
        var ms = new MemoryStream();
        byte[] pixels = Enumerable.Repeat(new[] { r, g, b, a }, width * height).SelectMany(p => p).ToArray();
        new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
        return ms.ToArray();
    }

    /// <summary>Width and height of a picture, or null when it is none.</summary>
    public static (int W, int H)? PngSize(byte[] b) =>
        StbImageSharp.ImageInfo.FromStream(new MemoryStream(b)) is { } info ? (info.Width, info.Height) : null;
}
