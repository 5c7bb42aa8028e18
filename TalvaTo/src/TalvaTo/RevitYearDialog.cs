/*
 * Shows a fixed dialog with a drop-down of the years 2020, 2021 and 2022, with the first one
 * preselected. Pressing OK copies the selected text into the public year field and closes with OK.
 * Cancel closes without setting year.
 */
namespace TalvaTo
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks the Revit year from which a new default section applies, one of the years the add-in supports;
    /// OK hands it back in year.
    /// </summary>
    public class RevitYearDialog : Form
    {
        public string year;

        private ComboBox comboBox1;

        public RevitYearDialog()
        {
            Label label1 = new Label { Text = "Revit year:", Location = new Point(12, 15), AutoSize = true };
            // DropDownList allows only the listed entries, so year ends up as one of the three
            // strings.
            comboBox1 = new ComboBox { Name = "comboBox1", Location = new Point(90, 12), Size = new Size(120, 21), DropDownStyle = ComboBoxStyle.DropDownList };
            comboBox1.Items.AddRange(new object[] { "2020", "2021", "2022" });
            comboBox1.SelectedIndex = 0;
            Button ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(54, 45) };
            Button cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(135, 45) };
            // year is written only here, so it holds a value only after OK.
            ok.Click += (sender, e) => year = comboBox1.Text;
            Controls.AddRange(new Control[] { label1, comboBox1, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(225, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = "Revit Year";
        }
    }
}
