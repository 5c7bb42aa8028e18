/*
 * Collects the settings for writing a model out to an .rms file with a companion .log: the two
 * paths, force and length units, a section database and a selected-elements flag. The caller is
 * expected to fill defaults with setDefaultUnits, setDefaultSectionDB and setInitialPath, show the
 * form as a dialog, and read the get methods once it closes with OK. The two path boxes feed each
 * other. A browse or a typed edit in one box fills the other with the same stem and its own
 * extension, but only while the other box is blank.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Threading;

namespace MelriLix
{
    public partial class StartExportMSForm : Form
    {
        public StartExportMSForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks the .rms path. If the log box is still blank, it also derives the log path from
        /// it.
        /// </summary>
        private void MSFileBrowseBtn_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog fileDialog = new SaveFileDialog();
                fileDialog.Filter = "RMS files(*.rms)|*.rms|All files(*.*)|*.*";
                fileDialog.DefaultExt = "rms";
                fileDialog.CheckFileExists = false;
                // Seeds the dialog with the whole current text, which may be a file path rather
                // than a folder.
                fileDialog.InitialDirectory = MSFileText.Text;
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    MSFileText.Text = fileDialog.FileName;
                    MSFileText.SelectionStart = MSFileText.Text.Length;
                    // A log path the user already set is kept. Only a blank or whitespace box gets
                    // the derived name.
                    if (logFileText.Text.Trim() == "")
                    {
                        String tmpString = MSFileText.Text;
                        // The last dot marks the cut, so "C:\a.b\model.rms" becomes
                        // "C:\a.b\model.log".
                        int indexOfExt = tmpString.LastIndexOf('.');
                        StringBuilder newStr = new StringBuilder(tmpString);
                        if (indexOfExt >= 0)
                        {
                            newStr.Remove(indexOfExt, newStr.Length - indexOfExt);
                        }
                        logFileText.Text = newStr.Append(".log").ToString();
                        logFileText.SelectionStart = logFileText.Text.Length;
                    }
                }
            }
            catch (Exception exception)
            {
                // On any failure the message is shown and the form closes, rather than staying
                // open as the help button does.
                MessageBox.Show(exception.Message);
                Close();
            }
        }

        public String getMSFileName()
        {
            return MSFileText.Text;
        }

        public String getLogFileName()
        {
            return logFileText.Text;
        }

        /// <summary>
        /// Maps the force combo's index to a unit string. The cast relies on the combo's item order
        /// matching the ForceUnitItems values.
        /// </summary>
        public String getForceUnit()
        {
            String retVal;
            switch ((ForceUnitItems)forceUnit.SelectedIndex)
            {
                case (ForceUnitItems.kgf):
                    retVal = "kgf";
                    break;
                case (ForceUnitItems.kips):
                    retVal = "kips";
                    break;
                case (ForceUnitItems.kN):
                    retVal = "kN";
                    break;
                case (ForceUnitItems.lbf):
                    retVal = "lbf";
                    break;
                case (ForceUnitItems.N):
                    retVal = "N";
                    break;
                case (ForceUnitItems.tonf):
                    retVal = "tonf";
                    break;
                // Nothing selected gives SelectedIndex -1, which lands here. For example,
                // setDefaultUnits with an unknown force string sets -1, and this then returns "".
                default:
                    retVal = "";
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Needs an item selected in the section combo, since ToString is called on SelectedItem.
        /// It returns the same text as getSectionDB.
        /// </summary>
        public String getDBName()
        {
            return sectionTextComb.SelectedItem.ToString();
        }

        public bool getExpSelElm()
        {
            return ExpSelectedElms.Checked;
        }

        /// <summary>
        /// Same scheme as getForceUnit for length. The IN member maps to lowercase "in", matching
        /// the string setDefaultUnits accepts.
        /// </summary>
        public String getLengthUnit()
        {
            String retVal;
            switch ((LengthUnitItems)lengthUnitTextComb.SelectedIndex)
            {
                case (LengthUnitItems.m):
                    retVal = "m";
                    break;
                case (LengthUnitItems.mm):
                    retVal = "mm";
                    break;
                case (LengthUnitItems.cm):
                    retVal = "cm";
                    break;
                case (LengthUnitItems.ft):
                    retVal = "ft";
                    break;
                case (LengthUnitItems.IN):
                    retVal = "in";
                    break;
                default:
                    retVal = "";
                    break;
            }
            return retVal;
        }

        public String getSectionDB()
        {
            return sectionTextComb.SelectedItem.ToString();
        }

        /// <summary>
        /// okBtn is also the form's AcceptButton, so Enter ends the dialog here with OK.
        /// </summary>
        private void okBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }


        /// <summary>
        /// After the user edits the .rms box by hand and moves away, this fills a blank log box
        /// with the matching .log name.
        /// </summary>
        private void MSFileText_Leave(object sender, EventArgs e)
        {
            // Modified is true only after user edits, so text placed by the browse handlers or
            // setInitialPath does not trigger this.
            if (MSFileText.Modified && MSFileText.Text != "" && logFileText.Text.Trim() == "")
            {
                String tmpString = MSFileText.Text;
                int indexOfExt = tmpString.LastIndexOf('.');
                StringBuilder newStr = new StringBuilder(tmpString);
                if (indexOfExt >= 0)
                {
                    newStr.Remove(indexOfExt, newStr.Length - indexOfExt);
                }
                logFileText.Text = newStr.Append(".log").ToString();
            }
        }

        /// <summary>
        /// Mirror of MSFileText_Leave. A hand-typed log path fills a blank .rms box, so
        /// "D:\out\run.log" gives "D:\out\run.rms".
        /// </summary>
        private void logFileText_Leave(object sender, EventArgs e)
        {
            if (logFileText.Modified && logFileText.Text != "" && MSFileText.Text.Trim() == "")
            {
                String tmpString = logFileText.Text;
                int indexOfExt = tmpString.LastIndexOf('.');
                StringBuilder newStr = new StringBuilder(tmpString);
                if (indexOfExt >= 0)
                {
                    newStr.Remove(indexOfExt, newStr.Length - indexOfExt);
                }
                MSFileText.Text = newStr.Append(".rms").ToString();
            }

        }

        /// <summary>
        /// Picks the log path. Any exception here is not caught, unlike the .rms browse handler.
        /// </summary>
        private void LogFileBrowseBtn_Click(object sender, EventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "Log files(*.log)|*.log|All files(*.*)|*.*";
            fileDialog.DefaultExt = "log";
            fileDialog.CheckFileExists = false;
            fileDialog.InitialDirectory = logFileText.Text;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                logFileText.Text = fileDialog.FileName;
                logFileText.SelectionStart = logFileText.Text.Length;
                // The .rms name is derived only when that box is blank, so an existing model path
                // is never overwritten.
                if (MSFileText.Text.Trim() == "")
                {
                    String tmpString = logFileText.Text;
                    int indexOfExt = tmpString.LastIndexOf('.');
                    StringBuilder newStr = new StringBuilder(tmpString);
                    if (indexOfExt >= 0)
                    {
                        newStr.Remove(indexOfExt, newStr.Length - indexOfExt);
                    }
                    MSFileText.Text = newStr.Append(".rms").ToString();
                    MSFileText.SelectionStart = MSFileText.Text.Length;
                }
            }

        }

        /// <summary>
        /// Opens the compiled help file that sits next to this assembly in the Windows help viewer.
        /// </summary>
        private void helpButton_Click(object sender, EventArgs e)
        {
            try
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                String addInFullName = assembly.Location;
                // Keeps the folder with its trailing backslash, so "C:\addin\x.dll" gives
                // "C:\addin\" before the help file name is appended.
                String strPath = addInFullName.Substring(0, addInFullName.LastIndexOf('\\') + 1);
                String HelpFileName = strPath + MelriLixText.CHMFileName;
                System.Diagnostics.Process.Start("hh.exe", HelpFileName);
            }
            catch (Exception exception)
            {
                // A failure is traced and shown, and the form stays open.
                Trace.WriteLine(MelriLixText.OpenHelpFileError);
                MessageBox.Show(
                    exception.Message,
                    MelriLixText.OpenHelpFileError,
                    MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Pre-selects a section database from the UI language, falling back to the unit system.
        /// </summary>
        public void setDefaultSectionDB(String unitSystem)
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            // Only simplified Chinese keeps its full tag. A tag such as "zh-TW" reduces to "zh"
            // and reaches the default branch.
            string lang = culture.IetfLanguageTag == "zh-CN" ? culture.IetfLanguageTag : culture.TwoLetterISOLanguageName;
            // Chinese is matched by the full tag, the other languages by the language code, so
            // "ko-KR" picks the Korean database; a language not listed falls through to the
            // unit-system default.
            switch (lang)
            {
                case "ko":
                    sectionTextComb.SelectedIndex = (int)SectionDB.KS;
                    break;
                case "ja":
                    sectionTextComb.SelectedIndex = (int)SectionDB.JIS2K;
                    break;
                case "it":
                    sectionTextComb.SelectedIndex = (int)SectionDB.UNI;
                    break;
                case "zh-CN":
                    sectionTextComb.SelectedIndex = (int)SectionDB.GB_YB;
                    break;
                default:
                    // The comparison is exact and case-sensitive, so any other value, including
                    // "metric", selects the US database.
                    if (unitSystem == "METRIC")
                    {
                        sectionTextComb.SelectedIndex = (int)SectionDB.AISC2K_SI;
                    }
                    else
                    {
                        sectionTextComb.SelectedIndex = (int)SectionDB.AISC2K_US;
                    }
                    break;
            }           
        }

        /// <summary>
        /// Expects at least two entries: the force unit at index 0 and the length unit at index 1.
        /// </summary>
        public void setDefaultUnits(String[] units)
        {
            switch (units[0])
            {
                case "kgf":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.kgf;
                    break;
                case "kN":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.kN;
                    break;
                case "kips":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.kips;
                    break;
                case "lbf":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.lbf;
                    break;
                case "N":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.N;
                    break;
                case "tonf":
                    forceUnit.SelectedIndex = (int)ForceUnitItems.tonf;
                    break;
                default:
                    // An unknown string clears the selection instead of keeping a previous one, so
                    // the matching get method then returns "".
                    forceUnit.SelectedIndex = -1;
                    break;
            }
            switch (units[1])
            {
                case "cm":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.cm;
                    break;
                case "ft":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.ft;
                    break;
                case "in":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.IN;
                    break;
                case "m":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.m;
                    break;
                case "mm":
                    lengthUnitTextComb.SelectedIndex = (int)LengthUnitItems.mm;
                    break;
                default:
                    lengthUnitTextComb.SelectedIndex = -1;
                    break;
            }

        }
        /// <summary>
        /// Fills both path boxes from a folder path and a document title. For example,
        /// "C:\proj\tower.rvt" with "tower.rvt" gives "C:\proj\tower.log" and "C:\proj\tower.rms".
        /// </summary>
        public void setInitialPath(String path, String title)
        {
            String pathWithoutTitle;
            // The folder keeps its trailing separator; with no separator the whole path is used as
            // the prefix.
            if (path != null && path.LastIndexOf(System.IO.Path.DirectorySeparatorChar) != -1)
                pathWithoutTitle = path.Substring(0, path.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
            else
                pathWithoutTitle = path;
            string titleWithoutExt;
            // Only the last dot is cut, so "a.b.rvt" becomes "a.b".
            if (title != null && title.LastIndexOf('.') != -1)
                titleWithoutExt = title.Substring(0, title.LastIndexOf('.'));
            else
                titleWithoutExt = title;

            // A null title leaves both boxes unchanged. A null path with a title still works,
            // because concatenating null adds nothing, so the names carry no folder.
            if (titleWithoutExt != null)
            {
                logFileText.Text = pathWithoutTitle + titleWithoutExt + ".log";
                logFileText.SelectionStart = logFileText.Text.Length;

                MSFileText.Text = pathWithoutTitle + titleWithoutExt + ".rms";
                MSFileText.SelectionStart = MSFileText.Text.Length;
            }

        }
    }
}
