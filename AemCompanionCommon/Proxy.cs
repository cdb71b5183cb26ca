/*
 * Runs the local backend program as a child process and talks to it over its standard streams.
 * Initialize starts it with its settings as command-line arguments. Each command goes to its
 * standard input as one JSON object with a "command" field, and a background thread reads standard
 * output line by line as JSON events. HandleEvent maps each event's "event" name to a public
 * event, stores the web server URL, cache path and content path in static properties on the way,
 * and raises the event through the control given to SetThreadSafeControl.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AemCompanionCommon
{
    /// <summary>
    /// Client of the local backend process: starts it, sends it commands on its standard input
    /// and raises its events, one JSON object a line on its standard output, on the UI thread.
    /// </summary>
    public class Proxy
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Resolved against the application's base folder in Initialize, so the backend must sit
        /// beside the program.
        /// </summary>
        private const string kBackendExecutable = "ProxyServer.exe";
        /// <summary>
        /// How long Stop(false) waits for the backend to exit after its input is closed, before
        /// killing it.
        /// </summary>
        private const int kExitMilliseconds = 3000;

        private readonly string mVersion;
        private readonly object mOptions;
        /// <summary>
        /// Serializes writes to mCommands so commands from different threads go out whole, one line
        /// each, and so Stop cannot close the writer during a Send.
        /// </summary>
        private readonly object mWriteLock = new object();
        private IThreadSafeControl mControl;
        /// <summary>
        /// Null until Initialize runs; Send and Stop check it and HasExited before using it.
        /// </summary>
        private Process mBackend;
        private StreamWriter mCommands;

        public event EventHandler OnReady;
        public event EventHandler OnStopped;
        public event EventHandler OnShowAssetStatus;
        public event EventHandler<BackendEventArgs> OnLoggedIn;
        public event EventHandler<BackendEventArgs> OnShowMoreInfo;
        public event EventHandler<BackendEventArgs> OnOpenAsset;
        public event EventHandler<BackendEventArgs> OnNotification;
        public event EventHandler<BackendEventArgs> OnUnauthorized;
        public event EventHandler<BackendEventArgs> OnCacheSize;
        public event EventHandler<BackendEventArgs> OnSavePreferences;
        public event EventHandler<GetFolderEventArgs> OnGetFolder;
        public event EventHandler<ChangeLogLevelEventArgs> OnLogLevelChange;
        public event EventHandler<ToggleDialogEventArgs> OnToggleDialog;
        /// <summary>
        /// Carries the enum value itself as its argument, parsed from the text of the "status"
        /// event.
        /// </summary>
        public event EventHandler<ApplicationHandler.ApplicationStatus> OnStatusChange;

        private Proxy(string version, object options)
        {
            mVersion = version;
            mOptions = options;
        }

        /// <summary>
        /// The backend's web server, once it is ready.
        /// </summary>
        public static string WebserverUrl { get; private set; }

        /// <summary>
        /// The cache folder of the logged-in session.
        /// </summary>
        public static string CachePath { get; private set; }

        /// <summary>
        /// The server path that the logged-in session mounts, e.g. /content/dam.
        /// </summary>
        public static string ContentPath { get; private set; }

        /// <summary>
        /// Only the version and options are kept; the port and root go to Initialize separately.
        /// </summary>
        public static Proxy CreateProxy(int port, string root, string version, object options)
        {
            log.DebugFormat("Creating proxy for port {0}, root {1}, version {2}", port, root, version);
            return new Proxy(version, options);
        }

        /// <summary>
        /// The control through which every event is raised.
        /// </summary>
        public void SetThreadSafeControl(IThreadSafeControl control)
        {
            // Must be set before the backend sends its first event, because Raise calls through
            // this control without a null check.
            mControl = control;
        }

        /// <summary>
        /// Starts the backend from the program's folder.
        /// </summary>
        public void Initialize(string javascriptLogPath, int port, string root)
        {
            // JoinArguments quotes every value the way Windows programs read it. The options
            // object travels as one JSON argument, and a null version becomes an empty argument,
            // quoted as "".
            string arguments = ProcessExecutor.JoinArguments("--port", port.ToString(), "--root", root, "--log", javascriptLogPath,
                "--version", mVersion ?? "", "--options", JsonConvert.SerializeObject(mOptions));
            // Redirecting the streams needs UseShellExecute false. Only input and output are
            // piped; standard error is not.
            var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, kBackendExecutable), arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            log.DebugFormat("Starting backend {0} {1}", info.FileName, arguments);
            mBackend = Process.Start(info);
            // UTF-8 with no byte order mark; AutoFlush sends each command to the backend as soon
            // as it is written.
            mCommands = new StreamWriter(mBackend.StandardInput.BaseStream, new UTF8Encoding(false)) { AutoFlush = true };
            // A background thread, so a read blocked on the backend's output does not keep the
            // application alive at exit.
            new Thread(ReadEvents) { IsBackground = true, Name = "backend events" }.Start();
        }

        public void CheckLoggedIn(string host, string url, string userAgent, string cookies, string proxySettings)
        {
            // Send appends the command field last, so the backend gets one line such as
            // {"host":...,"proxy":...,"command":"checkloggedin"}.
            Send("checkloggedin", new JObject { ["host"] = host, ["url"] = url, ["userAgent"] = userAgent, ["cookies"] = cookies, ["proxy"] = proxySettings });
        }

        public void Mounted(char drive)
        {
            // The drive letter goes as a one-character string, e.g. 'Z' becomes "Z".
            Send("mounted", new JObject { ["drive"] = drive.ToString() });
        }

        /// <summary>
        /// True ends the session (the backend answers stopped); false ends the backend.
        /// </summary>
        public void Stop(bool endSession)
        {
            // Ending the session is an ordinary command; the backend's reply arrives later as a
            // "stopped" event, which raises OnStopped.
            if (endSession)
            {
                Send("stop", new JObject());
                return;
            }
            if (mBackend == null || mBackend.HasExited)
            {
                return;
            }
            // Closing the writer under the lock ends the backend's input stream without cutting a
            // command off halfway.
            lock (mWriteLock)
            {
                mCommands.Close();
            }
            // Waits up to kExitMilliseconds (3 s), then kills the process.
            if (!mBackend.WaitForExit(kExitMilliseconds))
            {
                mBackend.Kill();
            }
        }

        public void HandleAssetUrl(string url)
        {
            Send("asseturl", new JObject { ["url"] = url });
        }

        public void HandleOpenWeb(string path)
        {
            Send("openweb", new JObject { ["path"] = path });
        }

        public void HandleMoreInfo(string path)
        {
            Send("moreinfo", new JObject { ["path"] = path });
        }

        public void SetFolder(string path, string targetPath)
        {
            Send("setfolder", new JObject { ["path"] = path, ["target"] = targetPath });
        }

        private void Send(string command, JObject data)
        {
            // Adds the field to the caller's object; every caller passes a new JObject.
            data["command"] = command;
            lock (mWriteLock)
            {
                // Checked under the lock. Commands for a backend that has exited are logged and
                // dropped, not queued.
                if (mBackend == null || mBackend.HasExited)
                {
                    log.WarnFormat("Backend is not running, dropping command {0}", command);
                    return;
                }
                // Formatting.None keeps the whole object on one line, which WriteLine then ends.
                mCommands.WriteLine(data.ToString(Formatting.None));
            }
        }

        private void ReadEvents()
        {
            string line;
            // ReadLine returns null once the backend closes its output, which ends this thread.
            while ((line = mBackend.StandardOutput.ReadLine()) != null)
            {
                // A line that fails to parse, or whose dispatch throws, is logged and skipped so
                // reading goes on.
                try
                {
                    HandleEvent(JObject.Parse(line));
                }
                catch (Exception ex)
                {
                    log.Error(String.Format("Unable to handle backend event {0}", line), ex);
                }
            }
            log.Info("Backend has ended");
        }

        private void HandleEvent(JObject data)
        {
            // A missing "event" field gives null, which matches no case and is logged as unknown.
            string name = (string)data["event"];
            log.DebugFormat("Backend event {0}", name);
            var args = new BackendEventArgs(name, data);
            switch (name)
            {
                case "ready":
                    // The port number is appended to the localhost URL. A missing or non-numeric
                    // port throws, and ReadEvents logs and drops the event.
                    WebserverUrl = String.Format("http://localhost:{0}", (int)data["port"]);
                    log.InfoFormat("Backend ready at {0}", WebserverUrl);
                    Raise(OnReady, EventArgs.Empty);
                    break;
                case "loggedin":
                    // Stored before OnLoggedIn is raised so its handlers can read CachePath and
                    // ContentPath; a missing field stores null.
                    CachePath = args.GetString("cache");
                    ContentPath = args.GetString("path");
                    Raise(OnLoggedIn, args);
                    break;
                case "stopped":
                    Raise(OnStopped, EventArgs.Empty);
                    break;
                case "status":
                    // Enum.Parse is case-sensitive here, so the text must match a member such as
                    // CONNECTED exactly. Anything else throws and the event is dropped.
                    Raise(OnStatusChange, (ApplicationHandler.ApplicationStatus)Enum.Parse(typeof(ApplicationHandler.ApplicationStatus), args.GetString("status")));
                    break;
                case "showmoreinfo":
                    Raise(OnShowMoreInfo, args);
                    break;
                case "openasset":
                    Raise(OnOpenAsset, args);
                    break;
                case "getfolder":
                    // A missing isTarget reads as false, which is a request for the local folder
                    // rather than the target.
                    Raise(OnGetFolder, new GetFolderEventArgs(args.GetBool("isTarget")));
                    break;
                case "loglevel":
                    Raise(OnLogLevelChange, new ChangeLogLevelEventArgs(args.GetString("filePath"), args.GetString("config"), args.GetString("level")));
                    break;
                case "notification":
                    // The args take their EventName from the notification's own "name" field
                    // instead of "notification", while the getters still read the whole object.
                    Raise(OnNotification, new BackendEventArgs(args.GetString("name"), data));
                    break;
                case "unauthorized":
                    Raise(OnUnauthorized, args);
                    break;
                case "cachesize":
                    Raise(OnCacheSize, args);
                    break;
                case "savepreferences":
                    Raise(OnSavePreferences, args);
                    break;
                case "showassetstatus":
                    Raise(OnShowAssetStatus, EventArgs.Empty);
                    break;
                case "toggledialog":
                    // A missing show field reads as false, which hides the dialog.
                    Raise(OnToggleDialog, new ToggleDialogEventArgs(args.GetString("dialogName"), args.GetBool("show")));
                    break;
                default:
                    log.WarnFormat("Unknown backend event {0}", name);
                    break;
            }
        }

        /// <summary>
        /// The handler arrives by value, so the null check and the call use the same delegate even
        /// if subscribers change meanwhile. It runs on the control's thread with newThread false,
        /// so by the interface's contract the reader thread waits for it.
        /// </summary>
        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                mControl.InvokeThreadSafe(() => handler(this, args), false);
            }
        }

        /// <summary>
        /// Same as the non-generic overload, for events with typed arguments.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                mControl.InvokeThreadSafe(() => handler(this, args), false);
            }
        }
    }
}
