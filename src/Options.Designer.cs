namespace AemCompanion
{
    partial class Options
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Options));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabCtrlOptions = new System.Windows.Forms.TabControl();
            this.settingsTab = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblDisabled = new System.Windows.Forms.Label();
            this.chkSyncLibraries = new System.Windows.Forms.CheckBox();
            this.cmbDrive = new System.Windows.Forms.ComboBox();
            this.chkLaunchOnStartup = new System.Windows.Forms.CheckBox();
            this.chkMountOnStart = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkNotifications = new System.Windows.Forms.CheckBox();
            this.chkSyncCc = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtLogoutPath = new System.Windows.Forms.TextBox();
            this.tabCtrlOptions.SuspendLayout();
            this.settingsTab.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tabCtrlOptions
            // 
            resources.ApplyResources(this.tabCtrlOptions, "tabCtrlOptions");
            this.tabCtrlOptions.Controls.Add(this.settingsTab);
            this.tabCtrlOptions.Name = "tabCtrlOptions";
            this.tabCtrlOptions.SelectedIndex = 0;
            // 
            // settingsTab
            // 
            this.settingsTab.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.settingsTab, "settingsTab");
            this.settingsTab.Name = "settingsTab";
            this.settingsTab.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.lblDisabled, 0, 9);
            this.tableLayoutPanel2.Controls.Add(this.chkSyncLibraries, 0, 8);
            this.tableLayoutPanel2.Controls.Add(this.cmbDrive, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.chkLaunchOnStartup, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.chkMountOnStart, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.chkNotifications, 0, 6);
            this.tableLayoutPanel2.Controls.Add(this.chkSyncCc, 0, 7);
            this.tableLayoutPanel2.Controls.Add(this.label1, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.txtLogoutPath, 0, 5);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lblDisabled
            // 
            resources.ApplyResources(this.lblDisabled, "lblDisabled");
            this.lblDisabled.Name = "lblDisabled";
            // 
            // chkSyncLibraries
            // 
            resources.ApplyResources(this.chkSyncLibraries, "chkSyncLibraries");
            this.chkSyncLibraries.Name = "chkSyncLibraries";
            this.chkSyncLibraries.UseVisualStyleBackColor = true;
            // 
            // cmbDrive
            // 
            resources.ApplyResources(this.cmbDrive, "cmbDrive");
            this.cmbDrive.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDrive.FormattingEnabled = true;
            this.cmbDrive.Name = "cmbDrive";
            // 
            // chkLaunchOnStartup
            // 
            resources.ApplyResources(this.chkLaunchOnStartup, "chkLaunchOnStartup");
            this.chkLaunchOnStartup.Name = "chkLaunchOnStartup";
            this.chkLaunchOnStartup.UseVisualStyleBackColor = true;
            // 
            // chkMountOnStart
            // 
            resources.ApplyResources(this.chkMountOnStart, "chkMountOnStart");
            this.chkMountOnStart.Name = "chkMountOnStart";
            this.chkMountOnStart.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // chkNotifications
            // 
            resources.ApplyResources(this.chkNotifications, "chkNotifications");
            this.chkNotifications.Name = "chkNotifications";
            this.chkNotifications.UseVisualStyleBackColor = true;
            // 
            // chkSyncCc
            // 
            resources.ApplyResources(this.chkSyncCc, "chkSyncCc");
            this.chkSyncCc.Name = "chkSyncCc";
            this.chkSyncCc.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtLogoutPath
            // 
            resources.ApplyResources(this.txtLogoutPath, "txtLogoutPath");
            this.txtLogoutPath.Name = "txtLogoutPath";
            // 
            // Options
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tabCtrlOptions);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Options_FormClosing);
            this.Load += new System.EventHandler(this.Options_Load);
            this.tabCtrlOptions.ResumeLayout(false);
            this.settingsTab.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TabControl tabCtrlOptions;
        private System.Windows.Forms.TabPage settingsTab;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.CheckBox chkMountOnStart;
        private System.Windows.Forms.CheckBox chkLaunchOnStartup;
        private System.Windows.Forms.CheckBox chkNotifications;
        private System.Windows.Forms.ComboBox cmbDrive;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblDisabled;
        private System.Windows.Forms.CheckBox chkSyncLibraries;
        private System.Windows.Forms.CheckBox chkSyncCc;
        private System.Windows.Forms.TextBox txtLogoutPath;
        private System.Windows.Forms.Label label1;
    }
}
