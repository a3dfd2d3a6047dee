/*
 * Builds a fixed-size, centred dialog that shows the assembly's name and version, with an OK
 * button that answers Enter and sets DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EVDEFEN.GDR.UI
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    class AboutBox : Form
    {
        public AboutBox()
        {
            var name = GetType().Assembly.GetName();
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Text = "About " + name.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = name.Name + " " + name.Version, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            // The Fill label is added before the bottom-docked button, so the button takes its
            // strip first and the label fills only the space left.
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
