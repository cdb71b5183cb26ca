/*
 * Drives a login dialog: the user enters a server URL and an optional separate login URL, and an
 * embedded web browser walks through the server's login pages. On Go, btnLogin_Click validates the
 * host and may ask about sync state. It then raises OnLoginInfoChanged and points the browser at
 * the alternate login URL, or at a path WebHandler.GetContentDamJsonPath derives from it. Each
 * browser event toggles a loading image, and loaded pages pass their URL, cookies and proxy
 * settings to Proxy.CheckLoggedIn. mCheckLoggedIn gates that check: Logout clears it, and
 * ShowMount sets it again.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AemCompanion.Properties;
using AemCompanionCommon;
using log4net;

namespace AemCompanion {
    public class Mount : DisplayableForm, IThreadSafeControl {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Host given to the last ShowMount, null before then; btnLogin_Click compares the typed
        /// host with it to decide whether to ask about sync state.
        /// </summary>
        private String mOriginalHost;
        private Proxy mProxy;
        /// <summary>
        /// Raised by btnLogin_Click only after host validation and any sync confirmation pass, just
        /// before the browser starts navigating.
        /// </summary>
        public EventHandler OnLoginInfoChanged;
        /// <summary>
        /// When false, CheckLoggedIn does nothing. Logout clears it so its own navigation is not
        /// reported as a login, and the constructor and ShowMount set it.
        /// </summary>
        private bool mCheckLoggedIn;

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label3;
        private TextBox txtHost;
        private Label lblDisconnect;
        private WebBrowser mLoginBrowser;
        private Button btnLogin;
        private Label mLoginLabel;
        private Button button1;
        private TableLayoutPanel tableLayoutPanel2;
        private PictureBox mLoadingImage;
        private Label lblHost;
        private Panel panel1;
        private TextBox txtLoginUrl;
        private CheckBox cbAlternateLogin;
        private Panel panel2;
        private Label label1;

        public Mount( Proxy proxy ) {
            InitializeComponent();
            this.mOriginalHost = null;
            this.mProxy = proxy;
            this.mCheckLoggedIn = true;

            // Undoes the designer's locked-down browser settings, showing script errors and the
            // context menu for login debugging.
            if (Settings.Default.DebugLogin) {
                this.mLoginBrowser.AllowWebBrowserDrop   = true;
                this.mLoginBrowser.IsWebBrowserContextMenuEnabled = true;
                this.mLoginBrowser.ScriptErrorsSuppressed = false;
                this.mLoginBrowser.WebBrowserShortcutsEnabled = true;
            }
        }

        public void Logout(String url, String logoutPath) {
            UriBuilder builder = new UriBuilder( url );
            builder.Path += logoutPath;
            this.mCheckLoggedIn = false;
            this.mLoginBrowser.Navigate( builder.Uri.ToString() );
        }

        /// <summary>
        /// Clears cookies first so the browser starts without an existing session.
        /// </summary>
        public void ShowMount( String newHost, String loginUrl, bool useLoginUrl ) {
            // Logout
            WebUtils.ClearCookies();

            this.mCheckLoggedIn = true;
            this.txtHost.Text = newHost;
            this.cbAlternateLogin.Checked = useLoginUrl;
            // Set last and explicitly, because the two assignments above fire the TextChanged and
            // CheckedChanged handlers, which may already have copied the host into this box.
            this.txtLoginUrl.Text = useLoginUrl ? loginUrl : newHost;
            this.mOriginalHost = newHost;
            this.ForceShow();

            // Start login automatically if the host was specified
            if (String.IsNullOrWhiteSpace( this.txtHost.Text )) {
                this.txtHost.Focus();
            } else {
                // Passing null event args is fine because btnLogin_Click never reads them.
                this.btnLogin_Click( this, null );
            }
        }

        #region properties

        public String HostUrl {
            get { return this.txtHost.Text; }
        }

        public String LoginUrl {
            get { return this.txtLoginUrl.Text; }
        }

        public bool UseLoginUrl {
            get { return this.cbAlternateLogin.Checked; }
        }

        #endregion properties

        #region event handlers

        /// <summary>
        /// While connected, the host box and Go are disabled, and the disconnect note replaces the
        /// status label.
        /// </summary>
        private void SetLoginState() {
            bool enabled = !ApplicationCommon.IsConnected;
            this.txtHost.Enabled = enabled;
            this.btnLogin.Enabled = enabled;
            this.lblHost.Visible = enabled;
            this.lblDisconnect.Visible = !enabled;
        }

        /// <summary>
        /// The loading image covers the browser only while the path contains /content/dam.json, the
        /// target btnLogin_Click derives. Any other page, such as a login form, hides it so the
        /// user can interact.
        /// </summary>
        private void ShowLoading(Uri url) {
            if (url.AbsolutePath.Contains( "/content/dam.json" )) {
                this.mLoadingImage.Visible = true;
            } else {
                this.mLoadingImage.Visible = false;
            }
        }

        private void mLoginBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
            log.DebugFormat( "Login browser navigating to {0}", e.Url );

            this.ShowLoading( e.Url );

            // Check if navigation is cancelled
            if (e.Url.AbsolutePath.EndsWith( "navcancl.htm" )) {
                MessageBox.Show( String.Format( Resources.UnableToMount, Environment.NewLine, "Host not found", this.txtHost.Text ), Resources.UnableToMountTitle, MessageBoxButtons.OK, MessageBoxIcon.Error );
                e.Cancel = true;
                this.mLoginLabel.Visible = true;
                this.SetLoginState();
            }
        }

        private void btnLogin_Click(object sender, EventArgs e) {
            this.mLoadingImage.Hide();

            // The host box is disabled only by SetLoginState while connected, so Go does nothing
            // then.
            if (this.txtHost.Enabled) {
                var errors = ApplicationCommon.ValidateHost( this.txtHost.Text );
                if (errors.Count > 0) {
                    Options.NotifyInvalidOptions( errors );
                } else {
                    bool continueLogin = true;

                    // If the user is connection to the same AEM instance we were already connected
                    // to, don't prompt regarding unsafed changes.
                    if (this.txtHost.Text != this.mOriginalHost)
                    {
                        if (SyncHandler.IsSynced() ||
                            LibraryPanelHandler.IsLibraryPanelSynced())
                        {
                            // CheckSyncState's result decides whether to go on; false leaves the
                            // dialog unchanged.
                            continueLogin = Options.CheckSyncState( false, SyncHandler.IsSynced() );
                        }
                    }

                    if (continueLogin) {
                        if ( this.OnLoginInfoChanged != null ) {
                            this.OnLoginInfoChanged( this, new EventArgs() );
                        }
                        // Go stays disabled until ValidateConfig or SetLoginState enables it
                        // again.
                        this.mLoginLabel.Visible = false;
                        this.btnLogin.Enabled = false;
                        this.lblHost.Visible = false;
                        String url = this.txtLoginUrl.Text;
                        // Without an alternate login URL this box mirrors the host, and the host
                        // is converted to its content dam JSON path.
                        if (this.cbAlternateLogin.Checked == false) {
                            url = WebHandler.GetContentDamJsonPath( new Uri( url ) );
                            log.DebugFormat("Converting original URL {0} to target path {1}", this.txtLoginUrl.Text, url );
                        }

                        log.DebugFormat( "Beginning login process to {0}", url );
                        WebHandler.NavigateNoCache( this.mLoginBrowser, url );
                        this.mLoginBrowser.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the typed host plus the URL just loaded, with that URL's cookies and system proxy
        /// settings.
        /// </summary>
        private void CheckLoggedIn( Uri checkUrl ) {
            if (this.mCheckLoggedIn) {
                String hostUrl = checkUrl.ToString();
                this.mProxy.CheckLoggedIn( this.txtHost.Text, hostUrl, Settings.Default.UserAgent, ApplicationHandler.GetCookies( new Uri( hostUrl ) ), ApplicationHandler.GetSystemProxySettings( hostUrl ) );
            }
        }

        private void mLoginBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e) {
            log.DebugFormat( "Login browser navigated to {0}, State={1}", e.Url, this.mLoginBrowser.ReadyState );

            this.ShowLoading( e.Url );

            // Navigated and DocumentCompleted can both call the check for the same page, so it may
            // run more than once.
            if (this.mLoginBrowser.ReadyState == WebBrowserReadyState.Complete ||
                this.mLoginBrowser.ReadyState == WebBrowserReadyState.Interactive) {
                CheckLoggedIn( e.Url );
            }
        }

        private void ValidateConfig() {
            bool enableLogin = false;
            this.mLoginLabel.Visible = true;
            this.lblHost.Visible = true;
            String hostUrl = this.txtHost.Text;
            String loginUrl = this.txtLoginUrl.Text;
            if (!String.IsNullOrWhiteSpace( hostUrl ) && !String.IsNullOrWhiteSpace( loginUrl )) {
                Uri host = null;
                try {
                    host = new Uri( hostUrl );
                } catch (UriFormatException ) {
                    this.lblHost.Text = "Please enter a valid AEM Server URL.";
                }
                if (host != null) {
                    Uri login = null;
                    try {
                        login = new Uri( loginUrl );
                    } catch (UriFormatException ) {
                        this.lblHost.Text = "Please enter a valid login URL.";
                    }
                    if (login != null) {
                        enableLogin = true;
                        if (!String.IsNullOrEmpty( host.AbsolutePath ) && host.AbsolutePath != "/") {
                            this.lblHost.Text = String.Format( "Please ensure that the AEM Server URL path only consists of the target's context path (if any) and the /content/dam path to mount.{0}Example: http://your.host.com/context-path/content/dam/we-retail", Environment.NewLine );
                        } else {
                            this.lblHost.Text = "Press the Go button to login.";
                        }
                    }
                }
            } else {
                this.lblHost.Text = "Please enter a valid AEM Server URL.";
            }
            this.btnLogin.Enabled = enableLogin;
        }

        /// <summary>
        /// While the checkbox is clear, this copy also fires txtLoginUrl_TextChanged, which returns
        /// at once. Validation happens here instead.
        /// </summary>
        private void txtHost_TextChanged(object sender, EventArgs e) {
            if (!this.cbAlternateLogin.Checked) {
                this.txtLoginUrl.Text = this.txtHost.Text;
            }
            this.ValidateConfig();
        }

        private void txtLoginUrl_TextChanged(object sender, EventArgs e) {
            if (this.cbAlternateLogin.Checked) {
                this.ValidateConfig();
            }
        }

        private void button1_Click(object sender, EventArgs e) {
            this.Hide();
        }

        private void Mount_Activated(object sender, EventArgs e) {
            this.SetLoginState();
        }

        /// <summary>
        /// Clearing the checkbox resets the login URL to the host, and checking it keeps the
        /// current text for editing.
        /// </summary>
        private void cbAlternateLogin_CheckedChanged(object sender, EventArgs e) {
            this.txtLoginUrl.Enabled = this.cbAlternateLogin.Checked;
            if (!this.txtLoginUrl.Enabled) {
                this.txtLoginUrl.Text = this.txtHost.Text;
            }
        }

        /// <summary>
        /// Unlike Navigated, this checks the login whatever the browser's ReadyState.
        /// </summary>
        private void mLoginBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            log.DebugFormat( "Login browser document completed {0}", e.Url );

            this.ShowLoading( e.Url );
            CheckLoggedIn( e.Url );
        }

        #endregion event handlers

        #region Thread Safety

        /// <summary>
        /// With newThread true, ProcessExecutor.FireAndForget runs the non-threaded path elsewhere
        /// so the caller does not wait. Invoke then blocks that thread until the UI thread has run
        /// the action, and on the UI thread the action runs directly.
        /// </summary>
        public void InvokeThreadSafe( MethodInvoker action, bool newThread ) {
            if (newThread) {
                ProcessExecutor.FireAndForget( () => { this.InvokeThreadSafe( action, false ); } );
            } else {
                if (this.InvokeRequired) {
                    this.Invoke( action );
                } else {
                    action();
                }
            }
        }

        #endregion Thread Safety

        #region Designer

        protected override void Dispose( bool disposing ) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// mLoginLabel, mLoadingImage and mLoginBrowser fill the same area, and the one added first
        /// is on top. Hiding the label and image is therefore what reveals the browser.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( Mount ) );
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label3 = new Label();
            this.btnLogin = new Button();
            this.lblHost = new Label();
            this.panel1 = new Panel();
            this.txtLoginUrl = new TextBox();
            this.cbAlternateLogin = new CheckBox();
            this.panel2 = new Panel();
            this.label1 = new Label();
            this.txtHost = new TextBox();
            this.lblDisconnect = new Label();
            this.mLoginBrowser = new WebBrowser();
            this.mLoginLabel = new Label();
            this.button1 = new Button();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.mLoadingImage = new PictureBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mLoadingImage)).BeginInit();
            this.SuspendLayout();
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
            this.tableLayoutPanel1.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 82F ) );
            this.tableLayoutPanel1.Controls.Add( this.label3, 0, 0 );
            this.tableLayoutPanel1.Controls.Add( this.btnLogin, 1, 1 );
            this.tableLayoutPanel1.Controls.Add( this.lblHost, 0, 3 );
            this.tableLayoutPanel1.Controls.Add( this.panel1, 0, 2 );
            this.tableLayoutPanel1.Controls.Add( this.panel2, 0, 1 );
            this.tableLayoutPanel1.Dock = DockStyle.Top;
            this.tableLayoutPanel1.Location = new Point( 0, 0 );
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add( new RowStyle( SizeType.Absolute, 20F ) );
            this.tableLayoutPanel1.RowStyles.Add( new RowStyle( SizeType.Absolute, 30F ) );
            this.tableLayoutPanel1.RowStyles.Add( new RowStyle( SizeType.Absolute, 30F ) );
            this.tableLayoutPanel1.RowStyles.Add( new RowStyle( SizeType.Absolute, 70F ) );
            this.tableLayoutPanel1.Size = new Size( 685, 123 );
            this.tableLayoutPanel1.TabIndex = 8;
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Font = new Font( "Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)) );
            this.label3.Location = new Point( 3, 0 );
            this.label3.Name = "label3";
            this.label3.Size = new Size( 144, 20 );
            this.label3.TabIndex = 3;
            this.label3.Text = "Connection Root";
            //
            // btnLogin
            //
            this.btnLogin.Dock = DockStyle.Top;
            this.btnLogin.Location = new Point( 606, 23 );
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new Size( 76, 19 );
            this.btnLogin.TabIndex = 4;
            this.btnLogin.Text = "&Go";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new EventHandler( this.btnLogin_Click );
            //
            // lblHost
            //
            this.lblHost.AutoSize = true;
            this.lblHost.Dock = DockStyle.Fill;
            this.lblHost.Location = new Point( 3, 80 );
            this.lblHost.Name = "lblHost";
            this.lblHost.Size = new Size( 597, 70 );
            this.lblHost.TabIndex = 5;
            //
            // panel1
            //
            this.panel1.Controls.Add( this.txtLoginUrl );
            this.panel1.Controls.Add( this.cbAlternateLogin );
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point( 3, 53 );
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size( 597, 24 );
            this.panel1.TabIndex = 6;
            //
            // txtLoginUrl
            //
            this.txtLoginUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtLoginUrl.Enabled = false;
            this.txtLoginUrl.Location = new Point( 128, 1 );
            this.txtLoginUrl.Name = "txtLoginUrl";
            this.txtLoginUrl.Size = new Size( 469, 20 );
            this.txtLoginUrl.TabIndex = 1;
            this.txtLoginUrl.TextChanged += new EventHandler( this.txtLoginUrl_TextChanged );
            //
            // cbAlternateLogin
            //
            this.cbAlternateLogin.AutoSize = true;
            this.cbAlternateLogin.Location = new Point( 4, 3 );
            this.cbAlternateLogin.Name = "cbAlternateLogin";
            this.cbAlternateLogin.Size = new Size( 125, 17 );
            this.cbAlternateLogin.TabIndex = 0;
            this.cbAlternateLogin.Text = "Alternate Login URL:";
            this.cbAlternateLogin.UseVisualStyleBackColor = true;
            this.cbAlternateLogin.CheckedChanged += new EventHandler( this.cbAlternateLogin_CheckedChanged );
            //
            // panel2
            //
            this.panel2.Controls.Add( this.label1 );
            this.panel2.Controls.Add( this.txtHost );
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point( 3, 23 );
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size( 597, 24 );
            this.panel2.TabIndex = 7;
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point( 32, 3 );
            this.label1.Name = "label1";
            this.label1.Size = new Size( 92, 13 );
            this.label1.TabIndex = 2;
            this.label1.Text = "AEM Server URL:";
            //
            // txtHost
            //
            this.txtHost.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtHost.Location = new Point( 128, 0 );
            this.txtHost.Name = "txtHost";
            this.txtHost.Size = new Size( 469, 20 );
            this.txtHost.TabIndex = 1;
            this.txtHost.TextChanged += new EventHandler( this.txtHost_TextChanged );
            //
            // lblDisconnect
            //
            this.lblDisconnect.Dock = DockStyle.Top;
            this.lblDisconnect.Location = new Point( 3, 0 );
            this.lblDisconnect.Name = "lblDisconnect";
            this.lblDisconnect.Padding = new Padding( 0, 5, 0, 0 );
            this.lblDisconnect.Size = new Size( 579, 25 );
            this.lblDisconnect.TabIndex = 4;
            this.lblDisconnect.Text = "Note: Disconnect from Experience Manager to enable editing";
            this.lblDisconnect.Visible = false;
            //
            // mLoginBrowser
            //
            this.mLoginBrowser.AllowWebBrowserDrop = false;
            this.mLoginBrowser.Dock = DockStyle.Fill;
            this.mLoginBrowser.Location = new Point( 0, 123 );
            this.mLoginBrowser.MinimumSize = new Size( 20, 20 );
            this.mLoginBrowser.Name = "mLoginBrowser";
            this.mLoginBrowser.ScriptErrorsSuppressed = true;
            this.mLoginBrowser.Size = new Size( 685, 532 );
            this.mLoginBrowser.TabIndex = 0;
            this.mLoginBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler( this.mLoginBrowser_DocumentCompleted );
            this.mLoginBrowser.Navigated += new WebBrowserNavigatedEventHandler( this.mLoginBrowser_Navigated );
            this.mLoginBrowser.Navigating += new WebBrowserNavigatingEventHandler( this.mLoginBrowser_Navigating );
            //
            // mLoginLabel
            //
            this.mLoginLabel.Dock = DockStyle.Fill;
            this.mLoginLabel.Font = new Font( "Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)) );
            this.mLoginLabel.Location = new Point( 0, 123 );
            this.mLoginLabel.Name = "mLoginLabel";
            this.mLoginLabel.Size = new Size( 685, 532 );
            this.mLoginLabel.TabIndex = 9;
            this.mLoginLabel.Text = "Specify a connection root and use the Go button to login to an Adobe Experience Manager instance";
            this.mLoginLabel.TextAlign = ContentAlignment.MiddleCenter;
            //
            // button1
            //
            this.button1.Dock = DockStyle.Top;
            this.button1.Location = new Point( 588, 3 );
            this.button1.Name = "button1";
            this.button1.Size = new Size( 94, 23 );
            this.button1.TabIndex = 10;
            this.button1.Text = "&Close";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler( this.button1_Click );
            //
            // tableLayoutPanel2
            //
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 85.52632F ) );
            this.tableLayoutPanel2.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 14.47368F ) );
            this.tableLayoutPanel2.Controls.Add( this.button1, 1, 0 );
            this.tableLayoutPanel2.Controls.Add( this.lblDisconnect, 0, 0 );
            this.tableLayoutPanel2.Dock = DockStyle.Bottom;
            this.tableLayoutPanel2.Location = new Point( 0, 655 );
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add( new RowStyle( SizeType.Absolute, 50F ) );
            this.tableLayoutPanel2.Size = new Size( 685, 37 );
            this.tableLayoutPanel2.TabIndex = 11;
            //
            // mLoadingImage
            //
            this.mLoadingImage.BackColor = Color.White;
            this.mLoadingImage.Dock = DockStyle.Fill;
            this.mLoadingImage.Image = Resources.loading;
            this.mLoadingImage.Location = new Point( 0, 123 );
            this.mLoadingImage.Name = "mLoadingImage";
            this.mLoadingImage.Size = new Size( 685, 532 );
            this.mLoadingImage.SizeMode = PictureBoxSizeMode.CenterImage;
            this.mLoadingImage.TabIndex = 12;
            this.mLoadingImage.TabStop = false;
            //
            // Mount
            //
            this.AutoScaleDimensions = new SizeF( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size( 685, 692 );
            this.Controls.Add( this.mLoginLabel );
            this.Controls.Add( this.mLoadingImage );
            this.Controls.Add( this.mLoginBrowser );
            this.Controls.Add( this.tableLayoutPanel1 );
            this.Controls.Add( this.tableLayoutPanel2 );
            this.Icon = ((Icon)(resources.GetObject( "$this.Icon" )));
            this.Margin = new Padding( 2 );
            this.Name = "Mount";
            this.Text = "Connect to Adobe Experience Manager";
            this.Activated += new EventHandler( this.Mount_Activated );
            this.tableLayoutPanel1.ResumeLayout( false );
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout( false );
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout( false );
            this.panel2.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout( false );
            ((System.ComponentModel.ISupportInitialize)(this.mLoadingImage)).EndInit();
            this.ResumeLayout( false );
        }

        #endregion Designer
    }
}
