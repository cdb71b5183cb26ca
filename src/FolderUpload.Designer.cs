namespace AemCompanion
{
    partial class FolderUpload
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FolderBrowserDialog dlgFolderBrowser;
        private System.Windows.Forms.FolderBrowserDialog dlgTargetBrowser;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderUpload));
            this.dlgFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.dlgTargetBrowser = new System.Windows.Forms.FolderBrowserDialog();
            this.mBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // dlgFolderBrowser
            // 
            this.dlgFolderBrowser.Description = "Select the folder whose assets should be uploaded. This should be an existing folder outside of the app\'s mounted drive.";
            this.dlgFolderBrowser.ShowNewFolderButton = false;
            // 
            // dlgTargetBrowser
            // 
            this.dlgTargetBrowser.Description = "Select the target directory where the assets in the selected folder should be uploaded. This should be an existing directory in the app\'s mounted drive.";
            // 
            // mBrowser
            // 
            this.mBrowser.AllowWebBrowserDrop = false;
            this.mBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mBrowser.IsWebBrowserContextMenuEnabled = false;
            this.mBrowser.Location = new System.Drawing.Point(0, 0);
            this.mBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.mBrowser.Name = "mBrowser";
            this.mBrowser.Size = new System.Drawing.Size(586, 332);
            this.mBrowser.TabIndex = 0;
            this.mBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // FolderUpload
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(586, 332);
            this.Controls.Add(this.mBrowser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FolderUpload";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Folder Upload";
            this.Shown += new System.EventHandler(this.FolderUpload_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.WebBrowser mBrowser;
        private AemCompanionCommon.Proxy mProxy;
    }
}
