// Stand-in for UnityEngine.WWW and UnityEngine.Networking (UnityWebRequest, DownloadHandler*): real requests on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Web
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        internal static string Utf8(byte[] b)
        {
            if (b == null) return "";
            int o = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, o, b.Length - o);
        }

        // http(s) through HttpClient; file:// and plain paths from disk. Returns (bytes, error, status).
        internal static async Task<(byte[], string, long)> Fetch(string url)
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (var r = await http.GetAsync(url).ConfigureAwait(false))
                    {
                        var b = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        var code = (long)r.StatusCode;
                        return r.IsSuccessStatusCode ? (b, null, code) : (b, code + " " + r.ReasonPhrase, code);
                    }
                }
                var path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                if (!File.Exists(path)) return (null, "Couldn't open file " + path, 0);
                return (await File.ReadAllBytesAsync(path).ConfigureAwait(false), null, 0);
            }
            catch (Exception e) { return (null, e.InnerException?.Message ?? e.Message, 0); }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string address;
        volatile bool finished;
        byte[] data;
        string err;

        public WWW(string url)
        {
            address = url;
            Task.Run(async () =>
            {
                var (b, e, _) = await Web.Fetch(url).ConfigureAwait(false);
                data = b; err = e; finished = true;
            });
        }

        public bool isDone { get { return finished; } }
        public override bool keepWaiting { get { return !finished; } }
        public string error { get { return finished ? err : null; } }
        public byte[] bytes { get { return finished && data != null ? data : new byte[0]; } }
        public string text { get { return finished ? Web.Utf8(data) : ""; } }
        // A new texture from the bytes; Unity's 8x8 placeholder when they are no image.
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (!t.LoadImage(bytes)) { t.width = 8; t.height = 8; }
                return t;
            }
        }
        public AudioClip GetAudioClip() { return GetAudioClip(false); }
        public AudioClip GetAudioClip(bool threeD) { return new AudioClip { data = bytes, name = Path.GetFileNameWithoutExtension(address) }; }
        public void Dispose() { }

        // As Unity: UTF-8 bytes percent-encoded, spaces as '+'.
        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if (c == ' ') sb.Append('+');
                else if (c < 128 && (char.IsLetterOrDigit(c) || "-_.!*'()".IndexOf(c) >= 0)) sb.Append(c);
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        protected byte[] received;
        public byte[] data { get { return received; } }
        public string text { get { return Web.Utf8(received); } }
        public bool isDone { get; internal set; }
        internal virtual void Receive(byte[] b) { received = b; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool readable;
        Texture2D tex;
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }
        public Texture2D texture
        {
            get
            {
                if (tex == null && received != null) { var t = new Texture2D(2, 2); if (t.LoadImage(received)) tex = t; }
                return tex;
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        AsyncOperation op;
        volatile bool finished;

        public UnityWebRequest(string url) { this.url = url; }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return finished; } }
        public string error { get; private set; }
        public bool isError { get { return finished && error != null && responseCode == 0; } }
        long responseCode;

        // Unity 5.x/2017: isError is a transport error; an HTTP error status is not one.
        public AsyncOperation Send()
        {
            if (op != null) return op;
            op = new AsyncOperation();
            var target = url;
            Task.Run(async () =>
            {
                var (b, e, code) = await Web.Fetch(target).ConfigureAwait(false);
                responseCode = code;
                error = e;
                if (b != null) downloadHandler?.Receive(b);
                finished = true;
                op.Finish();
            });
            return op;
        }
        public void Dispose() { }
    }
}
