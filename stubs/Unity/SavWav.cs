// Stand-in of the SavWav helper the app's scripts call (an outside Unity script that saves an
// AudioClip as a WAV file), for running the app's scripts off-engine. Writes through NAudio.
using System;
using System.IO;
using NAudio.Wave;
using UnityEngine;

public static class SavWav
{
    /// <summary>
    /// Writes Application.persistentDataPath/filename (".wav" added when missing) as 16-bit PCM with
    /// the clip's channels and frequency.
    /// </summary>
    public static bool Save(string filename, AudioClip clip)
    {
        if (clip == null) throw new ArgumentNullException(nameof(clip));
        if (!filename.EndsWith(".wav", StringComparison.OrdinalIgnoreCase)) filename += ".wav";
        string path = Path.Combine(Application.persistentDataPath, filename);
        Directory.CreateDirectory(Path.GetDirectoryName(path));

        var samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        var pcm = new byte[samples.Length * 2];
        for (int i = 0; i < samples.Length; i++)
        {
            short s = (short)(Math.Clamp(samples[i], -1f, 1f) * 32767f);
            pcm[2 * i] = (byte)s;
            pcm[2 * i + 1] = (byte)(s >> 8);
        }
        using (var writer = new WaveFileWriter(path, new WaveFormat(clip.frequency, 16, clip.channels)))
            writer.Write(pcm, 0, pcm.Length);
        return true;
    }
}
