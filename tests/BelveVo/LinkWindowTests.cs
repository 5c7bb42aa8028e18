/*
 * Drives the link manager window the way a user would, without showing a real dialog to anyone.
 * Each test opens a window for a model path inside its own temporary folder and queues the
 * file-dialog and message-box answers through Modal. It then invokes the window's private click
 * handlers by reflection and checks three things: the written link file, the text and enabled
 * state of controls, and the paths handed to SaveLinkInModelFile. xUnit builds a new instance for
 * every test, so the folder made in the field initializer belongs to one test only and is deleted
 * again in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using BelveVo;
using BelveVo.My;
using TalvaTo;
using Xunit;

namespace Tests.BelveVo
{
    public class LinkWindowTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder per test instance, so link and model files written by one test never
        /// meet those of another.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Pumps pending window messages once after Show, so the window's start-up handling has run
        /// before a test reads its controls; an empty linkFile opens the window with no link.
        /// </summary>
        private static MSRvtLinkManager Open(string model, string linkFile = "")
        {
            var window = new MSRvtLinkManager { FromRevit = true, RevitFileName = model };
            window.LinkFileName = linkFile;
            window.Show();
            Application.DoEvents();
            return window;
        }

        /// <summary>
        /// Calls the named private handler with a null sender and empty event args, as a click
        /// would. A misspelt name makes GetMethod return null, and the Invoke then throws
        /// NullReferenceException.
        /// </summary>
        private static void Handler(MSRvtLinkManager window, string name)
        {
            typeof(MSRvtLinkManager).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { null, EventArgs.Empty });
        }

        private static Control Find(Form window, string name)
        {
            // The search covers nested controls; with no control of that name, the [0] index
            // throws IndexOutOfRangeException.
            return window.Controls.Find(name, true)[0];
        }

        [Fact]
        public void NewLinkIsWrittenReadBackConnectedAndRemoved()
        {
            string link = Path.Combine(dir, "job.MRLnk"), model = Path.Combine(dir, "model.rvt"), other = Path.Combine(dir, "other.rvt");
            var recorded = new List<string>();

            MSRvtLinkManager first = Open(model);
            first.SaveLinkInModelFile = recorded.Add;
            // The dialog answer is queued before the click, because the handler opens the dialog
            // while it runs.
            Modal.Answer(Modal.FileDialog(link));
            Handler(first, "NewLink_Click");
            Assert.True(File.Exists(link));
            ((RadioButton)Find(first, "RadioButton2")).Checked = true;
            // Set directly on the link so that SaveLink_Click writes the two ids and revision 2
            // into the file, which the reopened window must read back.
            first.Link.SelectedIds = new[] { 11, 12 };
            first.Link.RvtRevNoExported = 2;
            Handler(first, "SaveLink_Click");
            first.Close();

            MSRvtLinkManager reopened = Open(model, link);
            Assert.True(reopened.Link.SelectedElems);
            Assert.Equal(new[] { 11, 12 }, reopened.Link.SelectedIds);
            // Revision 2 was only recorded as exported, so the reopened window reports it as not
            // yet imported.
            Assert.Contains("Revit Rev. No. 2 not yet imported", Find(reopened, "TxtBidirectionalLink").Text);
            Assert.True(((RadioButton)Find(reopened, "RadioButton2")).Checked);
            reopened.Close();

            // Another model asks before it takes the link over.
            MSRvtLinkManager second = Open(other);
            second.SaveLinkInModelFile = recorded.Add;
            // The link file still names model.rvt as its model, so the second window asks first;
            // Yes lets it take the link over for other.rvt.
            Modal.Answer(Modal.FileDialog(link), Modal.MessageBox("Yes"));
            Handler(second, "ConnectExisting_Click");
            Assert.Equal(link, second.LinkFileName);
            Assert.Equal(other, second.LoadLinkFile(link).CurRevitFile);
            Assert.Equal(2, second.Link.RvtRevNoExported);

            Handler(second, "RemoveLink_Click");
            Assert.Equal("", second.LoadLinkFile(link).CurRevitFile);
            Assert.True(Find(second, "NewLink").Enabled);
            Assert.False(Find(second, "RemoveLink").Enabled);
            Assert.Equal("No valid link file found", Find(second, "TxtBidirectionalLink").Text);
            // The model was given the link path three times and then an empty path by the removal.
            // Saving with no link adds nothing, so the count stays at 4.
            Assert.Equal(new[] { link, link, link, "" }, recorded);
            Handler(second, "SaveLink_Click");
            Assert.Equal(4, recorded.Count);
            second.Close();
        }

        [Fact]
        public void LinkFromAnOlderVersionIsRefused()
        {
            string link = Path.Combine(dir, "old.MRLnk");
            var old = new LinkSettings();
            old.Initialise();
            // A LinkVerNo that the window treats as older, as the assertion on its text shows.
            old.LinkVerNo = 150101;
            using (var writer = new StreamWriter(link))
                new XmlSerializer(typeof(LinkSettings)).Serialize(writer, old);

            MSRvtLinkManager window = Open(Path.Combine(dir, "model.rvt"), link);
            Assert.Contains("older version", Find(window, "TxtBidirectionalLink").Text);
            Assert.False(Find(window, "GroupBox2").Enabled);
            Assert.True(Find(window, "NewLink").Enabled);

            // Connecting to it is refused too: the file stays as it was and the model records nothing.
            var recorded = new List<string>();
            window.SaveLinkInModelFile = recorded.Add;
            Modal.Answer(Modal.FileDialog(link));
            Handler(window, "ConnectExisting_Click");
            // The older file is left as Initialise wrote it, with no model bound, and
            // SaveLinkInModelFile is never called.
            Assert.Equal("", window.LoadLinkFile(link).CurRevitFile);
            Assert.Empty(recorded);

            // A link of another model, declined, leaves the window with no link.
            string other = Path.Combine(dir, "other.MRLnk");
            var bound = new LinkSettings();
            bound.Initialise();
            bound.CurRevitFile = Path.Combine(dir, "other.rvt");
            using (var writer = new StreamWriter(other))
                new XmlSerializer(typeof(LinkSettings)).Serialize(writer, bound);
            // This link is bound to other.rvt, so the window asks; No declines it.
            Modal.Answer(Modal.FileDialog(other), Modal.MessageBox("No"));
            Handler(window, "ConnectExisting_Click");
            Assert.Equal("No valid link file found", Find(window, "TxtBidirectionalLink").Text);
            Assert.Empty(recorded);
            window.Close();
        }

        [Fact]
        public void EachButtonReachesItsActionOrWindow()
        {
            // Each of these handlers only records its action and hides the window, so the caller
            // can read window.action afterwards.
            var buttons = new Dictionary<string, MSRvtLinkManager.Actions>
            {
                { "SubmitChanges_Click", MSRvtLinkManager.Actions.ExportToLink },
                { "UpdateModel_Click", MSRvtLinkManager.Actions.ImportFromLink },
                { "ExptStandAlone_Click", MSRvtLinkManager.Actions.ExportToMSR },
                { "ChooseSel_Click", MSRvtLinkManager.Actions.ChangeSelection },
            };
            foreach (var button in buttons)
            {
                MSRvtLinkManager window = Open(Path.Combine(dir, "model.rvt"));
                Handler(window, button.Key);
                // A fresh window is opened for each button, because the handler leaves the
                // previous one hidden.
                Assert.Equal(button.Value, window.action);
                Assert.False(window.Visible);
            }

            string msr = Path.Combine(dir, "model.MSR");
            File.WriteAllText(msr, "");
            MSRvtLinkManager import = Open(Path.Combine(dir, "model.rvt"));
            Modal.Answer(Modal.FileDialog(msr));
            Handler(import, "ImportExchFileToNewModel_Click");
            Assert.Equal(MSRvtLinkManager.Actions.ImportFromMSR, import.action);
            Assert.Equal(msr, import.StandaloneExchFile);

            var opened = new List<Form>();
            MSRvtLinkManager database = Open(Path.Combine(dir, "model.rvt"));
            // Each answer is queued before the click that opens that form; opened must hold two
            // entries after both clicks, one per form reached.
            Modal.Answer(Modal.Close<MS_RSM_Form>(opened));
            Handler(database, "OpenDatabase_Click");
            Modal.Answer(Modal.Close<DefaultConnection>(opened));
            Handler(database, "ConnectionSettings_Click");
            Assert.Equal(2, opened.Count);
            database.Close();
        }

        [Fact]
        public void IncludeUserSectionsIsKeptBetweenRuns()
        {
            bool before = MySettings.Default.IncludeUserSections;
            MSRvtLinkManager window = Open(Path.Combine(dir, "model.rvt"));
            ((CheckBox)Find(window, "ChkIncludeUserSections")).Checked = !before;
            window.Close();
            // Reload rereads the stored settings, so the new value must have been saved when the
            // window closed; a newly built window must also show it.
            MySettings.Default.Reload();
            Assert.Equal(!before, MySettings.Default.IncludeUserSections);
            Assert.Equal(!before, ((CheckBox)Find(new MSRvtLinkManager(), "ChkIncludeUserSections")).Checked);
            // Puts back the user's own value and saves it, since the setting persists beyond the
            // test run.
            MySettings.Default.IncludeUserSections = before;
            MySettings.Default.Save();
        }
    }
}
