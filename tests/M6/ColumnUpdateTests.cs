using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BelveVo;
using MelriLix;
using Xunit;
using Settings = TalvaTo.Properties.Settings;

namespace Tests.M6
{
    /// <summary>M6: vertical columns of a model created from a link, updated from its next revision.</summary>
    public class ColumnUpdateTests : IDisposable
    {
        readonly int pk = new Random().Next(100000, int.MaxValue - 10);
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "m6c-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string columns = "UC-Universal Columns " + Guid.NewGuid().ToString("N");
        readonly Autodesk.Revit.ApplicationServices.Application app = new Autodesk.Revit.ApplicationServices.Application();
        readonly Document doc;
        readonly string link;

        public ColumnUpdateTests()
        {
            string lib = Path.Combine(dir, "Library");
            Setup.Family(Path.Combine(lib, "Structural Columns", "Steel", columns), ",d##length##millimeters,bf##length##millimeters,tw##length##millimeters,tf##length##millimeters,k##length##millimeters",
                "UC 203x203x46,203.2,203.6,7.2,11.0,21.2");
            Setup.Sql(Settings.Default.RenleDorMappingConnection, "INSERT INTO [I-Sections] ([PK], [Revit Framing/Column], [Revit Family Name], [RenleDor Section Type], [Path], [D], [B], [tw], [T], [r1]) " +
                "VALUES (@p0, 'Column', @p1, 'UC', 'C:\\Library', 'd', 'bf', 'tw', 'tf', 'k=r1+T; r1=k-tf')", pk, columns);
            app.LibraryPaths["Metric Library"] = lib;
            Setup.NewRevitSession();
            app.SharedParametersFilename = Path.Combine(dir, "parameters.txt");
            File.WriteAllText(app.SharedParametersFilename, "");
            doc = app.NewProjectDocument();
            doc.SaveAs(Path.Combine(dir, "model.rvt"));
            link = Path.Combine(dir, "job.MRLnk");
            var settings = new LinkSettings();
            settings.Initialise();
            Save(settings);
        }

        public void Dispose()
        {
            Setup.NewRevitSession();
            System.Diagnostics.Trace.Listeners.Clear();
            Setup.Sql(Settings.Default.RenleDorMappingConnection, "DELETE FROM [I-Sections] WHERE [PK] = @p0", pk);
            Directory.Delete(dir, true);
        }

        void Save(LinkSettings settings)
        {
            using (var writer = new StreamWriter(link))
                new XmlSerializer(typeof(LinkSettings)).Serialize(writer, settings);
        }

        LinkSettings Load()
        {
            using (var reader = new FileStream(link, FileMode.Open))
                return (LinkSettings)new XmlSerializer(typeof(LinkSettings)).Deserialize(reader);
        }

        /// <summary>The other program's export of this revision: its file and the link's revision number.</summary>
        void Export(int revision, string elements, string map)
        {
            File.WriteAllText(Path.Combine(dir, "job" + revision + ".MSR"), ($@"*VERSION
   15.02.01
*UNIT
   kN, m
*STORY
   Level 1,  0,  YES
   Level 2,  4,  NO
*MATERIAL-MS
   1,  STEEL,  S275,  275,  0
*SECTION
   1,  steelISection,  UC 203x203x46,  Steel,  {columns},  0.2032, 0.2036, 0.0072, 0.011, 0.0102, 0, 0, 0, 0, 0, 0, 0,  UC
*ELEMENT
{elements}
*REVITMGTMAP
{map}
").Replace("\r\n", "\n").Replace("\n", "\r\n"));
            LinkSettings settings = Load();
            settings.MSRevNoExported = revision;
            Save(settings);
        }

        /// <summary>Runs the command from the link window's button, then answers the given windows and closes the summary.</summary>
        void Execute(string button, params Func<Form, bool>[] answers)
        {
            Modal.Answer(new Func<Form, bool>[] { form =>
            {
                if (!(form is MSRvtLinkManager window)) return false;
                if (window.LinkFileName == "") window.LinkFileName = link;
                Modal.All(window).OfType<Button>().First(b => b.Text == button).PerformClick();
                return true;
            } }.Concat(answers).Concat(new[] { Modal.Click<ExportSummaryForm>("OK") }).ToArray());
            string message = "";
            Assert.Equal(Result.Succeeded, new LinkManager().Execute(new ExternalCommandData(new UIApplication(app)), ref message, new ElementSet()));
        }

        static double Turn(FamilyInstance column) => Math.Round(((LocationPoint)column.Location).Rotation * 180 / Math.PI % 360 + 360) % 360;

        [Fact]
        public void ColumnTurnedToAnAngleFacesAsANewColumnPlacedAtIt()
        {
            Export(1, "   1,  BEAM,  1,  1,  1,  2,  30,  0, 0, 0,  0, 0, 4", "  9001, 1, element");
            Execute("Create New Model from Link", Modal.MessageBox("Yes"));
            int id = Load().ChangedIds[2];

            // column 1 turned from 30 to 0 degrees, column 2 new at 0 degrees
            Export(2, "   1,  BEAM,  1,  1,  1,  2,  0,  0, 0, 0,  0, 0, 4\n   2,  BEAM,  1,  1,  3,  4,  0,  6, 0, 0,  6, 0, 4", $"  {id}, 1, element\n  9002, 2, element");
            Execute("Update Model from Link", Modal.Click<ReviewUpdateDiffForm>("O.K."));

            var placed = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(i => i.StructuralType == StructuralType.Column).ToList();
            Assert.Equal(2, placed.Count);
            Assert.Equal(Turn(placed.Single(c => c.Id.IntegerValue != id)), Turn(placed.Single(c => c.Id.IntegerValue == id)));
        }
    }
}
