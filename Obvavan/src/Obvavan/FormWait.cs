/*
 * Shows a fixed-size dialog centred on the screen, with no control box and a single label that
 * fills it; ChangeLabel replaces the text and calls Refresh so the new text is painted at once,
 * even while the UI thread is busy with the job.
 */
namespace Obvavan
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A small centred window without a control box, shown while a long job runs.
    /// </summary>
    internal class FormWait : Form
    {
        private Label lbMessage;

        public FormWait()
        {
            this.lbMessage = new Label();
            this.lbMessage.Dock = DockStyle.Fill;
            this.lbMessage.TextAlign = ContentAlignment.MiddleCenter;
            this.lbMessage.Text = "Подождите...";
            this.ClientSize = new Size(420, 90);
            this.Controls.Add(this.lbMessage);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Инфо 2014";
        }

        public void ChangeLabel(string text)
        {
            this.lbMessage.Text = text;
            this.Refresh();
        }
    }
}
