using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AemCompanion.Properties;
using AemCompanionCommon;
using Xunit;

namespace AemCompanion.Tests
{
    /// <summary>
    /// The jobs of a session with the content server stand-in, logged in through the backend's
    /// manual login page.
    /// </summary>
    public class SessionTests : IDisposable
    {
        private readonly Tray mTray = new Tray();
        private readonly ContentServer mServer = new ContentServer();

        private static string Balloon(string text, int seconds = 20)
        {
            return Tray.Expect("^" + Regex.Escape(text), seconds);
        }

        /// <summary>
        /// Logs in; returns the mounted drive's root, e.g. X:\.
        /// </summary>
        private string LogIn()
        {
            string page = mTray.Page("/manuallogin.html", mServer.Login("admin", "admin"));
            Assert.True(page.Contains("Logged in to"), page);
            Balloon(Resources.SuccessfulMount);
            return mTray.Setting("MountedDrive") + ":\\";
        }

        [Fact]
        public void LoginMapsTheDriveAndAWrongPasswordDoesNot()
        {
            mTray.Start();

            Assert.Contains("Login failed", mTray.Page("/manuallogin.html", mServer.Login("admin", "wrong")));
            Assert.Equal("0", Tray.Pipe(WebHandler.IsMountLocationRequest, "X:\\we-retail"));

            string drive = LogIn();

            Assert.Equal("1", Tray.Pipe(WebHandler.IsMountLocationRequest, drive + "we-retail"));
            Assert.Contains("Successfully mounted WebDAV drive", mTray.Log);
            Assert.True(Tray.WaitFor(() => mTray.Log.Contains("Making notification request")));
        }

        [Fact]
        public void LoginToAnotherHostTypedInConnectMovesTheSyncToIt()
        {
            SyncHandler.EnableSync("http://old.example:4502");
            mTray.Start();
            Tray.Xdotool("windowfocus " + Tray.Expect("^Connect to") + " type " + mServer.Url);
            Tray.Click("^&Go$");
            Tray.Click("^Yes$");

            LogIn();

            Assert.True(Tray.WaitFor(() => File.ReadAllText(CommandLineTests.SyncConfig) == mServer.Url), File.ReadAllText(CommandLineTests.SyncConfig));
        }

        [Fact]
        public void ChangesOnTheServerShowBalloons()
        {
            mServer.Put("admin", "we-retail/a.jpg", "changed");
            mServer.Put("bob", "we-retail/c.jpg", "new");
            mTray.Start();
            LogIn();

            Balloon(String.Format(Resources.Notifications, 2, "2 users"));

            mServer.Put("bob", "we-retail/d.jpg", "new");

            Balloon("d.jpg was created by bob");
        }

        [Fact]
        public void AssetLinksDownloadIntoTheCacheAndOpenOrReveal()
        {
            mTray.Start();
            string drive = LogIn();

            mTray.Run("aem-asset:/we-retail/a.jpg?action=open");
            mTray.Run("aem-asset:/we-retail/b.txt?action=reveal");

            Assert.True(Tray.WaitFor(() => mTray.Opened.Contains("explorer.exe")), mTray.Opened);
            string[] opened = mTray.Opened.Trim().Split('\n');
            Assert.Matches("^xdg-open /.*/content/dam/we-retail/a.jpg$", opened[0]);
            Assert.Equal("asset a", File.ReadAllText(opened[0].Substring("xdg-open ".Length)));
            Assert.Matches("^explorer.exe /select, /.*/content/dam/we-retail/b.txt$", opened[1]);
            Assert.Equal(new[] { drive + "we-retail\\a.jpg", drive + "we-retail\\b.txt" },
                Tray.Pipe(WebHandler.CheckedOutRequest, drive + "we-retail").Trim().Split('\n').Select(WebHandler.UrlDecode).OrderBy(path => path));
        }

        [Fact]
        public void AnExpiredSessionDisconnects()
        {
            mTray.Start();
            string drive = LogIn();
            mServer.Stop();
            mServer.Start();

            mTray.Run("aem-asset:/we-retail/a.jpg?action=open");

            Balloon(Resources.Unauthorized);
            Assert.True(Tray.WaitFor(() => Tray.Pipe(WebHandler.IsMountLocationRequest, drive + "we-retail") == "0"));
        }

        [Fact]
        public void AStoppedServerShowsTheNetworkLoss()
        {
            mTray.Start();
            LogIn();
            mServer.Stop();

            mTray.Run("aem-asset:/we-retail/a.jpg?action=open");

            Balloon(Resources.NetworkLoss);
        }

        [Fact]
        public void AFullCacheShowsTheDelayedBalloonThatOpensManageCache()
        {
            mTray.Start();
            mTray.Stop();
            mTray.SetSetting("MaxCacheSize", "0");
            mTray.Start();
            LogIn();

            mTray.Run("aem-asset:/we-retail/a.jpg?action=open");

            string balloon = Balloon(String.Format(Resources.CacheSize, "0 MB"), 30);
            Tray.Xdotool("mousemove --window " + balloon + " 20 20 click 1");
            Tray.Expect("^" + Resources.CacheManagerTitle + "$");
        }

        [Fact]
        public void MoreInfoAndOpenWebShowTheAssetOnTheServer()
        {
            mTray.Start();
            string drive = LogIn();

            Tray.Pipe(WebHandler.MoreInfoRequest, drive + "we-retail\\a.jpg");
            Tray.Pipe(WebHandler.OpenWebRequest, drive + "we-retail\\a.jpg");

            Tray.Expect("^Asset Information - " + drive[0] + ":.we-retail.a.jpg$");
            Assert.True(Tray.WaitFor(() => mTray.Opened == "xdg-open " + mServer.Url + "/content/dam/we-retail/a.jpg\n"), mTray.Opened);
        }

        [Fact]
        public void FolderUploadPutsTheFilesUnderTheTarget()
        {
            string folder = Path.Combine(mTray.Home, "to upload");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "u1.txt"), "one");
            File.WriteAllText(Path.Combine(folder, "u2.txt"), "two");
            mTray.Start();
            string drive = LogIn();

            mTray.Run(WebHandler.UploadFolderRequest, folder);
            Tray.Pipe(WebHandler.UploadFolderRemoteRequest, drive + "we-retail\\new");
            Assert.Contains("Upload started", mTray.Page("/folderupload.html", "action=upload"));

            Tray.Expect("^" + Resources.AssetStatusWindowTitle + "$");
            Assert.True(Tray.WaitFor(() => File.Exists(Path.Combine(mServer.Folder, "we-retail", "new", "u2.txt"))));
            Assert.Equal("one", File.ReadAllText(Path.Combine(mServer.Folder, "we-retail", "new", "u1.txt")));
        }

        [Fact]
        public void DisconnectForgetAndExitEndTheSession()
        {
            mTray.Start();
            string drive = LogIn();

            Tray.Menu(Tray.Disconnect);
            Balloon(Resources.SuccessfulUnmount);
            Assert.Equal("0", Tray.Pipe(WebHandler.IsMountLocationRequest, drive));

            LogIn();
            Tray.Menu(Tray.Forget);
            Balloon(Resources.SuccessfulForget);
            Assert.True(Tray.WaitFor(() => Tray.Pipe(WebHandler.IsMountLocationRequest, drive) == "0"));

            LogIn();
            Tray.Menu(Tray.Exit);
            Assert.True(Tray.WaitFor(() => mTray.HasExited));
            Assert.Contains("Successfully executed unmount command", mTray.Log);
        }

        [Fact]
        public void ConnectedMenuOpensTheBackendWindowsAndTheHiddenItemsAct()
        {
            mTray.Start();
            string drive = LogIn();
            mTray.Run("aem-asset:/we-retail/b.txt?action=open");

            Tray.Menu(Tray.AssetStatus);
            Tray.Expect("^" + Resources.AssetStatusWindowTitle + "$");
            Tray.Menu(Tray.Advanced, Tray.ViewLogs);
            Tray.Expect("^" + Resources.LogsWindowTitle + "$");
            Tray.Menu(Tray.Advanced, Tray.ManageCache);
            Tray.Expect("^" + Resources.CacheManagerTitle + "$");

            Prompt(Tray.MoreInfo, drive + "we-retail\\a.jpg");
            Tray.Expect("^Asset Information - " + drive[0] + ":.we-retail.a.jpg$");
            Prompt(Tray.ViewWeb, drive + "we-retail\\a.jpg");
            Prompt(Tray.RevealDesktop, "aem-asset:/we-retail/a.jpg?action=reveal");
            Prompt(Tray.CheckedOut, drive + "we-retail");

            Tray.Expect("^OK$");
            Assert.Contains("QueryCheckedOutAssets: entering with assetPath=" + drive + "we-retail,", mTray.Log);
            Assert.True(Tray.WaitFor(() => mTray.Opened.Contains("explorer.exe /select, ")), mTray.Opened);
            Assert.Contains("xdg-open " + mServer.Url + "/content/dam/we-retail/a.jpg\n", mTray.Opened);
        }

        private static void Prompt(int advancedItem, string text)
        {
            Tray.Prompt(advancedItem, text, "^" + Resources.AssetStatusWindowTitle + "$");
        }

        public void Dispose()
        {
            SyncHandler.DisableSync();
            mServer.Dispose();
            mTray.Dispose();
        }
    }
}
