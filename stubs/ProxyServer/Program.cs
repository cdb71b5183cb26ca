// Plain stand-in for the local backend process that the tray program's Proxy class starts and drives.
// It reads JSON commands from stdin, writes JSON events to stdout and serves a few HTML pages on localhost.
namespace ProxyServer
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Command line, shared state and the stdin command loop of the backend stand-in.
    /// </summary>
    internal static class Program
    {
        /// <summary>Port the HTTP server listens on.</summary>
        public static int Port;

        /// <summary>Cache root folder.</summary>
        public static string Root;

        /// <summary>Maximum cache size in GB.</summary>
        public static double MaxCacheSize = 10;

        /// <summary>Drive letter the tray program mapped.</summary>
        public static string Drive;

        /// <summary>Local folder chosen for folder upload.</summary>
        public static volatile string UploadFolder;

        /// <summary>Drive path chosen as the folder upload target.</summary>
        public static volatile string UploadTarget;

        /// <summary>The current session, or null.</summary>
        public static volatile Session Current;

        /// <summary>
        /// Entry point: parses the command line, starts the pages and reads commands until EOF.
        /// </summary>
        public static int Main(string[] args)
        {
            string root = ".", logPath = "proxy.log", version = string.Empty, options = "{}";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": Port = int.Parse(args[i + 1]); break;
                    case "--root": root = LocalPath(args[i + 1]); break;
                    case "--log": logPath = LocalPath(args[i + 1]); break;
                    case "--version": version = args[i + 1]; break;
                    case "--options": options = args[i + 1]; break;
                }
            }

            Root = Path.GetFullPath(root);
            Directory.CreateDirectory(Root);
            Log.Init(Path.GetFullPath(logPath));
            try
            {
                JToken size = JObject.Parse(options)["MaxCacheSize"];
                MaxCacheSize = size != null ? (double)size : MaxCacheSize;
            }
            catch (JsonException e)
            {
                Log.Write("warn", "Bad --options: " + e.Message);
            }

            if (Port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Log.Write("info", string.Format("Starting version {0} on port {1}, root {2}", version, Port, Root));
            Pages.Start(Port);
            Wire.Send("ready", new JObject { ["port"] = Port });
            StreamReader input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
            string line;
            while ((line = input.ReadLine()) != null)
            {
                try
                {
                    if (line.Trim().Length > 0)
                    {
                        Handle(JObject.Parse(line));
                    }
                }
                catch (Exception e)
                {
                    Log.Write("error", "Command failed: " + line + ": " + e.Message);
                }
            }

            Log.Write("info", "stdin closed, exiting");
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// Starts a new session for the host URL as typed and answers loggedin.
        /// </summary>
        public static void StartSession(string host, string cookies)
        {
            Session started = new Session(host, cookies, Root);
            Current = started;
            Log.Write("info", "Session started for " + host);
            Wire.Send("loggedin", new JObject
            {
                ["url"] = started.Host,
                ["cache"] = started.CacheFolder,
                ["server"] = "http://localhost:" + Port,
                ["path"] = started.ContentPath,
            });
        }

        /// <summary>
        /// Turns Windows backslashes into the local separator when not on Windows.
        /// </summary>
        public static string LocalPath(string path)
        {
            return Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static void Handle(JObject cmd)
        {
            string name = (string)cmd["command"];
            Session current = Current;
            if (current == null && (name == "asseturl" || name == "openweb" || name == "moreinfo"))
            {
                Log.Write("warn", name + " without a session, ignored");
                return;
            }

            switch (name)
            {
                case "checkloggedin":
                    HttpWebRequest check = Session.Request("GET", (string)cmd["url"], (string)cmd["cookies"]);
                    check.UserAgent = (string)cmd["userAgent"];
                    if (!string.IsNullOrEmpty((string)cmd["proxy"]))
                    {
                        check.Proxy = new WebProxy((string)cmd["proxy"]);
                    }

                    int status = Session.Call(check, null, null);
                    Log.Write("info", "checkloggedin " + cmd["url"] + " answered " + status);
                    if (status == 200 && current == null)
                    {
                        StartSession((string)cmd["host"], (string)cmd["cookies"]);
                    }

                    break;
                case "mounted":
                    Drive = (string)cmd["drive"];
                    Log.Write("info", "Mounted on " + Drive);
                    break;
                case "stop":
                    Current = null;
                    Wire.Send("stopped", new JObject());
                    break;
                case "asseturl":
                    Wire.Send("showassetstatus", new JObject());
                    string url = (string)cmd["url"];
                    Worker.Run(() => current.Download(url));
                    break;
                case "openweb":
                    string webUrl = current.AssetUrl((string)cmd["path"]);
                    try
                    {
                        // Mono hands no URL to a browser, so outside Windows the desktop's opener is asked directly
                        Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + webUrl + "\"") : new ProcessStartInfo(webUrl) { UseShellExecute = true });
                    }
                    catch (Exception e)
                    {
                        Log.Write("error", "Cannot open " + webUrl + ": " + e.Message);
                    }

                    break;
                case "moreinfo":
                    Wire.Send("showmoreinfo", new JObject { ["path"] = cmd["path"], ["url"] = current.AssetUrl((string)cmd["path"]) });
                    break;
                case "setfolder":
                    UploadFolder = string.IsNullOrEmpty((string)cmd["path"]) ? UploadFolder : (string)cmd["path"];
                    UploadTarget = string.IsNullOrEmpty((string)cmd["target"]) ? UploadTarget : (string)cmd["target"];
                    break;
                default:
                    Log.Write("warn", "Unknown command: " + name);
                    break;
            }
        }
    }

    /// <summary>
    /// Writes events to stdout, one compact JSON object per line.
    /// </summary>
    internal static class Wire
    {
        private static readonly StreamWriter output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };

        /// <summary>
        /// Sends one event with the given fields.
        /// </summary>
        public static void Send(string name, JObject fields)
        {
            JObject message = new JObject { ["event"] = name };
            message.Merge(fields);
            string text = message.ToString(Formatting.None);
            lock (output)
            {
                output.Write(text + "\n");
            }

            Log.Write("debug", "Sent " + text);
        }
    }

    /// <summary>
    /// The backend's own log file and its level config file.
    /// </summary>
    internal static class Log
    {
        /// <summary>The level names, most severe first.</summary>
        public static readonly string[] Levels = { "error", "warn", "info", "debug" };

        /// <summary>Current level as last read from the config file.</summary>
        public static volatile string Level = "info";

        /// <summary>Path of the proxylog.config file beside the log.</summary>
        public static string ConfigPath;

        private static readonly object sync = new object();
        private static string filePath;

        /// <summary>
        /// Creates the log folder and the config file when missing, then reads the level.
        /// </summary>
        public static void Init(string logPath)
        {
            filePath = logPath;
            Directory.CreateDirectory(Path.GetDirectoryName(logPath));
            ConfigPath = Path.Combine(Path.GetDirectoryName(logPath), "proxylog.config");
            if (!File.Exists(ConfigPath))
            {
                File.WriteAllText(ConfigPath, "level=info\n");
            }

            ReadLevel();
        }

        /// <summary>
        /// Reads the level from the config file.
        /// </summary>
        public static void ReadLevel()
        {
            try
            {
                string found = File.ReadAllLines(ConfigPath).Select(l => l.Trim()).Where(l => l.StartsWith("level=")).Select(l => l.Substring(6).Trim()).LastOrDefault();
                Level = Levels.Contains(found) ? found : Level;
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("Cannot read log config: " + e.Message);
            }
        }

        /// <summary>
        /// Appends one line (timestamp, level, text) when the level is enabled.
        /// </summary>
        public static void Write(string lineLevel, string text)
        {
            if (Array.IndexOf(Levels, lineLevel) > Array.IndexOf(Levels, Level))
            {
                return;
            }

            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} {2}\n", DateTime.Now, lineLevel.ToUpperInvariant(), text);
            lock (sync)
            {
                try
                {
                    File.AppendAllText(filePath, line);
                }
                catch (IOException e)
                {
                    Console.Error.WriteLine("Cannot write log: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Returns the last lines of the log file.
        /// </summary>
        public static string[] Tail(int count)
        {
            lock (sync)
            {
                string[] lines = File.Exists(filePath) ? File.ReadAllLines(filePath) : new string[0];
                return lines.Skip(Math.Max(0, lines.Length - count)).ToArray();
            }
        }
    }
}
