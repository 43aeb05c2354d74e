// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through one shared HttpClient. Every http(s) URL
// goes to the GAME_SERVER address with the same path and query (original host in the Host header); file:// URLs
// and plain paths read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        public override float progress
        {
            get { return webRequest.downloadProgress; }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = true })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        private UnityWebRequestAsyncOperation m_operation;
        private volatile bool m_done;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url) : this()
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        /// <summary>超时秒数，0 为不限</summary>
        public int timeout { get; set; }

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public ulong downloadedBytes { get; private set; }

        public bool isHttpError
        {
            get { return responseCode >= 400; }
        }

        public bool isDone
        {
            get { return m_done; }
        }

        /// <summary>
        /// Progress goes straight from 0 to 1 when the request finishes here, while Unity's
        /// downloadProgress rises as the response bytes arrive.
        /// </summary>
        public float downloadProgress
        {
            get { return m_done ? 1f : 0f; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        /// <summary>
        /// 以表单类型（application/x-www-form-urlencoded）发送 postData
        /// </summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            // In this stub postData is sent as raw UTF-8 bytes with no URL escaping, while Unity
            // escapes it before encoding, so values containing characters such as '&', '=' or
            // spaces reach the server differently.
            UploadHandlerRaw up = new UploadHandlerRaw(string.IsNullOrEmpty(postData) ? null : System.Text.Encoding.UTF8.GetBytes(postData));
            up.contentType = "application/x-www-form-urlencoded";
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UploadHandlerRaw up = new UploadHandlerRaw(formData.data);
            up.contentType = formData.headers["Content-Type"];
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public void SetRequestHeader(string name, string value)
        {
            m_headers[name] = value;
        }

        /// <summary>
        /// 发出请求（后台线程）；返回的操作在完成时 isDone，协程可 yield 它。在途期间 PlayerLoop 不推进游戏时间。
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation here, while Unity refuses to send a
            // request that was already sent and throws an InvalidOperationException.
            if (m_operation != null)
            {
                return m_operation;
            }
            m_operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Interlocked.Increment(ref PlayerLoop.s_requestsInFlight);
            Task.Run(() =>
            {
                try
                {
                    Perform();
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.Message;
                }
                finally
                {
                    m_done = true;
                    m_operation.m_done = true;
                    Interlocked.Decrement(ref PlayerLoop.s_requestsInFlight);
                }
            });
            return m_operation;
        }

        private void Perform()
        {
            string u = url ?? "";
            Debug.Log("[UnityWebRequest] " + method + " " + u);
            if (!u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !u.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string path = u.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(u.Substring(7)) : u;
                if (!File.Exists(path))
                {
                    isNetworkError = true;
                    error = "Cannot connect to destination host";
                    return;
                }
                Receive(200, File.ReadAllBytes(path));
                return;
            }

            Uri original = new Uri(u);
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                server = "http://127.0.0.1:5080";
            }
            HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), server.TrimEnd('/') + original.PathAndQuery);
            req.Headers.Host = original.Authority;
            string contentType = uploadHandler != null ? uploadHandler.contentType : null;
            foreach (KeyValuePair<string, string> h in m_headers)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = h.Value;
                }
                else
                {
                    req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            if (body != null || method == kHttpVerbPOST)
            {
                req.Content = new ByteArrayContent(body ?? new byte[0]);
                if (contentType != null)
                {
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
            }

            // A timeout of 0 still ends the request after 100 seconds here, because the shared
            // client has no timeout of its own, while Unity treats 0 as no timeout at all.
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 100)))
            {
                try
                {
                    using (HttpResponseMessage resp = s_client.SendAsync(req, cts.Token).GetAwaiter().GetResult())
                    {
                        byte[] data = resp.Content.ReadAsByteArrayAsync(cts.Token).GetAwaiter().GetResult();
                        Receive((long)resp.StatusCode, data);
                        if (isHttpError)
                        {
                            error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    isNetworkError = true;
                    error = "Request timeout";
                }
                catch (HttpRequestException e)
                {
                    isNetworkError = true;
                    error = "Cannot connect to destination host (" + e.Message + ")";
                }
            }
        }

        private void Receive(long code, byte[] data)
        {
            responseCode = code;
            downloadedBytes = (ulong)data.Length;
            if (downloadHandler != null)
            {
                downloadHandler.ReceiveData(data, url);
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub: it does not abort a request still in flight and it
        /// does not dispose the handlers, while Unity aborts the request and disposes its handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        private byte[] m_data;

        public byte[] data
        {
            get { return m_data; }
        }

        /// <summary>按 UTF-8 解出的文字（去掉 BOM）</summary>
        public string text
        {
            get
            {
                if (m_data == null)
                {
                    return "";
                }
                string s = System.Text.Encoding.UTF8.GetString(m_data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public bool isDone { get; private set; }

        internal virtual void ReceiveData(byte[] bytes, string url)
        {
            m_data = bytes;
            isDone = true;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void ReceiveData(byte[] bytes, string url)
        {
            texture = ImageCodec.Decode(bytes);
            if (texture != null)
            {
                texture.name = DownloadHandlerAudioClip.NameOf(url);
            }
            base.ReceiveData(bytes, url);
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            DownloadHandlerTexture h = www.downloadHandler as DownloadHandlerTexture;
            return h != null ? h.texture : null;
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// The url and audioType arguments are ignored here, while Unity uses the AudioType to
        /// choose how the downloaded data is decoded.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
        }

        public AudioClip audioClip { get; private set; }

        internal override void ReceiveData(byte[] bytes, string url)
        {
            audioClip = AudioClip.FromBytes(bytes, NameOf(url));
            base.ReceiveData(bytes, url);
        }

        internal static string NameOf(string url)
        {
            Uri uri;
            string path = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url;
            return Path.GetFileNameWithoutExtension(path);
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            DownloadHandlerAudioClip h = www.downloadHandler as DownloadHandlerAudioClip;
            return h != null ? h.audioClip : null;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; private set; }

        internal override void ReceiveData(byte[] bytes, string url)
        {
            assetBundle = new AssetBundle(bytes, DownloadHandlerAudioClip.NameOf(url));
            base.ReceiveData(bytes, url);
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            DownloadHandlerAssetBundle h = www.downloadHandler as DownloadHandlerAssetBundle;
            return h != null ? h.assetBundle : null;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(), null);
        }
    }
}
