/*
 * Sets the dialog's version label from the running assembly's file version, after
 * InitializeComponent has created that label; before it, lblVersion is still null.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace AemCompanion
{
    /// <summary>
    /// Shows the application name and version.
    /// </summary>
    public partial class About : Form
    {
        public About()
        {
            InitializeComponent();
            lblVersion.Text = String.Format("Version {0}", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
        }
    }
}
