using System;
using System.IO;
using AemCompanionCommon;
using Xunit;

namespace AemCompanion.Tests
{
    /// <summary>
    /// The command-line jobs, run from the built program as README says.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        internal static readonly string SyncConfig = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AemCompanion", "sync.config");
        private readonly Tray mTray = new Tray();

        public CommandLineTests()
        {
            SyncHandler.DisableSync();
        }

        [Fact]
        public void EnableSyncWritesTheHost()
        {
            mTray.Run("enablesync", "http://localhost:4502");

            Assert.True(SyncHandler.IsSynced());
            Assert.Equal("http://localhost:4502", File.ReadAllText(SyncConfig));
        }

        [Fact]
        public void EnableSyncWithoutHostLogsTheFailureAndWritesNothing()
        {
            mTray.Run("enablesync");

            Assert.False(SyncHandler.IsSynced());
            Assert.Contains("unable to complete sync request. insufficient arguments", mTray.Log);
        }

        [Fact]
        public void UpdateHostChangesTheHostThatSyncHolds()
        {
            SyncHandler.EnableSync("http://localhost:4502");

            mTray.Run("updatehost", "http://localhost:4503");

            Assert.Equal("http://localhost:4503", File.ReadAllText(SyncConfig));
        }

        [Fact]
        public void UpdateHostLeavesSyncOffWhenItIsOff()
        {
            mTray.Run("updatehost", "http://localhost:4503");

            Assert.False(SyncHandler.IsSynced());
        }

        [Fact]
        public void DisableSyncRemovesTheConfiguration()
        {
            SyncHandler.EnableSync("http://localhost:4502");

            mTray.Run("disablesync");

            Assert.False(SyncHandler.IsSynced());
        }

        [Fact]
        public void UpdateLogLevelWritesTheContentsAndTheRootLevel()
        {
            string file = Path.Combine(mTray.Home, "proxylog.config");
            File.WriteAllText(file, "level=info\n");
            string contents = "level=warn\nsay \"hello\" to C:\\logs\\ and $HOME";

            mTray.Run("updateloglevel", "warn", file, contents);

            Assert.Equal(contents, File.ReadAllText(file));
            Assert.Contains("<level value=\"WARN\" />", File.ReadAllText(mTray.ConfigPath));
        }

        [Fact]
        public void UpdateLogLevelCreatesNoMissingFileButStillSetsTheLevel()
        {
            string file = Path.Combine(mTray.Home, "missing.config");

            mTray.Run("updateloglevel", "error", file, "level=error");

            Assert.False(File.Exists(file));
            Assert.Contains("<level value=\"ERROR\" />", File.ReadAllText(mTray.ConfigPath));
        }

        public void Dispose()
        {
            SyncHandler.DisableSync();
            mTray.Dispose();
        }
    }
}
