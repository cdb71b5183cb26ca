// Plain stand-in for the local backend process that the tray program's Proxy class starts and drives.
// This file holds the plain HTML pages served on localhost.
namespace ProxyServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The plain HTML pages the tray program shows in its browser windows.
    /// </summary>
    internal static class Pages
    {
        /// <summary>
        /// Starts serving http://localhost:port/ on a background thread.
        /// </summary>
        public static void Start(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Worker.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(state => Serve(context));
                }
            });
        }

        /// <summary>
        /// Parses a query string or an x-www-form-urlencoded body.
        /// </summary>
        public static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in (text ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
            }

            return form;
        }

        /// <summary>
        /// Total size in bytes of all files under a folder.
        /// </summary>
        public static long FolderSize(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
        }

        private static void Serve(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                bool post = context.Request.HttpMethod == "POST";
                Dictionary<string, string> form = new Dictionary<string, string>();
                if (post)
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        form = ParseForm(reader.ReadToEnd());
                    }
                }

                string html;
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/logs.html": html = LogsPage(post, form); break;
                    case "/cachemanager.html": html = CachePage(post, form); break;
                    case "/assetstatus.html": html = AssetStatusPage(post, form, context.Request.QueryString["tab"]); break;
                    case "/manuallogin.html": html = LoginPage(post, form); break;
                    case "/folderupload.html": html = FolderUploadPage(post, form); break;
                    default:
                        response.StatusCode = 404;
                        html = Page("Not found", null, string.Empty);
                        break;
                }

                byte[] bytes = Encoding.UTF8.GetBytes(html);
                response.ContentType = "text/html; charset=utf-8";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Log.Write("error", "Page " + context.Request.Url + " failed: " + e.Message);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        private static string Page(string title, string message, string body)
        {
            return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body>\n<h1>" + title + "</h1>\n"
                + (message == null ? string.Empty : "<p>" + Encode(message) + "</p>\n") + body + "</body></html>\n";
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : string.Empty;
        }

        private static string Button(string action, string label)
        {
            return "<form method=\"post\"><input type=\"hidden\" name=\"action\" value=\"" + action + "\"><button type=\"submit\">" + label + "</button></form>\n";
        }

        private static string List(string heading, List<string> lines)
        {
            lock (lines)
            {
                return "<h3>" + heading + "</h3>\n<ul>\n" + string.Concat(lines.Select(l => "<li>" + Encode(l) + "</li>\n")) + "</ul>\n";
            }
        }

        private static string LogsPage(bool post, Dictionary<string, string> form)
        {
            string message = null, level = Field(form, "level");
            if (post && Log.Levels.Contains(level))
            {
                Wire.Send("loglevel", new JObject { ["filePath"] = Log.ConfigPath, ["config"] = "level=" + level + "\n", ["level"] = level });
                message = "Log level change requested: " + level;
            }
            else if (post)
            {
                message = "Unknown level: " + level;
            }

            Log.ReadLevel();
            string options = string.Concat(Log.Levels.Select(l => "<option value=\"" + l + "\"" + (l == Log.Level ? " selected" : string.Empty) + ">" + l + "</option>"));
            string body = "<form method=\"post\"><select name=\"level\">" + options + "</select> <button type=\"submit\">Set level</button></form>\n"
                + "<pre>" + Encode(string.Join("\n", Log.Tail(200))) + "</pre>\n";
            return Page("Logs", message, body);
        }

        private static string CachePage(bool post, Dictionary<string, string> form)
        {
            string message = null;
            int size;
            if (post && Field(form, "action") == "clear")
            {
                Array.ForEach(Directory.GetDirectories(Program.Root), d => Directory.Delete(d, true));
                Array.ForEach(Directory.GetFiles(Program.Root), File.Delete);
                Session current = Program.Current;
                if (current != null)
                {
                    Directory.CreateDirectory(current.CacheFolder);
                }

                Log.Write("info", "Cache cleared");
                Wire.Send("notification", new JObject { ["name"] = "cachecleared" });
                message = "Cache cleared";
            }
            else if (post && Field(form, "action") == "save" && int.TryParse(Field(form, "maxCacheSize"), out size) && size > 0)
            {
                Program.MaxCacheSize = size;
                Wire.Send("savepreferences", new JObject { ["maxCacheSize"] = size });
                message = "Maximum cache size saved: " + size + " GB";
            }
            else if (post)
            {
                message = "Invalid request: action=" + Field(form, "action") + ", maxCacheSize=" + Field(form, "maxCacheSize");
            }

            string body = "<p>Cache size: " + (FolderSize(Program.Root) / (1024 * 1024)) + " MB</p>\n"
                + "<p>Maximum cache size: " + Program.MaxCacheSize + " GB</p>\n" + Button("clear", "Clear cache")
                + "<form method=\"post\"><input type=\"hidden\" name=\"action\" value=\"save\"><input type=\"number\" name=\"maxCacheSize\" value=\""
                + Program.MaxCacheSize + "\"> GB <button type=\"submit\">Save</button></form>\n";
            return Page("Cache manager", message, body);
        }

        private static string AssetStatusPage(bool post, Dictionary<string, string> form, string tab)
        {
            string message = null;
            if (post && Field(form, "action") == "uploadfolder")
            {
                Wire.Send("getfolder", new JObject { ["isTarget"] = false });
                message = "Choose a folder to upload";
            }

            Session current = Program.Current;
            string body = "<h2>Tab: " + Encode(string.IsNullOrEmpty(tab) ? "downloads" : tab) + "</h2>\n"
                + (current == null ? "<p>No session</p>\n" : List("Downloads", current.Downloads) + List("Uploads", current.Uploads))
                + Button("uploadfolder", "Upload folder");
            return Page("Asset status", message, body);
        }

        private static string LoginPage(bool post, Dictionary<string, string> form)
        {
            string message = null, server = Field(form, "server"), cookies;
            if (post)
            {
                string failure = Session.Login(server, Field(form, "user"), Field(form, "password"), out cookies);
                if (failure == null)
                {
                    Program.StartSession(server, cookies);
                }

                Log.Write(failure == null ? "info" : "warn", "Manual login to " + server + ": " + (failure ?? "ok"));
                message = failure == null ? "Logged in to " + server : "Login failed: " + failure;
            }

            string body = "<form method=\"post\">\n<p>Server <input type=\"text\" name=\"server\" value=\"" + Encode(server) + "\"></p>\n"
                + "<p>User <input type=\"text\" name=\"user\" value=\"" + Encode(Field(form, "user")) + "\"></p>\n"
                + "<p>Password <input type=\"password\" name=\"password\"></p>\n<button type=\"submit\">Log in</button></form>\n";
            return Page("Manual login", message, body);
        }

        private static string FolderUploadPage(bool post, Dictionary<string, string> form)
        {
            string message = null, action = post ? Field(form, "action") : string.Empty;
            if (action == "choosefolder" || action == "choosetarget")
            {
                Wire.Send("getfolder", new JObject { ["isTarget"] = action == "choosetarget" });
                message = action == "choosetarget" ? "Choose the target folder" : "Choose the local folder";
            }
            else if (action == "upload")
            {
                Session current = Program.Current;
                string folder = Program.UploadFolder, target = Program.UploadTarget;
                string missing = string.Join(", ", new[] { current == null ? "a session" : null, string.IsNullOrEmpty(folder) ? "a folder" : null, string.IsNullOrEmpty(target) ? "a target" : null }.Where(m => m != null));
                if (missing.Length > 0)
                {
                    message = "Upload needs " + missing;
                }
                else if (current.StartUpload(folder, target))
                {
                    message = "Upload started";
                }
                else
                {
                    Wire.Send("notification", new JObject { ["name"] = "uploadAlreadyInProgress" });
                    message = "An upload is already in progress";
                }
            }

            string body = "<p>Folder: " + Encode(Program.UploadFolder) + "</p>\n<p>Target: " + Encode(Program.UploadTarget) + "</p>\n"
                + Button("choosefolder", "Choose folder") + Button("choosetarget", "Choose target") + Button("upload", "Upload");
            return Page("Folder upload", message, body);
        }
    }
}
