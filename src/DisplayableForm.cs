using AemCompanionCommon;
using log4net;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace AemCompanion
{
    /// <summary>
    /// Base for windows that hide to the tray instead of closing when the user closes them, and
    /// that can be brought back to the front on demand.
    /// </summary>
    public class DisplayableForm : Form
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);  // Needs to be declared in each file for logging to work out the class name

        public DisplayableForm()
        {
            FormClosing += new FormClosingEventHandler(DisplayableForm_FormClosing);
        }

        private void DisplayableForm_Shown(Object sender, EventArgs e)
        {
            WindowState = FormWindowState.Minimized;
            TopMost = false;
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Works whether the window is hidden, minimized or behind others; callers use this rather
        /// than Show so a hidden window reappears.
        /// </summary>
        public void ForceShow()
        {
            // This is a hack to get the window to show even if it is currently minimized or hidden
            WindowState = FormWindowState.Minimized;

            if (!Visible)
            {
                Show();
            }

            WindowState = FormWindowState.Normal;

            // These seem to be extra hacks to get the window to the front    
            Activate();
            // Toggling TopMost on and off raises the window above others without leaving it pinned
            // on top.
            TopMost = true;
            TopMost = false;
            Focus(); // Final hack bring window to the front
        }

        private void DisplayableForm_FormClosing(Object sender, FormClosingEventArgs e)
        {
            // Only user closes are cancelled; closes from code or Windows shutdown still go
            // through, so the application can exit.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true; // Abort close
                this.Hide(); // Minimize to system
            }
        }
    }
}
