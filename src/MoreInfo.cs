namespace AemCompanion
{
    using System;
    using System.Reflection;
    using log4net;

    /// <summary>
    /// Shows the content server's information page for one asset.
    /// </summary>
    public partial class MoreInfo : DisplayableForm
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);  // Needs to be declared in each file for logging to work out the class name

        public MoreInfo()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads the page at url and names the window after the asset's path. The caller shows
        /// the window afterwards.
        /// </summary>
        public void DisplayAsset(string path, string url)
        {
            this.Text = String.Format("{0} - {1}", Properties.Resources.AssetInfo, path);

            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                this.mBrowser.Url = uri;
            }
            else
            {
                log.WarnFormat("DisplayAsset: not a valid address for {0}: {1}", path, url);
                this.mBrowser.Url = new Uri("about:blank");
            }
        }
    }
}
