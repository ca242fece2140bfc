// Stand-in for the Unity engine (UnityEngine.Networking: UnityWebRequest, its download and upload
// handlers, UnityWebRequestAssetBundle): real HTTP through System.Net.Http.HttpClient on a background
// task. The request is registered with WebRequests while under way; its outcome is taken over on the
// main thread, when isDone is asked or the frame polls the requests, never from the background task,
// and never in the frame the request was sent (as in Unity, an answer is seen on a later frame).
// file:// urls are read from disk. Asset bundles asked with a hash come from Caching when cached there
// and are stored there after a download.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            UseCookies = true
        }) { Timeout = Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private string requestUrl;
        private string verb = "GET";
        private int timeoutSeconds;
        private bool sent, done, disposed;
        private int sentFrame;
        private Transfer transfer;
        private UnityWebRequestAsyncOperation operation;

        internal UnityWebRequest(string url, string method)
        {
            this.url = url;
            verb = method;
        }

        public string url
        {
            get { return requestUrl; }
            set
            {
                CheckUnsent("its URL cannot be changed");
                requestUrl = value == null || value.Contains("://") || value.Length == 0 ? value : "http://" + value;
            }
        }
        public string method
        {
            get { return verb; }
            set { CheckUnsent("its method cannot be changed"); verb = value; }
        }
        /// <summary>Seconds before the request is given up; 0 waits for ever.</summary>
        public int timeout
        {
            get { return timeoutSeconds; }
            set { CheckUnsent("its timeout cannot be changed"); timeoutSeconds = Math.Max(0, value); }
        }
        /// <summary>
        /// This stub lets the download handler be replaced after the request has been sent, unlike
        /// Unity, which throws an InvalidOperationException once the request has been sent.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// This stub lets the upload handler be replaced after the request has been sent, unlike
        /// Unity, which throws an InvalidOperationException once the request has been sent.
        /// </summary>
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return TryComplete(); } }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public float downloadProgress
        {
            get
            {
                if (TryComplete()) return 1f;
                if (transfer == null) return 0f;
                long expected = Interlocked.Read(ref transfer.expected);
                return expected > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref transfer.received) / expected) : 0f;
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            CheckUnsent("request headers cannot be changed");
            // This stub stores a header under any name, unlike Unity, which throws an
            // ArgumentException ("Cannot override system-specified headers") for headers it sets
            // itself.
            requestHeaders[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            string value;
            return name != null && responseHeaders.TryGetValue(name, out value) ? value : null;
        }

        internal Dictionary<string, string> GetResponseHeaders() { return new Dictionary<string, string>(responseHeaders, StringComparer.OrdinalIgnoreCase); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException("UnityWebRequest");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
            sent = true;
            sentFrame = Time.frameCount;
            operation = new UnityWebRequestAsyncOperation(this);
            operation.doneWhen = TryComplete;

            DownloadHandlerAssetBundle bundleHandler = downloadHandler as DownloadHandlerAssetBundle;
            if (bundleHandler != null && bundleHandler.TakeFromCache())
            {
                done = true;
                return operation;
            }
            transfer = Transfer.Start(this);
            WebRequests.Add(new Pending(operation));
            return operation;
        }

        /// <summary>The older name of SendWebRequest.</summary>
        public AsyncOperation Send() { return SendWebRequest(); }

        /// <summary>Stops a request under way: it ends at once with the error "Request aborted".</summary>
        public void Abort()
        {
            if (!sent || done) return;
            transfer.Cancel();
            Complete(new Outcome { error = "Request aborted", networkError = true });
        }

        /// <summary>
        /// Here disposing only aborts the request and marks it disposed, and the download and
        /// upload handlers are left as they are, unlike Unity, which by default also disposes them.
        /// </summary>
        public void Dispose()
        {
            if (disposed) return;
            Abort();
            disposed = true;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            byte[] data = formData.data;
            if (data != null && data.Length > 0) request.uploadHandler = new UploadHandlerRaw(data);
            foreach (KeyValuePair<string, string> header in formData.headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
                if (request.uploadHandler != null && string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    request.uploadHandler.contentType = header.Value;
            }
            return request;
        }

        /// <summary>As Unity does, the whole string is URL-escaped and sent as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            if (!string.IsNullOrEmpty(postData))
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(UrlEscaping.Escape(Encoding.UTF8.GetBytes(postData), "+")));
                request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            }
            return request;
        }

        private void CheckUnsent(string what)
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; " + what);
        }

        /// <summary>Main thread: takes over the outcome once the background task has ended.</summary>
        private bool TryComplete()
        {
            if (done) return true;
            if (transfer == null || !transfer.task.IsCompleted || Time.frameCount == sentFrame) return false;
            Complete(transfer.task.Result);
            return true;
        }

        private void Complete(Outcome o)
        {
            done = true;
            responseCode = o.code;
            responseHeaders = o.headers ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            isNetworkError = o.networkError;
            isHttpError = !o.networkError && o.code >= 400;
            error = o.networkError ? o.error : isHttpError ? "HTTP/1.1 " + o.code + " " + ReasonPhrase(o.code) : null;
            if (downloadHandler != null && !o.networkError)
            {
                string failure = downloadHandler.Receive(this, o.body ?? new byte[0], GetResponseHeader("Content-Type"), !isHttpError);
                if (failure != null)
                {
                    error = failure;
                    isNetworkError = true;
                }
            }
        }

        internal static string ReasonPhrase(long code)
        {
            if (code < 100 || code > 599 || !Enum.IsDefined(typeof(HttpStatusCode), (int)code)) return "Unknown HTTP Error";
            if (code == 203) return "Non-Authoritative Information";
            if (code == 414) return "Request-URI Too Long";
            if (code == 505) return "HTTP Version Not Supported";
            string name = ((HttpStatusCode)(int)code).ToString();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1])) sb.Append(' ');
                sb.Append(name[i]);
            }
            return sb.ToString();
        }

        // ---- the background side ---------------------------------------------------------------
        private sealed class Outcome
        {
            public long code;
            public string error;
            public bool networkError;
            public Dictionary<string, string> headers;
            public byte[] body;
        }

        private sealed class Pending : WebRequests.IPending
        {
            private readonly AsyncOperation op;
            internal Pending(AsyncOperation op) { this.op = op; }
            public bool Poll() { return op.isDone; }
        }

        private sealed class Transfer
        {
            internal Task<Outcome> task;
            internal long received, expected = -1;
            private readonly CancellationTokenSource cancel = new CancellationTokenSource();

            internal void Cancel() { try { cancel.Cancel(); } catch (ObjectDisposedException) { } }

            /// <summary>Main thread: reads what the request holds, then sends it on a background task.</summary>
            internal static Transfer Start(UnityWebRequest request)
            {
                Transfer t = new Transfer();
                Uri uri;
                if (!Uri.TryCreate(request.requestUrl ?? "", UriKind.Absolute, out uri))
                {
                    t.task = Task.FromResult(new Outcome { error = "Malformed URL", networkError = true });
                    return t;
                }
                if (request.timeoutSeconds > 0) t.cancel.CancelAfter(TimeSpan.FromSeconds(request.timeoutSeconds));
                if (uri.IsFile)
                {
                    string path = uri.LocalPath;
                    t.task = Task.Run(() => t.ReadFile(path));
                    return t;
                }
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                {
                    t.task = Task.FromResult(new Outcome { error = "Unsupported Protocol", networkError = true });
                    return t;
                }
                HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(request.verb), uri);
                byte[] body = request.uploadHandler == null ? null : request.uploadHandler.data;
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", request.uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (KeyValuePair<string, string> header in request.requestHeaders)
                {
                    if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (message.Content == null) continue;
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    else message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                t.task = Task.Run(() => t.Exchange(message));
                return t;
            }

            private async Task<Outcome> Exchange(HttpRequestMessage message)
            {
                Outcome o = new Outcome();
                try
                {
                    using (message)
                    using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token).ConfigureAwait(false))
                    {
                        o.code = (long)response.StatusCode;
                        o.headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) o.headers[h.Key] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) o.headers[h.Key] = string.Join(", ", h.Value);
                        long? length = response.Content.Headers.ContentLength;
                        if (length.HasValue) Interlocked.Exchange(ref expected, length.Value);
                        using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token).ConfigureAwait(false))
                            o.body = await ReadAll(stream).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException) { Fail(o, "Request timeout"); }
                catch (HttpRequestException e) { Fail(o, Describe(e)); }
                catch (IOException) { Fail(o, "Failed to receive data"); }
                catch (Exception) { Fail(o, "Unknown Error"); }
                return o;
            }

            private async Task<byte[]> ReadAll(Stream stream)
            {
                MemoryStream all = new MemoryStream();
                byte[] buffer = new byte[16384];
                int n;
                while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token).ConfigureAwait(false)) > 0)
                {
                    all.Write(buffer, 0, n);
                    Interlocked.Add(ref received, n);
                }
                return all.ToArray();
            }

            private Outcome ReadFile(string path)
            {
                Outcome o = new Outcome();
                try
                {
                    o.body = File.ReadAllBytes(path);
                    Interlocked.Exchange(ref expected, o.body.Length);
                    Interlocked.Exchange(ref received, o.body.Length);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Fail(o, "Cannot connect to destination host"); }
                return o;
            }

            private static void Fail(Outcome o, string error)
            {
                o.networkError = true;
                o.error = error;
                o.code = 0;
                o.body = null;
            }

            private static string Describe(HttpRequestException e)
            {
                switch (e.HttpRequestError)
                {
                    case HttpRequestError.NameResolutionError: return "Cannot resolve destination host";
                    case HttpRequestError.ConnectionError: return "Cannot connect to destination host";
                    case HttpRequestError.SecureConnectionError: return "Unable to complete SSL connection";
                    case HttpRequestError.ResponseEnded: return "Failed to receive data";
                    default: return "Unknown Error";
                }
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; private set; }
    }

    /// <summary>Receives the response body; the base of the handlers.</summary>
    public class DownloadHandler
    {
        private byte[] body;
        private string contentType;

        internal DownloadHandler() { }

        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        internal virtual byte[] GetData() { return body; }

        /// <summary>The body decoded with the charset the response names, else UTF-8.</summary>
        internal virtual string GetText()
        {
            if (body == null) return null;
            Encoding encoding = Encoding.UTF8;
            int at = contentType == null ? -1 : contentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
            if (at >= 0)
            {
                string charset = contentType.Substring(at + 8).Split(';')[0].Trim().Trim('"', '\'');
                try { encoding = Encoding.GetEncoding(charset); }
                catch (ArgumentException) { }
            }
            return encoding.GetString(body);
        }

        /// <summary>Main thread, once the response is in; returns an error when the body cannot be used.</summary>
        internal virtual string Receive(UnityWebRequest request, byte[] body, string contentType, bool succeeded)
        {
            this.body = body;
            this.contentType = contentType;
            return null;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    /// <summary>Turns the body into an AssetBundle; with a hash, the bundle is taken from and kept in Caching.</summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string sourceUrl;
        private readonly Hash128 hash;

        internal DownloadHandlerAssetBundle(string url, Hash128 hash)
        {
            sourceUrl = url;
            this.hash = hash;
        }

        public AssetBundle assetBundle { get; private set; }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            DownloadHandlerAssetBundle handler = www.downloadHandler as DownloadHandlerAssetBundle;
            if (handler == null) throw new InvalidOperationException("The UnityWebRequest does not have a DownloadHandlerAssetBundle.");
            return handler.assetBundle;
        }

        internal override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported for asset bundles"); }
        internal override string GetText() { throw new NotSupportedException("String access is not supported for asset bundles"); }

        /// <summary>A bundle taken from the cache at send time: no HTTP exchange, so no response code.</summary>
        internal bool TakeFromCache()
        {
            byte[] cached = Caching.Read(sourceUrl, hash);
            if (cached == null) return false;
            string failure;
            assetBundle = AssetBundle.Create(cached, BundleName(), sourceUrl, out failure);
            return assetBundle != null;
        }

        internal override string Receive(UnityWebRequest request, byte[] body, string contentType, bool succeeded)
        {
            if (!succeeded) return null;
            string failure;
            assetBundle = AssetBundle.Create(body, BundleName(), sourceUrl, out failure);
            if (assetBundle == null) return failure;
            Caching.Store(sourceUrl, hash, body);
            return null;
        }

        private string BundleName()
        {
            string path = sourceUrl ?? "";
            int q = path.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) path = path.Substring(0, q);
            return Path.GetFileName(path);
        }
    }

    /// <summary>Holds the request body.</summary>
    public class UploadHandler
    {
        private readonly byte[] body;
        internal UploadHandler(byte[] data) { body = data; }
        public byte[] data { get { return body; } }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) : base(data) { }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, new Hash128(), 0); }
        /// <summary>
        /// The crc argument is ignored in this stub, unlike Unity, which compares a nonzero crc
        /// with the checksum of the downloaded bundle and does not load the bundle when they
        /// differ.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0)
        {
            UnityWebRequest request = UnityWebRequest.Get(uri);
            request.downloadHandler = new DownloadHandlerAssetBundle(request.url, hash);
            return request;
        }
    }
}
