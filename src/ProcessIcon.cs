using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using AemCompanionCommon;
using IWshRuntimeLibrary;

namespace AemCompanion
{
    /// <summary>
    /// This owns the tray icon and the context menu built in Display, and disposes both.
    /// </summary>
    class ProcessIcon : IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The NotifyIcon controller.
        /// </summary>
        System.Windows.Forms.NotifyIcon ni;

        /// <summary>
        /// Object used to spawn external processes.
        /// </summary>
        ProcessExecutor mExecutor;

        /// <summary>
        /// Application controller.
        /// </summary>
        ApplicationCommon mApplication;

        /// <summary>
        /// Web controller.
        /// </summary>
        WebHandler mWeb;

        /// <summary>
        /// Context menus controller.
        /// </summary>
        ContextMenus mMenu;


        /// <summary>
        /// Constructor
        /// </summary>
        public ProcessIcon(ProcessExecutor executor, System.Guid appGuid)
        {
            log.DebugFormat("ProcessIcon: constructing with executor: {0}", executor);

            // load the NotifyIcon to run in the traybar
            ni = new System.Windows.Forms.NotifyIcon();

            mExecutor = executor;
            // The application controller gets the NotifyIcon before Display sets it up, so it must
            // not rely on the icon's text or visibility during construction.
            mApplication = new ApplicationCommon(mExecutor, ni, appGuid);
            mWeb = new WebHandler(mExecutor);

            log.Debug("ProcessIcon: finished constructing");
        }


        /// <summary>
        /// Initialize the NotifyIcon with contextMenus.
        /// </summary>
        public void Display()
        {
            log.Debug("Display: entering");

            ni.MouseClick += new MouseEventHandler(ni_MouseClick);
            ni.Icon = Properties.Resources.AemIcon;
            ni.Text = Properties.Resources.ApplicationName;
            ni.Visible = true;

            // get the current application version
            System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // The proxy is told the file version of the executing assembly, and the cache limit is
            // passed as an anonymous object holding MaxCacheSize.
            Proxy proxy = Proxy.CreateProxy(Properties.Settings.Default.ProxyPort, ApplicationCommon.GetProxyRoot(), info.FileVersion, new { Properties.Settings.Default.MaxCacheSize });
            mMenu = new ContextMenus(mExecutor, mApplication, mWeb, proxy);
            // The proxy receives the menu's thread-safe control so it can reach UI code from its
            // own threads. This has to happen after the menu exists.
            proxy.SetThreadSafeControl(mMenu.GetThreadSafeControl());

            ni.ContextMenuStrip = mMenu.Create();
            
            log.Debug("Display: exiting");
        }

        /// <summary>
        /// Disposes objects.
        /// </summary>
        public void Dispose()
        {
            log.Debug("Dispose: entering");

            ni.Dispose();
            // This throws a NullReferenceException if Display was never called, because mMenu is
            // only created there.
            mMenu.Dispose();

            log.Debug("Dispose: exiting");
        }

        /// <summary>
        /// Callback when the NotifyIcon receives a mouse click event
        /// - a left click opens the context menu as well
        /// </summary>
        void ni_MouseClick(object sender, MouseEventArgs e)
        {
            log.DebugFormat("ni_MouseClick: entering with sender: {0}, e: {1}", sender, e);

            // ctrl+click reveals hidden items
            mMenu.SetHiddenItemsState(Control.ModifierKeys == Keys.Control);

            if (e.Button == MouseButtons.Left)
            {
                log.Info("Left mouse click, displaying context menu");
                
                // use reflection to invoke the context menu programmatically
                MethodInfo mi = typeof(NotifyIcon).GetMethod("ShowContextMenu", BindingFlags.Instance | BindingFlags.NonPublic);
                mi.Invoke(ni, null);
            }

            log.Debug("ni_MouseClick: exiting");
        }
    }
}
