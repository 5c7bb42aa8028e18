namespace TalvaTo
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Main window of the section mapping tool; it opens the default sections window.
    /// </summary>
    public class MS_RSM_Form : Form
    {
        private string metricLibraryPath;

        public MS_RSM_Form() : this("")
        {
        }

        /// <param name="metricLibraryPath">Metric family library of the Revit install.</param>
        public MS_RSM_Form(string metricLibraryPath)
        {
            this.metricLibraryPath = metricLibraryPath;
            Button defaultSections = new Button { Name = "buttonDefaultSections", Text = "Default Sections...", Location = new Point(12, 12), Size = new Size(200, 30) };
            defaultSections.Click += (sender, e) => new DefaultSections().ShowDialog(this);
            Label library = new Label { Text = "Metric library: " + metricLibraryPath, Location = new Point(12, 52), AutoSize = true };
            Controls.AddRange(new Control[] { defaultSections, library });
            ClientSize = new Size(420, 80);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Section Mapping";
        }
    }
}
