// Plain stand-in for the remote content server, which can't be had here.
// This file holds the HTTP server: login, listings, files, uploads and the changes feed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ContentServerStub
{
    /// <summary>
    /// A plain HTTP stand-in for the remote content server: login, folder listings,
    /// file download and upload under /content/dam, and a feed of changes per app id.
    /// </summary>
    internal sealed class ContentServer
    {
        private const string DamPrefix = "/content/dam/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string root;
        private readonly Dictionary<string, string> users;
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly List<Change> changes = new List<Change>();
        private readonly Dictionary<string, int> given = new Dictionary<string, int>(StringComparer.Ordinal);
        private readonly object sync = new object();

        /// <summary>
        /// Creates a server for the given port, content folder and user/password pairs.
        /// </summary>
        public ContentServer(int port, string folder, Dictionary<string, string> users)
        {
            this.root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            this.users = users;
            this.listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        /// <summary>
        /// Starts listening.
        /// </summary>
        public void Start()
        {
            this.listener.Start();
        }

        /// <summary>
        /// Accepts requests forever, handling each one on the thread pool.
        /// </summary>
        public void Run()
        {
            while (true)
            {
                HttpListenerContext context = this.listener.GetContext();
                ThreadPool.QueueUserWorkItem(state => this.Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            try
            {
                int status = this.Dispatch(request, context.Response);
                Log(request.HttpMethod + " " + request.RawUrl + " " + status);
            }
            catch (Exception ex)
            {
                Log(request.HttpMethod + " " + request.RawUrl + " failed: " + ex.Message.Replace(Environment.NewLine, " "));
                context.Response.Abort();
            }
        }

        private int Dispatch(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            string method = request.HttpMethod;

            if (method == "POST" && path == "/login")
            {
                return this.Login(request, response);
            }
            if (method == "GET" && path == "/content/dam.changes.json")
            {
                return this.Changes(request, response);
            }

            bool isGet = method == "GET";
            bool isPut = method == "PUT";
            bool isDam = (isGet && path == "/content/dam.json") || path.StartsWith(DamPrefix, StringComparison.Ordinal);
            if (!isDam || !(isGet || isPut))
            {
                return WriteText(response, 404, "not found");
            }

            string user = this.UserOf(request);
            if (user == null)
            {
                return WriteText(response, 401, "unauthorized");
            }

            string relative = path == "/content/dam.json" ? ".json" : path.Substring(DamPrefix.Length);
            string local = this.ToLocal(relative);
            if (local == null)
            {
                return WriteText(response, 404, "not found");
            }

            if (isPut)
            {
                return this.Put(request, response, user, relative, local);
            }
            if (File.Exists(local))
            {
                return WriteBytes(response, 200, "application/octet-stream", File.ReadAllBytes(local));
            }
            if (relative.EndsWith(".json", StringComparison.Ordinal))
            {
                string folderPath = relative.Substring(0, relative.Length - 5);
                string folder = this.ToLocal(folderPath);
                if (folder != null && Directory.Exists(folder))
                {
                    string damPath = folderPath.Length == 0 ? "/content/dam" : DamPrefix + folderPath;
                    return WriteJson(response, Listing(damPath, folder));
                }
            }
            return WriteText(response, 404, "not found");
        }

        private int Login(HttpListenerRequest request, HttpListenerResponse response)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                body = reader.ReadToEnd();
            }

            var form = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
            }

            string user;
            string password;
            string expected;
            if (!form.TryGetValue("user", out user) || !form.TryGetValue("password", out password)
                || !this.users.TryGetValue(user, out expected) || expected != password)
            {
                return WriteText(response, 403, "forbidden");
            }

            string token = Guid.NewGuid().ToString("N");
            lock (this.sync)
            {
                this.tokens[token] = user;
            }
            response.AppendHeader("Set-Cookie", "login-token=" + token + "; Path=/");
            return WriteText(response, 200, "logged in");
        }

        private int Put(HttpListenerRequest request, HttpListenerResponse response, string user, string relative, string local)
        {
            if (relative.Length == 0 || relative.EndsWith("/", StringComparison.Ordinal) || Directory.Exists(local))
            {
                return WriteText(response, 404, "not found");
            }

            var body = new MemoryStream();
            request.InputStream.CopyTo(body);

            bool created;
            lock (this.sync)
            {
                created = !File.Exists(local);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllBytes(local, body.ToArray());
                this.changes.Add(new Change(user, DamPrefix + relative, created ? "created" : "modified"));
            }
            return created ? WriteText(response, 201, "created") : WriteText(response, 200, "modified");
        }

        private int Changes(HttpListenerRequest request, HttpListenerResponse response)
        {
            string app = request.QueryString["app"];
            if (string.IsNullOrEmpty(app))
            {
                return WriteText(response, 400, "missing app");
            }

            var result = new JArray();
            lock (this.sync)
            {
                int count;
                this.given.TryGetValue(app, out count);
                foreach (Change change in this.changes.Skip(count))
                {
                    result.Add(new JObject { ["notification"] = JObject.FromObject(change) });
                }
                this.given[app] = this.changes.Count;
            }
            return WriteJson(response, result);
        }

        private string UserOf(HttpListenerRequest request)
        {
            Cookie cookie = request.Cookies["login-token"];
            if (cookie == null)
            {
                return null;
            }
            lock (this.sync)
            {
                string user;
                return this.tokens.TryGetValue(cookie.Value, out user) ? user : null;
            }
        }

        private string ToLocal(string relative)
        {
            try
            {
                string local = Path.GetFullPath(
                    Path.Combine(this.root, relative.Replace('/', Path.DirectorySeparatorChar)));
                bool inside = local == this.root
                    || local.StartsWith(this.root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
                return inside ? local : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        private static JObject Listing(string damPath, string folder)
        {
            var children = new JArray();
            var entries = new DirectoryInfo(folder).GetFileSystemInfos().OrderBy(e => e.Name, StringComparer.Ordinal);
            foreach (FileSystemInfo entry in entries)
            {
                var child = new JObject { ["name"] = entry.Name };
                var file = entry as FileInfo;
                if (file != null)
                {
                    child["type"] = "file";
                    child["size"] = file.Length;
                }
                else
                {
                    child["type"] = "folder";
                }
                children.Add(child);
            }
            return new JObject { ["path"] = damPath, ["children"] = children };
        }

        private static int WriteJson(HttpListenerResponse response, JToken json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            return WriteBytes(response, 200, "application/json; charset=utf-8", bytes);
        }

        private static int WriteText(HttpListenerResponse response, int status, string text)
        {
            return WriteBytes(response, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text + "\n"));
        }

        private static int WriteBytes(HttpListenerResponse response, int status, string contentType, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            using (Stream output = response.OutputStream)
            {
                output.Write(bytes, 0, bytes.Length);
            }
            return status;
        }

        private static void Log(string line)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + line);
            Console.Out.Flush();
        }

        /// <summary>
        /// One recorded change to a file, as given out by the changes feed.
        /// </summary>
        private sealed class Change
        {
            public Change(string userId, string path, string action)
            {
                this.UserId = userId;
                this.Path = path;
                this.Action = action;
            }

            [JsonProperty("userId")]
            public string UserId { get; }

            [JsonProperty("path")]
            public string Path { get; }

            [JsonProperty("action")]
            public string Action { get; }
        }
    }
}
