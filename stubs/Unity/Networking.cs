// Stand-in of Unity's networking (UnityWebRequest, download handlers, WWW, WWWForm) for running
// the app's scripts off-engine. Every request is made synchronously inside the call, so runs are
// deterministic; requests to other machines go to the stand-in server named by STANDIN_SERVER.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using StandIn;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    /// <summary>Maps URLs to this machine or the stand-in server and sends requests at once.</summary>
    internal static class StandInWeb
    {
        internal sealed class Result
        {
            internal long Code;
            internal string Reason = "";
            internal byte[] Body = Array.Empty<byte>();
            internal string NetworkError; // null when a reply (of any status) arrived
        }

        /// <summary>
        /// Every server certificate is accepted, and a request gives up after 30 seconds. Unity
        /// rejects certificates that fail validation unless a certificateHandler accepts them, and
        /// a UnityWebRequest has no timeout by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            SslOptions = { RemoteCertificateValidationCallback = delegate { return true; } },
        })
        { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// The URL actually requested: file:// and this machine's URLs as they are, other hosts on the
        /// stand-in server (same path and query); null when the host can't be resolved.
        /// </summary>
        internal static string Map(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return null;
            string u = url.Trim();
            if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return u;
            if (!u.Contains("://")) u = "http://" + u;
            if (!Uri.TryCreate(u, UriKind.Absolute, out Uri uri) || uri.Host.Length == 0) return null;
            if (uri.IsLoopback) return u;
            // Unlike Unity, which contacts the named host, any host that is not loopback is
            // replaced by the STANDIN_SERVER address, keeping path and query. A request for /a?b=1
            // on another host goes to that server plus /a?b=1. With no server set, the request
            // fails as an unresolved host.
            string server = Settings.Get("STANDIN_SERVER", "");
            if (string.IsNullOrWhiteSpace(server)) return null;
            return server.Trim().TrimEnd('/') + uri.PathAndQuery;
        }

        internal static Result Send(string method, string url, List<KeyValuePair<string, string>> headers, HttpContent content)
        {
            string target = Map(url);
            if (target == null) return new Result { NetworkError = "Cannot resolve destination host" };
            if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return ReadFile(target);
            using (var request = new HttpRequestMessage(new HttpMethod(method), target) { Content = content })
            {
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            content.Headers.Remove("Content-Type");
                            content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                try
                {
                    using (HttpResponseMessage response = client.Send(request))
                    using (var body = new MemoryStream())
                    {
                        response.Content.ReadAsStream().CopyTo(body);
                        return new Result { Code = (long)response.StatusCode, Reason = response.ReasonPhrase ?? "", Body = body.ToArray() };
                    }
                }
                catch (HttpRequestException e)
                {
                    bool unresolved = e.InnerException is SocketException s
                        && (s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.NoData);
                    return new Result { NetworkError = unresolved ? "Cannot resolve destination host" : "Cannot connect to destination host" };
                }
                catch (OperationCanceledException)
                {
                    return new Result { NetworkError = "Request timeout" };
                }
                catch (IOException)
                {
                    return new Result { NetworkError = "Cannot connect to destination host" };
                }
            }
        }

        static Result ReadFile(string url)
        {
            string path = url.Substring("file://".Length);
            if (path.Length >= 3 && path[0] == '/' && path[2] == ':') path = path.Substring(1); // file:///C:/...
            if (!File.Exists(path)) path = Uri.UnescapeDataString(path);
            try { return new Result { Code = 200, Reason = "OK", Body = File.ReadAllBytes(path) }; }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new Result { NetworkError = "Cannot connect to destination host" };
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly string method;
        readonly WWWForm form;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        bool sent;

        UnityWebRequest(string url, string method, WWWForm form, DownloadHandler handler)
        {
            this.url = url;
            this.method = method;
            this.form = form;
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET", null, new DownloadHandlerBuffer()); }
        public static UnityWebRequest Post(string url, WWWForm form) { return new UnityWebRequest(url, "POST", form ?? new WWWForm(), new DownloadHandlerBuffer()); }
        internal static UnityWebRequest GetWith(string url, DownloadHandler handler) { return new UnityWebRequest(url, "GET", null, handler); }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return !isNetworkError && responseCode >= 400; } }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a request header with a null value");
            headers.RemoveAll(h => h.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Makes the request at once; the returned operation is already done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be modified");
            sent = true;
            // The request runs to the end on this thread, so code, error and body are already set
            // when SendWebRequest returns. In Unity the call only starts the request, and the
            // operation turns done on a later frame.
            StandInWeb.Result r = StandInWeb.Send(method, url, headers, form?.ToContent());
            if (r.NetworkError != null)
            {
                isNetworkError = true;
                responseCode = 0;
                error = r.NetworkError;
            }
            else
            {
                responseCode = r.Code;
                error = r.Code >= 400 ? "HTTP/1.1 " + r.Code.ToString(CultureInfo.InvariantCulture) + " " + r.Reason : null;
                downloadHandler?.Receive(r.Body);
            }
            var op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
        }
    }

    /// <summary>
    /// Unlike Unity's class, this operation has no webRequest property.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] received;

        public byte[] data { get { return received; } }
        public string text { get { return received == null ? "" : Decode(received); } }

        internal virtual void Receive(byte[] body) { received = body; }
        public virtual void Dispose() { }

        internal static string Decode(byte[] bytes)
        {
            string s = Encoding.UTF8.GetString(bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        public DownloadHandlerTexture() { }

        /// <summary>The PNG/JPEG body as a texture; null when it is not a picture.</summary>
        public Texture2D texture { get { return decoded ??= Texture2D.Decode(data); } }

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            decoded = null;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string url) { return UnityWebRequest.GetWith(url, new DownloadHandlerTexture()); }
    }

    /// <summary>Kept for scripts that subclass it; the stand-in never asks it.</summary>
    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) { return false; }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] contents, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents ?? Array.Empty<byte>(), fileName ?? fieldName + ".bin", mimeType ?? "application/octet-stream"));
        }

        /// <summary>URL-encoded with only fields; multipart with binary data (as file parts).</summary>
        internal HttpContent ToContent()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multipart = new MultipartFormDataContent();
            foreach (var f in fields) multipart.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            foreach (var f in files)
            {
                var part = new ByteArrayContent(f.contents);
                part.Headers.TryAddWithoutValidation("Content-Type", f.mimeType);
                multipart.Add(part, f.field, f.fileName);
            }
            return multipart;
        }
    }

    /// <summary>A GET made at once: done as soon as it is constructed.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string address;
        readonly StandInWeb.Result result;

        public WWW(string url)
        {
            address = url;
            result = StandInWeb.Send("GET", url, null, null);
        }

        public override bool keepWaiting { get { return false; } }
        public byte[] bytes { get { return result.Body; } }

        public string error
        {
            get
            {
                if (result.NetworkError != null) return result.NetworkError;
                return result.Code >= 400 ? result.Code.ToString(CultureInfo.InvariantCulture) + " " + result.Reason : null;
            }
        }

        /// <summary>A new texture from the bytes each time; an 8x8 blank one when they are not a picture.</summary>
        public Texture2D texture { get { return Texture2D.Decode(result.Body) ?? new Texture2D(8, 8); } }

        /// <summary>The bytes as a WAV clip; null (and an error logged) when they are not one.</summary>
        public AudioClip GetAudioClip()
        {
            // Only WAV data is decoded here, while Unity's GetAudioClip also handles other audio
            // formats such as Ogg Vorbis.
            if (!WavCodec.TryDecode(result.Body, out float[] samples, out int channels, out int rate))
            {
                Debug.LogError("WWW.GetAudioClip: " + address + " is not a WAV file" + (error != null ? " (" + error + ")" : ""));
                return null;
            }
            string clipName = Path.GetFileNameWithoutExtension(address.Split('?')[0]);
            var clip = AudioClip.Create(clipName, Math.Max(1, samples.Length / channels), channels, rate, false);
            clip.SetData(samples, 0);
            return clip;
        }

        public void Dispose() { }
    }
}
