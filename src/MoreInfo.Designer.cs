namespace AemCompanion
{
    partial class MoreInfo
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser mBrowser;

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
            this.mBrowser = new System.Windows.Forms.WebBrowser();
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
            this.mBrowser.Size = new System.Drawing.Size(600, 600);
            this.mBrowser.TabIndex = 0;
            // 
            // MoreInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 600);
            this.Controls.Add(this.mBrowser);
            this.Icon = global::AemCompanion.Properties.Resources.AemIcon;
            this.Name = "MoreInfo";
            this.Text = "Asset Information";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
