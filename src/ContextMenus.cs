/*
 * Drives a notification-area menu that mounts a WebDAV location as a drive letter, and links that
 * menu to several dialogs, the events of a local Proxy and a named-pipe command server. The
 * constructor creates the dialogs and subscribes to proxy and pipe events; Create must then be
 * called to build the menu, settle the saved connection state, start the pipe listener and
 * initialize the proxy. A proxy login event leads into DoLogin, which saves host and cache
 * settings, mounts the drive and reports the result, while unmount, forget, unauthorized and stop
 * events go the other way through ForgetMount. Lasting state lives in Properties.Settings.Default,
 * which many handlers read and save, and flags such as mNoDisconnectMessage and mLowDiskSpace
 * carry state from one event to a later one.
 */
using AemCompanionCommon;
using IWshRuntimeLibrary;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using Newtonsoft.Json;
using AemCompanion.Properties;

namespace AemCompanion
{
    /// <summary>
    /// Owns the tray menu, its dialogs and the pipe server; Dispose releases only the pipe server,
    /// so the forms end with the application.
    /// </summary>
    class ContextMenus : IDisposable
    {
        /// <summary>
        /// One logger named after the declaring type, shared by every instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// File name, compared exactly, that marks the auto-start shortcut in a Startup folder;
        /// also the name used when creating one.
        /// </summary>
        private static readonly string kShortcutName = "Adobe Experience Manager Desktop.lnk";
        /// <summary>
        /// Tab query values passed to ShowAssetStatusDialog, giving "/assetstatus.html?tab=bulk" or
        /// "?tab=downloads".
        /// </summary>
        private const string kBulkTab = "bulk";
        private const string kDownloadTab = "downloads";

        /// <summary>
        /// Dialogs are created once in the constructor and reused, so their state persists between
        /// showings.
        /// </summary>
        private Options dlgOptions;
        private Mount dlgMount;
        private FolderUpload dlgFolderUpload;
        private Browser dlgSyncStatus;
        private Browser dlgAssetStatus;
        private MoreInfo dlgMoreInfo;
        private Browser dlgLogs;
        private Browser dlgManualLogin;
        private Browser dlgManageCache;
        /// <summary>
        /// False until the logs window has been shown once; passed as the last ShowUrlPath argument
        /// so the first call differs from later ones.
        /// </summary>
        private bool dlgLogsShown = false;

        /// <summary>
        /// Set by DoLogin after a low-disk warning; while true, cache-size events raise no
        /// notification, so the user gets one storage warning, not two.
        /// </summary>
        private bool mLowDiskSpace = false;

        private ProcessExecutor mExecutor;
        private ApplicationCommon mApplication;
        private WebHandler mWeb;
        private Proxy mProxy;

        /// <summary>
        /// Menu items kept as fields so Menu_Opening can switch their Enabled state; all are null
        /// until ConfigureContextMenu runs.
        /// </summary>
        private ToolStripMenuItem mMountItem;
        private ToolStripMenuItem mUnmountItem;
        private ToolStripMenuItem mForgetItem;
        private ToolStripMenuItem mExploreItem;
        private ToolStripMenuItem mUploadFolderItem;
        private ToolStripMenuItem mSyncStatusItem;
        private ToolStripMenuItem mAssetStatusItem;
        private ToolStripMenuItem mLogsItem;
        private ToolStripMenuItem mClearCacheItem;
        private ToolStripMenuItem mManualLoginItem;
        /// <summary>
        /// Debug items from the Advanced submenu whose visibility SetHiddenItemsState toggles
        /// together.
        /// </summary>
        private ToolStripItem[] mHiddenItems;

        /// <summary>
        /// Receives command requests from other processes; its handler is
        /// mPipeServer_OnRequestEvent.
        /// </summary>
        private NamedPipeServer mPipeServer;

        /// <summary>
        /// When true, the next OnStopped skips the successful-unmount notification; OnStopped
        /// resets it to false, so it covers one stop only.
        /// </summary>
        private bool mNoDisconnectMessage = false;

        // The host of the last login: the credential dialog saves the Host setting before its login ends
        private string mAuthHost = Properties.Settings.Default.Host;

        /// <summary>
        /// Re-entry guard for Options_Click: true while the modal options dialog is open, so a
        /// second click does nothing.
        /// </summary>
        private bool isOptionsLoaded = false;

        public ContextMenus(ProcessExecutor executor, ApplicationCommon application, WebHandler web, Proxy proxy)
        {
            // Only stores dependencies, creates forms and subscribes to events; nothing is shown
            // and the proxy is not started until Create.
            log.DebugFormat("ContextMenus: constructin with executor: {0}", executor);

            mExecutor = executor;
            mApplication = application;
            mWeb = web;
            mProxy = proxy;

            // dlgFolderUpload and dlgOptions are built without their Handle being read below,
            // unlike the other forms.
            dlgFolderUpload = new FolderUpload(proxy);
            dlgSyncStatus = new Browser();
            dlgAssetStatus = new Browser();

            dlgMount = new Mount(proxy);
            dlgMoreInfo = new MoreInfo();
            dlgLogs = new Browser();
            dlgManualLogin = new Browser();
            dlgManageCache = new Browser();

            // Reading Handle makes WinForms create each form's native window now, so calls
            // marshalled to these forms from other threads can run before they are first shown.
            IntPtr pointless = dlgMount.Handle;
            pointless = dlgSyncStatus.Handle;
            pointless = dlgAssetStatus.Handle;
            pointless = dlgMoreInfo.Handle;
            pointless = dlgLogs.Handle;
            pointless = dlgManualLogin.Handle;
            pointless = dlgManageCache.Handle;

            dlgOptions = new Options(mProxy);

            // Login details entered in the mount dialog are saved to settings as soon as they
            // change, before any login completes.
            dlgMount.OnLoginInfoChanged += dlgMount_OnLoginInfoChanged;

            // Every proxy event is routed to a handler below; these handlers drive the mount,
            // unmount and notification flow.
            mProxy.OnReady += mProxy_OnReady;
            mProxy.OnLoggedIn += mProxy_OnLoggedIn;
            mProxy.OnShowMoreInfo += mProxy_OnShowMoreInfo;
            mProxy.OnStopped += mProxy_OnStopped;
            mProxy.OnGetFolder += mProxy_OnGetFolder;
            mProxy.OnOpenAsset += mProxy_OnOpenAsset;
            mProxy.OnLogLevelChange += mProxy_OnLogLevelChange;
            mProxy.OnNotification += mProxy_OnNotification;
            mProxy.OnUnauthorized += mProxy_OnUnauthorized;
            mProxy.OnCacheSize += mProxy_OnCacheSize;
            mProxy.OnSavePreferences += mProxy_OnSavePreferences;
            mProxy.OnShowAssetStatus += mProxy_OnShowAssetStatus;
            mProxy.OnToggleDialog += mProxy_OnToggleDialog;

            mProxy.OnStatusChange += mProxy_OnStatusChange;

            // The pipe is opened in byte mode under the shared command-pipe name; it only listens
            // once StartPipeListener runs from Create.
            mPipeServer = new NamedPipeServer(WebHandler.CommandPipeName, PipeTransmissionMode.Byte);
            mPipeServer.OnRequestEvent += mPipeServer_OnRequestEvent;

            // Unmounts and stops the proxy when the WinForms application exits.
            Application.ApplicationExit += Application_ApplicationExit;
        }

        /// <summary>
        /// The proxy's status change is mapped straight onto the tray text and icon.
        /// </summary>
        private void mProxy_OnStatusChange(object sender, ApplicationHandler.ApplicationStatus e)
        {
            SetApplicationStatus(e);
        }

        /// <summary>
        /// Maps a status to the tray's label and icon; any status other than the three named here,
        /// including CONNECTED, shows the Connected label and default icon.
        /// </summary>
        public void SetApplicationStatus(ApplicationHandler.ApplicationStatus status)
        {
            switch (status)
            {
                case ApplicationHandler.ApplicationStatus.CONNECTING:
                    {
                        mApplication.SetStatus(Resources.Connecting, Resources.win_refresh);
                        break;
                    }
                case ApplicationHandler.ApplicationStatus.DISCONNECTED:
                    {
                        mApplication.SetStatus(Resources.Disconnected, Resources.win_disabled);
                        break;
                    }
                case ApplicationHandler.ApplicationStatus.TRANSFERRING:
                    {
                        mApplication.SetStatus(Resources.Transferring, Resources.win_sync);
                        break;
                    }
                default:
                    {
                        mApplication.SetStatus(Resources.Connected, Resources.win_default);
                        break;
                    }
            }
        }

        /// <summary>
        /// Opens the asset status window on its downloads tab unless it is already visible, so a
        /// repeat request does not reload it.
        /// </summary>
        private void mProxy_OnShowAssetStatus(object sender, EventArgs e)
        {
            if (!dlgAssetStatus.Visible)
            {
                ShowAssetStatusDialog(kDownloadTab);
            }
        }

        /// <summary>
        /// One-shot notification after 10 seconds: the WinForms Timer ticks on the UI thread and
        /// DelayedNotificationTick stops it on the first tick.
        /// </summary>
        private void ShowDelayedNotification(string title, string message)
        {
            Timer t = new Timer();
            t.Interval = 10 * 1000; // milliseconds
            // The lambda captures the timer so the tick handler can stop the very timer that
            // fired.
            t.Tick += (tickSender, tickE) => DelayedNotificationTick(t, title, message);
            t.Start();
        }

        /// <summary>
        /// Keeps the saved login URL empty whenever the separate login URL is switched off, so a
        /// stale value is not reused.
        /// </summary>
        private void dlgMount_OnLoginInfoChanged(object sender, EventArgs e)
        {
            Properties.Settings.Default.Host = dlgMount.HostUrl;
            Properties.Settings.Default.LoginUrl = (dlgMount.UseLoginUrl ? dlgMount.LoginUrl : "");
            Properties.Settings.Default.UseLoginUrl = dlgMount.UseLoginUrl;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Only a positive maxCacheSize is saved; zero or a negative value leaves the stored
        /// setting untouched.
        /// </summary>
        private void mProxy_OnSavePreferences(object sender, BackendEventArgs e)
        {
            int maxCacheSize = e.GetInt("maxCacheSize");
            if (maxCacheSize > 0)
            {
                Properties.Settings.Default.MaxCacheSize = maxCacheSize;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Cache-size warnings are skipped after a low-disk warning from the same login, since both
        /// lead to the cache manager.
        /// </summary>
        private void mProxy_OnCacheSize(object sender, BackendEventArgs e)
        {
            if (!mLowDiskSpace)
            {
                // The raw byte count is turned into display form by GetDisplaySize before it fills
                // the resource text.
                ShowDelayedNotification(Resources.CacheSizeTitle, String.Format(Resources.CacheSize, ApplicationHandler.GetDisplaySize(e.GetInt("cacheSize"))));
            }
        }

        /// <summary>
        /// Stopping first means the notification is shown once; clicking it opens the cache manager
        /// window.
        /// </summary>
        private void DelayedNotificationTick(Timer timer, string title, string message)
        {
            timer.Stop();
            mApplication.ShowNotification(title, message, () =>
            {
                mClearCacheItem_Click(null, null);
            });
        }

        /// <summary>
        /// Clicking the notification reopens the mount dialog so the user can log in again.
        /// </summary>
        private void mProxy_OnUnauthorized(object sender, BackendEventArgs e)
        {
            mApplication.ShowNotification(Resources.UnauthorizedTitle, Resources.Unauthorized, () =>
            {
                Mount_Click(null, null);
            });

            // Set before unmounting so the stop that follows does not also report a successful
            // unmount.
            mNoDisconnectMessage = true;
            Unmount_Click(null, null);
        }

        /// <summary>
        /// The mount dialog serves as the UI-thread anchor for InvokeOnGuiThread.
        /// </summary>
        public IThreadSafeControl GetThreadSafeControl()
        {
            return dlgMount;
        }

        /// <summary>
        /// Fills the more-info dialog from the event's path and url and forces it to the front.
        /// </summary>
        private void mProxy_OnShowMoreInfo(object sender, BackendEventArgs e)
        {
            string path = e.GetString("path");
            string host = e.GetString("url");

            log.DebugFormat("Showing more info for path {0}, url {1}", path, host);
            dlgMoreInfo.DisplayAsset(path, host);
            dlgMoreInfo.ForceShow();
        }

        /// <summary>
        /// Known event names map to fixed notifications; any other name is ignored without a
        /// message.
        /// </summary>
        private void mProxy_OnNotification(object sender, BackendEventArgs e)
        {
            if (e.EventName == "cachecleared")
            {
                mApplication.ShowNotification(Resources.ApplicationName, Resources.CacheCleared, null, ToolTipIcon.Info);
            }
            else if (e.EventName == "longdownload")
            {
                mApplication.ShowNotification(Resources.LongDownloadTitle, Resources.LongDownload, null, ToolTipIcon.Info);
            }
            else if (e.EventName == "networkloss")
            {
                mApplication.ShowNotification(Resources.NetworkLossTitle, Resources.NetworkLoss, null, ToolTipIcon.Info);
            }
            else if (e.EventName == "uploadAlreadyInProgress")
            {
                mApplication.ShowNotification(Resources.UploadInProgressTitle, Resources.UploadInProgress, null, ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// The log level update is submitted only when file path, config and level are all
        /// non-empty.
        /// </summary>
        private void mProxy_OnLogLevelChange(object sender, ChangeLogLevelEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.FilePath) && !string.IsNullOrEmpty(e.Config) && !string.IsNullOrEmpty(e.Level))
            {
                SyncHandler.SubmitUpdateLogLevel(e.FilePath, e.Config, e.Level);
            }
        }

        /// <summary>
        /// With doOpen every path is opened; otherwise only the first path is revealed, sent
        /// URL-encoded as a RevealLocalRequest, which the pipe handler decodes and passes to
        /// RevealPath.
        /// </summary>
        private void mProxy_OnOpenAsset(object sender, BackendEventArgs e)
        {
            string[] assetPaths = e.GetStringArray("paths");
            bool doOpen = e.GetBool("doOpen");
            // An empty array does nothing at all.
            if (assetPaths.Length > 0)
            {
                if (doOpen)
                {
                    OpenFiles(assetPaths);
                }
                else
                {
                    log.DebugFormat("sending reveal request to pipe for {0}", assetPaths[0]);
                    ProcessExecutor.WriteToPipe(WebHandler.RevealLocalRequest, WebHandler.UrlEncode(assetPaths[0]), false);
                }
            }
        }

        /// <summary>
        /// Builds the page path from an optional tab: an empty tab gives "/assetstatus.html",
        /// "bulk" gives "/assetstatus.html?tab=bulk".
        /// </summary>
        private void ShowAssetStatusDialog(string tab="")
        {
            string tabParam = "";
            if (!String.IsNullOrEmpty(tab))
            {
                tabParam = String.Format("?tab={0}", tab);
            }
            dlgAssetStatus.ShowUrlPath(String.Format("/assetstatus.html{0}", tabParam),
                Resources.AssetStatusWindowTitle, Browser.WindowSize.Narrow, false);
        }

        /// <summary>
        /// Only the "uploadstatus" dialog name is handled; a show request acts only when not
        /// visible and a hide request only when visible.
        /// </summary>
        private void mProxy_OnToggleDialog(object sender, ToggleDialogEventArgs e)
        {
            if (e.DialogName == "uploadstatus")
            {
                bool visible = dlgSyncStatus.Visible;
                if (e.ShowDialog && !visible)
                {
                    log.Debug("Showing sync status dialog per request from proxy");
                    ShowAssetStatusDialog();
                }
                else if (!e.ShowDialog)
                {
                    if (visible)
                    {
                        log.Debug("Hiding sync status dialog per request from proxy");
                        dlgSyncStatus.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the proxy stops: clears the saved mounted drive, sets the disconnected icon
        /// and turns off the notifications DoLogin turned on.
        /// </summary>
        private void mProxy_OnStopped(object sender, EventArgs e)
        {
            ForgetMount();

            // Notifications are only enabled while the setting is on, so disabling under the same
            // setting undoes what DoLogin did.
            if (Settings.Default.DisplayNotifications)
            {
                mApplication.DisableNotifications();
            }

            if (!mNoDisconnectMessage)
            {
                mApplication.ShowNotification(Resources.SuccessfulUnmountTitle, Resources.SuccessfulUnmount, null, ToolTipIcon.Info);
            }

            // Reset here so the suppression set by an unauthorized or forget action applies to
            // this one stop only.
            mNoDisconnectMessage = false;
        }

        /// <summary>
        /// Completes a login: saves host and cache path, keeps the sync integrations pointed at the
        /// new host, picks a free drive, mounts the URL built from url and path, then reports
        /// success, invalid options or failure.
        /// </summary>
        private void DoLogin(string mountedHost, string cachePath, string url, string path)
        {
            log.DebugFormat("DoLogin: entering with mountedHost={0}, cachePath={1}, url={2}, path={3}", mountedHost, cachePath, url, path);

            // Check if AEM Sync is enabled
            bool aemSyncEnabled = SyncHandler.IsSynced();
            // Check if the AEM Library Panel Tool is enabled
            bool isLibraryPanelSynced = LibraryPanelHandler.IsLibraryPanelSynced();

            // Retain this value to check if user has changed this property while interacting with app's credential dialog
            string authHost = mAuthHost;
            // Updated before the comparison below uses the old value, so the next login compares
            // against this host.
            mAuthHost = mountedHost;
            mLowDiskSpace = false; // will be flipped later on in this method if this condition is true

            // Saved before mounting so later readers of Settings see the new host even if the
            // mount fails.
            Properties.Settings.Default.CachePath = cachePath;
            Properties.Settings.Default.Host = mountedHost;
            Properties.Settings.Default.Save();

            //To keep AEM Sync host in sync with Web Dav host.
            if (authHost != Properties.Settings.Default.Host)
            {
                if (aemSyncEnabled)
                {
                    SyncHandler.SubmitUpdateHost(Properties.Settings.Default.Host);
                }
                //AEM Library Panel Integration: Update host if AEM Library Panel syncing is enabled.
                if (dlgOptions.SyncLibraryPanel)
                {
                    if (isLibraryPanelSynced)
                    {
                        LibraryPanelHandler.UpdateHost(Properties.Settings.Default.Host);
                        NotifyLibraryPanelUpdate();
                    }
                }
            }

            // If the saved letter is taken, the last free drive letter returned by
            // GetAvailableDrives is used and saved instead.
            if (ApplicationCommon.IsDriveInUse(Properties.Settings.Default.Drive))
            {
                char[] availableDrives = ApplicationCommon.GetAvailableDrives();
                Properties.Settings.Default.Drive = availableDrives[availableDrives.Length - 1];
                Properties.Settings.Default.Save();
            }
            UriBuilder uriBuilder = new UriBuilder(url);
            uriBuilder.Path = path;

            // Three outcomes: null means MountWebDav threw and the error was shown, an empty list
            // means mounted, a non-empty list names invalid options.
            List<string> invalidParameters = null;
            try
            {
                invalidParameters = mApplication.MountWebDav(Properties.Settings.Default.Drive, uriBuilder.Uri.ToString());
            }
            catch (Exception ex)
            {
                mApplication.ShowNotification(Resources.UnableToMountTitle, ex.Message, null, ToolTipIcon.Error);
            }
            if (invalidParameters != null)
            {
                if (invalidParameters.Count == 0)
                {
                    log.Info("Successfully mounted WebDAV drive");

                    // The value is a fraction; 0.053 is shown as 5 after multiplying by 100 and
                    // rounding, and triggers the delayed disk-space warning if below the minimum.
                    double availableSpace = ApplicationHandler.GetAvailableDriveSpacePercent(ApplicationCommon.GetProxyRoot());
                    log.DebugFormat("Available space on drive is {0}", availableSpace);
                    if (availableSpace < ApplicationCommon.MinAvailableDriveSpace)
                    {
                        ShowDelayedNotification(Resources.DiskSpaceTitle, String.Format(Resources.DiskSpace, Math.Round(availableSpace * 100)));
                        mLowDiskSpace = true;
                    }

                    // The proxy learns the drive letter before it is saved as MountedDrive, which
                    // the pipe handler uses to test mount locations.
                    mProxy.Mounted(Properties.Settings.Default.Drive);

                    Properties.Settings.Default.MountedDrive = Properties.Settings.Default.Drive;
                    Properties.Settings.Default.Save();
                    if (Properties.Settings.Default.DisplayNotifications)
                    {
                        mApplication.EnableNotifications(Properties.Settings.Default.Host);
                    }
                    // The status is set directly here rather than waiting for a proxy status
                    // event.
                    SetApplicationStatus(ApplicationHandler.ApplicationStatus.CONNECTED);
                    mApplication.ShowNotification(Resources.SuccessfulMountTitle, Resources.SuccessfulMount, () =>
                    {
                        Help_Click(null, null);
                    });
                }
                else
                {
                    log.Info("Invalid user supplied options");
                    SetApplicationStatus(ApplicationHandler.ApplicationStatus.DISCONNECTED);
                    // The thread-safe variant is used because this runs from a proxy event.
                    dlgOptions.NotifyInvalidOptionsThreadSafe(invalidParameters);
                }
            }
            else
            {
                SetApplicationStatus(ApplicationHandler.ApplicationStatus.DISCONNECTED);
            }
        }

        /// <summary>
        /// Hides both login windows before mounting; the event's "url" is the host, "server" and
        /// "path" form the WebDAV address.
        /// </summary>
        private void mProxy_OnLoggedIn(object sender, BackendEventArgs e)
        {
            dlgMount.Hide();
            dlgManualLogin.Hide();
            DoLogin(e.GetString("url"), e.GetString("cache"), e.GetString("server"), e.GetString("path"));
        }

        /// <summary>
        /// Auto-mount only opens the credential dialog; the mount itself happens when the proxy
        /// later reports a login.
        /// </summary>
        private void mProxy_OnReady(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.MountOnLaunch && !ApplicationCommon.IsConnected)
            {
                log.InfoFormat("Auto-mounting drive {0}", Properties.Settings.Default.Drive);
                Mount_Click(null, null);
            }
        }

        /// <summary>
        /// Shows the bulk tab and asks for a folder; a blank answer sends nothing to the proxy.
        /// </summary>
        private void mProxy_OnGetFolder(object sender, GetFolderEventArgs e)
        {
            log.DebugFormat("mProxy_OnGetFolder: entering with target {0}", e.IsTarget);

            ShowAssetStatusDialog(kBulkTab);
            string path = dlgSyncStatus.GetFolderPath();
            if (!String.IsNullOrWhiteSpace(path))
            {
                string targetPath = null;
                // When the proxy wants a target folder, the chosen path goes in the second
                // argument and the source is null.
                if (e.IsTarget)
                {
                    targetPath = path;
                    path = null;
                }
                mProxy.SetFolder(path, targetPath);
            }

            log.Debug("mProxy_OnGetFolder: exiting");
        }

        /// <summary>
        /// On exit the drive is unmounted and the saved mount cleared only if connected; the proxy
        /// is then stopped, and any exception is logged so exit continues.
        /// </summary>
        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            try
            {
                if (ApplicationCommon.IsConnected)
                {
                    mApplication.UnmountWebDav(Properties.Settings.Default.Drive);
                    ForgetMount();
                }
                if (mProxy != null)
                {
                    mProxy.Stop(false);
                }
            }
            catch (Exception ex)
            {
                log.Error("There was an exception attempting to disconnect on exit", ex);
            }
        }

        /// <summary>
        /// Builds the menu and stores the items Menu_Opening and SetHiddenItemsState need; must run
        /// before either is used.
        /// </summary>
        private ContextMenuStrip ConfigureContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();

            mMountItem = new ToolStripMenuItem();
            mMountItem.Text = Resources.MountWebDAV;
            mMountItem.Click += Mount_Click;
            mMountItem.ToolTipText = Resources.MountWebDAVTooltip;
            menu.Items.Add(mMountItem);

            mUnmountItem = new ToolStripMenuItem();
            mUnmountItem.Text = Resources.UnmountWebDAV;
            mUnmountItem.Click += Unmount_Click;
            mUnmountItem.ToolTipText = Resources.UnmountWebDAVTooltip;
            menu.Items.Add(mUnmountItem);

            mForgetItem = new ToolStripMenuItem();
            mForgetItem.Text = Resources.ForgetWebDAV;
            mForgetItem.Click += Forget_Click;
            mForgetItem.ToolTipText = Resources.ForgetWebDAVTooltip;
            menu.Items.Add(mForgetItem);

            menu.Items.Add(new ToolStripSeparator());

            mExploreItem = new ToolStripMenuItem();
            mExploreItem.Text = Resources.ExploreMount;
            mExploreItem.Click += Explore_Click;
            mExploreItem.ToolTipText = Resources.ExploreMountTooltip;
            menu.Items.Add(mExploreItem);

            mUploadFolderItem = new ToolStripMenuItem();
            mUploadFolderItem.Text = Resources.UploadFolder;
            mUploadFolderItem.Click += UploadFolder_Click;
            mUploadFolderItem.ToolTipText = Resources.UploadFolderTooltip;

            // The upload item is always created, but added to the menu only when ShowFolderUpload
            // is on; Menu_Opening still sets its Enabled flag.
            if (Properties.Settings.Default.ShowFolderUpload)
            {
                menu.Items.Add(mUploadFolderItem);
            }

            menu.Items.Add(new ToolStripSeparator());

            mSyncStatusItem = new ToolStripMenuItem();
            mSyncStatusItem.Text = Resources.SyncStatus;
            mSyncStatusItem.Click += SyncStatus_Click;
            mSyncStatusItem.ToolTipText = Resources.SyncStatusTooltip;
            // This item starts hidden and nothing here makes it visible.
            mSyncStatusItem.Visible = false;
            menu.Items.Add(mSyncStatusItem);

            mAssetStatusItem = new ToolStripMenuItem();
            mAssetStatusItem.Text = Resources.AssetStatus;
            mAssetStatusItem.Click += AssetStatus_Click;
            mAssetStatusItem.ToolTipText = Resources.AssetStatusTooltip;
            menu.Items.Add(mAssetStatusItem);

            ToolStripMenuItem optionsItem = new ToolStripMenuItem();
            optionsItem.Text = Resources.Options;
            optionsItem.Click += Options_Click;
            optionsItem.Image = Resources.Settings;
            optionsItem.ToolTipText = Resources.OptionsTooltip;
            menu.Items.Add(optionsItem);

            mLogsItem = new ToolStripMenuItem();
            mLogsItem.Text = Resources.ViewLogs;
            mLogsItem.Click += mLogsItem_Click;
            mLogsItem.ToolTipText = Resources.ViewLogsTooltip;

            mClearCacheItem = new ToolStripMenuItem();
            mClearCacheItem.Text = Resources.ManageCache;
            mClearCacheItem.Click += mClearCacheItem_Click;
            mClearCacheItem.ToolTipText = Resources.ManageCacheTooltip;

            mManualLoginItem = new ToolStripMenuItem();
            mManualLoginItem.Text = Resources.ManualLogin;
            mManualLoginItem.Click += mManualLoginItem_Click;
            mManualLoginItem.ToolTipText = Resources.ManualLoginTooltip;

            // optionsItem is reused as a local for each later top-level item; the earlier Options
            // item is already added, so reassigning it is harmless.
            optionsItem = new ToolStripMenuItem();
            optionsItem.Text = Resources.Advanced;
            optionsItem.ToolTipText = Resources.AdvancedTooltip;

            optionsItem.DropDownItems.Add(mLogsItem);
            optionsItem.DropDownItems.Add(mClearCacheItem);
            optionsItem.DropDownItems.Add(mManualLoginItem);
            // Debug tools that prompt for a path or URL; they sit in the Advanced submenu and are
            // toggled by SetHiddenItemsState.
            mHiddenItems = new ToolStripItem[] {
                new ToolStripMenuItem("More Info...", null, MoreInfo_Click),
                new ToolStripMenuItem("Upload Folder...", null, UploadFolderDebug_Click),
                new ToolStripMenuItem("Reveal Desktop...", null, RevealDesktop_Click),
                new ToolStripMenuItem("View on Web...", null, ViewWeb_Click),
                new ToolStripMenuItem("Checked Out Assets...", null, Checkout_Click) };
            optionsItem.DropDownItems.AddRange(mHiddenItems);
            menu.Items.Add(optionsItem);

            menu.Items.Add(new ToolStripSeparator());

            optionsItem = new ToolStripMenuItem();
            optionsItem.Text = Resources.About;
            optionsItem.Click += About_Click;
            optionsItem.ToolTipText = Resources.AboutTooltip;
            menu.Items.Add(optionsItem);

            optionsItem = new ToolStripMenuItem();
            optionsItem.Text = Resources.Help;
            optionsItem.Click += Help_Click;
            optionsItem.ToolTipText = Resources.HelpTooltip;
            menu.Items.Add(optionsItem);

            menu.Items.Add(new ToolStripSeparator());

            optionsItem = new ToolStripMenuItem();
            optionsItem.Text = Resources.Exit;
            optionsItem.Click += Exit_Click;
            optionsItem.ToolTipText = Resources.ExitTooltip;
            menu.Items.Add(optionsItem);

            // Item enabled states are recomputed each time the menu opens rather than on each
            // status change.
            menu.Opening += Menu_Opening;

            return menu;
        }

        /// <summary>
        /// Requires Create to have run first, since mHiddenItems and mManualLoginItem are null
        /// before that.
        /// </summary>
        public void SetHiddenItemsState(bool show)
        {
            mManualLoginItem.Visible = show;
            foreach (ToolStripItem item in mHiddenItems)
            {
                item.Visible = show;
            }
        }

        private void mManualLoginItem_Click(object sender, EventArgs e)
        {
            dlgManualLogin.ShowUrlPath("/manuallogin.html", Resources.ManualLoginWindowTitle, Browser.WindowSize.Narrow, false);
        }

        private void mClearCacheItem_Click(object sender, EventArgs e)
        {
            dlgManageCache.ShowUrlPath("/cachemanager.html", Resources.CacheManagerTitle, Browser.WindowSize.Narrow, false);
        }

        private void mLogsItem_Click(object sender, EventArgs e)
        {
            // The first call passes false and every later call true, after which the flag stays
            // set.
            dlgLogs.ShowUrlPath("/logs.html", Resources.LogsWindowTitle, Browser.WindowSize.Large, dlgLogsShown);
            dlgLogsShown = true;
        }

        /// <summary>
        /// Called from Create to align the tray icon with the saved connection state from an
        /// earlier run.
        /// </summary>
        private void InitializeConnectionState()
        {
            if (ApplicationCommon.IsConnected)
            {
                log.InfoFormat("Previously mapped drive {0} does not appear to be available, forgetting mount",
                    Properties.Settings.Default.Drive);
                ForgetMount();
            }

            if (ApplicationCommon.IsConnected)
            {
                SetApplicationStatus(ApplicationHandler.ApplicationStatus.CONNECTED);
            }
            else
            {
                // clear icon, probably from previous runtime being killed
                SetApplicationStatus(ApplicationHandler.ApplicationStatus.DISCONNECTED);
            }
        }

        /// <summary>
        /// Order matters: the menu fields must exist before anything else, the pipe listener starts
        /// before the proxy is initialized, and the returned menu belongs to the caller.
        /// </summary>
        public ContextMenuStrip Create()
        {
            log.Debug("Create: entering");

            ContextMenuStrip menu = ConfigureContextMenu();

            InitializeConnectionState();

            dlgOptions.LoadDriveInformation();
            // The result is discarded; the call still deletes a duplicate per-user shortcut when
            // both Startup folders hold one.
            GetStartupShortcut();
            StartPipeListener();

            // The proxy gets its log path, port and root folder only here, so no proxy events are
            // expected before Create.
            mProxy.Initialize(ApplicationCommon.GetJavascriptLogPath(), Properties.Settings.Default.ProxyPort, ApplicationCommon.GetProxyRoot());

            log.DebugFormat("Create: exiting with return value {0}", menu);

            return menu;
        }

        private void About_Click(object sender, EventArgs e)
        {
            // A new About form is created per click and shown modally.
            About dlg = new About();
            dlg.ShowDialog();
        }

        private void Help_Click(object sender, EventArgs e)
        {
            // The help address is passed to the executor as a target to open, with no arguments.
            mExecutor.Execute("https://help.example/go/desktop_help_en", new string[0]);
        }

        private void Menu_Opening(object sender, CancelEventArgs e)
        {
            log.DebugFormat("Menu_Opening: entering with sender: {0}, e: {1}", sender, e);

            // Mount and manual login are enabled only while disconnected; every other listed item
            // only while connected.
            bool isDisconnected = !ApplicationCommon.IsConnected;

            mMountItem.Enabled = isDisconnected;
            mUnmountItem.Enabled = !isDisconnected;
            mForgetItem.Enabled = !isDisconnected;
            mExploreItem.Enabled = !isDisconnected;
            mUploadFolderItem.Enabled = !isDisconnected;
            mSyncStatusItem.Enabled = !isDisconnected;
            mAssetStatusItem.Enabled = !isDisconnected;

            mLogsItem.Enabled = !isDisconnected;
            mClearCacheItem.Enabled = !isDisconnected;
            mManualLoginItem.Enabled = isDisconnected;

            log.Debug("Menu_Opening: exiting");
        }

        /// <summary>
        /// Only opens the credential dialog; the mount follows from the proxy's OnLoggedIn event.
        /// </summary>
        private void Mount_Click(object sender, EventArgs e)
        {
            log.DebugFormat("Mount_Click: entering with sender: {0}, e: {1}", sender, e);

            GetCredentials();

            log.Debug("Mount_Click: exiting");
        }

        private void StartPipeListener()
        {
            mPipeServer.Start(5);
        }

        /// <summary>
        /// Runs the action on the thread owning the mount dialog; pipe requests that touch forms or
        /// notifications go through this.
        /// </summary>
        private void InvokeOnGuiThread(MethodInvoker action)
        {
            GetThreadSafeControl().InvokeThreadSafe(action, true);
        }

        /// <summary>
        /// Each path is passed to the executor on its own, with no arguments; an empty array opens
        /// nothing.
        /// </summary>
        private void OpenFiles(string[] filePaths)
        {
            foreach (string filePath in filePaths)
            {
                log.DebugFormat("opening file {0}", filePath);
                mExecutor.Execute(filePath, new string[0]);
            }
        }

        /// <summary>
        /// Only existing files or folders are shown; explorer.exe with "/select," opens the parent
        /// folder with that item selected.
        /// </summary>
        private void RevealPath(string toReveal)
        {
            if (mExecutor.FileExists(toReveal) || mExecutor.DirectoryExists(toReveal))
            {
                log.DebugFormat("revealing file {0}", toReveal);
                mExecutor.Execute("explorer.exe", new string[] { "/select,", toReveal });
            }
            else
            {
                log.WarnFormat("unable to find path {0}. not attempting to reveal", toReveal);
            }
        }

        /// <summary>
        /// A request is "action data": action is everything before the last space, data the
        /// URL-decoded rest with quotes trimmed; e.g. "X a%20b" gives action "X" and data "a b".
        /// </summary>
        private void mPipeServer_OnRequestEvent(object sender, PipeMsgEventArgs e)
        {
            log.Debug("mPipeServer_OnRequestEvent: entering");

            try
            {
                int lastSpace = e.Request.LastIndexOf(" ");
                // A request with no space, or only a leading space, gets "unexpected_request"; an
                // unknown action leaves Response unset.
                if (lastSpace > 0)
                {
                    string action = e.Request.Substring(0, lastSpace);

                    string data = WebHandler.UrlDecode(e.Request.Substring(action.Length + 1)).Trim(new char[] { '"' });
                    if (data.StartsWith("\""))
                        data = data.Substring(1);
                    if (data.EndsWith("\""))
                        data = data.Substring(0, data.Length - 1);
                    // Replies with one URL-encoded asset per line, only for paths inside the
                    // mounted drive; errors are logged and yield the empty reply.
                    if (action == WebHandler.CheckedOutRequest)
                    {
                        string checkedoutAssets = "";
                        try
                        {
                            log.DebugFormat("Querying for checked out assets for {0}", data);
                            if (WebHandler.IsMountLocation(data, Properties.Settings.Default.MountedDrive))
                            {
                                checkedoutAssets = QueryCheckedOutAssets(data);
                            }
                        }
                        catch (Exception queryEx)
                        {
                            log.ErrorFormat("Unexpected error while processing checked out request for path {0} {1}", data, queryEx);
                        }
                        if (string.IsNullOrEmpty(checkedoutAssets))
                        {
                            // An empty answer becomes a single newline so the caller always
                            // receives a non-empty reply.
                            checkedoutAssets = "\n";
                        }
                        e.Response = checkedoutAssets;
                    }
                    else if (action == WebHandler.OpenWebRequest)
                    {
                        log.DebugFormat("Showing on web {0}", data);
                        mProxy.HandleOpenWeb(data);
                    }
                    else if (action == WebHandler.MoreInfoRequest)
                    {
                        log.DebugFormat("Showing more info dialog for {0}", data);
                        mProxy.HandleMoreInfo(data);
                    }
                    else if (action == WebHandler.UploadFolderRequest)
                    {
                        log.DebugFormat("Uploading folder {0}", data);
                        // Folder upload shows a form, so it is marshalled onto the GUI thread; the
                        // remote variant passes data as the target path instead.
                        MethodInvoker uploadFolderInvoker = () => ShowUploadFolder(data);
                        InvokeOnGuiThread(uploadFolderInvoker);
                    }
                    else if (action == WebHandler.UploadFolderRemoteRequest)
                    {
                        log.DebugFormat("Uploading remote folder {0}", data);
                        MethodInvoker uploadFolderInvoker = () => ShowUploadFolder(string.Empty, data);
                        InvokeOnGuiThread(uploadFolderInvoker);
                    }
                    else if (action == WebHandler.AssetRequest)
                    {
                        log.DebugFormat("Processing asset url {0}", data);
                        mProxy.HandleAssetUrl(data);
                    }
                    else if (action == WebHandler.OpenLocalRequest)
                    {
                        string[] filePaths = null;
                        try
                        {
                            // data must be a JSON array of strings; a parse error is logged and
                            // nothing is opened.
                            filePaths = JsonConvert.DeserializeObject<string[]>(data);
                        }
                        catch (JsonReaderException jre)
                        {
                            log.ErrorFormat("unable to parse open local request json {0}", data, jre);
                        }

                        if (filePaths != null)
                        {
                            OpenFiles(filePaths);
                        }
                    }
                    else if (action == WebHandler.RevealLocalRequest)
                    {
                        RevealPath(data);
                    }
                    else if (action == WebHandler.NotificationRequest)
                    {
                        log.Debug("showing notification");
                        MethodInvoker notificationInvoker = () => mApplication.ShowNotification(Resources.ApplicationName, data, null, ToolTipIcon.Info);
                        InvokeOnGuiThread(notificationInvoker);
                    }
                    else if (action == WebHandler.IsMountLocationRequest)
                    {
                        // Replies "1" when data lies inside the mounted drive and "0" otherwise,
                        // including when the check throws.
                        string result = "0";
                        try
                        {
                            if (WebHandler.IsMountLocation(data, Properties.Settings.Default.MountedDrive))
                            {
                                log.Debug("Location is in mounted directory");
                                result = "1";
                            }
                        }
                        catch (Exception queryPathEx)
                        {
                            log.ErrorFormat("Unexpected error while determining if path is mount location: {0} {1}", data, queryPathEx);
                        }
                        e.Response = result;
                    }
                }
                else
                {
                    e.Response = "unexpected_request";
                }
            }
            catch (Exception ex)
            {
                log.Error("encountered exception while attempting to process named pipe request", ex);
            }
        }

        /// <summary>
        /// Asks WebHandler for checked-out assets using the cache folder joined with the content
        /// path made relative, and returns each URL-encoded and ending in "\n"; no assets gives an
        /// empty string.
        /// </summary>
        private string QueryCheckedOutAssets(string assetPath)
        {
            log.DebugFormat("QueryCheckedOutAssets: entering with assetPath={0}, CachePath={1}, ContentPath={2}", assetPath, Proxy.CachePath, Proxy.ContentPath);

            string[] checkedOutAssets = mWeb.GetCheckedOutAssets(assetPath,
                Path.Combine(Proxy.CachePath, ProcessExecutor.ConvertToRelativePath(Proxy.ContentPath)));

            StringBuilder sb = new StringBuilder();
            foreach (string nextCheckedOutAsset in checkedOutAssets)
            {
                sb.Append(AemCompanionCommon.WebHandler.UrlEncode(nextCheckedOutAsset));
                sb.Append("\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// The mount dialog is pre-filled from the saved host and login URL settings.
        /// </summary>
        private void GetCredentials()
        {
            log.DebugFormat("GetCredentials: entering");

            dlgMount.ShowMount(Properties.Settings.Default.Host, Properties.Settings.Default.LoginUrl, Properties.Settings.Default.UseLoginUrl);

            log.Debug("GetCredentials: exiting");
        }

        /// <summary>
        /// Unmounts the saved drive; on success it logs out of the saved host and stops the proxy,
        /// whose OnStopped then clears the saved mount.
        /// </summary>
        private void Unmount_Click(object sender, EventArgs e)
        {
            log.DebugFormat("Unmount_Click: entering with sender {0}, e: {1}", sender, e);
            try
            {
                List<string> invalidParameters = mApplication.UnmountWebDav(Properties.Settings.Default.Drive);
                if (invalidParameters.Count == 0)
                {
                    log.Info("Successfully unmounted WebDAV");
                    dlgMount.Logout(Properties.Settings.Default.Host, dlgOptions.LogoutPath);
                    mProxy.Stop(true);
                }
                else
                {
                    log.Info("Invalid user-supplied options");
                    // The static notifier is used here since this runs from a menu click, not
                    // another thread.
                    Options.NotifyInvalidOptions(invalidParameters);
                }
            }
            catch (Exception ex)
            {
                log.Error("An exception occurred when attempting to unmount WebDAV drive", ex);
                // Resource strings get Environment.NewLine as a format argument, so their text is
                // laid out across lines.
                MessageBox.Show(String.Format(Resources.UnableToUnmount, Environment.NewLine), Resources.UnableToUnmountTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            log.Debug("Unmount_Click: exiting");
        }

        /// <summary>
        /// MountedDrive '\0' is the cleared value; a saved letter stays until this runs.
        /// </summary>
        private void ForgetMount()
        {
            log.Debug("ForgetMount: entering");

            // Clear mounted drive information
            Properties.Settings.Default.MountedDrive = '\0';
            Properties.Settings.Default.Save();

            SetApplicationStatus(ApplicationHandler.ApplicationStatus.DISCONNECTED);

            log.Debug("ForgetMount: exiting");
        }

        /// <summary>
        /// Stops the proxy without unmounting through mApplication first, and shows its own
        /// notification instead of the usual unmount message.
        /// </summary>
        private void Forget_Click(object sender, EventArgs e)
        {
            log.DebugFormat("Forget_Click: entering with sender: {0}, e: {1}", sender, e);

            try
            {
                mProxy.Stop(true);
                // Set so the stop notification from OnStopped is skipped in favour of the forget
                // notification below.
                mNoDisconnectMessage = true;

                mApplication.ShowNotification(Resources.SuccessfulForgetTitle, Resources.SuccessfulForget, null, ToolTipIcon.Info);
            }
            catch (Exception ex)
            {
                log.Error("An exception occurred when attempting to forget WebDAV drive", ex);
                MessageBox.Show(String.Format(Resources.UnableToForget, Environment.NewLine), Resources.UnableToForgetTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            log.Debug("Forget_Click: exiting");
        }

        /// <summary>
        /// Opens the saved drive in the shell; a non-empty list names options that are invalid for
        /// the drive.
        /// </summary>
        private void Explore_Click(object sender, EventArgs e)
        {
            log.DebugFormat("Explore_Click: entering with sender: {0}, e: {1}", sender, e);
            try
            {
                List<string> invalidParameters = mApplication.ExploreDrive(Properties.Settings.Default.Drive);
                if (invalidParameters.Count > 0)
                {
                    log.Info("Invalid user-supplied options");
                    Options.NotifyInvalidOptions(invalidParameters);
                }
            }
            catch (Exception ex)
            {
                log.Error("An exception occurred when attempting to explore WebDAV drive", ex);
                MessageBox.Show(String.Format(Resources.UnableToExplore, Environment.NewLine), Resources.UnableToExploreTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            log.Debug("Explore_Click: exiting");
        }

        /// <summary>
        /// Opens the upload dialog with no preset folder, since both paths are empty.
        /// </summary>
        private void UploadFolder_Click(object sender, System.EventArgs e)
        {
            log.Debug("UploadFolder_Click: entering");

            ShowUploadFolder(string.Empty, "");

            log.Debug("UploadFolder_Click: exiting");
        }

        /// <summary>
        /// A local source folder or a remote target (or both) is passed to the proxy before the
        /// dialog opens; with both empty the proxy is not told anything.
        /// </summary>
        private void ShowUploadFolder(string folderPath, string targetPath = "")
        {
            log.DebugFormat("ShowUploadFolder: entering with folderPath: {0}", folderPath);

            if (!String.IsNullOrEmpty(folderPath) || !String.IsNullOrEmpty(targetPath))
            {
                mProxy.SetFolder(folderPath, targetPath);
            }
            dlgFolderUpload.ForceShow();
        }

        private void SyncStatus_Click(object sender, EventArgs e)
        {
            log.Debug("SyncStatus_Click: entering");
            log.Debug("SyncStatus_Clic: exiting");
        }

        /// <summary>
        /// Opens the asset status window without a tab parameter.
        /// </summary>
        private void AssetStatus_Click(object sender, EventArgs e)
        {
            log.Debug("AssetStatus_Click: entering");
            ShowAssetStatusDialog();
            log.Debug("AssetStatus_Click: exiting");
        }

        /// <summary>
        /// Loads current settings into the dialog, shows it modally and on OK saves settings, then
        /// enables or disables each integration only when its state changed.
        /// </summary>
        private void Options_Click(object sender, EventArgs e)
        {
            log.DebugFormat("Options_Click: entering with sender: {0}, e: {1}", sender, e);

            // The guard is reset after both success and a caught error, so the dialog can be
            // opened again.
            if (!isOptionsLoaded)
            {
                isOptionsLoaded = true;
                try
                {
                    bool aemSyncEnabled = SyncHandler.IsSynced();
                    bool isLibraryPanelSynced = LibraryPanelHandler.IsLibraryPanelSynced();

                    dlgOptions.Drive = Properties.Settings.Default.Drive;
                    dlgOptions.MountOnLaunch = Properties.Settings.Default.MountOnLaunch;
                    // Auto-start is considered on when a shortcut exists in either Startup folder.
                    dlgOptions.LaunchOnStartup = (GetStartupShortcut() != null);
                    dlgOptions.DisplayNotifications = Properties.Settings.Default.DisplayNotifications;
                    dlgOptions.SyncCreativeCloud = aemSyncEnabled;
                    dlgOptions.SyncLibraryPanel = isLibraryPanelSynced;

                    log.Debug("Showing options dialog");

                    DialogResult optionResult = dlgOptions.ShowDialog();
                    if (optionResult == DialogResult.OK)
                    {
                        log.Debug("Saving option information to properties file");
                        Properties.Settings.Default.Drive = dlgOptions.Drive;
                        Properties.Settings.Default.MountOnLaunch = dlgOptions.MountOnLaunch;
                        Properties.Settings.Default.DisplayNotifications = dlgOptions.DisplayNotifications;
                        SyncStartupShortcut(dlgOptions.LaunchOnStartup);

                        Properties.Settings.Default.Save();
                        // Sync is enabled for the saved host only when switched on now and off
                        // before, and disabled only when switched off now and on before.
                        if (dlgOptions.SyncCreativeCloud && !aemSyncEnabled)
                        {
                            SyncHandler.SubmitEnableSync(Properties.Settings.Default.Host);
                            mApplication.ShowNotification(Resources.CreativeCloudSyncEnabledTitle, Resources.CreativeCloudSyncEnabled,
                                                          null, ToolTipIcon.Info);
                        }
                        else if (!dlgOptions.SyncCreativeCloud)
                        {
                            if (aemSyncEnabled)
                            {
                                SyncHandler.SubmitDisableSync();
                                mApplication.ShowNotification(Resources.CreativeCloudSyncDisabledTitle, Resources.CreativeCloudSyncDisabled,
                                                              null, ToolTipIcon.Info);
                            }
                        }
                        // Each change to library panel sync is followed by a message box from
                        // NotifyLibraryPanelUpdate.
                        if (dlgOptions.SyncLibraryPanel && !isLibraryPanelSynced)
                        {
                            LibraryPanelHandler.EnableLibraryPanelSync(Properties.Settings.Default.Host);
                            NotifyLibraryPanelUpdate();
                        }
                        else if (!dlgOptions.SyncLibraryPanel)
                        {
                            if (isLibraryPanelSynced)
                            {
                                LibraryPanelHandler.DisableLibraryPanelSync();
                                NotifyLibraryPanelUpdate();
                            }
                        }
                        // Notifications are toggled only when the live state differs from the
                        // saved setting, so an unchanged setting causes no calls.
                        if (mApplication.IsNotificationsEnabled() && !Properties.Settings.Default.DisplayNotifications)
                        {
                            mApplication.DisableNotifications();
                        }
                        else if (!mApplication.IsNotificationsEnabled() && Properties.Settings.Default.DisplayNotifications)
                        {
                            mApplication.EnableNotifications(Properties.Settings.Default.Host);
                        }
                        log.Debug("Successfully saved option values");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error while trying to display or save options", ex);
                    MessageBox.Show(Resources.UnexpectedError, Resources.UnexpectedErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                isOptionsLoaded = false;
            }
            log.Debug("Options_Click: leaving");
        }

        private void NotifyLibraryPanelUpdate()
        {
            MessageBox.Show(Resources.LibraryPanelSync, Resources.LibraryPanelSyncTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Reuses the Checkout form as a text prompt; its CheckoutPath is the entered text, sent
        /// URL-encoded as a more-info request.
        /// </summary>
        private void MoreInfo_Click(object sender, EventArgs e)
        {
            Checkout dlg = new Checkout();
            dlg.setFieldDescription("Asset Local Path (i.e. X:\\we-retail\\asset.jpg)", false);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                ProcessExecutor.WriteToPipe(WebHandler.MoreInfoRequest, WebHandler.UrlEncode(dlg.CheckoutPath), false);
            }
        }

        /// <summary>
        /// The entered text is used as a local source folder for the upload dialog.
        /// </summary>
        private void UploadFolderDebug_Click(object sender, EventArgs e)
        {
            Checkout dlg = new Checkout();
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                ShowUploadFolder(dlg.CheckoutPath, "");
            }
        }
        
        /// <summary>
        /// The entered text is handed to the proxy as an asset URL, as a pipe AssetRequest would
        /// be.
        /// </summary>
        private void RevealDesktop_Click(object sender, EventArgs e)
        {
            Checkout dlg = new Checkout();
            dlg.setFieldDescription("Asset Url (i.e. aem-asset:/we-retail/asset.jpg?action=(open|upload))", false);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                mProxy.HandleAssetUrl(dlg.CheckoutPath);
            }
        }

        private void ViewWeb_Click(object sender, EventArgs e)
        {
            Checkout dlg = new Checkout();
            dlg.setFieldDescription("Asset Local Path (i.e. X:\\we-retail\\asset.jpg)", false);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                ProcessExecutor.WriteToPipe(WebHandler.OpenWebRequest, WebHandler.UrlEncode(dlg.CheckoutPath), false);
            }
        }

        /// <summary>
        /// Runs the same query as the pipe's checked-out request, but without the mounted-drive
        /// check, and shows the raw URL-encoded lines.
        /// </summary>
        private void Checkout_Click(object sender, EventArgs e)
        {
            Checkout dlg = new Checkout();
            dlg.setFieldDescription("Asset Local Path (i.e. X:\\we-retail\\asset.jpg)", false);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                string checkedOutAssets = QueryCheckedOutAssets(dlg.CheckoutPath);

                MessageBox.Show(checkedOutAssets);
            }
        }

        /// <summary>
        /// Raises ApplicationExit, whose handler unmounts and stops the proxy.
        /// </summary>
        private void Exit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Looks in both the all-users and per-user Startup folders and returns the per-user path
        /// if present, otherwise the all-users one or null.
        /// </summary>
        private string GetStartupShortcut()
        {
            string commonStartup = GetStartupShortcut(Environment.SpecialFolder.CommonStartup);
            string userStartup = GetStartupShortcut(Environment.SpecialFolder.Startup);

            // If user-specific startup shortcut and general startup shortcut are toggled accidentally, clean up after yourself
            if (commonStartup != null && userStartup != null)
            {
                System.IO.File.Delete(userStartup);
                userStartup = null;
            }

            // Return user-specific shortcut else return common version (which may be null)
            if (userStartup != null)
            {
                return userStartup;
            }
            else
            {
                return commonStartup;
            }
        }

        /// <summary>
        /// Returns the first file named exactly kShortcutName in the given folder, or null when the
        /// folder is missing or holds no such file.
        /// </summary>
        private string GetStartupShortcut(Environment.SpecialFolder searchPath)
        {
            string startupFolder = Environment.GetFolderPath(searchPath);
            if (!Directory.Exists(startupFolder))
            {
                return null;
            }

            string foundShortcutPath = null;
            string[] files = Directory.GetFiles(startupFolder);
            foreach (string filePath in files)
            {
                string fileName = Path.GetFileName(filePath);
                if (fileName == kShortcutName)
                {
                    foundShortcutPath = filePath;
                    break;
                }
            }

            return foundShortcutPath;
        }

        /// <summary>
        /// Three cases: a found shortcut is deleted when auto-start is off, a shortcut is created
        /// when none exists and it is on, and otherwise nothing changes.
        /// </summary>
        private void SyncStartupShortcut(bool launchOnStartup)
        {
            string foundShortcutPath = GetStartupShortcut();

            if (foundShortcutPath != null && !launchOnStartup)
            {
                System.IO.File.Delete(foundShortcutPath);
            }

            if (foundShortcutPath == null)
            {
                if (launchOnStartup)
                {
                    // New shortcuts always go in the per-user Startup folder, pointing at the
                    // running executable.
                    WshShellClass shell = new WshShellClass();
                    IWshShortcut shortcut = shell.CreateShortcut(
                        Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\" +
                        kShortcutName) as IWshShortcut;

                    shortcut.TargetPath = System.Reflection.Assembly.GetEntryAssembly().Location;
                    // The description is the shortcut name without its ".lnk" extension.
                    shortcut.Description = kShortcutName.Replace(".lnk", "");

                    shortcut.Save();
                }
            }
        }


        /// <summary>
        /// Only the pipe server is released here; the forms and event subscriptions are left in
        /// place.
        /// </summary>
        public void Dispose()
        {
            mPipeServer.Dispose();
        }
    }
}
