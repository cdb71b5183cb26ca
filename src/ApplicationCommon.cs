/*
 * Runs the tray-side logic. It polls a host for change notifications on a WinForms timer and turns
 * the responses into balloon tips on the tray icon. It also maps and unmaps WebDAV shares to local
 * drive letters. Polling starts only after EnableNotifications stores the target host, and each
 * tick stops the timer while the request is awaited, so the next tick comes one interval after the
 * previous request ends. A click on a balloon runs an action only when the Action overload of
 * ShowNotification showed that balloon. Mount, unmount and explore return validation errors as
 * strings, while failures during mapping are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using aejw.Network;
using AemCompanion.Properties;
using AemCompanionCommon;
using log4net;

namespace AemCompanion
{
	public class ApplicationCommon : ApplicationHandler
	{
		/// <summary>
		/// How long each balloon tip is shown, passed to ShowBalloonTip.
		/// </summary>
		private const int kBalloonMilliseconds = 3000;
		/// <summary>
		/// Gap between the end of one notification request and the start of the next.
		/// </summary>
		private const int kPollMilliseconds = 3000;
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private ProcessExecutor mProcessExecutor;
		private NotifyIcon mIcon;
		private Timer mPoll;
		/// <summary>
		/// Whether polling is wanted. PollAem reads it after its await, so a DisableNotifications
		/// call made while a request is pending stops the timer from being restarted.
		/// </summary>
		private bool mPolling;
		/// <summary>
		/// Only the Action overload of ShowNotification sets this. Every other balloon clears it,
		/// so a stale action never runs for a newer balloon.
		/// </summary>
		private Action mLastNotificationClickAction;

		public ApplicationCommon(ProcessExecutor executor, NotifyIcon icon, Guid appGuid) 
			: base(appGuid)
		{
			mIcon = icon;
			mIcon.BalloonTipClicked += BalloonTipClicked;
			
			mPoll = new Timer();
			mPoll.Interval = kPollMilliseconds;
			mPoll.Tick += PollAem;

			mPolling = false;

			mProcessExecutor = executor;
			mLastNotificationClickAction = null;
		}

		private void BalloonTipClicked(object sender, EventArgs e)
		{
			// Null when the latest balloon has no action attached; the click then does nothing.
			if (mLastNotificationClickAction != null)
			{
				mLastNotificationClickAction();
			}
		}

		/// <summary>
		/// '\0' in settings means no drive. Any stored letter counts as connected, even if that
		/// letter is no longer mapped, which IsDriveMounted checks in addition.
		/// </summary>
		public static bool IsConnected
		{
			// true if connected to AEM
			get { return AemCompanion.Properties.Settings.Default.MountedDrive != '\0';}
		}

		/// <summary>
		/// This runs on each timer tick, kPollMilliseconds after the previous request ended. Because
		/// the WinForms timer raises Tick on the UI thread, the code after the await resumes there
		/// and can update the tray icon.
		/// </summary>
		private async void PollAem(Object sender, EventArgs e)
		{
			log.Debug("Making notification request to AEM");
			// Stopped before the await so ticks do not pile up while the request is pending.
			mPoll.Stop();
			var response = await RequestChanges(TargetAemHost);
			if (mPolling)
			{
				mPoll.Start();
			}
			// Responses are handled after the restart, so a slow balloon does not delay the next
			// poll.
			ProcessResponses(response);
		}

		private void ProcessResponses(AemNotificationResponse[] responses)
		{
			log.Debug("ProcessResponse: entering");
			// An empty response array shows no balloon at all.
			if (responses.Length > 0)
			{
				// Determine users impacted by changes
				var users = new HashSet<string>();
				foreach(var response in responses)
				{
					// Responses without a Notification still count toward the total but add no
					// user.
					if (response.Notification != null)
					{
						users.Add(response.Notification.UserId);
					}
				}

				// Populate user text
				string userStr = null;
				// Example: users "a", "a", "b" give a set of 2, so the text reads "2 users". If no
				// response carries a Notification, the set is empty and the text reads "0 users".
				if (users.Count == 1)
				{
					userStr = users.ElementAt(0);
				}
				else
				{
					userStr = String.Format("{0} users", users.Count);
				}

				// A single response uses its own ToString as the balloon body.
				if (responses.Length == 1)
				{
					// One
					ShowNotification(Resources.NotificationModifiedTitle, responses[0].ToString(), responses);
				}
				else
				{
					// Multiple
					ShowNotification(Resources.NotificationsTitle, String.Format(Resources.Notifications, responses.Length, userStr), responses);
				}
			}
			log.Debug("ProcessResponse: exiting");
		}

		public void SetStatus(string status, Icon icon)
		{
			// Tooltip shows the application name on one line and the status on the next.
			mIcon.Text = String.Format("{0}{1}{2}", Resources.ApplicationName, Environment.NewLine, status);
			mIcon.Icon = icon;
		}

		public void ShowNotification(string title, string text, AemNotificationResponse[] notifications = null, ToolTipIcon icon = ToolTipIcon.Info)
		{
			if (notifications != null)
			{
				// One response appends the single-item click hint and several append the plural
				// one. An empty array appends nothing.
				if (notifications.Length == 1)
				{
					text = String.Format("{0}{1}{2}", text, Environment.NewLine, Resources.ClickHereSingle);
				}
				else if (notifications.Length > 0)
				{
					text = String.Format("{0}{1}{2}", text, Environment.NewLine, Resources.ClickHereMultiple);
				}
			}
			
			// Stored even when null, replacing the previous balloon's responses.
			LastNotifications = notifications;
			// Cleared here, so the Action overload must assign its action after calling this
			// method.
			mLastNotificationClickAction = null;
			mIcon.ShowBalloonTip(kBalloonMilliseconds, title, text, icon);
		}

		public void ShowNotification(string title, string text, Action onClick)
		{
			ShowNotification(title, text);
			// Must follow the call above, which would otherwise reset the action to null.
			mLastNotificationClickAction = onClick;
		}

		public void EnableNotifications(string host)
		{
			// Set before the timer starts so the first tick already uses this host.
			TargetAemHost = host;
			mPoll.Start();
			mPolling = true;
		}

		public void DisableNotifications()
		{
			mPoll.Stop();
			mPolling = false;
		}

		public bool IsNotificationsEnabled()
		{
			return mPolling;
		}

		private AemNotificationResponse[] LastNotifications { get; set; }

		/// <summary>
		/// Returns true if connected and the mounted drive letter is in use
		/// </summary>
		public static bool IsDriveMounted()
		{
			// Short-circuits: with no stored letter the drive list is not read.
			return IsConnected && IsDriveInUse(AemCompanion.Properties.Settings.Default.MountedDrive);
		}

		/// <summary>
		/// Determine if specified drive letter is in use
		/// </summary>
		public static bool IsDriveInUse(char drive)
		{
			// Only 'A'–'Z' can be available, so any other character, even a lowercase letter,
			// reports as in use.
			return !GetAvailableDrives().Contains(drive);
		}

		/// <summary>
		/// Returns available drive letters available for mount, sorted in ascending order
		/// </summary>
		public static char[] GetAvailableDrives()
		{
			var availableDrives = new List<char>();
			var inUse = new HashSet<char>();
			var drives = DriveInfo.GetDrives();
			foreach (var drive in drives)
			{
				// DriveInfo names look like "C:\", so the first character is the letter.
				inUse.Add(drive.Name[0]);
			}
			// Walking 'A' to 'Z' in order is what makes the result ascending.
			for (var drive = 'A'; drive <= 'Z'; drive++)
			{
				if (!inUse.Contains(drive))
				{
					availableDrives.Add(drive);
				}
			}
			return availableDrives.ToArray();
		}

		public List<string> MountWebDav(char drive, string host)
		{
			// Anonymous mount: the user is neither required nor checked.
			return MountWebDav(drive, host, null, null, false);
		}

		public List<string> MountWebDav(char drive, string host, string user, string password)
		{
			return MountWebDav(drive, host, user, password, true);
		}

		private List<string> MountWebDav(char drive, string host, string user, string password, bool validateUser)
		{
			log.DebugFormat("MountWebDev: entering with drive: {0}, host: {1}, user: {2}", drive, host, user);
			// Validation problems are returned, not thrown. The mount is attempted only when the
			// list is empty.
			var errors = ValidateOptions(host, user, drive, validateUser);
			if (errors.Count == 0)
			{
				log.Debug("Options valid, attempting mount");
				try
				{
					String error = null;
					// With a user name the mapping goes through "net use" so credentials can be
					// given. Without one, the NetworkDrive class maps it directly.
					if (!String.IsNullOrEmpty(user))
					{
						// Execute the command for non-anonymous
						var command = "net";
						// Example for drive 'Z': use Z: <host> /persistent:no /User:<user>
						// <password>.
						var args = new[] { "use", String.Format("{0}:", drive), host, "/persistent:no", String.Format("/User:{0}", user), password };
						// A non-empty string from the executor is treated as the error text.
						error = mProcessExecutor.ExecuteNoWindow(command, args);
					}
					else
					{
						var networkDrive = new NetworkDrive();
						try
						{
							networkDrive.Persistent = false;
							networkDrive.LocalDrive = String.Format("{0}:", drive);
							networkDrive.ShareName = host;
							networkDrive.Force = true;
							networkDrive.MapDrive();
						}
						catch (Exception ex)
						{
							// The exception becomes a message so both mapping paths share the
							// check below.
							error = ex.Message;
						}
					}

					if (!String.IsNullOrEmpty(error))
					{
						// Error running net use
						throw new InvalidOperationException(error);
					}
					log.Debug("Successfully executed process for mounting drive");
				}
				catch (Exception e)
				{
					log.Error("An exception occurred when attempting to mount WebDAV drive", e);
					// Mapping failures reach the caller as exceptions, not as entries in the
					// returned list.
					throw e;
				}
			}
			log.DebugFormat("MountWebDav: exiting with {0}", errors.Count);
			return errors;
		}

		public List<string> UnmountWebDav(char drive)
		{
			log.DebugFormat("UnmountWebDav: entering with drive: {0}", drive);
			// Only the letter is validated before unmapping.
			var errors = ValidateDrive(drive);
			if (errors.Count == 0)
			{
				log.Debug("Options valid, attempting unmount");
				try
				{
					var networkDrive = new NetworkDrive();
					networkDrive.LocalDrive = String.Format("{0}:", drive);
					networkDrive.Force = true;
					networkDrive.UnMapDrive();
					log.Debug("Successfully executed unmount command");
				}
				catch (Exception e)
				{
					log.Error("An exception occurred when attempting to unmount WebDAV drive", e);
					throw e;
				}
			}
			log.DebugFormat("UnmountWebDav: exiting with {0}", errors.Count);
			return errors;
		}

		public List<string> ExploreDrive(char drive)
		{
			log.DebugFormat("ExploreDrive: entering with drive: {0}", drive);
			var errors = ValidateDrive(drive);
			if (errors.Count == 0)
			{
				log.Debug("Options valid, attempting explore command");
				// Hands the drive root, such as "Z:", to the executor.
				mProcessExecutor.Execute(String.Format("{0}:", drive));
				log.Debug("Successfully executed explore command");
			}
			log.DebugFormat("ExploreDrive: exiting with {0}", errors.Count);
			return errors;
		}

		public static List<string> ValidateDrive(char drive)
		{
			log.DebugFormat("ValidateDrive: entering with drive: {0}", drive);
			var errors = new List<string>();
			// Uppercase only, so 'z' is rejected.
			if (drive < 'A' || drive > 'Z')
			{
				log.InfoFormat("Drive letter is invalid: {0}", drive);
				errors.Add(Resources.InvalidDrive);
			}
			log.DebugFormat("ValidateDrive: exiting with {0}", errors.Count);
			return errors;
		}

		public static List<string> ValidateHost(string host)
		{
			// 'A' always passes drive validation, so only host errors can appear.
			return ValidateOptions(host, null, 'A', false);
		}

		public static List<string> ValidateOptions(string host, string user, char drive, bool validateUser)
		{
			log.DebugFormat("ValidateOptions: entering with host: {0}, user: {1}, drive: {2}", host, user, drive);
			var errors = ValidateDrive(drive);
			// A missing host and a missing required user add the same single message.
			if (String.IsNullOrEmpty(host) || (validateUser && String.IsNullOrEmpty(user)))
			{
				log.Info("Missing required fields");
				errors.Add(Resources.RequiredOptions);
			}

			try
			{
				// Uri requires an absolute URI, so a relative string such as "server/share" adds
				// the invalid-host error.
				new Uri(host);
			}
			catch (UriFormatException)
			{
				errors.Add(Resources.InvalidHost);
				log.InfoFormat("Host is invalid: {0}", host);
			}
			
			// Valid chars for user names are alphanumeric, _ . and -. 
			var userRegex = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9\\._-]*$");
			// An empty user matches this pattern; that case is caught by the required-fields check
			// above.
			if (validateUser && !userRegex.IsMatch(user))
			{
				log.InfoFormat("User is invalid: {0}", user);
				errors.Add(Resources.InvalidUser);
			}

			//Alphanumeric, plus symbols: _-/. and spaces.
			var passwordRegex = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9-\\._ /]*$");

			log.DebugFormat("ValidateOptions: exiting with {0}", errors.Count);
			return errors;
		}

		public static void UpdateLogLevel(string level, string configPath, string contents)
		{
			log.DebugFormat("UpdateLogLevel: entering with level={0}, configPath={1}", level, configPath);

			// Update contents of local log configuration
			if (File.Exists(configPath))
			{
				// The local config is only overwritten, never created.
				File.WriteAllText(configPath, contents);
			}

			// Update the log level stored in the configuration
			var config = ConfigurationManager.OpenExeConfiguration(System.Windows.Forms.Application.ExecutablePath);
			log.DebugFormat("UpdateLogLevel: changing log level in {0}", config.FilePath);
			var doc = new System.Xml.XmlDocument();
			doc.Load(config.FilePath);
			// Points at the value attribute of the log4net root level. If the node is absent, the
			// exe config is left unchanged.
			var node = doc.SelectSingleNode("configuration/log4net/root/level/@value");
			if (node != null)
			{
				// Example: "debug" is saved as "DEBUG".
				node.InnerText = level.ToUpper();
				doc.Save(config.FilePath);
			}
		}

		public static string GetProxyRoot()
		{
			return Environment.ExpandEnvironmentVariables(AemCompanion.Properties.Settings.Default.ProxyCacheRoot);
		}

		public static string GetJavascriptLogPath()
		{
			// Example: "C:\logs\js.log" becomes "C:/logs/js.log".
			return Environment.ExpandEnvironmentVariables(AemCompanion.Properties.Settings.Default.JavascriptLog).Replace(@"\", "/");
		}

		public static double MinAvailableDriveSpace
		{
			get { return 0.1; }
		}
	}
}
