using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace AemCompanion.Tests
{
    /// <summary>
    /// The content server stand-in on a free local port, serving a folder of two assets with
    /// the users admin and bob.
    /// </summary>
    public sealed class ContentServer : IDisposable
    {
        public readonly string Folder;
        public readonly string Url;
        private readonly int mPort;
        private Process mServer;

        public ContentServer()
        {
            Folder = Path.Combine(Path.GetTempPath(), "aemdam-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "we-retail"));
            File.WriteAllText(Path.Combine(Folder, "we-retail", "a.jpg"), "asset a");
            File.WriteAllText(Path.Combine(Folder, "we-retail", "b.txt"), "asset b");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            mPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://localhost:" + mPort;
            Start();
        }

        public void Start()
        {
            string exe = Path.Combine(Tray.RepoRoot, "stubs", "ContentServer", "bin", Tray.Configuration, "net48", "ContentServer.exe");
            var info = new ProcessStartInfo("mono", String.Format("\"{0}\" {1} \"{2}\" admin:admin bob:bob", exe, mPort, Folder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            mServer = Process.Start(info);
            mServer.StandardOutput.ReadLine();
            Process server = mServer;
            new System.Threading.Thread(() => server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            mServer.Kill();
            mServer.WaitForExit();
        }

        /// <summary>
        /// The manual login form's fields for this server.
        /// </summary>
        public string Login(string user, string password)
        {
            return String.Format("server={0}&user={1}&password={2}", WebUtility.UrlEncode(Url), user, password);
        }

        /// <summary>
        /// Logs in as the user and stores the file, as another client of the server would.
        /// </summary>
        public void Put(string user, string path, string contents)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(Url + "/login", "user=" + user + "&password=" + user);
                string token = client.ResponseHeaders[HttpResponseHeader.SetCookie].Split(';')[0];
                client.Headers[HttpRequestHeader.Cookie] = token;
                client.UploadString(Url + "/content/dam/" + path, "PUT", contents);
            }
        }

        public void Dispose()
        {
            if (!mServer.HasExited)
            {
                Stop();
            }
            Directory.Delete(Folder, true);
        }
    }
}
