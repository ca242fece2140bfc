// Stand-in for the game's HTTP API server (the host behind ServerConnectionManager): answers each request with a JSON file from a data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// One POST the server received: the path without query string and without the leading
    /// slash (e.g. "quests/start/U1"), the raw query string without '?' and the decoded form fields.
    /// </summary>
    public sealed class ReceivedPost
    {
        public string Path { get; private set; }
        public string Query { get; private set; }
        public IReadOnlyDictionary<string, string> Fields { get; private set; }

        public ReceivedPost(string path, string query, IReadOnlyDictionary<string, string> fields)
        {
            Path = path;
            Query = query;
            Fields = fields;
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append(Path);
            foreach (KeyValuePair<string, string> field in Fields)
            {
                text.Append(' ').Append(field.Key).Append('=').Append(field.Value);
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// Plain HTTP/1.1 server on 127.0.0.1. A request path maps to DATA/&lt;path&gt;.json; when that
    /// file is missing the last path segment is dropped and the lookup retried, so trailing user
    /// ids and numbers fall away ("users/get/U1" -> DATA/users/get.json). No file: 404 with
    /// {"error_code": "404", "error_message": "..."}.
    /// </summary>
    public sealed class StandInServer
    {
        private readonly string dataFolder;
        private readonly int requestedPort;
        private readonly object gate = new object();
        private readonly List<ReceivedPost> receivedPosts = new List<ReceivedPost>();

        private HttpListener listener;
        private Thread acceptThread;
        private volatile bool running;
        private int port;

        /// <summary>
        /// dataFolder: the folder holding the answer files. port: the TCP port on 127.0.0.1; 0
        /// picks a free port when Start runs (read it back from BaseUrl).
        /// </summary>
        public StandInServer(string dataFolder, int port)
        {
            if (dataFolder == null)
            {
                throw new ArgumentNullException("dataFolder");
            }
            if (port < 0 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("port");
            }
            this.dataFolder = Path.GetFullPath(dataFolder);
            this.requestedPort = port;
            this.port = port;
        }

        /// <summary>"http://127.0.0.1:PORT/"; the game appends paths such as "users/get/U1?..." to it.</summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + port + "/"; }
        }

        /// <summary>A copy of the POSTs received so far, oldest first.</summary>
        public IReadOnlyList<ReceivedPost> ReceivedPosts
        {
            get
            {
                lock (gate)
                {
                    return receivedPosts.ToArray();
                }
            }
        }

        public void Start()
        {
            lock (gate)
            {
                if (running)
                {
                    return;
                }
                if (!Directory.Exists(dataFolder))
                {
                    throw new DirectoryNotFoundException("GameServer: data folder not found: " + dataFolder);
                }

                port = requestedPort != 0 ? requestedPort : FindFreePort();
                listener = new HttpListener();
                listener.Prefixes.Add(BaseUrl);
                // Same port under the name "localhost", so a Host header of localhost:PORT is
                // answered too; both bind to the loopback address only.
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                running = true;

                acceptThread = new Thread(AcceptLoop);
                acceptThread.IsBackground = true;
                acceptThread.Name = "GameServer accept";
                acceptThread.Start();
            }
            Log("listening on " + BaseUrl + " with data from " + dataFolder);
        }

        public void Stop()
        {
            HttpListener stopping;
            Thread thread;
            lock (gate)
            {
                if (!running)
                {
                    return;
                }
                running = false;
                stopping = listener;
                thread = acceptThread;
                listener = null;
                acceptThread = null;
            }
            try
            {
                stopping.Stop();
                stopping.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(2000);
            }
            Log("stopped");
        }

        private static int FindFreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        private void AcceptLoop()
        {
            HttpListener current = listener;
            while (running)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (HttpListenerException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(state => Handle((HttpListenerContext)state), context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            // One request's lines are written together, so concurrent requests do not interleave.
            StringBuilder log = new StringBuilder();
            try
            {
                string rawUrl = request.RawUrl ?? "/";
                string pathPart = rawUrl;
                string query = string.Empty;
                int queryStart = rawUrl.IndexOf('?');
                if (queryStart >= 0)
                {
                    pathPart = rawUrl.Substring(0, queryStart);
                    query = rawUrl.Substring(queryStart + 1);
                }
                List<string> segments = SplitPath(pathPart);
                string path = string.Join("/", segments);

                AddLine(log, request.HttpMethod + " " + rawUrl);

                if (request.HttpMethod == "POST")
                {
                    string body = ReadBody(request);
                    Dictionary<string, string> fields = new Dictionary<string, string>();
                    string contentType = request.ContentType ?? string.Empty;
                    if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase) || contentType.Length == 0)
                    {
                        ParseForm(body, fields);
                        foreach (KeyValuePair<string, string> field in fields)
                        {
                            AddLine(log, "    " + field.Key + " = " + field.Value);
                        }
                    }
                    else
                    {
                        AddLine(log, "    (" + contentType + ") " + body);
                    }
                    lock (gate)
                    {
                        receivedPosts.Add(new ReceivedPost(path, query, fields));
                    }
                }

                string file = FindAnswerFile(segments);
                if (file == null)
                {
                    string message = "No answer for " + request.HttpMethod + " " + (path.Length == 0 ? "/" : path) + " in the data folder";
                    AddLine(log, "    -> 404 " + message);
                    WriteJson(response, 404, ErrorBody("404", message));
                    return;
                }

                byte[] answer = File.ReadAllBytes(file);
                CheckJson(log, file, answer);
                AddLine(log, "    -> 200 " + Path.GetRelativePath(dataFolder, file).Replace('\\', '/'));
                WriteJson(response, 200, answer);
            }
            catch (Exception e)
            {
                AddLine(log, "    -> 500 " + e.GetType().Name + ": " + e.Message);
                try
                {
                    WriteJson(response, 500, ErrorBody("500", e.Message));
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                Console.Write(log.ToString());
            }
        }

        /// <summary>Path segments, percent-decoded; empty segments ("//", trailing "/") are dropped.</summary>
        private static List<string> SplitPath(string pathPart)
        {
            List<string> segments = new List<string>();
            foreach (string raw in pathPart.Split('/'))
            {
                if (raw.Length == 0)
                {
                    continue;
                }
                segments.Add(Uri.UnescapeDataString(raw));
            }
            return segments;
        }

        /// <summary>
        /// DATA/a/b/c.json, then DATA/a/b.json, then DATA/a.json; the first file found wins.
        /// Segments that could leave the data folder make the lookup fail.
        /// </summary>
        private string FindAnswerFile(List<string> segments)
        {
            foreach (string segment in segments)
            {
                if (segment == "." || segment == ".." || segment.IndexOf('\\') >= 0 || segment.IndexOf('/') >= 0 || segment.IndexOf(':') >= 0)
                {
                    return null;
                }
            }
            // A file named exactly as the whole path (an asset bundle, which has no .json) is sent as it is.
            string exact = Path.Combine(dataFolder, Path.Combine(segments.ToArray()));
            if (segments.Count > 0 && File.Exists(exact))
            {
                return exact;
            }
            for (int count = segments.Count; count > 0; count--)
            {
                string candidate = Path.Combine(dataFolder, Path.Combine(segments.GetRange(0, count).ToArray()) + ".json");
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return string.Empty;
            }
            Encoding encoding = request.ContentEncoding ?? Encoding.UTF8;
            using (StreamReader reader = new StreamReader(request.InputStream, encoding))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>name=value pairs joined by '&amp;', percent-encoded with '+' for space (as WWWForm sends).</summary>
        private static void ParseForm(string body, Dictionary<string, string> fields)
        {
            if (body.Length == 0)
            {
                return;
            }
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                string name = equals >= 0 ? pair.Substring(0, equals) : pair;
                string value = equals >= 0 ? pair.Substring(equals + 1) : string.Empty;
                fields[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
            }
        }

        private static byte[] ErrorBody(string code, string message)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            body["error_code"] = code;
            body["error_message"] = message;
            return JsonSerializer.SerializeToUtf8Bytes(body);
        }

        private static void WriteJson(HttpListenerResponse response, int status, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }

        /// <summary>A broken data file is still sent as it is, but the console says so.</summary>
        private static void CheckJson(StringBuilder log, string file, byte[] answer)
        {
            try
            {
                using (JsonDocument.Parse(answer))
                {
                }
            }
            catch (JsonException e)
            {
                AddLine(log, "    warning: " + file + " is not valid JSON: " + e.Message);
            }
        }

        private static void Log(string line)
        {
            Console.WriteLine("[GameServer] " + line);
        }

        private static void AddLine(StringBuilder log, string line)
        {
            log.Append("[GameServer] ").Append(line).Append(Environment.NewLine);
        }
    }
}
