// Stand-in for Revit, the host program (Revit can't run here): opens a stand-in Revit application and a
// document, lists the document's elements and runs the add-in command MelriLix.LinkManager the way
// Revit's ribbon button would.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

namespace RevitHost
{
    public static class Program
    {
        /// <summary>
        /// RevitHost.exe [--version 2022] [--library metric-library-folder] [document path]:
        /// a new document, saved at the path when one is given (an unsaved one otherwise).
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new RevitApplication { VersionNumber = "2022" };
            string path = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--version") app.VersionNumber = args[++i];
                else if (args[i] == "--library") app.LibraryPaths["Metric Library"] = args[++i];
                else path = args[i];
            }
            Document doc = app.NewProjectDocument();
            if (path != null) doc.SaveAs(path);
            Application.EnableVisualStyles();
            // as Windows Forms on Windows: an exception in a window's handler is shown and the program goes on
            Application.ThreadException += (sender, e) => MessageBox.Show(e.Exception.Message, "Unhandled exception");
            Application.Run(new HostWindow(app, doc));
        }
    }

    /// <summary>The host's main window: the model's elements and the add-in's button.</summary>
    public class HostWindow : Form
    {
        private readonly RevitApplication app;
        private readonly Document doc;
        private readonly ListView elements = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true };

        public HostWindow(RevitApplication app, Document doc)
        {
            this.app = app;
            this.doc = doc;
            Text = "Revit " + app.VersionNumber + " (stand-in) - " + doc.Title;
            ClientSize = new Size(1200, 600);
            foreach (string column in new[] { "Id", "Category", "Type", "Level", "Location (mm)", "Parameters" })
                elements.Columns.Add(column, column == "Parameters" ? 330 : column == "Location (mm)" || column == "Type" ? 250 : 90);
            var run = new Button { Text = "RenleDor Link", Dock = DockStyle.Top, Height = 32 };
            run.Click += (s, e) => RunCommand();
            Controls.Add(elements);
            Controls.Add(run);
            FillList();
        }

        /// <summary>Runs LinkManager.Execute as Revit's button does and shows a failed command's message or exception.</summary>
        public Result RunCommand()
        {
            string message = "";
            Result result;
            try
            {
                result = new MelriLix.LinkManager().Execute(new ExternalCommandData(new UIApplication(app)), ref message, new ElementSet());
            }
            catch (Exception ex)
            {
                // as Revit: an exception that leaves the command fails it, the document stays open
                result = Result.Failed;
                message = ex.Message;
            }
            if (result == Result.Failed && message != "") MessageBox.Show(this, message, "Revit");
            Text = "Revit " + app.VersionNumber + " (stand-in) - " + doc.Title;
            FillList();
            return result;
        }

        private void FillList()
        {
            elements.Items.Clear();
            foreach (Element e in new FilteredElementCollector(doc))
            {
                if (e is ElementType || e is Family) continue;
                elements.Items.Add(new ListViewItem(new[] { e.Id.ToString(), e.Category?.Name ?? e.GetType().Name, TypeOf(e), LevelOf(e), LocationOf(e), ParametersOf(e) }));
            }
        }

        private static string TypeOf(Element e) =>
            e is FamilyInstance i ? i.Symbol.Family.Name + " : " + i.Symbol.Name
            : e is Wall w ? "Wall : " + w.WallType.Name
            : e is Floor f ? "Floor : " + f.FloorType.Name
            : e.GetType().Name + " " + e.Name;

        private string LevelOf(Element e)
        {
            if (e is Level level) return Mm(level.Elevation);
            if (e is Wall) return doc.GetElement(e.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId())?.Name ?? "";
            if (e is Floor floor) return doc.GetElement(floor.LevelId)?.Name ?? "";
            Parameter p = e.Parameters.Cast<Parameter>().FirstOrDefault(x => x.StorageType == StorageType.ElementId && x.Definition.Name.Contains("LEVEL"));
            return p == null ? "" : doc.GetElement(p.AsElementId())?.Name ?? "";
        }

        private static string LocationOf(Element e)
        {
            if (e.Location is LocationCurve c) return Point(c.Curve.GetEndPoint(0)) + " - " + Point(c.Curve.GetEndPoint(1));
            if (e.Location is LocationPoint p) return Point(p.Point);
            if (e is Floor f) return string.Join(" - ", f.GetBoundary().Select(x => Point(x.GetEndPoint(0))));
            return e is Grid g ? Point(g.Curve.GetEndPoint(0)) + " - " + Point(g.Curve.GetEndPoint(1)) : "";
        }

        /// <summary>The link's parameters (MS_..., MSRLnkFile) that hold a value.</summary>
        private static string ParametersOf(Element e) => string.Join("; ", e.Parameters.Cast<Parameter>()
            .Where(p => p.Definition.Name.StartsWith("MS"))
            .Select(p => new { p.Definition.Name, Value = p.StorageType == StorageType.Double ? (p.AsDouble() == 0 ? "" : p.AsDouble().ToString(CultureInfo.InvariantCulture)) : p.StorageType == StorageType.Integer ? (p.AsInteger() == 0 ? "" : p.AsInteger().ToString()) : p.AsString() })
            .Where(p => !string.IsNullOrEmpty(p.Value))
            .Select(p => p.Name + "=" + p.Value));

        private static string Point(XYZ p) => "(" + Mm(p.X) + ", " + Mm(p.Y) + ", " + Mm(p.Z) + ")";

        private static string Mm(double feet) => Math.Round(feet * 304.8).ToString(CultureInfo.InvariantCulture);
    }
}
