using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using log4net;

namespace AemCompanionCommon
{
    /// <summary>
    /// Starts other programs, and reaches the running tray instance through its command pipe.
    /// </summary>
    public class ProcessExecutor
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private const int kPipeConnectMilliseconds = 5000;
        private const string kDesktopOpener = "xdg-open";

        /// <summary>
        /// Opens a file, folder, drive or URL with its default program.
        /// </summary>
        public void Execute(string path)
        {
            Execute(path, new string[0]);
        }

        /// <summary>
        /// Opens a file, folder, drive or URL with its default program, or runs a program with
        /// the given arguments.
        /// </summary>
        public void Execute(string path, string[] args)
        {
            log.DebugFormat("Execute: {0} with {1} arguments", path, args.Length);
            if (Environment.OSVersion.Platform == PlatformID.Unix && args.Length == 0)
            {
                // Mono's shell execute runs programs only: the desktop's opener finds the default
                // program for a file, folder or URL
                Process.Start(new ProcessStartInfo(kDesktopOpener, JoinArguments(path)) { UseShellExecute = false });
                return;
            }
            Process.Start(new ProcessStartInfo(path, JoinArguments(args)) { UseShellExecute = true });
        }

        /// <summary>
        /// Runs a command with no window and waits for it; returns its error text, or null when
        /// it succeeded.
        /// </summary>
        public string ExecuteNoWindow(string command, string[] args)
        {
            var info = new ProcessStartInfo(command, JoinArguments(args))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode == 0)
                {
                    return null;
                }
                return String.IsNullOrWhiteSpace(error) ? String.Format("{0} exited with code {1}", command, process.ExitCode) : error.Trim();
            }
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Sends "request data" to the running tray instance; returns its answer when asked for.
        /// </summary>
        public static string WriteToPipe(string request, string data, bool readResponse)
        {
            using (var client = new NamedPipeClientStream(".", WebHandler.CommandPipeName, PipeDirection.InOut))
            {
                client.Connect(kPipeConnectMilliseconds);
                var writer = new StreamWriter(client, new UTF8Encoding(false));
                writer.Write(String.Format("{0} {1}\n", request, data));
                writer.Flush();
                if (readResponse)
                {
                    return new StreamReader(client, Encoding.UTF8).ReadToEnd();
                }
                return null;
            }
        }

        /// <summary>
        /// Runs the action on a thread-pool thread without waiting for it.
        /// </summary>
        public static void FireAndForget(Action action)
        {
            ThreadPool.QueueUserWorkItem(state => action());
        }

        /// <summary>
        /// Turns a server path such as /content/dam into a relative local path (content\dam).
        /// </summary>
        public static string ConvertToRelativePath(string path)
        {
            return path.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Joins arguments into one command line, quoted as Windows programs read them.
        /// </summary>
        internal static string JoinArguments(params string[] args)
        {
            return String.Join(" ", args.Select(QuoteArgument));
        }

        private static string QuoteArgument(string arg)
        {
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '\n', '\r', '"', '\\' }) < 0)
            {
                return arg;
            }
            var quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // backslashes count only before a quote: doubled there, and the quote escaped
                quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                quoted.Append(c);
                backslashes = 0;
            }
            return quoted.Append('\\', backslashes * 2).Append('"').ToString();
        }
    }
}
