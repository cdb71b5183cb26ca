namespace AemCompanion
{
    using System;
    using System.Windows.Forms;
    using log4net;
    using System.Reflection;
    using AemCompanionCommon;

    public partial class FolderUpload : DisplayableForm
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);  // Needs to be declared in each file for logging to work out the class name

        /// <summary>
        /// The proxy is kept but the page address comes from the static Proxy.WebserverUrl.
        /// </summary>
        public FolderUpload(Proxy proxy)
        {
            this.InitializeComponent();
            mProxy = proxy;                        
        }

        private void FolderUpload_Shown(object sender, EventArgs e)
        {
            // Loaded on Shown rather than in the constructor, so the page is fetched only when the
            // window first appears.
            mBrowser.Url = new Uri(string.Format("{0}/folderupload.html", Proxy.WebserverUrl));
        }
    }
}
