/*
 * Builds a fixed-size, screen-centred window with three text labels and a progress bar. The caller
 * sets the texts and the bar's maximum and step through the properties, then calls performStep
 * once for each unit of work it finishes.
 */
using System.Windows.Forms;

namespace MelriLix
{
    /// <summary>
    /// Modeless progress window: a title, the current action and element id, and a bar that
    /// performStep advances by progressStep up to ProgressMaximum.
    /// </summary>
    public class ExportMSProgressForm : Form
    {
        private Label titleLabel = new Label();
        private Label actionLabel = new Label();
        private Label idLabel = new Label();
        private ProgressBar progressBar = new ProgressBar();

        public ExportMSProgressForm()
        {
            ClientSize = new System.Drawing.Size(400, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            titleLabel.SetBounds(12, 9, 376, 20);
            actionLabel.SetBounds(12, 32, 300, 20);
            idLabel.SetBounds(312, 32, 76, 20);
            progressBar.SetBounds(12, 60, 376, 23);
            // The minimum is held at 0, so with ProgressMaximum 10 and progressStep 1 the bar
            // fills after ten calls to performStep.
            progressBar.Minimum = 0;
            Controls.AddRange(new Control[] { titleLabel, actionLabel, idLabel, progressBar });
        }

        public string ProgressBarLabelTitle { get { return titleLabel.Text; } set { titleLabel.Text = value; } }
        public string ProgressBarLabelAction { get { return actionLabel.Text; } set { actionLabel.Text = value; } }
        public string ProgressBarLabelID { get { return idLabel.Text; } set { idLabel.Text = value; } }
        public int ProgressMaximum { get { return progressBar.Maximum; } set { progressBar.Maximum = value; } }
        public int progressStep { get { return progressBar.Step; } set { progressBar.Step = value; } }

        public void performStep()
        {
            // Adds Step to the bar's value, which stops at Maximum; with Maximum 10 and Step 4 it
            // reads 4, 8, then 10.
            progressBar.PerformStep();
        }
    }
}
