/*
 * Builds a fixed-size dialog with one labelled text box per connection setting, each filled from
 * the user settings. On Save, each box is written back to the setting of the same name and the
 * settings are saved; Cancel closes without writing anything.
 */
namespace TalvaTo
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Database connection settings: edits the connection string of each section database and
    /// saves them with the settings.
    /// </summary>
    public class DefaultConnection : Form
    {
        /// <summary>
        /// These names serve both as label texts and as settings keys, so each must name a setting
        /// whose value casts to string.
        /// </summary>
        private static readonly string[] settingNames = { "DefaultSectionsConnection", "RenleDorMappingConnection", "UserMappingConnection", "UserDirectMappingConnection" };

        private TextBox[] textBoxes = new TextBox[settingNames.Length];

        public DefaultConnection()
        {
            for (int i = 0; i < settingNames.Length; i++)
            {
                Controls.Add(new Label { Text = settingNames[i], Location = new Point(12, 15 + i * 30), AutoSize = true });
                textBoxes[i] = new TextBox { Name = settingNames[i], Text = (string)Properties.Settings.Default[settingNames[i]], Location = new Point(200, 12 + i * 30), Size = new Size(560, 20) };
                Controls.Add(textBoxes[i]);
            }
            Button save = new Button { Name = "buttonSave", Text = "Save", DialogResult = DialogResult.OK, Location = new Point(604, 132) };
            Button cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(685, 132) };
            // Only Save writes settings; its DialogResult also closes the dialog with OK.
            save.Click += save_Click;
            Controls.AddRange(new Control[] { save, cancel });
            AcceptButton = save;
            CancelButton = cancel;
            ClientSize = new Size(772, 165);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Database Connection Settings";
        }

        private void save_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < settingNames.Length; i++)
            {
                Properties.Settings.Default[settingNames[i]] = textBoxes[i].Text;
            }
            Properties.Settings.Default.Save();
        }
    }
}
