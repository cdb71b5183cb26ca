// Plain stand-in for the local backend process that the tray program's Proxy class starts and drives.
// This file holds the session and the work against the content server.
namespace ProxyServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// A logged-in connection to one content server, with its cache folder and transfer history.
    /// </summary>
    internal sealed class Session
    {
        /// <summary>Host URL as typed.</summary>
        public readonly string Host;

        /// <summary>Cookie string sent to the content server.</summary>
        public readonly string Cookies;

        /// <summary>scheme://host:port of the content server.</summary>
        public readonly string Origin;

        /// <summary>Path of the content root, e.g. /content/dam.</summary>
        public readonly string ContentPath;

        /// <summary>Local cache folder of this server.</summary>
        public readonly string CacheFolder;

        /// <summary>Download and upload history lines (time and path), guarded by itself.</summary>
        public readonly List<string> Downloads = new List<string>(), Uploads = new List<string>();

        private static int uploading;

        /// <summary>
        /// Creates the session for the host URL as typed and creates its cache folder.
        /// </summary>
        public Session(string host, string cookies, string root)
        {
            Uri uri = new Uri(host);
            Host = host;
            Cookies = cookies;
            Origin = uri.GetLeftPart(UriPartial.Authority);
            ContentPath = ContentPathOf(uri);
            CacheFolder = Path.Combine(root, uri.Host + "_" + uri.Port);
            Directory.CreateDirectory(CacheFolder);
        }

        /// <summary>
        /// The content path of a host URL: its path when it holds /content/dam, else that path + /content/dam.
        /// </summary>
        public static string ContentPathOf(Uri uri)
        {
            string path = uri.AbsolutePath.TrimEnd('/');
            return path.Contains("/content/dam") ? path : path + "/content/dam";
        }

        /// <summary>
        /// Builds a request that sends the cookies, follows no redirects and uses no system proxy.
        /// </summary>
        public static HttpWebRequest Request(string method, string url, string cookies)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.AllowAutoRedirect = false;
            request.Proxy = null;
            if (!string.IsNullOrEmpty(cookies))
            {
                request.Headers[HttpRequestHeader.Cookie] = cookies;
            }

            return request;
        }

        /// <summary>
        /// Sends the request with an optional body; hands a 2xx response to read; returns the status or -1 when unreachable.
        /// </summary>
        public static int Call(HttpWebRequest request, byte[] body, Action<HttpWebResponse> read)
        {
            try
            {
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    read?.Invoke(response);
                    return (int)response.StatusCode;
                }
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                Log.Write("debug", request.Method + " " + request.RequestUri + ": " + e.Message);
                response?.Close();
                return response == null ? -1 : (int)response.StatusCode;
            }
        }

        /// <summary>
        /// Logs in with user and password; returns null and the cookie string on success, else the reason.
        /// </summary>
        public static string Login(string server, string user, string password, out string cookies)
        {
            cookies = null;
            Uri uri;
            if (!Uri.TryCreate(server, UriKind.Absolute, out uri))
            {
                return "invalid server URL";
            }

            string origin = uri.GetLeftPart(UriPartial.Authority), contentPath = ContentPathOf(uri), setCookie = null;
            HttpWebRequest login = Request("POST", origin + contentPath.Substring(0, contentPath.IndexOf("/content/dam")) + "/login", null);
            login.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.UTF8.GetBytes("user=" + WebUtility.UrlEncode(user) + "&password=" + WebUtility.UrlEncode(password));
            int status = Call(login, body, response => setCookie = response.Headers["Set-Cookie"]);
            Match token = Regex.Match(setCookie ?? string.Empty, @"login-token=([^;,\s]*)");
            if (status != 200 || !token.Success)
            {
                return status == -1 ? "server unreachable" : status != 200 ? "login answered HTTP " + status : "no login-token cookie";
            }

            cookies = "login-token=" + token.Groups[1].Value;
            status = Call(Request("GET", origin + contentPath + ".json", cookies), null, null);
            return status == 200 ? null : "listing answered " + (status == -1 ? "nothing" : "HTTP " + status);
        }

        /// <summary>
        /// Maps a drive path like X:\a\b.jpg to a/b.jpg.
        /// </summary>
        public static string DriveRelative(string path)
        {
            path = path ?? string.Empty;
            return (path.Length >= 2 && path[1] == ':' ? path.Substring(2) : path).Replace('\\', '/').Trim('/');
        }

        /// <summary>
        /// The server URL of a path relative to the content path (each segment URL-escaped).
        /// </summary>
        public string ContentUrl(string relative)
        {
            StringBuilder url = new StringBuilder(Origin + ContentPath);
            foreach (string part in relative.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                url.Append('/').Append(Uri.EscapeDataString(part));
            }

            return url.ToString();
        }

        /// <summary>
        /// The server URL of an asset given by its drive path.
        /// </summary>
        public string AssetUrl(string drivePath)
        {
            return ContentUrl(DriveRelative(drivePath));
        }

        /// <summary>
        /// Downloads the asset of an asset URL (scheme:/path?action=..) into the cache and asks the tray to open it;
        /// tells the tray once when the download still runs after 5 seconds.
        /// </summary>
        public void Download(string assetUrl)
        {
            string[] parts = assetUrl.Substring(assetUrl.IndexOf(':') + 1).Split(new[] { '?' }, 2);
            string relative = Uri.UnescapeDataString(parts[0]).Trim('/'), action;
            Pages.ParseForm(parts.Length > 1 ? parts[1] : null).TryGetValue("action", out action);
            char separator = Path.DirectorySeparatorChar;
            string local = Path.Combine(CacheFolder, ContentPath.TrimStart('/').Replace('/', separator), relative.Replace('/', separator));
            Wire.Send("status", new JObject { ["status"] = "TRANSFERRING" });
            int status;
            using (new Timer(state => Wire.Send("notification", new JObject { ["name"] = "longdownload" }), null, 5000, Timeout.Infinite))
            {
                status = Call(Request("GET", ContentUrl(relative), Cookies), null, response =>
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(local));
                    using (FileStream file = File.Create(local))
                    {
                        response.GetResponseStream().CopyTo(file);
                    }
                });
            }

            if (status == 401)
            {
                Unauthorized(relative);
                return;
            }

            if (status == -1)
            {
                Wire.Send("notification", new JObject { ["name"] = "networkloss" });
            }

            Wire.Send("status", new JObject { ["status"] = "CONNECTED" });
            if (status != 200)
            {
                Log.Write("error", "Download of " + relative + " answered " + status);
                return;
            }

            Log.Write("info", "Downloaded " + relative + " to " + local);
            Wire.Send("openasset", new JObject { ["paths"] = new JArray(local), ["doOpen"] = action == "open" });
            Record(Downloads, local);
            long bytes = Pages.FolderSize(Program.Root);
            if (bytes > Program.MaxCacheSize * 1024 * 1024 * 1024)
            {
                Wire.Send("cachesize", new JObject { ["cacheSize"] = bytes / (1024 * 1024) });
            }
        }

        /// <summary>
        /// Starts uploading the files directly in a folder to a target drive path; false when an upload is running.
        /// </summary>
        public bool StartUpload(string folder, string target)
        {
            if (Interlocked.CompareExchange(ref uploading, 1, 0) != 0)
            {
                return false;
            }

            Worker.Run(() =>
            {
                try
                {
                    Upload(folder, DriveRelative(target));
                }
                finally
                {
                    uploading = 0;
                    Wire.Send("toggledialog", new JObject { ["dialogName"] = "uploadstatus", ["show"] = false });
                }
            });
            return true;
        }

        private void Upload(string folder, string target)
        {
            Wire.Send("toggledialog", new JObject { ["dialogName"] = "uploadstatus", ["show"] = true });
            string[] files = Directory.GetFiles(Program.LocalPath(folder));
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string relative = (target.Length > 0 ? target + "/" : string.Empty) + Path.GetFileName(file);
                HttpWebRequest request = Request("PUT", ContentUrl(relative), Cookies);
                request.ContentType = "application/octet-stream";
                int status = Call(request, File.ReadAllBytes(file), null);
                if (status == 401)
                {
                    Unauthorized(relative);
                    return;
                }

                Log.Write(status == 200 || status == 201 ? "info" : "error", "Upload of " + file + " to " + relative + " answered " + status);
                if (status == 200 || status == 201)
                {
                    Record(Uploads, ContentPath + "/" + relative);
                }
            }
        }

        private void Unauthorized(string relative)
        {
            Log.Write("warn", "Unauthorized for " + relative + ", session ended");
            if (Program.Current == this)
            {
                Program.Current = null;
            }

            Wire.Send("unauthorized", new JObject());
        }

        private static void Record(List<string> list, string path)
        {
            lock (list)
            {
                list.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + path);
            }
        }
    }

    /// <summary>
    /// Runs work on a background thread.
    /// </summary>
    internal static class Worker
    {
        /// <summary>
        /// Starts the action on a new background thread, logging what it throws.
        /// </summary>
        public static void Run(Action action)
        {
            new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Write("error", "Worker failed: " + e.Message);
                }
            }) { IsBackground = true }.Start();
        }
    }
}
