namespace AemCompanion
{
    using System;

    /// <summary>
    /// Shows the content server's information page for one asset.
    /// </summary>
    public partial class MoreInfo : DisplayableForm
    {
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

            this.mBrowser.Url = new Uri(url);
        }
    }
}
