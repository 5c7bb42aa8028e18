/*
 * Collects three paths (an .rmi base model, an .msr file and a log file) plus the import option
 * check boxes for a caller that shows the dialog modally and reads the public properties and check
 * boxes afterwards. The constructor switches between update mode and new-model mode and pre-fills
 * the paths from RevitToMS state. The browse handlers keep the paths in step by deriving sibling
 * names with ReplaceExtension. OK closes the dialog only after the required files exist; otherwise
 * the dialog stays open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MelriLix
{
	/// <summary>
	/// Dialog used to start an import of a revised RenleDor model into Revit.
	/// </summary>
	public partial class StartImportMSForm : Form
	{
		/// <summary>
		/// Fixed at construction; in new-model mode there is no base .rmi file to compare against.
		/// </summary>
		private bool m_NewRevitModel;

		public string RevitModelFile
		{
			// Returns an empty string in new-model mode even if the hidden text box holds a path,
			// so callers can treat empty as "no base model".
			get
			{
				if (m_NewRevitModel)
				{
					return "";
				}
				return txtRevitModel.Text;
			}
		}

		public string RenleDorModelFile
		{
			get { return txtRenleDorModel.Text; }
		}

		public string LogFile
		{
			get { return txtLogFile.Text; }
		}

		public StartImportMSForm(bool NewRevitModel)
		{
			InitializeComponent();
			m_NewRevitModel = NewRevitModel;
			// New-model mode hides the Revit model row and shrinks the group box to fill the gap;
			// only the import-levels option stays enabled.
			if (m_NewRevitModel)
			{
				this.Text = "Import New Revit Model From RenleDor";
				txtRevitModel.Visible = false;
				groupBox1.Height = 100;
			}
			chkPropDeletion.Enabled = !m_NewRevitModel;
			chkUpdateGeom.Enabled = !m_NewRevitModel;
			chkUpdateSect.Enabled = !m_NewRevitModel;
			chkCreateNew.Enabled = !m_NewRevitModel;
			label1.Visible = !m_NewRevitModel;
			txtRevitModel.Visible = !m_NewRevitModel;
			butRevitBrowser.Visible = !m_NewRevitModel;
			txtLogFile.Text = RevitToMS.Logfilepath;
			// All three boxes derive from the directory and base name of MSFile, e.g. C:\p\job.x
			// gives C:\p\job.rmi, C:\p\job.msr and C:\p\job.log, overriding the default log path.
			if (RevitToMS.MSFile != "")
			{
				string baseName = Path.GetDirectoryName(RevitToMS.MSFile) + "\\" + Path.GetFileNameWithoutExtension(RevitToMS.MSFile);
				txtRevitModel.Text = baseName + ".rmi";
				txtRenleDorModel.Text = baseName + ".msr";
				txtLogFile.Text = baseName + ".log";
			}
			// Puts the caret after the last character of each prefilled path.
			txtRenleDorModel.SelectionStart = txtRenleDorModel.Text.Length;
			txtRevitModel.SelectionStart = txtRevitModel.Text.Length;
			txtLogFile.SelectionStart = txtLogFile.Text.Length;
		}

		/// <summary>
		/// Returns the path with its file extension replaced by the given one.
		/// </summary>
		private static string ReplaceExtension(string path, string extension)
		{
			int dot = path.LastIndexOf('.');
			int separator = path.LastIndexOfAny(new char[] { '\\', '/' });
			// Only a dot after the last path separator counts as an extension: C:\m.rmi becomes
			// C:\m.msr, but C:\dir.v2\model becomes C:\dir.v2\model.msr.
			if (dot > separator)
			{
				path = path.Substring(0, dot);
			}
			return path + extension;
		}

		private void butRevitBrowser_Click(object sender, EventArgs e)
		{
			openFileDialog1.Filter = "RMI files(*.rmi)|*.rmi|All files(*.*)|*.*";
			openFileDialog1.DefaultExt = "rmi";
			// Turning off the existence check lets the user type a name that does not exist yet.
			openFileDialog1.CheckFileExists = false;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				txtRevitModel.Text = openFileDialog1.FileName;
				txtRevitModel.SelectionStart = txtRevitModel.Text.Length;

				// Choosing the .rmi file overwrites both the .msr and log paths with siblings of
				// the same base name.
				txtRenleDorModel.Text = ReplaceExtension(txtRevitModel.Text, ".msr");
				txtRenleDorModel.SelectionStart = txtRenleDorModel.Text.Length;

				txtLogFile.Text = ReplaceExtension(txtRevitModel.Text, ".log");
				txtLogFile.SelectionStart = txtLogFile.Text.Length;
			}
		}

		private void butRenleDorBrowse_Click(object sender, EventArgs e)
		{
			openFileDialog1.Filter = "MSR files(*.msr)|*.msr|All files(*.*)|*.*";
			openFileDialog1.DefaultExt = "msr";
			openFileDialog1.CheckFileExists = false;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				txtRenleDorModel.Text = openFileDialog1.FileName;
				txtRenleDorModel.SelectionStart = txtRenleDorModel.Text.Length;

				// The .rmi path is filled in only when empty, so an existing base-model choice is
				// kept, while the log path is always replaced.
				if (txtRevitModel.Text.Trim() == "")
				{
					txtRevitModel.Text = ReplaceExtension(txtRenleDorModel.Text, ".rmi");
					txtRevitModel.SelectionStart = txtRevitModel.Text.Length;
				}

				txtLogFile.Text = ReplaceExtension(txtRenleDorModel.Text, ".log");
				txtLogFile.SelectionStart = txtLogFile.Text.Length;
			}
		}

		private void butLogFile_Click(object sender, EventArgs e)
		{
			openFileDialog1.Filter = "Log files(*.log)|*.log|All files(*.*)|*.*";
			openFileDialog1.DefaultExt = "log";
			openFileDialog1.CheckFileExists = false;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				txtLogFile.Text = openFileDialog1.FileName;
				txtLogFile.SelectionStart = txtLogFile.Text.Length;
			}
		}

		private void butOk_Click(object sender, EventArgs e)
		{
			// The .msr file must always exist; in update mode the .rmi base file must exist as
			// well, while new-model mode skips that check.
			if (!File.Exists(txtRenleDorModel.Text))
			{
				MessageBox.Show("The selected RenleDor .MSR Export file does not exist.", "File not found", MessageBoxButtons.OK);
				return;
			}
			if (File.Exists(txtRenleDorModel.Text) && !File.Exists(txtRevitModel.Text) && !m_NewRevitModel)
			{
				MessageBox.Show("The selected RenleDor .MSR file does not have an .RMI base file to compare with.\nThe .RMI file is automatically generated when a Revit to RenleDor export file .RMS\nis imported to RenleDor.", "File not found", MessageBoxButtons.OK);
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void butCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void butHelp_Click(object sender, EventArgs e)
		{
			try
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				string location = assembly.Location;
				// Keeps the assembly folder including its trailing backslash, then opens the CHM
				// help file from there with hh.exe.
				string folder = location.Substring(0, location.LastIndexOf('\\') + 1);
				string helpFile = folder + MelriLixText.CHMFileName;
				Process.Start("hh.exe", helpFile);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(MelriLixText.OpenHelpFileError);
				MessageBox.Show(ex.Message, MelriLixText.OpenHelpFileError, MessageBoxButtons.OK);
			}
		}
	}
}
