using System;
using System.Windows.Forms;

namespace AemCompanion
{
    /// <summary>
    /// Asks the user for one path or address. The hidden items of the tray menu use it.
    /// </summary>
    public partial class Checkout : Form
    {
        public Checkout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text the user entered.
        /// </summary>
        public string CheckoutPath
        {
            get
            {
                return txtPath.Text;
            }
        }

        /// <summary>
        /// Sets the text shown above the field and whether the field takes several lines.
        /// </summary>
        public void setFieldDescription(string text, bool multiLine)
        {
            lblDescription.Text = text;
            txtPath.Multiline = multiLine;
        }
    }
}
