// Stand-in for the Unity engine (WWW and WWWForm): WWW sends at once through a UnityWebRequest (real
// HTTP) and is a yield instruction a coroutine waits on until isDone. WWWForm encodes its fields as
// application/x-www-form-urlencoded, or multipart/form-data once binary data is added, as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest request;
        private AssetBundle bundle;
        private bool bundleMade;

        public WWW(string url) : this(url, (byte[])null, null) { }

        /// <summary>Posts the form; an empty form makes a GET.</summary>
        public WWW(string url, WWWForm form)
        {
            byte[] data = form.data;
            if (data.Length == 0) data = null;
            request = Create(url, data, form.headers);
        }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        /// <summary>Posts the bytes (a GET when null) with the given headers; the body is application/x-www-form-urlencoded unless a header says otherwise.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            request = Create(url, postData, headers);
        }

        private WWW(UnityWebRequest sent) { request = sent; }

        private static UnityWebRequest Create(string url, byte[] postData, Dictionary<string, string> headers)
        {
            UnityWebRequest r = new UnityWebRequest(url, postData == null ? "GET" : "POST") { downloadHandler = new DownloadHandlerBuffer() };
            if (postData != null) r.uploadHandler = new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    r.SetRequestHeader(header.Key, header.Value);
                    if (r.uploadHandler != null && string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        r.uploadHandler.contentType = header.Value;
                }
            }
            r.SendWebRequest();
            return r;
        }

        /// <summary>Loads the bundle from Caching when this url and hash were downloaded before, else downloads and caches it.</summary>
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc = 0)
        {
            UnityWebRequest r = UnityWebRequestAssetBundle.GetAssetBundle(url, hash, crc);
            r.SendWebRequest();
            return new WWW(r);
        }

        public string url { get { return request.url; } }
        public bool isDone { get { return request.isDone; } }
        public float progress { get { return request.downloadProgress; } }
        public override bool keepWaiting { get { return !request.isDone; } }

        /// <summary>Null when the request succeeded; else the network error, or the HTTP status as "404 Not Found".</summary>
        public string error
        {
            get
            {
                if (!request.isDone) return null;
                if (request.isNetworkError) return request.error;
                if (request.responseCode >= 400) return request.responseCode + " " + UnityWebRequest.ReasonPhrase(request.responseCode);
                return null;
            }
        }

        public string text
        {
            get
            {
                if (!Ready()) return "";
                if (request.downloadHandler is DownloadHandlerAssetBundle) return "";
                return request.downloadHandler.text ?? "";
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!Ready()) return new byte[0];
                if (request.downloadHandler is DownloadHandlerAssetBundle) return new byte[0];
                return request.downloadHandler.data ?? new byte[0];
            }
        }

        /// <summary>The response headers, with the status line under "STATUS".</summary>
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                if (!request.isDone) return new Dictionary<string, string>();
                Dictionary<string, string> headers = request.GetResponseHeaders();
                if (request.responseCode > 0) headers["STATUS"] = "HTTP/1.1 " + request.responseCode + " " + UnityWebRequest.ReasonPhrase(request.responseCode);
                return headers;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!Ready()) return null;
                DownloadHandlerAssetBundle handler = request.downloadHandler as DownloadHandlerAssetBundle;
                if (handler != null) return handler.assetBundle;
                if (!bundleMade && error == null)
                {
                    bundleMade = true;
                    string failure;
                    string name = Path.GetFileName(new Uri(request.url).AbsolutePath);
                    bundle = AssetBundle.Create(bytes, name, request.url, out failure);
                    if (bundle == null) Debug.LogError(failure);
                }
                return bundle;
            }
        }

        /// <summary>A new texture of the image's size (PNG and JPEG headers are read); 8x8 when the data is no image.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] data = bytes;
                int w, h;
                if (!ImageSize(data, out w, out h)) { w = 8; h = 8; }
                Texture2D t = new Texture2D(w, h);
                t.LoadImage(data);
                return t;
            }
        }

        public void Dispose() { request.Dispose(); }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
            return UrlEscaping.Escape(e.GetBytes(s), "+");
        }

        private bool Ready()
        {
            if (request.isDone) return true;
            Debug.LogError("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
            return false;
        }

        private static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length && d[i] == 0xFF)
                {
                    byte marker = d[i + 1];
                    int length = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }

    public class WWWForm
    {
        private static readonly System.Random boundaryRandom = new System.Random();
        private readonly List<string> names = new List<string>();
        private readonly List<byte[]> values = new List<byte[]>();
        private readonly List<string> fileNames = new List<string>();
        private readonly List<string> mimeTypes = new List<string>();
        private readonly string boundary;
        private bool containsFiles;

        public WWWForm()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            char[] b = new char[40];
            lock (boundaryRandom)
                for (int i = 0; i < b.Length; i++) b[i] = chars[boundaryRandom.Next(chars.Length)];
            boundary = new string(b);
        }

        public void AddField(string fieldName, string value)
        {
            names.Add(fieldName);
            values.Add(Encoding.UTF8.GetBytes(value));
            fileNames.Add(null);
            mimeTypes.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        /// <summary>Adds a file; the form is then sent as multipart/form-data.</summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            if (contents == null) throw new ArgumentNullException("contents");
            containsFiles = true;
            names.Add(fieldName);
            values.Add(contents);
            fileNames.Add(fileName ?? fieldName + ".dat");
            mimeTypes.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                if (containsFiles)
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        StringBuilder part = new StringBuilder();
                        part.Append("--").Append(boundary).Append("\r\n");
                        part.Append("Content-Type: ").Append(mimeTypes[i]).Append("\r\n");
                        part.Append("Content-disposition: form-data; name=\"").Append(names[i]).Append('"');
                        if (fileNames[i] != null) part.Append("; filename=\"").Append(fileNames[i]).Append('"');
                        part.Append("\r\n\r\n");
                        Write(ms, part.ToString());
                        ms.Write(values[i], 0, values[i].Length);
                        Write(ms, "\r\n");
                    }
                    Write(ms, "--" + boundary + "--\r\n");
                }
                else
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        if (i > 0) Write(ms, "&");
                        Write(ms, UrlEscaping.Escape(Encoding.UTF8.GetBytes(names[i]), "%20"));
                        Write(ms, "=");
                        Write(ms, UrlEscaping.Escape(values[i], "%20"));
                    }
                }
                return ms.ToArray();
            }
        }

        private static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }

    /// <summary>Unity's URL escaping: a space becomes the given text; control bytes, non-ASCII and reserved characters become %xx.</summary>
    internal static class UrlEscaping
    {
        private const string Reserved = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        internal static string Escape(byte[] bytes, string space)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 3);
            foreach (byte b in bytes)
            {
                if (b == (byte)' ') sb.Append(space);
                else if (b < 32 || b > 126 || Reserved.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }
    }
}
