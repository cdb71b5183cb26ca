/*
 * Runs one tray per test through the Tray helper field; each test starts it and Dispose tears it
 * down. Tests reach the tray in four ways: menu and window clicks through xdotool commands, pipe
 * requests built from WebHandler constants, command-line runs through mTray.Run, and backend pages
 * fetched with form data. Results are checked in stored settings, in windows matched by title
 * pattern, in page HTML and in the Opened log of launched commands. Tray.WaitFor polls wherever an
 * effect may appear only after the call returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using AemCompanion.Properties;
using AemCompanionCommon;
using Xunit;

namespace AemCompanion.Tests
{
    /// <summary>
    /// The tray program started as README says: its start, menu, pipe requests, command line
    /// against the running tray, and the backend pages' events.
    /// </summary>
    public class TrayTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own tray,
        /// and Dispose releases it.
        /// </summary>
        private readonly Tray mTray = new Tray();

        [Fact]
        public void StartShowsTheMenuAndKeepsTheAppIdAndExitEndsTrayAndBackend()
        {
            mTray.Start();
            string appId = mTray.Setting("AppId");
            string backend = mTray.BackendUrl;

            // The AppId is a 36-character GUID-style string, and the same value must come back
            // after the restart below.
            Assert.Matches("^[0-9a-f-]{36}$", appId);
            Assert.Contains("<title>Logs</title>", mTray.Page("/logs.html"));
            Tray.Expect("^Connect to");
            // A pipe answer here shows that the pipe server is running next to the backend before
            // Exit is checked.
            Assert.Equal("0", Tray.Pipe(WebHandler.IsMountLocationRequest, "X:\\"));

            Tray.Menu(Tray.Exit);

            Assert.True(Tray.WaitFor(() => mTray.HasExited));
            // The backend URL captured before Exit must refuse connections afterwards, so the
            // download throws.
            Assert.Throws<WebException>(() => new WebClient().DownloadString(backend + "/logs.html"));
            // A restart reads the stored settings again, so the AppId must survive it.
            mTray.Start();
            Assert.Equal(appId, mTray.Setting("AppId"));
        }

        [Fact]
        public void ConnectKeepsGoDisabledForAnEmptyHostAndRejectsAnInvalidOne()
        {
            mTray.Start();
            Tray.Menu(Tray.Connect);
            // Typing one character and deleting it leaves the host field empty, which must show
            // the validation hint.
            Tray.Xdotool("windowfocus " + Tray.Window("^Connect to") + " type x");
            Tray.Xdotool("key BackSpace");

            Tray.Expect("^Please enter a valid");
            Tray.Click("^&Go$");
            // Clicking Go while the host is empty must open no invalid-options window.
            Assert.Null(Tray.Window(Resources.InvalidOptions, 3));

            // The host is changed only while the tray is stopped, so the next start loads the
            // invalid value and reports it at launch.
            mTray.Stop();
            mTray.SetSetting("Host", "foo");
            mTray.Start();

            Tray.Expect(Resources.InvalidOptions);
        }

        /// <summary>
        /// Starts the tray and closes the Connect window that it opens, so that it covers no dialog.
        /// </summary>
        private void StartAndCloseConnect()
        {
            mTray.Start();
            Tray.Expect("^Connect to");
            Tray.Click("^&Close$");
        }

        [Fact]
        public void OptionsSavesDriveMountOnLaunchAndNotifications()
        {
            StartAndCloseConnect();
            Tray.Menu(Tray.Options);
            Tray.Expect("^Options$");
            // One click on each box clears it, which matches the "False" values asserted below.
            Tray.Click("^Connect on launch$");
            Tray.Click("^Show change notifications$");
            // Expect returns the window id of the drive-letter list, and the xdotool command below
            // reuses it as its target.
            string letters = Tray.Expect("^[A-Z]$");
            Tray.Click("^[A-Z]$");
            // Home moves the list to its first letter before the click picks a row, so the saved
            // drive is A.
            Tray.Xdotool("key Home mousemove --window " + letters + " 10 30 click 1");
            Tray.Click("^OK$");

            // The setting is polled because saving may finish only after OK returns.
            Assert.True(Tray.WaitFor(() => mTray.Setting("Drive") == "A"));
            Assert.Equal("False", mTray.Setting("MountOnLaunch"));
            Assert.Equal("False", mTray.Setting("DisplayNotifications"));
        }

        [Fact]
        public void AboutShowsItsWindowAndHelpOpensItsPage()
        {
            StartAndCloseConnect();
            Tray.Menu(Tray.About);
            Tray.Expect("^About");
            Tray.Click("^OK$");
            Assert.Null(Tray.Window("^About", 2));

            Tray.Menu(Tray.Help);

            // Help opens its page through xdg-open, and Opened records that command.
            Assert.True(Tray.WaitFor(() => mTray.Opened.Contains("xdg-open https://help.example/go/desktop_help_en")));
        }

        [Fact]
        public void CtrlClickShowsManualLoginAndTheUploadFolderPrompt()
        {
            mTray.Start();
            // The test's name says this Advanced entry is reached by a Ctrl-click.
            Tray.Menu(Tray.Advanced, Tray.ManualLogin, "^Connect to");
            Tray.Expect("^" + Resources.ManualLoginWindowTitle + "$");
            // The space in the folder name checks that paths with spaces reach the page intact.
            string folder = Path.Combine(mTray.Home, "my pictures");

            Tray.Prompt(Tray.UploadFolder, folder, "^Connect to");

            Tray.Expect("^Folder Upload$");
            Assert.Contains("Folder: " + folder + "<", mTray.Page("/folderupload.html"));
        }

        [Fact]
        public void PipeRequestsAreAnsweredAndActedOn()
        {
            mTray.Start();
            // The space in the file name checks that paths handed to the opener keep their spaces.
            string file = Path.Combine(mTray.Home, "a b.jpg");
            File.WriteAllText(file, "a");

            Assert.Equal("0", Tray.Pipe(WebHandler.IsMountLocationRequest, "X:\\we-retail"));
            Assert.Equal("\n", Tray.Pipe(WebHandler.CheckedOutRequest, "X:\\we-retail"));
            // Text that is no known request still gets an answer.
            Assert.Equal("unexpected_request", Tray.RawPipe("hello"));
            // The quotes and the percent sign must reach the notification unchanged, and the dots
            // in the pattern below match the quotes.
            Tray.Pipe(WebHandler.NotificationRequest, "Backup of \"a b\" is 100% done");
            Tray.Expect("^Backup of .a b. is 100% done$");

            // OpenLocal takes a JSON array of paths and opens each one, including a path that was
            // never created.
            Tray.Pipe(WebHandler.OpenLocalRequest, "[\"" + file + "\", \"/tmp/c.jpg\"]");
            Tray.Pipe(WebHandler.RevealLocalRequest, file);
            // Revealing a missing file launches nothing, so the sorted list below holds one
            // explorer entry.
            Tray.Pipe(WebHandler.RevealLocalRequest, "/no/such/file.jpg");
            Tray.Pipe(WebHandler.UploadFolderRemoteRequest, "X:\\we-retail\\new");

            Assert.True(Tray.WaitFor(() => mTray.Opened.Contains("explorer.exe /select, " + file)));
            // Sorting makes the check independent of the order in which the commands were
            // launched.
            Assert.Equal(new[] { "explorer.exe /select, " + file, "xdg-open " + file, "xdg-open /tmp/c.jpg" }, mTray.Opened.Trim().Split('\n').OrderBy(line => line));
            Tray.Expect("^Folder Upload$");
            Assert.Contains("Target: X:\\we-retail\\new<", mTray.Page("/folderupload.html"));
        }

        [Fact]
        public void CommandLineReachesTheRunningTray()
        {
            mTray.Start();
            string folder = Path.Combine(mTray.Home, "up load");
            string config = Path.Combine(mTray.Home, "proxylog.config");
            File.WriteAllText(config, "level=info\n");

            // Run hands the request to the tray that is already running.
            mTray.Run(WebHandler.UploadFolderRequest, folder);
            mTray.Run(SyncHandler.UpdateLogLevelRequest, "warn", config, "level=warn\n");

            Tray.Expect("^Folder Upload$");
            Assert.Contains("Folder: " + folder + "<", mTray.Page("/folderupload.html"));
            Tray.Expect(String.Format(Resources.LogLevelUpdated, "warn"));
        }

        [Fact]
        public void BackendPagesLeadToTheTraysActions()
        {
            mTray.Start();
            // The level update must reach the tray's config as an uppercase level element and also
            // the proxylog.config found under Home.
            mTray.Page("/logs.html", "level=error");
            Tray.Expect(String.Format(Resources.LogLevelUpdated, "error"));
            Assert.Contains("<level value=\"ERROR\" />", File.ReadAllText(mTray.ConfigPath));
            Assert.Equal("level=error\n", File.ReadAllText(Directory.GetFiles(mTray.Home, "proxylog.config", SearchOption.AllDirectories)[0]));

            mTray.Page("/cachemanager.html", "action=clear");
            Tray.Expect("^" + Regex.Escape(Resources.CacheCleared) + "$");

            mTray.Page("/cachemanager.html", "action=save&maxCacheSize=25");
            Assert.True(Tray.WaitFor(() => mTray.Setting("MaxCacheSize") == "25"));

            mTray.Page("/folderupload.html", "action=choosefolder");
            // The test clicks inside the folder chooser and confirms, and the page must then show
            // Home as the chosen folder.
            Tray.Xdotool("mousemove --window " + Tray.Window("^Select the local folder") + " 85 68 click 1");
            Tray.Click("^OK$");

            Tray.Expect("^" + Resources.AssetStatusWindowTitle + "$");
            Assert.True(Tray.WaitFor(() => mTray.Page("/folderupload.html").Contains("Folder: " + mTray.Home + "<")));
        }

        public void Dispose()
        {
            // Stops the tray that the test started.
            mTray.Dispose();
        }
    }
}
