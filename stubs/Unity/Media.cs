// Stand-in of Unity's media types (textures, sprites, web camera, audio clips and sources,
// microphone) for running the app's scripts off-engine. No rendering and no sound output: pictures
// are pixel arrays, sounds are sample arrays, and time is the engine's simulated time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NAudio.Wave;
using StandIn;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected Texture() { }
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public class Texture2D : Texture
    {
        readonly int w, h;
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture has out of range width / height");
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        public override int width { get { return w; } }
        public override int height { get { return h; } }

        /// <summary>Row by row from the bottom-left corner, as Unity.</summary>
        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            byte[] rgba = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[y * w + x];
                    int o = ((h - 1 - y) * w + x) * 4; // PNG rows go top-down
                    rgba[o] = ToByte(c.r); rgba[o + 1] = ToByte(c.g); rgba[o + 2] = ToByte(c.b); rgba[o + 3] = ToByte(c.a);
                }
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rgba, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        /// <summary>Decodes PNG or JPEG bytes; null when they are not a picture.</summary>
        internal static Texture2D Decode(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
            if (img == null || img.Width <= 0 || img.Height <= 0) return null;
            var tex = new Texture2D(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int o = ((img.Height - 1 - y) * img.Width + x) * 4;
                    tex.pixels[y * img.Width + x] = new Color(img.Data[o] / 255f, img.Data[o + 1] / 255f, img.Data[o + 2] / 255f, img.Data[o + 3] / 255f);
                }
            return tex;
        }

        static byte ToByte(float v) { return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f); }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, name = "" };
        }
    }

    public struct WebCamDevice
    {
        internal WebCamDevice(string name) { this.name = name; }
        public string name { get; }
    }

    /// <summary>The camera sees the PNG named by the setting STANDIN_CAMERA.</summary>
    public class WebCamTexture : Texture
    {
        readonly string device;
        Texture2D picture;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            device = deviceName;
        }

        public static WebCamDevice[] devices
        {
            get
            {
                string file = Settings.Get("STANDIN_CAMERA", "");
                return !string.IsNullOrEmpty(file) && File.Exists(file) ? new[] { new WebCamDevice("Camera") } : new WebCamDevice[0];
            }
        }

        public bool isPlaying { get; private set; }
        public bool videoVerticallyMirrored { get { return false; } }
        public override int width { get { return Picture() != null ? picture.width : 16; } }
        public override int height { get { return Picture() != null ? picture.height : 16; } }

        public void Play()
        {
            if (Picture() == null) { Debug.LogError("Couldn't find a webcam device named '" + device + "'"); return; }
            isPlaying = true;
        }


        public Color[] GetPixels()
        {
            return Picture() != null ? picture.GetPixels() : new Color[width * height];
        }

        Texture2D Picture()
        {
            if (picture != null) return picture;
            WebCamDevice[] devs = devices;
            if (devs.Length == 0 || (!string.IsNullOrEmpty(device) && device != devs[0].name)) return null;
            try { picture = Texture2D.Decode(File.ReadAllBytes(Settings.Get("STANDIN_CAMERA", ""))); }
            catch (IOException) { picture = null; }
            return picture;
        }
    }

    public class AudioClip : Object
    {
        float[] buffer; // interleaved, allocated on first write
        internal MicRecording recording; // set while a microphone fills this clip

        internal AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        /// <summary>Reads data.Length values from sample offsetSamples on, wrapping around the end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            recording?.Sync();
            if (buffer == null) { Array.Clear(data); return true; }
            long start = Wrap((long)offsetSamples * channels);
            for (int i = 0; i < data.Length; i++) data[i] = buffer[(start + i) % buffer.Length];
            return true;
        }

        /// <summary>Writes data from sample offsetSamples on, wrapping around the end.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            recording?.Sync();
            float[] b = Buffer();
            long start = Wrap((long)offsetSamples * channels);
            for (int i = 0; i < data.Length; i++) b[(start + i) % b.Length] = data[i];
            return true;
        }

        internal bool HasBuffer { get { return buffer != null; } }
        internal float[] Buffer() { return buffer ??= new float[(long)samples * channels]; }

        long Wrap(long index)
        {
            long total = (long)samples * channels;
            return ((index % total) + total) % total;
        }
    }

    public class AudioSource : Behaviour
    {
        float vol = 1f;
        bool playing;
        double endTime;

        public AudioClip clip { get; set; }
        public float volume { get { return vol; } set { vol = Math.Clamp(value, 0f, 1f); } }

        /// <summary>Playing lasts clip.length seconds of simulated unscaled time.</summary>
        public bool isPlaying { get { return playing && Time.realtimeSinceStartup < endTime; } }

        public void Play()
        {
            if (clip == null) return;
            string owner = gameObject != null ? gameObject.name : name;
            Debug.Log("AudioSource " + owner + " plays " + clip.name + " (" + clip.length.ToString(CultureInfo.InvariantCulture) + " s)");
            playing = true;
            endTime = (double)Time.realtimeSinceStartup + clip.length;
        }

    }

    /// <summary>
    /// Microphones named by the setting STANDIN_MICS (';'-separated; absent: one "Microphone"; empty:
    /// none). They hear the WAV named by STANDIN_MIC_WAV, or silence.
    /// </summary>
    public static class Microphone
    {
        static readonly Dictionary<string, MicRecording> recordings = new Dictionary<string, MicRecording>();

        public static string[] devices
        {
            get
            {
                string mics = Settings.Get("STANDIN_MICS", null);
                if (mics == null) return new[] { "Microphone" };
                return mics.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            }
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string[] devs = devices;
            string dev = string.IsNullOrEmpty(deviceName) ? (devs.Length > 0 ? devs[0] : null) : deviceName;
            if (dev == null || Array.IndexOf(devs, dev) < 0)
            {
                Debug.LogError("Starting microphone failed: no microphone device named '" + deviceName + "'");
                return null;
            }
            if (lengthSec <= 0 || frequency <= 0)
            {
                Debug.LogError("Starting microphone failed: length and frequency must be greater than zero");
                return null;
            }
            End(dev);
            var clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            var rec = new MicRecording(clip, loop, frequency, Time.realtimeSinceStartup, ReadSource(frequency));
            clip.recording = rec;
            recordings[dev] = rec;
            return clip;
        }

        /// <summary>Samples written so far (wrapped when looping); 0 when the device isn't recording.</summary>
        public static int GetPosition(string deviceName)
        {
            MicRecording rec = Find(deviceName);
            if (rec == null) return 0;
            rec.Sync();
            if (!rec.Active) return 0;
            return (int)(rec.Loop ? rec.Written % rec.Clip.samples : rec.Written);
        }

        public static void End(string deviceName)
        {
            MicRecording rec = Find(deviceName);
            if (rec == null) return;
            rec.Sync();
            rec.Active = false;
            foreach (var kv in recordings)
                if (kv.Value == rec) { recordings.Remove(kv.Key); break; }
        }

        public static bool IsRecording(string deviceName)
        {
            MicRecording rec = Find(deviceName);
            if (rec == null) return false;
            rec.Sync();
            return rec.Active;
        }

        /// <summary>Stops every recording (clips keep their data); for StandIn.Phone.Reset.</summary>
        internal static void EndAll()
        {
            foreach (var rec in recordings.Values) rec.Active = false;
            recordings.Clear();
        }

        /// <summary>null or "": the device currently recording.</summary>
        static MicRecording Find(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                foreach (var rec in recordings.Values)
                    if (rec.Active) return rec;
                return null;
            }
            return recordings.TryGetValue(deviceName, out var r) ? r : null;
        }

        /// <summary>The WAV the microphone hears, mono-mixed and resampled to frequency (nearest sample).</summary>
        static float[] ReadSource(int frequency)
        {
            string path = Settings.Get("STANDIN_MIC_WAV", "");
            if (string.IsNullOrEmpty(path)) return null;
            byte[] bytes;
            try { bytes = File.ReadAllBytes(path); }
            catch (IOException e) { Debug.LogError("Microphone: cannot read " + path + ": " + e.Message); return null; }
            if (!WavCodec.TryDecode(bytes, out float[] data, out int channels, out int rate))
            {
                Debug.LogError("Microphone: " + path + " is not a WAV file");
                return null;
            }
            int frames = data.Length / channels;
            var mono = new float[(long)frames * frequency / rate];
            for (long n = 0; n < mono.Length; n++)
            {
                long f = Math.Min(frames - 1, (long)Math.Round(n * (double)rate / frequency));
                float sum = 0;
                for (int c = 0; c < channels; c++) sum += data[f * channels + c];
                mono[n] = sum / channels;
            }
            return mono;
        }
    }

    /// <summary>One microphone recording; brings its clip up to the current simulated time on Sync.</summary>
    internal sealed class MicRecording
    {
        internal readonly AudioClip Clip;
        internal readonly bool Loop;
        readonly int frequency;
        readonly double startTime;
        readonly float[] source; // at the clip's frequency; null = silence
        internal long Written;
        internal bool Active = true;

        internal MicRecording(AudioClip clip, bool loop, int frequency, double startTime, float[] source)
        {
            Clip = clip; Loop = loop; this.frequency = frequency; this.startTime = startTime; this.source = source;
        }

        internal void Sync()
        {
            if (!Active) return;
            long len = Clip.samples;
            long target = (long)Math.Floor(((double)Time.realtimeSinceStartup - startTime) * frequency);
            if (!Loop) target = Math.Min(target, len);
            if (target > Written)
            {
                for (long n = Math.Max(Written, target - len); n < target; n++)
                {
                    float v = source != null && n < source.Length ? source[n] : 0f;
                    if (v != 0f || Clip.HasBuffer) Clip.Buffer()[n % len] = v;
                }
                Written = target;
            }
            if (!Loop && Written >= len)
            {
                Active = false;
                Clip.recording = null;
            }
        }
    }

    /// <summary>WAV decoding (any PCM or float format) through NAudio.</summary>
    internal static class WavCodec
    {
        internal static bool TryDecode(byte[] bytes, out float[] samples, out int channels, out int rate)
        {
            samples = null; channels = 0; rate = 0;
            if (bytes == null || bytes.Length == 0) return false;
            try
            {
                using (var reader = new WaveFileReader(new MemoryStream(bytes)))
                {
                    ISampleProvider provider = reader.ToSampleProvider();
                    channels = provider.WaveFormat.Channels;
                    rate = provider.WaveFormat.SampleRate;
                    var all = new List<float>();
                    var chunk = new float[8192];
                    int read;
                    while ((read = provider.Read(chunk)) > 0)
                        all.AddRange(new ArraySegment<float>(chunk, 0, read));
                    samples = all.ToArray();
                    return channels > 0 && rate > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
