/*
 * Shows pages from the local webserver in an embedded browser window sized by a preset, and offers
 * a folder picker. ShowUrlPath joins a path to Proxy.WebserverUrl, sets the URL, title and size,
 * then brings the window forward with the inherited ForceShow. Because a user close only hides the
 * form, one instance can be reused.
 */
namespace AemCompanion
{
    using System;
    using System.Windows.Forms;
    using log4net;
    using System.Reflection;
    using AemCompanionCommon;

    public partial class Browser : DisplayableForm
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);  // Needs to be declared in each file for logging to work out the class name

        public enum WindowSize { Narrow, Medium, Large };

        public Browser()
        {
            this.InitializeComponent();
        }

        public void ShowUrlPath(String path, String windowTitle, WindowSize windowSize, Boolean doRefresh = false)
        {
            // No separator is added, so path must begin with one, as in "/folderupload.html".
            String url = String.Format("{0}{1}", Proxy.WebserverUrl, path);
            log.DebugFormat("showing browser dialog using url {0}", url);

            int width = 420;
            int height = 480;
            // Medium has no branch and keeps the 420x480 defaults.
            if (windowSize == WindowSize.Narrow)
            {
                width = 550;
                height = 800;
            }
            else if (windowSize == WindowSize.Large)
            {
                width = 1200;
                height = 768;
            }

            this.mBrowser.Url = new Uri(url);
            this.Text = windowTitle;
            this.Size = new System.Drawing.Size(width, height);
            if (doRefresh)
            {
                // forces the webbrowser to redraw even if the URL is the same as currently displayed
                mBrowser.Refresh(WebBrowserRefreshOption.Completely);
            }

            ForceShow();
        }

        /// <summary>
        /// Callers get an empty string on cancel, never null.
        /// </summary>
        public String GetFolderPath()
        {
            var result = this.dlgFolderBrowser.ShowDialog();
            if (result == DialogResult.OK)
            {
                return this.dlgFolderBrowser.SelectedPath;
            }
            else
            {
                return String.Empty;
            }            
        }
    }
}
