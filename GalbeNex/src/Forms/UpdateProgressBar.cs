using System.Drawing;
using System.Windows.Forms;

namespace GalbeNex
{
    /// <summary>
    /// The busy indicator UIHelper shows (modeless) while it talks to the meeting service.
    /// </summary>
    internal class UpdateProgressBar : Form
    {
        public UpdateProgressBar()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(220, 24);
            Controls.Add(new ProgressBar { Dock = DockStyle.Fill, Style = ProgressBarStyle.Marquee });
        }
    }
}
