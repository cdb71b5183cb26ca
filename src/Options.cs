using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using AemCompanionCommon;
using System.Reflection;


namespace AemCompanion
{
    public partial class Options : Form
    {

        /// <summary>
        /// One logger is shared by every instance of the dialog and by the static helpers below.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Proxy mProxy;

        private bool changingSyncState;


        /// <summary>
        /// Constructor.
        /// </summary>
        public Options(Proxy proxy)
        {
            log.Debug("Options: constructing");

            InitializeComponent();

            // While this flag is true, chkSyncCc_CheckedChanged treats a checkbox change as
            // programmatic and skips the confirmation prompts.
            changingSyncState = false;
            mProxy = proxy;

            log.DebugFormat("Options: finished constructing");
        }

        /// <summary>
        /// Queries the system for logical drive letters and add them the combobox.
        /// </summary>
        /// <remarks>
        /// The combobox does not allow for additional user input.
        /// </remarks>
        public void LoadDriveInformation()
        {
            log.Debug("LoadDriveInformation: entering");

            DriveInfo[] drives = DriveInfo.GetDrives();
            List<string> existingDrives = new List<string>();
            foreach (DriveInfo drive in drives)
            {
                // DriveInfo names look like "C:\", so stripping the colon and backslash leaves the
                // bare letter for comparison with the loop's letters.
                existingDrives.Add(drive.Name.Replace(":", "").Replace("\\", ""));
            }

            for (char letter = 'A'; letter <= 'Z'; ++letter)
            {
                // A letter is listed when no existing drive uses it, or when it equals the saved
                // MountedDrive, so the mounted repository letter stays selectable even though it
                // now shows up as in use.
                if (!existingDrives.Contains(letter.ToString()) || (letter == Properties.Settings.Default.MountedDrive)) //user can mount to used drive if it was previously mounted as the repository
                    cmbDrive.Items.Add(letter);
            }

            // The first count is the drives in use and the second is the letters offered. For
            // example, with C and D in use and nothing saved, this logs 2 and 24.
            log.DebugFormat("LoadDriveInformation: exiting, processed {0} total drives and added {1}", existingDrives.Count, cmbDrive.Items.Count);
        }

        /// <summary>
        /// The drive letter that the content server should be mounted to.
        /// </summary>
        public char Drive
        {
            get
            {
                // This throws if nothing is selected, because unboxing a null SelectedItem to char
                // fails. The list can be empty if every letter is taken.
                return (char)cmbDrive.SelectedItem;
            }
            set
            {
                // FindString matches by prefix and ignores case, but each item is a single letter,
                // so this finds an exact letter.
                int idx = cmbDrive.FindString(value.ToString());

                // fall back to last
                if (idx < 0 && cmbDrive.Items.Count > 0)
                    idx = cmbDrive.Items.Count - 1;

                // If the list is empty, idx stays -1, and setting -1 clears the selection instead
                // of throwing.
                cmbDrive.SelectedIndex = idx;
            }
        }

        /// <summary>
        /// Whether or not the content server should be mounted on program launch.
        /// </summary>
        public bool MountOnLaunch
        {
            get
            {
                return chkMountOnStart.Checked;
            }
            set
            {
                chkMountOnStart.Checked = value;
            }
        }

        /// <summary>
        /// Whether or not the program should be launched on system startup.
        /// </summary>
        public bool LaunchOnStartup
        {
            get
            {
                return chkLaunchOnStartup.Checked;
            }
            set
            {
                chkLaunchOnStartup.Checked = value;
            }
        }

        /// <summary>
        /// Whether or not the creative cloud files service should be synchronized with the content server.
        /// </summary>
        public bool SyncCreativeCloud
        {
            // The getter always returns false and the setter does nothing, so the checkbox value
            // is never read through this property.
            get
            {
                // hardcoding false for the time being
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Whether or not user should receive notifications.
        /// </summary>
        public bool DisplayNotifications
        {
            get
            {
                return chkNotifications.Checked;
            }
            set
            {
                chkNotifications.Checked = value;
            }
        }

        /// <summary>
        /// Whether or not the user has opted into sync content server libraries with the Creative Cloud panel.
        /// </summary>
        public bool SyncLibraryPanel
        {
            // Like SyncCreativeCloud, this ignores chkSyncLibraries and always reports false.
            get
            {
                // hardcoding false for the time being
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Path that should be opened in a web browser after the logout operation completes.
        /// </summary>
        public string LogoutPath
        {
            get
            {
                // The text is returned as typed, with no trimming or validation.
                return txtLogoutPath.Text;
            }
        }
        #region Event Handlers

        /// <summary>
        /// If the OK button is clicked, ensure all the user entered values are valid.
        /// </summary>
        private void Options_FormClosing(object sender, FormClosingEventArgs e)
        {
            log.DebugFormat("Options_FormClosing: entering with sender: {0}, e: {1}", sender, e);

            // if the user clicked OK, make sure all the values are valid
            if (DialogResult == DialogResult.OK)
            {
                // Setting e.Cancel keeps the dialog open so the user can correct the drive. This
                // cast throws if no drive is selected.
                List<string> problems = ApplicationCommon.ValidateDrive((char)cmbDrive.SelectedItem);

                if (problems.Count > 0)
                {
                    log.Info("Invalid user-supplied option values");
                    e.Cancel = true;
                    NotifyInvalidOptions(problems);
                }
            }

            log.Debug("Options_FormClosing: exiting");
        }

        /// <summary>
        /// Instruct the form to disable/enable the drive selection based on if the content server is mounted.
        /// </summary>
        private void Options_Load(object sender, EventArgs e)
        {
            log.DebugFormat("Options_Load: entering with sender: {0}, e: {1}", sender, e);

            // The drive and logout path can only be edited while disconnected. The label explains
            // why they are disabled otherwise.
            bool disabled = !ApplicationCommon.IsConnected;
            cmbDrive.Enabled = disabled;
            txtLogoutPath.Enabled = disabled;
            lblDisabled.Visible = !disabled;

            log.Debug("Options_Load: exiting");
        }

        /// <summary>
        /// Display a message box to notify the user about the invalid input.
        /// </summary>
        /// <remarks>
        /// This will display the toFix message list as a bulleted list for the user
        /// - this does not validate that the provided values are invalid
        /// </remarks>
        public void NotifyInvalidOptionsThreadSafe(List<string> toFix)
        {
            // This does not marshal to the UI thread by itself. Callers must already be on the
            // thread that owns the dialog.
            NotifyInvalidOptions(toFix);
        }

        public static void NotifyInvalidOptions(List<string> toFix)
        {
            log.DebugFormat("NotifyInvalidOptions: entering with toFix: {0}", toFix.Count);

            // The FixIssues resource is formatted with a newline as {0}, and each problem is then
            // added as its own " * " bullet line. An empty list shows only the header.
            StringBuilder sb = new StringBuilder(string.Format(Properties.Resources.FixIssues, Environment.NewLine));

            foreach (string missing in toFix)
            {
                sb.Append(Environment.NewLine);
                sb.Append(" * ");
                sb.Append(missing);
            }

            MessageBox.Show(sb.ToString(), Properties.Resources.InvalidOptions, MessageBoxButtons.OK, MessageBoxIcon.Error);

            log.Debug("NotifyInvalidOptions: exiting");
        }

        #endregion // #region Event Handlers

        #region Special Handlers
        /// <summary>
        /// Callback when the state of the sync checkbox changes.
        /// </summary>
        /// <remarks>
        /// CheckChanged event can be received when input is altered programatically as well
        /// - this checks to ensure the user is actually the one changing the values
        /// </remarks>
        private void chkSyncCc_CheckedChanged(object sender, EventArgs e)
        {
            if (!changingSyncState)
            {
                // If the user declines or the check fails, the property is toggled back, though
                // the SyncCreativeCloud setter currently has no effect.
                bool syncResult = CheckSyncState(true);

                if (!syncResult)
                {
                    SyncCreativeCloud = !SyncCreativeCloud;
                }
            }
        }

        /// <summary>
        /// Checks to ensure that Sync process can be started and prompts the user for permission.
        /// </summary>
        public static bool CheckSyncState(bool promptConfirmation, bool isSynced = true)
        {
            string title = Properties.Resources.AdminAccessTitle;
            string message = string.Format(Properties.Resources.AdminAccess, Environment.NewLine);

            // stop the user if creative cloud is running
            if (SyncHandler.IsCreativeCloudRunning())
            {
                MessageBox.Show(Properties.Resources.CreativeCloudRunning, Properties.Resources.CreativeCloudRunningTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // promptConfirmation replaces the admin-access wording with the local-sync wording.
            // Either text is used only when isSynced is true.
            if (promptConfirmation)
            {
                title = Properties.Resources.CreativeCloudLocalTitle;
                message = string.Format(Properties.Resources.CreativeCloudLocal, Environment.NewLine);
            }

            // ask for confirmation and return answer
            if (isSynced)
            {
                DialogResult result = MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result != DialogResult.Yes)
                    return false;
            }

            // With isSynced false, no question is asked and the result is true, unless Creative
            // Cloud is running.
            return true;
        }

        #endregion  // #region Special Handlers
    }
}
