using System;
using System.Windows.Forms;

namespace AemCompanion
{
    /// <summary>
    /// Asks the user for one path or address. The tray menu's test commands use it.
    /// </summary>
    public partial class Checkout : Form
    {
        /// <summary>
        /// How much taller the text field gets when it is multi-line.
        /// </summary>
        private const int kMultiLineExtraHeight = 60;

        public Checkout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text the user entered, without leading or trailing white space.
        /// </summary>
        public string CheckoutPath
        {
            get
            {
                return txtPath.Text.Trim();
            }
        }

        /// <summary>
        /// Sets the text shown above the field and whether the field takes several lines.
        /// </summary>
        /// <remarks>
        /// Enter still presses OK in a multi-line field; the field wraps long text instead.
        /// </remarks>
        public void setFieldDescription(string text, bool multiLine)
        {
            lblDescription.Text = text;

            if (txtPath.Multiline != multiLine)
            {
                int change = multiLine ? kMultiLineExtraHeight : -kMultiLineExtraHeight;
                txtPath.Multiline = multiLine;
                txtPath.ScrollBars = multiLine ? ScrollBars.Vertical : ScrollBars.None;
                txtPath.Height += change;
                // The buttons are anchored to the bottom, so they move down with the form.
                ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height + change);
            }
        }
    }
}
