namespace AemCompanion
{
    partial class Browser
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser mBrowser;
        private System.Windows.Forms.FolderBrowserDialog dlgFolderBrowser;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Browser));
            this.mBrowser = new System.Windows.Forms.WebBrowser();
            this.dlgFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.SuspendLayout();
            // 
            // mBrowser
            // 
            this.mBrowser.AllowWebBrowserDrop = false;
            this.mBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mBrowser.IsWebBrowserContextMenuEnabled = false;
            this.mBrowser.Location = new System.Drawing.Point(0, 0);
            this.mBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.mBrowser.Name = "mBrowser";
            this.mBrowser.Size = new System.Drawing.Size(1452, 774);
            this.mBrowser.TabIndex = 0;
            // 
            // dlgFolderBrowser
            // 
            this.dlgFolderBrowser.Description = "Select the local folder whose files should be uploaded.";
            this.dlgFolderBrowser.ShowNewFolderButton = false;
            // 
            // Browser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1452, 774);
            this.Controls.Add(this.mBrowser);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Browser";
            this.Text = "Application Logs";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
