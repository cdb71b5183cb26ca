using System;

namespace AemCompanionCommon
{
    /// <summary>
    /// Sync of the library panel with the content server, set up in a per-user file.
    /// </summary>
    public static class LibraryPanelHandler
    {
        private static readonly HostConfigFile sConfig = new HostConfigFile(Environment.SpecialFolder.ApplicationData, "librarypanel.config");

        public static bool IsLibraryPanelSynced()
        {
            return sConfig.Exists();
        }

        public static void EnableLibraryPanelSync(string host)
        {
            sConfig.Write(host);
        }

        /// <summary>
        /// Changes the host of an enabled library panel sync; does nothing while it is off.
        /// </summary>
        public static void UpdateHost(string host)
        {
            if (IsLibraryPanelSynced())
            {
                sConfig.Write(host);
            }
        }

        public static void DisableLibraryPanelSync()
        {
            sConfig.Delete();
        }
    }
}
