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
            lblVersion.Text = String.Format("Version {0}", GetVersion());
        }

        /// <summary>
        /// The file version of the program, or the assembly version when the file has none.
        /// </summary>
        private static string GetVersion()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            try
            {
                string fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
                if (!String.IsNullOrEmpty(fileVersion))
                {
                    return fileVersion;
                }
            }
            catch (Exception)
            {
                // Fall back to the assembly version below.
            }
            return assembly.GetName().Version.ToString();
        }
    }
}
