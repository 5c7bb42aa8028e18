using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BelveVo;
using MelriLix;
using Xunit;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

namespace Tests.LinkManagerCommand
{
    /// <summary>The add-in command as the host runs it, the link window and dialogs answered from a timer.</summary>
    public class LinkManagerTests : IDisposable
    {
        /// <summary>
        /// Created at construction, so the folder exists before the constructor puts paths into it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lm-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly RevitApplication app = new RevitApplication();
        readonly string model, link;
        Document doc;
        FamilyInstance beam;

        public LinkManagerTests()
        {
            // Revit's shared parameter file points into this test's folder and is deleted with it.
            app.SharedParametersFilename = Path.Combine(dir, "params.txt");
            model = Path.Combine(dir, "model.rvt");
            link = Path.Combine(dir, "job.MRLnk");
        }

        public void Dispose()
        {
            // Trace listeners are process-wide. Clearing them keeps any added during a run from
            // outliving the test.
            System.Diagnostics.Trace.Listeners.Clear();
            Directory.Delete(dir, true);
        }

        /// <summary>A saved model with a beam and a column (not a new model for the link window).</summary>
        void Model()
        {
            // Needs a template with at least two levels and the symbols "Steel Framing" and "Steel
            // Column"; First throws otherwise.
            doc = app.NewProjectDocument();
            var levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            FamilySymbol framing = symbols.First(s => s.Name == "Steel Framing"), col = symbols.First(s => s.Name == "Steel Column");
            // Revit places no instance of an inactive symbol.
            framing.Activate();
            col.Activate();
            // A 6 m beam at 4 m height, given in feet, on the second level. The column rises from
            // the lowest level to that one.
            beam = doc.Create.NewFamilyInstance(Line.CreateBound(new XYZ(0, 0, 4 / 0.3048), new XYZ(6 / 0.3048, 0, 4 / 0.3048)), framing, levels[1], StructuralType.Beam);
            doc.Create.NewFamilyInstance(new XYZ(0, 0, 0), col, levels[0], StructuralType.Column).get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).Set(levels[1].Id);
            // Saved, so the command finds a document that has a path.
            doc.SaveAs(model);
        }

        Result Run()
        {
            string message = "";
            // Executes the command as the host does, with an empty message and element set.
            return new global::MelriLix.LinkManager().Execute(new ExternalCommandData(new UIApplication(app)), ref message, new ElementSet());
        }

        /// <summary>Clicks a button of the link window (its tab brought up), or closes it when button is null.</summary>
        static Func<Form, bool> Window(string button, Action<MSRvtLinkManager> look = null) => form =>
        {
            if (!(form is MSRvtLinkManager w)) return false;
            look?.Invoke(w);
            // after the timer's tick: a dialog the button opens must not block the next answers
            w.BeginInvoke(new Action(() =>
            {
                if (button == null) { w.Close(); return; }
                // Buttons are found by caption anywhere in the window. First throws when none
                // matches.
                Button b = Modal.All(w).OfType<Button>().First(x => x.Text == button);
                // Every enclosing tab page is brought to front. A button on a hidden page is not
                // visible, and PerformClick then raises no click.
                for (System.Windows.Forms.Control c = b; c != null; c = c.Parent)
                    if (c is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
                b.PerformClick();
            }));
            return true;
        };

        /// <summary>Reads the summary window's lines and closes it.</summary>
        static Func<Form, bool> Summary(List<string> lines) => form =>
        {
            if (!(form is ExportSummaryForm)) return false;
            // The first text box holds the summary, one count per line, such as "Frames: 1".
            lines.AddRange(form.Controls.OfType<TextBox>().First().Lines);
            form.Close();
            return true;
        };

        /// <summary>Sets the start-export window's choices and presses OK.</summary>
        static Func<Form, bool> StartExport(Action<StartExportMSForm> set) => form =>
        {
            if (!(form is StartExportMSForm f)) return false;
            set(f);
            f.BeginInvoke(new Action(() => Modal.All(f).OfType<Button>().First(b => b.Text == "OK").PerformClick()));
            return true;
        };

        /// <summary>
        /// Searches nested controls by name. Indexing throws when the name is missing.
        /// </summary>
        static T Control<T>(Form form, string name) where T : System.Windows.Forms.Control => (T)form.Controls.Find(name, true)[0];

        /// <summary>
        /// The link path kept in the project information parameter MSRLnkFile.
        /// </summary>
        string StoredLink() => doc.ProjectInformation.Parameters.Cast<Parameter>().First(p => p.Definition.Name == "MSRLnkFile").AsString();

        /// <summary>
        /// Read from disk on each call, so checks see what the command saved.
        /// </summary>
        LinkSettings LinkFile() => new MSRvtLinkManager().LoadLinkFile(link);

        [Fact]
        public void CommandBindsParametersAndKeepsTheLinkInTheModel()
        {
            Model();
            // Answers follow the order the forms come up: the window, the file dialog for the new
            // link, then the window again to close it.
            Modal.Answer(Window("Create New Link"), Modal.FileDialog(link), Window(null));
            Assert.Equal(Result.Succeeded, Run());
            Assert.EndsWith("RenleDor\\RevitAddin", MsData<string, string>.ProgramDataDirectory);
            Assert.Contains(beam.Parameters.Cast<Parameter>(), p => p.Definition.Name == "MS_Id");
            Assert.Equal(link, StoredLink());

            // read back on the next run; a removed link is recorded as ""
            string shown = null;
            // shown is taken when the window opens, before removal, so it proves the stored path
            // was read back.
            Modal.Answer(Window("Remove Existing Link", w => shown = w.LinkFileName), Window(null));
            Assert.Equal(Result.Succeeded, Run());
            Assert.Equal(link, shown);
            Assert.Equal("", StoredLink());
        }

        [Fact]
        public void NoDocumentIsRefusedAndAnUnsavedOneIsSavedFirst()
        {
            // With no document open there is a message, and the command is cancelled.
            Modal.Answer(Modal.MessageBox("OK"));
            Assert.Equal(Result.Cancelled, Run());

            doc = app.NewProjectDocument();
            var seen = new List<string>();
            // An unsaved document brings a message and a save dialog. The window then opens on the
            // saved path.
            Modal.Answer(Modal.MessageBox("OK"), Modal.FileDialog(model), Window(null, w => seen.Add(w.RevitFileName)));
            Assert.Equal(Result.Succeeded, Run());
            Assert.Equal(new[] { model }, seen);
            Assert.Equal(model, doc.PathName);
        }

        [Fact]
        public void ChangeSelectionKeepsThePickedIdsInTheLinkFile()
        {
            Model();
            int[] reopened = null;
            Modal.Answer(Window("Create New Link"), Modal.FileDialog(link),
                Window("Change Selection", w => Control<RadioButton>(w, "RadioButton2").Checked = true),
                form =>
                {
                    if (form.Text != "Please select elements to be included in the Link") return false;
                    var list = form.Controls.OfType<CheckedListBox>().First();
                    // Items begin with the element id and a colon, and the beam's item is checked.
                    list.SetItemChecked(list.Items.Cast<object>().ToList().FindIndex(x => x.ToString().StartsWith(beam.Id + ":")), true);
                    form.BeginInvoke(new Action(() => form.AcceptButton.PerformClick()));
                    return true;
                },
                Window(null, w => reopened = w.Link.SelectedIds));
            Assert.Equal(Result.Succeeded, Run());
            Assert.Equal(new[] { beam.Id.IntegerValue }, reopened);
            // The selection flag and the picked ids are both saved to the link file.
            Assert.True(LinkFile().SelectedElems);
            Assert.Equal(new[] { beam.Id.IntegerValue }, LinkFile().SelectedIds);
        }

        [Fact]
        public void StandAloneExportWritesTheFileItsLogAndTheSummary()
        {
            Model();
            // With no choice changed, the output takes the model's name and folder.
            string rms = Path.Combine(dir, "model.rms"), log = Path.Combine(dir, "model.log");
            var summary = new List<string>();
            Modal.Answer(Window("Export to Stand Alone Exchange file"), StartExport(f => { }), Summary(summary));
            Assert.Equal(Result.Succeeded, Run());
            Assert.Contains("Frames: 1", summary);
            Assert.Contains("Columns: 1", summary);
            Assert.True(File.Exists(rms));
            Assert.Contains("complete!", File.ReadAllText(log));
        }

        [Fact]
        public void ExportSelectedOnlyOverwriteAndEmptyNameRules()
        {
            Model();
            string rms = Path.Combine(dir, "out.rms"), log = Path.Combine(dir, "out.log");
            // An existing file makes the export ask before overwriting.
            File.WriteAllText(rms, "old");
            Action<StartExportMSForm> names = f => { Control<TextBox>(f, "MSFileText").Text = rms; Control<TextBox>(f, "logFileText").Text = log; };

            // selected elements only: the document's current selection; the existing file is overwritten when answered Yes
            new UIDocument(doc).Selection.SetElementIds(new[] { beam.Id });
            var summary = new List<string>();
            Modal.Answer(Window("Export to Stand Alone Exchange file"),
                StartExport(f => { names(f); Control<CheckBox>(f, "ExpSelectedElms").Checked = true; }),
                Modal.MessageBox("Yes"), Summary(summary));
            Assert.Equal(Result.Succeeded, Run());
            // Only the selected beam goes out: one frame, no column.
            Assert.Contains("Frames: 1", summary);
            Assert.Contains("Columns: 0", summary);
            string written = File.ReadAllText(rms);

            // answered No: nothing written
            Modal.Answer(Window("Export to Stand Alone Exchange file"), StartExport(names), Modal.MessageBox("No"));
            // Answering No cancels, and the file stays as the first export left it.
            Assert.Equal(Result.Cancelled, Run());
            Assert.Equal(written, File.ReadAllText(rms));

            // an empty file name: the message, nothing exported
            Modal.Answer(Window("Export to Stand Alone Exchange file"), StartExport(f => Control<TextBox>(f, "MSFileText").Text = ""), Modal.MessageBox("OK"));
            Assert.Equal(Result.Cancelled, Run());
            Assert.Equal(written, File.ReadAllText(rms));
        }

        [Fact]
        public void ANewModelFromALinkWithNoChangedIdsYetRecordsTheCreatedMember()
        {
            doc = app.NewProjectDocument();
            doc.SaveAs(model);
            var settings = new LinkSettings();
            settings.Initialise();
            // ChangedIds starts as an empty array, and revision 1 is recorded as exported from the
            // other side.
            settings.ChangedIds = new int[0];
            settings.MSRevNoExported = 1;
            using (var w = new StreamWriter(link)) new System.Xml.Serialization.XmlSerializer(typeof(LinkSettings)).Serialize(w, settings);
            // The revision file's name is the link's stem plus that revision number: job1.MSR.
            File.WriteAllText(Path.Combine(dir, "job1.MSR"), "*VERSION\r\n   15.02.01\r\n*UNIT\r\n   kN, m\r\n*STORY\r\n   Level 1,  0,  YES\r\n   Level 2,  4,  NO\r\n" +
                "*SECTION\r\n   1,  steelISection,  UB 203x133x25,  Steel,  UB-Universal Beams,  0.2032, 0.1332, 0.0057, 0.0078, 0.0076, 0, 0, 0, 0, 0, 0, 0,  UB\r\n" +
                "*ELEMENT\r\n   1,  BEAM,  1,  1,  1,  2,  0,  0, 0, 4,  6, 0, 4\r\n*REVITMGTMAP\r\n  9001, 1, element\r\n");

            Modal.Answer(Window("Create New Model from Link", w => w.LinkFileName = link), Modal.MessageBox("Yes"), Summary(new List<string>()));
            Assert.Equal(Result.Succeeded, Run());
            int created = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Single().Id.IntegerValue;
            // The map's id 9001 comes first, then the id of the beam just created.
            Assert.Equal(new[] { 9001, created }, LinkFile().ChangedIds);
        }

        [Fact]
        public void SubmitChangesWritesTheRevisionMovedOnOnlyOnceTheOtherSideImportedTheLastOne()
        {
            Model();
            // Revision files are the link's stem plus the number, such as job1.RMS and job1Revit
            // Export.log.
            string stem = Path.Combine(dir, "job");
            var summary = new List<string>();
            Modal.Answer(Window("Create New Link"), Modal.FileDialog(link), Window("Submit Changes to Link"), Summary(summary));
            Assert.Equal(Result.Succeeded, Run());
            Assert.Contains("Frames: 1", summary);
            Assert.True(File.Exists(stem + "1.RMS"));
            Assert.Contains("complete!", File.ReadAllText(stem + "1Revit Export.log"));
            Assert.Equal(1, LinkFile().RvtRevNoExported);

            // revision 1 not yet imported: rewritten under the same number
            File.Delete(stem + "1.RMS");
            Modal.Answer(Window("Submit Changes to Link"), Summary(new List<string>()));
            Assert.Equal(Result.Succeeded, Run());
            Assert.True(File.Exists(stem + "1.RMS"));
            Assert.False(File.Exists(stem + "2.RMS"));
            Assert.Equal(1, LinkFile().RvtRevNoExported);

            // imported by the other side: the next one is revision 2
            LinkSettings settings = LinkFile();
            // Recorded as imported by the other side and written back to the link file.
            settings.RvtRevNoImportedtoMS = 1;
            using (var w = new StreamWriter(link)) new System.Xml.Serialization.XmlSerializer(typeof(LinkSettings)).Serialize(w, settings);
            Modal.Answer(Window("Submit Changes to Link"), Summary(new List<string>()));
            Assert.Equal(Result.Succeeded, Run());
            Assert.True(File.Exists(stem + "2.RMS"));
            Assert.Equal(2, LinkFile().RvtRevNoExported);
        }
    }
}
