/*
 * Keeps the sync setting as a host file in the machine-wide application data folder: the file's
 * presence means sync is on, and its text is the host. EnableSync, UpdateHost and DisableSync
 * change the file in this process. Each Submit method instead starts the entry executable again
 * with a request name as its first argument, elevated through runas on Windows, and does not wait
 * for it. The request constants are those first arguments.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using log4net;

namespace AemCompanionCommon
{
    /// <summary>
    /// Sync of the mounted tree with the desktop cloud client, set up in a machine-wide file.
    /// </summary>
    public static class SyncHandler
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string EnableSyncRequest = "enablesync";
        public const string DisableSyncRequest = "disablesync";
        public const string UpdateHostRequest = "updatehost";
        public const string UpdateLogLevelRequest = "updateloglevel";

        private const string kCloudClientProcess = "CloudClient";

        private static readonly HostConfigFile sConfig = new HostConfigFile(Environment.SpecialFolder.CommonApplicationData, "sync.config");

        public static void EnableSync(string host)
        {
            sConfig.Write(host);
        }

        /// <summary>
        /// Changes the host of an enabled sync; does nothing while sync is off.
        /// </summary>
        public static void UpdateHost(string host)
        {
            // Writing only when the file already exists keeps a host update from turning sync on.
            if (IsSynced())
            {
                sConfig.Write(host);
            }
            else
            {
                log.Info("Sync is not enabled, host not updated");
            }
        }

        public static void DisableSync()
        {
            sConfig.Delete();
        }

        public static bool IsSynced()
        {
            return sConfig.Exists();
        }

        public static bool IsCreativeCloudRunning()
        {
            // True when any process has this name; GetProcessesByName matches names without their
            // extension.
            return Process.GetProcessesByName(kCloudClientProcess).Length > 0;
        }

        public static void SubmitEnableSync(string host)
        {
            Submit(EnableSyncRequest, host);
        }

        public static void SubmitDisableSync()
        {
            Submit(DisableSyncRequest);
        }

        public static void SubmitUpdateHost(string host)
        {
            Submit(UpdateHostRequest, host);
        }

        public static void SubmitUpdateLogLevel(string filePath, string config, string level)
        {
            // The level goes before the file path and config, unlike the order of the parameters.
            Submit(UpdateLogLevelRequest, level, filePath, config);
        }

        /// <summary>
        /// Runs this executable again with the request, elevated where the OS has that.
        /// </summary>
        private static void Submit(params string[] args)
        {
            log.DebugFormat("Submitting {0} request", args[0]);
            // JoinArguments quotes the arguments; e.g. SubmitDisableSync runs the executable with
            // the single argument disablesync.
            var info = new ProcessStartInfo(Assembly.GetEntryAssembly().Location, ProcessExecutor.JoinArguments(args));
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                info.UseShellExecute = true;
                info.Verb = "runas";
            }
            else
            {
                info.UseShellExecute = false;
            }
            Process.Start(info);
        }
    }
}
