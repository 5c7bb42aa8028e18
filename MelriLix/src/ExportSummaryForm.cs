/*
 * Builds a resizable window with a read-only, scrolling, multi-line text box that fills it and an
 * OK button. updateSummaryInfo puts the given lines in the box.
 */
using System.Windows.Forms;

namespace MelriLix
{
    /// <summary>
    /// Shows the summary lines of an export or a link update, one line each, with an OK button.
    /// </summary>
    public class ExportSummaryForm : Form
    {
        private TextBox summaryText = new TextBox();
        private Button okButton = new Button();

        public ExportSummaryForm()
        {
            Text = "Export Summary";
            ClientSize = new System.Drawing.Size(480, 300);
            StartPosition = FormStartPosition.CenterScreen;
            summaryText.Multiline = true;
            summaryText.ReadOnly = true;
            summaryText.ScrollBars = ScrollBars.Both;
            summaryText.SetBounds(12, 12, 456, 240);
            summaryText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            okButton.Text = "OK";
            // Clicking OK ends a ShowDialog call with DialogResult.OK; AcceptButton also lets
            // Enter press it.
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(393, 264, 75, 25);
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.Add(summaryText);
            Controls.Add(okButton);
            AcceptButton = okButton;
        }

        public void updateSummaryInfo(string[] info)
        {
            // Each array entry becomes one line, and the array replaces whatever the box showed
            // before.
            summaryText.Lines = info;
        }
    }
}
