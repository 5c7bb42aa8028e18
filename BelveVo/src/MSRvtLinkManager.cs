/*
 * Runs a dialog that manages a link file (*.MRLnk) shared between a Revit model and a RenleDor
 * model, holding a LinkSettings object that is read and written as XML. The host sets FromRevit,
 * the model file names and NewFile, may assign LinkFileName to load an existing link, and then
 * shows the form. The LinkFileName setter and the button handlers keep mLink, mLinkFileName and
 * the enabled state of the controls in step, and UpdateLinkStatLbl rebuilds the status text from
 * the revision counters in mLink. Buttons that need work in the host do none of it here: they set
 * action and close, and the host reads action afterwards. Registry helpers and the user-sections
 * checkbox keep per-user values.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

using System.ComponentModel;
using System.Windows.Forms;
using BelveVo.My;
using TalvaTo;
namespace BelveVo
{
public class MSRvtLinkManager : Form
    {
        /// <summary>
        /// Path of the connected link file. An empty string means no link, which SaveLink_Click
        /// checks and UpdateLinkStatLbl reports. SaveLinkFile writes to this path, so it must be
        /// set before any save.
        /// </summary>
        private string mLinkFileName;
        /// <summary>
        /// Folder the open and save dialogs start in. It moves to the link file's folder after each
        /// connect or create, or to the model file's folder when no valid link is found.
        /// </summary>
        private string mInitialPath;
        /// <summary>
        /// Chooses the side this dialog serves. When true, the code compares and records
        /// RevitFileName and the Revit fields of the link; when false, it uses MSFileName and the
        /// RenleDor fields.
        /// </summary>
        public bool FromRevit;
        public string RevitFileName;
        public string MSFileName;

        /// <summary>
        /// Host callback given the link path after each create, connect or save, and an empty
        /// string after removal. Every call site checks it for null first.
        /// </summary>
        public SaveLinkDg SaveLinkInModelFile;

        public delegate void SaveLinkDg(string fileName);

        /// <summary>
        /// Passed unchanged to MS_RSM_Form when Open Database is pressed.
        /// </summary>
        public string Metric_Lib_Path;

        public ArrayList BeamsBraceList;

        public ArrayList ColumnsList;
        public string RevitYear;

        /// <summary>
        /// The link settings being edited. If the host set no link, Load creates an initialised
        /// one, so the handlers can dereference it.
        /// </summary>
        private LinkSettings mLink;
        /// <summary>
        /// True while the LinkFileName setter sets both radio buttons one after another. This stops
        /// the shared CheckedChanged handler from writing SelectedElems back in the middle of the
        /// change.
        /// </summary>
        private bool SettingUp;
        public LinkSettings Link
        {
            get
            {
                return mLink;
            }
        }
        /// <summary>
        /// Outcome reported to the host. FormClosing always sets DialogResult to OK, so the host
        /// must read action (reset to Cancel by Load) to learn which button closed the form.
        /// </summary>
        public enum Actions
        {
            Cancel,
            ExportToLink,
            ImportFromLink,
            ExportToMSR,
            ImportFromMSR,
            ChangeSelection
        }

        public Actions action;
        public string StandaloneExchFile;
        /// <summary>
        /// True when the host model is new. It disables the selection panel and Submit Changes, and
        /// turns the update button into create-new-model.
        /// </summary>
        public bool NewFile;
        private string LastpathSelected = "";
        private string LastFamilyPathSelected = "";
        /// <summary>
        /// Lowest link-file version number the LinkFileName setter accepts. Files that store a
        /// smaller LinkVerNo are refused.
        /// </summary>
        private int LinkVerNo = 150201;

        private IContainer components;
        internal GroupBox GroupBox1;
        internal Button RemoveLink;
        internal Button NewLink;
        internal RadioButton RadioButton2;
        internal RadioButton RadioButton1;
        internal Button SubmitChanges;
        internal Button UpdateModel;
        internal Button ConnectExistLink;
        internal GroupBox GroupBox2;
        internal OpenFileDialog OpenFileDialog1;
        internal SaveFileDialog SaveFileDialog1;
        public Button ChooseSel;
        internal Button SaveLink;
        internal Button ExptStandAlone;
        internal ToolTip ToolTip1;
        internal Button ImportExchFileToNewModel;
        internal TabControl TabControl1;
        internal TabPage TabPage1;
        internal TabPage TabPage2;
        internal Panel Panel1;
        internal FolderBrowserDialog FolderBrowserDialog1;
        internal GroupBox GroupBox3;
        internal TextBox TxtBidirectionalLink;
        internal ImageList ImageList1;
        internal GroupBox GroupBox4;
        internal Button OpenDatabase;
        internal Button ConnectionSettings;
        internal Label Label1;
        internal CheckBox ChkIncludeUserSections;

        /// <summary>
        /// Reading the saved checkbox state must come after InitializeComponent, which creates the
        /// checkbox and wires its handler. If the stored value is true, that handler fires and
        /// saves the same value back.
        /// </summary>
        public MSRvtLinkManager()
        {
            FormClosing += MSRvtLinkManager_FormClosing;
            Load += MSRvtLinkManager_Load;
            RevitFileName = "";
            MSFileName = "";
            InitializeComponent();
            ChkIncludeUserSections.Checked = MySettings.Default.IncludeUserSections;
        }

        /// <summary>
        /// Creates a fresh full-model link, writes it to the chosen path and hands the path to the
        /// host. Cancelling the dialog changes nothing. The button states set afterwards mirror the
        /// valid-link branch of the LinkFileName setter.
        /// </summary>
        private void NewLink_Click(object sender, EventArgs e)
        {

            // open the save file dialog to create a new *.MRLnk file
            SaveFileDialog1.Filter = "MRLnk files(*.MRLnk)|*.MRLnk|All files(*.*)|*.*";
            SaveFileDialog1.DefaultExt = "MRLnk";
            SaveFileDialog1.CheckFileExists = false;
            SaveFileDialog1.InitialDirectory = mInitialPath;
            if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                mLink = new LinkSettings();
                mLink.Initialise();
                RadioButton1.Checked = true;
                mLink.SelectedElems = false;
                // Both model file names the host set are recorded, whichever side opened the
                // dialog.
                mLink.CurRevitFile = RevitFileName;
                mLink.CurMSFile = MSFileName;
                // The file name must be set before SaveLinkFile, which writes to mLinkFileName.
                mLinkFileName = SaveFileDialog1.FileName;
                mInitialPath = Path.GetDirectoryName(mLinkFileName);

                // save the settings
                UpdateLinkStatLbl();
                SaveLinkFile(mLink);
                if (SaveLinkInModelFile != null)
                    SaveLinkInModelFile(mLinkFileName);
                Panel1.Enabled = !NewFile;
                NewLink.Enabled = false;
                ConnectExistLink.Enabled = false;
                RemoveLink.Enabled = true;
                GroupBox2.Enabled = true;
            }
        }
        /// <summary>
        /// Loads the chosen file first only to see which model it is already connected to on this
        /// side. The user is asked before the link takes over a connection to a different,
        /// non-empty model name; an empty stored name connects without asking.
        /// </summary>
        private void ConnectExisting_Click(object sender, EventArgs e)
        {
            // open the open file dialog to select to link to existing *.MRLnk file
            OpenFileDialog1.Filter = "MRLnk files(*.MRLnk)|*.MRLnk|All files(*.*)|*.*";
            OpenFileDialog1.DefaultExt = "MRLnk";
            OpenFileDialog1.CheckFileExists = true;
            OpenFileDialog1.InitialDirectory = mInitialPath;
            if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string NewLinkFileName = OpenFileDialog1.FileName;
                LinkSettings lNewLnkSet = LoadLinkFile(NewLinkFileName);
                var result = DialogResult.Yes;
                if (FromRevit)
                {
                    if (lNewLnkSet.CurRevitFile != RevitFileName && !string.IsNullOrEmpty(lNewLnkSet.CurRevitFile))
                        // check to see if its previously connected to a different Revit file
                        result = MessageBox.Show("The selected MSRLink file is connected to a different Revit model \r\r" + lNewLnkSet.CurRevitFile + "\r\rDo you wish to proceed with the Link and overwite the current connection?", "RenleDor Revit Link", MessageBoxButtons.YesNo);
                }
                else if (lNewLnkSet.CurMSFile != MSFileName && !string.IsNullOrEmpty(lNewLnkSet.CurMSFile))
                // RenleDor
                {
                    result = MessageBox.Show("The selected MSRLink file is connected to a different RenleDor model \r\r" + lNewLnkSet.CurMSFile + "\r\rDo you wish to proceed with the Link and overwite the current connection?", "RenleDor Revit Link", MessageBoxButtons.YesNo);
                }

                if (result == DialogResult.Yes)
                {
                    // Assigning the property reloads the file through the setter, which runs the
                    // version check, sets the radio buttons and may already save. A file it refuses
                    // leaves no link name, and nothing is saved or recorded.
                    LinkFileName = NewLinkFileName;
                    if (string.IsNullOrEmpty(mLinkFileName))
                        return;
                    mInitialPath = Path.GetDirectoryName(NewLinkFileName);
                    if (FromRevit)
                        mLink.CurRevitFile = RevitFileName;
                    else
                        mLink.CurMSFile = MSFileName;
                    SaveLinkFile(mLink);
                    if (SaveLinkInModelFile != null)
                        SaveLinkInModelFile(mLinkFileName);
                }
                else
                    mLink = null;
                UpdateLinkStatLbl();
            }
        }
        /// <summary>
        /// Assigning a path loads and validates a link file and sets the controls to match. Reading
        /// returns the accepted path, or an empty string.
        /// </summary>
        public string LinkFileName
        {
            get
            {
                return mLinkFileName;
            }

            set
            {
                bool FileExists = false;
                // The suffix test is case-sensitive, so a path ending in .mrlnk takes the invalid
                // branch. An empty string also takes it, which is how RemoveLink_Click clears the
                // link.
                if (value.EndsWith("MRLnk") && File.Exists(value))
                {
                    FileExists = true;
                    mLinkFileName = value;
                    // When reading fails, LoadLinkFile returns a fresh LinkSettings, which then
                    // goes through the same version check below.
                    mLink = LoadLinkFile(mLinkFileName);
                    if (mLink is null)
                    {
                        mLink = new LinkSettings();
                        mLink.Initialise();
                    }
                    else if (mLink.LinkVerNo < LinkVerNo)
                    {
                        // Example: a file storing 150101 is below 150201, so it is refused. The
                        // message is shown, the name is cleared and nothing is saved.
                        FileExists = false;
                        TxtBidirectionalLink.Text = value.Trim() + " is a link file from an older version of the link manager and is not compatible with with this version. Please create a new link file.";
                        mLinkFileName = "";
                    }

                    if (FileExists)
                    {
                        UpdateLinkStatLbl();
                        SettingUp = true;
                        RadioButton1.Checked = !mLink.SelectedElems;
                        RadioButton2.Checked = mLink.SelectedElems;
                        SettingUp = false;
                        // ChooseSel is enabled here directly because the handler that normally
                        // does so was suppressed by SettingUp.
                        ChooseSel.Enabled = RadioButton2.Checked;
                        mInitialPath = Path.GetDirectoryName(mLinkFileName);

                        // check that its linked to the current model file, if not do so
                        if (FromRevit)
                        {
                            // CompareString with binary comparison treats null and an empty string
                            // as equal. Only a real difference rewrites the file to record this
                            // model.
                            if (Operators.CompareString(mLink.CurRevitFile, RevitFileName, false) != 0)
                            {
                                mLink.CurRevitFile = RevitFileName;
                                SaveLinkFile(mLink);
                            }
                        }
                        else if (Operators.CompareString(mLink.CurMSFile, MSFileName, false) != 0)
                        // RenleDor                       
                        {
                            mLink.CurMSFile = MSFileName;
                            SaveLinkFile(mLink);
                        }
                    }
                }
                else
                {
                    // When no valid link exists, dialogs start in the current model's folder,
                    // provided that file exists and the model is not new.
                    if (!NewFile)
                    {
                        if (FromRevit)
                        {
                            if (File.Exists(RevitFileName))
                                mInitialPath = Path.GetDirectoryName(RevitFileName);
                        }
                        else if (File.Exists(MSFileName))
                            mInitialPath = Path.GetDirectoryName(MSFileName);
                    }

                    TxtBidirectionalLink.Text = value.Trim() + " is not a valid link file or is missing";
                    mLinkFileName = "";
                }

                // With a valid link, only Remove and the exchange group are usable; otherwise only
                // Create and Connect are. The selection panel also needs an existing model.
                Panel1.Enabled = FileExists & !NewFile;
                NewLink.Enabled = !FileExists;
                ConnectExistLink.Enabled = !FileExists;
                RemoveLink.Enabled = FileExists;
                GroupBox2.Enabled = FileExists;
            }
        }

        /// <summary>
        /// Rebuilds the status text and the update button from mLink's counters. Each side has an
        /// exported revision number and a record of the last number it imported from the other
        /// side. Example from RenleDor: RvtRevNoExported 3 and RvtRevNoImportedtoMS 2 enable Update
        /// and add "Revit Rev. No. 3 not yet imported to MS."; at 3 and 3 the button is disabled
        /// and the line says "has been".
        /// </summary>
        public void UpdateLinkStatLbl()
        {
            if (string.IsNullOrEmpty(mLinkFileName))
                TxtBidirectionalLink.Text = "No valid link file found";
            else
            {
                TxtBidirectionalLink.Text = "Connected to " + mLinkFileName.Trim();
                SubmitChanges.Enabled = !NewFile;
                if (NewFile)
                    UpdateModel.Text = "Create New Model from Link";
                else
                    UpdateModel.Text = "Update Model from Link";
                if (FromRevit)
                {
                    if (string.IsNullOrEmpty(mLink.CurMSFile))
                    {
                        TxtBidirectionalLink.Text += "\r\nNo RenleDor model connected.";
                    }
                    else
                    {
                        TxtBidirectionalLink.Text += " with RenleDor model " + mLink.CurMSFile;
                    }
                    UpdateModel.Enabled = mLink.MSRevNoExported > mLink.MSRevNoImportedtoRvt;
                    // For a new model, any link the other side has exported to at least once can
                    // create the model, whatever the import counters say.
                    if (NewFile & mLink.MSRevNoExported > 0)
                    {
                        UpdateModel.Text = "Create New Model from Link";
                        UpdateModel.Enabled = true;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(mLink.CurRevitFile))
                    {
                        TxtBidirectionalLink.Text += "\r\nNo Revit model connected.";
                    }
                    else
                    {
                        TxtBidirectionalLink.Text += " with Revit model " + mLink.CurRevitFile;
                    }

                    UpdateModel.Enabled = mLink.RvtRevNoExported > mLink.RvtRevNoImportedtoMS;
                    if (NewFile & mLink.RvtRevNoExported > 0)
                    {
                        UpdateModel.Text = "Create New Model from Link";
                        UpdateModel.Enabled = true;
                    }
                }

                // Revision lines for both directions are shown on either side, each only once that
                // direction has exported at all.
                if (mLink.RvtRevNoExported > 0)
                {
                    TxtBidirectionalLink.Text += "\r\nRevit Rev. No. " + mLink.RvtRevNoExported.ToString() + (mLink.RvtRevNoExported > mLink.RvtRevNoImportedtoMS ? " not yet" : " has been") + " imported to MS.";
                }

                if (mLink.MSRevNoExported > 0)
                {
                    TxtBidirectionalLink.Text += "\r\nDordeNix Rev. No. " + mLink.MSRevNoExported.ToString() + (mLink.MSRevNoExported > mLink.MSRevNoImportedtoRvt ? " not yet" : " has been") + " imported to Revit.";
                }
            }
            // This runs even with no link, so the stand-alone import button follows NewFile in
            // every case.
            ImportExchFileToNewModel.Enabled = NewFile;
        }

        /// <summary>
        /// Writes o as XML to mLinkFileName, replacing the file. A null o writes nothing. The path
        /// is not a parameter, so mLinkFileName must already be set.
        /// </summary>
        public void SaveLinkFile(LinkSettings o)
        {
            // opens or creates the link file, then saves the data to it
            if (o is not null)
            {
                // With no selected element ids the link falls back to the full model. If
                // RadioButton1 was not already checked, checking it runs the shared handler.
                // Outside SettingUp, that handler sets mLink.SelectedElems to false before the
                // object is written.
                if (o.SelectedIds is null || o.SelectedIds.Length == 0)
                    RadioButton1.Checked = true;
                var mySR = new StreamWriter(mLinkFileName);

                // serialise to to a file
                var mySerializer = new XmlSerializer(o.GetType());
                mySerializer.Serialize(mySR, o);

                mySR.Close();
            }
        }

        /// <summary>
        /// Returns the deserialized settings. If the file cannot be opened or parsed, the exception
        /// is swallowed and a new LinkSettings is returned without going through Initialise.
        /// </summary>
        public LinkSettings LoadLinkFile(string lnkfile)
        {
            // opens the link file, then reads in the data from it
            // returns the loaded LinkSettings object
            var a = new LinkSettings();
            try
            {
                using (var fs = new FileStream(lnkfile, FileMode.Open, FileAccess.Read))
                {
                    var mySerializer = new XmlSerializer(a.GetType());
                    a = (LinkSettings)mySerializer.Deserialize(fs);
                }
            }
            catch (Exception)
            {
            }

            return a;
        }

        /// <summary>
        /// Clears only this side's model name in the file, leaving the other side's name in place.
        /// It then drops the link here and passes an empty path to the host.
        /// </summary>
        private void RemoveLink_Click(object sender, EventArgs e)
        {
            if (FromRevit)
                mLink.CurRevitFile = "";
            else
                mLink.CurMSFile = "";
            // Saved before LinkFileName is cleared, because SaveLinkFile writes to the current
            // mLinkFileName.
            SaveLinkFile(mLink);
            // The empty name takes the setter's invalid branch, which clears mLinkFileName and
            // resets the buttons. UpdateLinkStatLbl then replaces the setter's message with "No
            // valid link file found".
            LinkFileName = "";
            if (SaveLinkInModelFile != null)
                SaveLinkInModelFile(mLinkFileName);
            UpdateLinkStatLbl();

        }
        private void SaveLink_Click(object sender, EventArgs e)
        {
            // No link file to save to once the link is removed or refused.
            if (string.IsNullOrEmpty(mLinkFileName))
                return;
            SaveLinkFile(mLink);
            if (SaveLinkInModelFile != null)
                SaveLinkInModelFile(mLinkFileName);
        }
        /// <summary>
        /// This overrides any earlier DialogResult, including the Cancel a title-bar close would
        /// otherwise report.
        /// </summary>
        private void MSRvtLinkManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Runs when the form is first shown, after the host may have assigned LinkFileName. Action
        /// starts as Cancel, so a close without an action button reports Cancel.
        /// </summary>
        private void MSRvtLinkManager_Load(object sender, EventArgs e)
        {
            if (mLink is null)
            {
                mLink = new LinkSettings();
                mLink.Initialise();
            }

            action = Actions.Cancel;

            // Disable Preview Features Controls
            ExptStandAlone.Enabled = !NewFile;
            // Disable Preview Features Controls
            ImportExchFileToNewModel.Enabled = NewFile;
        }

        /// <summary>
        /// Shared by both radio buttons. A click raises it for the button turning off and for the
        /// one turning on. Only the one turning on writes, storing whether Link Selected Elements
        /// is checked.
        /// </summary>
        private void RadioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (!SettingUp)
            {
                if (((RadioButton)sender).Checked)
                    mLink.SelectedElems = RadioButton2.Checked;
                ChooseSel.Enabled = RadioButton2.Checked;
            }
        }

        /// <summary>
        /// The host does the selection change after the form closes. The export, import and
        /// stand-alone export buttons below follow the same pattern of setting action and closing.
        /// </summary>
        private void ChooseSel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            action = Actions.ChangeSelection;
            Close();
        }

        private void SubmitChanges_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            action = Actions.ExportToLink;
            Close();
        }

        private void UpdateModel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            action = Actions.ImportFromLink;
            Close();
        }

        /// <summary>
        /// Lets the host write mLink back to the current link path. It has the same precondition as
        /// SaveLinkFile and does nothing when mLink is null.
        /// </summary>
        public void SaveLinkFromApp()
        {
            if (mLink is not null)
                SaveLinkFile(mLink);
        }

        private void ExptStandAlone_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            action = Actions.ExportToMSR;
            Close();
        }

        /// <summary>
        /// Picks the stand-alone file: .MSR when FromRevit, .RMS otherwise. The chosen path goes to
        /// StandaloneExchFile. Cancelling the dialog leaves the form open with action unchanged.
        /// </summary>
        private void ImportExchFileToNewModel_Click(object sender, EventArgs e)
        {
            // open the open file dialog to select Revit stand alone exchange file
            if (FromRevit)
            {
                OpenFileDialog1.Filter = "MSR files(*.MSR)|*.MSR|All files(*.*)|*.*";
                OpenFileDialog1.DefaultExt = "MSR";
                // Only this branch clears the dialog's file name field, so on the RenleDor side
                // the field keeps whatever name it last held.
                OpenFileDialog1.FileName = "";
            }
            else
            {
                OpenFileDialog1.Filter = "RMS files(*.RMS)|*.RMS|All files(*.*)|*.*";
                OpenFileDialog1.DefaultExt = "RMS";
            }

            OpenFileDialog1.CheckFileExists = true;
            OpenFileDialog1.InitialDirectory = mInitialPath;
            if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
            {
                StandaloneExchFile = OpenFileDialog1.FileName;
                DialogResult = DialogResult.OK;
                action = Actions.ImportFromMSR;
                Close();
            }
        }

        /// <summary>
        /// Stores a string under HKEY_CURRENT_USER\Software\RenleDor\RevitAddin, creating the key
        /// if needed. Null is stored as an empty string.
        /// </summary>
        public void RegSetValue(string ValueName, string Value)
        {
            if (Value is null)
                Value = "";
            Registry.CurrentUser.CreateSubKey(@"Software\RenleDor\RevitAddin").SetValue(ValueName, Value);
        }

        /// <summary>
        /// Opens the same key, creating it if absent, and returns DefValue when the value is
        /// missing, converted to a string.
        /// </summary>
        public static string RegGetValue(string ValueName, string DefValue = "")
        {
            return Conversions.ToString(Registry.CurrentUser.CreateSubKey(@"Software\RenleDor\RevitAddin").GetValue(ValueName, DefValue));
        }

        private void OpenDatabase_Click(object sender, EventArgs e)
        {
            // MS Revit Section Mapping 
            var form = new MS_RSM_Form(Metric_Lib_Path);
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ShowDialog();
        }

        private void ConnectionSettings_Click(object sender, EventArgs e)
        {
            // DB Connection Settings
            var form = new DefaultConnection();
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ShowDialog();
        }

        /// <summary>
        /// Saved immediately, so the choice persists for the user even if the form is then
        /// cancelled.
        /// </summary>
        private void ChkIncludeUserSections_CheckedChanged(object sender, EventArgs e)
        {
            MySettings.Default.IncludeUserSections = ChkIncludeUserSections.Checked;
            MySettings.Default.Save();
        }

        /// <summary>
        /// Disposes the designer container, which holds the tooltip and image list. The finally
        /// block ensures the base form always disposes its controls.
        /// </summary>
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Designer-built layout. Both radio buttons share RadioButton1_CheckedChanged, and
        /// ChooseSel and RemoveLink start disabled. The checkbox handler is wired here, before the
        /// constructor reads its saved state.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MSRvtLinkManager));
            GroupBox1 = new GroupBox();
            ConnectExistLink = new Button();
            Panel1 = new Panel();
            ChooseSel = new Button();
            RadioButton2 = new RadioButton();
            RadioButton1 = new RadioButton();
            SaveLink = new Button();
            RemoveLink = new Button();
            NewLink = new Button();
            SubmitChanges = new Button();
            UpdateModel = new Button();
            GroupBox2 = new GroupBox();
            OpenFileDialog1 = new OpenFileDialog();
            SaveFileDialog1 = new SaveFileDialog();
            ExptStandAlone = new Button();
            ToolTip1 = new ToolTip(components);
            ImportExchFileToNewModel = new Button();
            TabControl1 = new TabControl();
            TabPage1 = new TabPage();
            GroupBox3 = new GroupBox();
            TxtBidirectionalLink = new TextBox();
            TabPage2 = new TabPage();
            FolderBrowserDialog1 = new FolderBrowserDialog();
            ImageList1 = new ImageList(components);
            GroupBox4 = new GroupBox();
            Label1 = new Label();
            ChkIncludeUserSections = new CheckBox();
            ConnectionSettings = new Button();
            OpenDatabase = new Button();
            GroupBox1.SuspendLayout();
            Panel1.SuspendLayout();
            GroupBox2.SuspendLayout();
            TabControl1.SuspendLayout();
            TabPage1.SuspendLayout();
            GroupBox3.SuspendLayout();
            TabPage2.SuspendLayout();
            GroupBox4.SuspendLayout();
            SuspendLayout();
            // 
            // GroupBox1
            // 
            GroupBox1.Controls.Add(ConnectExistLink);
            GroupBox1.Controls.Add(Panel1);
            GroupBox1.Controls.Add(SaveLink);
            GroupBox1.Controls.Add(RemoveLink);
            GroupBox1.Controls.Add(NewLink);
            GroupBox1.Location = new Point(6, 6);
            GroupBox1.Name = "GroupBox1";
            GroupBox1.Size = new Size(448, 160);
            GroupBox1.TabIndex = 0;
            GroupBox1.TabStop = false;
            GroupBox1.Text = "Link Settings";
            // 
            // ConnectExistLink
            // 
            ConnectExistLink.Location = new Point(157, 19);
            ConnectExistLink.Name = "ConnectExistLink";
            ConnectExistLink.Size = new Size(138, 42);
            ConnectExistLink.TabIndex = 6;
            ConnectExistLink.Text = "Connect to Existing Link";
            ConnectExistLink.UseVisualStyleBackColor = true;
            ConnectExistLink.Click += ConnectExisting_Click;
            // 
            // Panel1
            // 
            Panel1.Controls.Add(ChooseSel);
            Panel1.Controls.Add(RadioButton2);
            Panel1.Controls.Add(RadioButton1);
            Panel1.Location = new Point(1, 67);
            Panel1.Name = "Panel1";
            Panel1.Size = new Size(254, 84);
            Panel1.TabIndex = 8;
            // 
            // ChooseSel
            // 
            ChooseSel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            ChooseSel.AutoSize = true;
            ChooseSel.Enabled = false;
            ChooseSel.Location = new Point(23, 52);
            ChooseSel.Name = "ChooseSel";
            ChooseSel.Size = new Size(120, 23);
            ChooseSel.TabIndex = 5;
            ChooseSel.Text = "Change Selection";
            ChooseSel.UseVisualStyleBackColor = true;
            ChooseSel.Click += ChooseSel_Click;
            // 
            // RadioButton2
            // 
            RadioButton2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            RadioButton2.AutoSize = true;
            RadioButton2.Location = new Point(7, 29);
            RadioButton2.Name = "RadioButton2";
            RadioButton2.Size = new Size(136, 17);
            RadioButton2.TabIndex = 4;
            RadioButton2.Text = "Link Selected Elements";
            RadioButton2.UseVisualStyleBackColor = true;
            RadioButton2.CheckedChanged += RadioButton1_CheckedChanged;
            // 
            // RadioButton1
            // 
            RadioButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            RadioButton1.AutoSize = true;
            RadioButton1.Location = new Point(7, 6);
            RadioButton1.Name = "RadioButton1";
            RadioButton1.Size = new Size(96, 17);
            RadioButton1.TabIndex = 3;
            RadioButton1.Text = "Link Full Model";
            RadioButton1.UseVisualStyleBackColor = true;
            RadioButton1.CheckedChanged += RadioButton1_CheckedChanged;
            // 
            // SaveLink
            // 
            SaveLink.Location = new Point(301, 109);
            SaveLink.Name = "SaveLink";
            SaveLink.Size = new Size(141, 42);
            SaveLink.TabIndex = 7;
            SaveLink.Text = "Save Link Settings";
            SaveLink.UseVisualStyleBackColor = true;
            SaveLink.Click += SaveLink_Click;
            // 
            // RemoveLink
            // 
            RemoveLink.Enabled = false;
            RemoveLink.Location = new Point(301, 19);
            RemoveLink.Name = "RemoveLink";
            RemoveLink.Size = new Size(141, 42);
            RemoveLink.TabIndex = 2;
            RemoveLink.Text = "Remove Existing Link";
            RemoveLink.UseVisualStyleBackColor = true;
            RemoveLink.Click += RemoveLink_Click;
            // 
            // NewLink
            // 
            NewLink.Location = new Point(6, 19);
            NewLink.Name = "NewLink";
            NewLink.Size = new Size(145, 42);
            NewLink.TabIndex = 1;
            NewLink.Text = "Create New Link";
            NewLink.UseVisualStyleBackColor = true;
            NewLink.Click += NewLink_Click;
            // 
            // SubmitChanges
            // 
            SubmitChanges.Location = new Point(6, 19);
            SubmitChanges.Name = "SubmitChanges";
            SubmitChanges.Size = new Size(145, 42);
            SubmitChanges.TabIndex = 3;
            SubmitChanges.Text = "Submit Changes to Link";
            SubmitChanges.UseVisualStyleBackColor = true;
            SubmitChanges.Click += SubmitChanges_Click;
            // 
            // UpdateModel
            // 
            UpdateModel.Location = new Point(157, 19);
            UpdateModel.Name = "UpdateModel";
            UpdateModel.Size = new Size(138, 42);
            UpdateModel.TabIndex = 4;
            UpdateModel.Text = "Update Model From Link";
            UpdateModel.UseVisualStyleBackColor = true;
            UpdateModel.Click += UpdateModel_Click;
            // 
            // GroupBox2
            // 
            GroupBox2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            GroupBox2.Controls.Add(SubmitChanges);
            GroupBox2.Controls.Add(UpdateModel);
            GroupBox2.Location = new Point(6, 292);
            GroupBox2.Name = "GroupBox2";
            GroupBox2.Size = new Size(448, 78);
            GroupBox2.TabIndex = 5;
            GroupBox2.TabStop = false;
            GroupBox2.Text = "Exchange Data With Link";
            // 
            // OpenFileDialog1
            // 
            OpenFileDialog1.FileName = "OpenFileDialog1";
            // 
            // ExptStandAlone
            // 
            ExptStandAlone.Location = new Point(40, 37);
            ExptStandAlone.Name = "ExptStandAlone";
            ExptStandAlone.Size = new Size(179, 42);
            ExptStandAlone.TabIndex = 6;
            ExptStandAlone.Text = "Export to Stand Alone Exchange file";
            ExptStandAlone.UseVisualStyleBackColor = true;
            ExptStandAlone.Click += ExptStandAlone_Click;
            // 
            // ImportExchFileToNewModel
            // 
            ImportExchFileToNewModel.Location = new Point(236, 37);
            ImportExchFileToNewModel.Name = "ImportExchFileToNewModel";
            ImportExchFileToNewModel.Size = new Size(188, 42);
            ImportExchFileToNewModel.TabIndex = 7;
            ImportExchFileToNewModel.Text = "Create New Model From Stand Alone Exchange file";
            ImportExchFileToNewModel.UseVisualStyleBackColor = true;
            ImportExchFileToNewModel.Click += ImportExchFileToNewModel_Click;
            // 
            // TabControl1
            // 
            TabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TabControl1.Controls.Add(TabPage1);
            TabControl1.Controls.Add(TabPage2);
            TabControl1.Location = new Point(12, 12);
            TabControl1.Multiline = true;
            TabControl1.Name = "TabControl1";
            TabControl1.SelectedIndex = 0;
            TabControl1.Size = new Size(468, 402);
            TabControl1.TabIndex = 8;
            TabControl1.Tag = "";
            // 
            // TabPage1
            // 
            TabPage1.Controls.Add(GroupBox3);
            TabPage1.Controls.Add(GroupBox1);
            TabPage1.Controls.Add(GroupBox2);
            TabPage1.Location = new Point(4, 22);
            TabPage1.Name = "TabPage1";
            TabPage1.Padding = new Padding(3);
            TabPage1.Size = new Size(460, 376);
            TabPage1.TabIndex = 0;
            TabPage1.Text = "Bi-Directional Link";
            TabPage1.UseVisualStyleBackColor = true;
            // 
            // GroupBox3
            // 
            GroupBox3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            GroupBox3.Controls.Add(TxtBidirectionalLink);
            GroupBox3.Location = new Point(8, 174);
            GroupBox3.Name = "GroupBox3";
            GroupBox3.Size = new Size(446, 112);
            GroupBox3.TabIndex = 10;
            GroupBox3.TabStop = false;
            GroupBox3.Text = "Link Status";
            // 
            // TxtBidirectionalLink
            // 
            TxtBidirectionalLink.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TxtBidirectionalLink.Location = new Point(6, 16);
            TxtBidirectionalLink.Multiline = true;
            TxtBidirectionalLink.Name = "TxtBidirectionalLink";
            TxtBidirectionalLink.ReadOnly = true;
            TxtBidirectionalLink.ScrollBars = ScrollBars.Vertical;
            TxtBidirectionalLink.Size = new Size(434, 90);
            TxtBidirectionalLink.TabIndex = 10;
            // 
            // TabPage2
            // 
            TabPage2.AutoScroll = true;
            TabPage2.Controls.Add(ExptStandAlone);
            TabPage2.Controls.Add(ImportExchFileToNewModel);
            TabPage2.Location = new Point(4, 22);
            TabPage2.Name = "TabPage2";
            TabPage2.Padding = new Padding(3);
            TabPage2.Size = new Size(460, 376);
            TabPage2.TabIndex = 1;
            TabPage2.Text = "Uni-Directional Exchange";
            TabPage2.UseVisualStyleBackColor = true;
            // 
            // ImageList1
            // 
            ImageList1.Images.AddStrip(new Bitmap(64, 16)); // blank placeholders for the four images
            ImageList1.TransparentColor = Color.Transparent;
            ImageList1.Images.SetKeyName(0, "Advanced.png");
            ImageList1.Images.SetKeyName(1, "ApplyTo.png");
            ImageList1.Images.SetKeyName(2, "A_.png");
            ImageList1.Images.SetKeyName(3, "ArrowBlueUp.png");
            // 
            // GroupBox4
            // 
            GroupBox4.Controls.Add(Label1);
            GroupBox4.Controls.Add(ChkIncludeUserSections);
            GroupBox4.Controls.Add(ConnectionSettings);
            GroupBox4.Controls.Add(OpenDatabase);
            GroupBox4.Location = new Point(12, 420);
            GroupBox4.Name = "GroupBox4";
            GroupBox4.Size = new Size(464, 129);
            GroupBox4.TabIndex = 9;
            GroupBox4.TabStop = false;
            GroupBox4.Text = "Family Mapping Database";
            // 
            // Label1
            // 
            Label1.BorderStyle = BorderStyle.Fixed3D;
            Label1.Location = new Point(6, 75);
            Label1.Name = "Label1";
            Label1.Size = new Size(452, 1);
            Label1.TabIndex = 3;
            // 
            // ChkIncludeUserSections
            // 
            ChkIncludeUserSections.AutoSize = true;
            ChkIncludeUserSections.Location = new Point(16, 89);
            ChkIncludeUserSections.Name = "ChkIncludeUserSections";
            ChkIncludeUserSections.Size = new Size(257, 17);
            ChkIncludeUserSections.TabIndex = 2;
            ChkIncludeUserSections.Text = "Include User Sections database on import/export";
            ChkIncludeUserSections.UseVisualStyleBackColor = true;
            ChkIncludeUserSections.CheckedChanged += ChkIncludeUserSections_CheckedChanged;
            // 
            // ConnectionSettings
            // 
            ConnectionSettings.Location = new Point(167, 19);
            ConnectionSettings.Name = "ConnectionSettings";
            ConnectionSettings.Size = new Size(145, 42);
            ConnectionSettings.TabIndex = 1;
            ConnectionSettings.Text = "Database Connection Settings";
            ConnectionSettings.UseVisualStyleBackColor = true;
            ConnectionSettings.Click += ConnectionSettings_Click;
            // 
            // OpenDatabase
            // 
            OpenDatabase.Location = new Point(16, 19);
            OpenDatabase.Name = "OpenDatabase";
            OpenDatabase.Size = new Size(145, 42);
            OpenDatabase.TabIndex = 0;
            OpenDatabase.Text = "Open Database";
            OpenDatabase.UseVisualStyleBackColor = true;
            OpenDatabase.Click += OpenDatabase_Click;
            // 
            // MSRvtLinkManager
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Window;
            ClientSize = new Size(492, 561);
            Controls.Add(GroupBox4);
            Controls.Add(TabControl1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "MSRvtLinkManager";
            Text = "RenleDor Revit Structure Link Management Centre";
            GroupBox1.ResumeLayout(false);
            Panel1.ResumeLayout(false);
            Panel1.PerformLayout();
            GroupBox2.ResumeLayout(false);
            TabControl1.ResumeLayout(false);
            TabPage1.ResumeLayout(false);
            GroupBox3.ResumeLayout(false);
            GroupBox3.PerformLayout();
            TabPage2.ResumeLayout(false);
            GroupBox4.ResumeLayout(false);
            GroupBox4.PerformLayout();
            ResumeLayout(false);
        }
    }
}
