/*
 * Exports a small structural Revit model to a text model file and checks the result with the
 * readers the import uses. The constructor builds the model, and xUnit runs it again for every
 * test, so each test gets its own model and temporary folder. Lengths are written in millimetres
 * and turned into Revit's feet by Ft, so a 4000 mm level comes back as 4.0 in a metre export and
 * 4000 in a millimetre one. Tests change static state (RevitToMS fields, trace listeners, the
 * thread culture), and this state is reset in finally blocks or Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using MelriLix;
using Revit.MS;
using Xunit;
using ElementType = MelriLix.ElementType;

namespace Tests.Export
{
    /// <summary>
    /// The .RMS export through RevitToMS.ExportToRMS, its records read back by the import's
    /// readers, and the rules of ExportToMS: selected elements only, what is skipped, units.
    /// </summary>
    public class ExportTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
        readonly Autodesk.Revit.ApplicationServices.Application app = new Autodesk.Revit.ApplicationServices.Application();
        readonly Document doc;
        readonly Level level1, level2;
        readonly FamilyInstance beam, column, brace;
        readonly Wall wall;
        readonly Floor floor;

        /// <summary>
        /// Revit's internal length unit is the foot, which is 304.8 mm; Ft(6000) gives about 19.685
        /// ft.
        /// </summary>
        static double Ft(double mm) => mm / 304.8;
        static XYZ P(double x, double y, double z) => new XYZ(Ft(x), Ft(y), Ft(z));

        /// <summary>
        /// Joins each point to the next and the last point back to the first, so four corners give
        /// a closed loop of four lines, as the wall profile and floor outline need.
        /// </summary>
        static IList<Curve> Loop(params XYZ[] points) =>
            points.Select((p, i) => (Curve)Line.CreateBound(p, points[(i + 1) % points.Length])).ToList();

        /// <summary>Two levels (0, 4 m), two grids, a beam, a column, a brace, a wall and a floor.</summary>
        public ExportTests()
        {
            Directory.CreateDirectory(dir);
            doc = app.NewProjectDocument();
            // Ordering by elevation makes level1 the lower level and level2 the upper one; the new
            // document has to hold at least two levels.
            var levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
            level1 = levels[0];
            level2 = levels[1];
            Grid.Create(doc, Line.CreateBound(P(0, -1000, 0), P(0, 7000, 0))).Name = "A";
            Grid.Create(doc, Line.CreateBound(P(-1000, 0, 0), P(7000, 0, 0))).Name = "1";
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            // First throws InvalidOperationException when the template has no type of that name.
            FamilySymbol framing = symbols.First(s => s.Name == "Steel Framing"), col = symbols.First(s => s.Name == "Steel Column");
            // Revit refuses to place instances of a family type until it has been activated.
            framing.Activate();
            col.Activate();
            beam = doc.Create.NewFamilyInstance(Line.CreateBound(P(0, 0, 4000), P(6000, 0, 4000)), framing, level2, StructuralType.Beam);
            column = doc.Create.NewFamilyInstance(P(0, 0, 0), col, level1, StructuralType.Column);
            // With its top on level2 the column runs from 0 to 4 m, which is why its exported
            // coordinates end in 0, 0, 4.
            column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).Set(level2.Id);
            brace = doc.Create.NewFamilyInstance(Line.CreateBound(P(6000, 6000, 0), P(0, 6000, 4000)), framing, level1, StructuralType.Brace);
            ElementId wallType = new FilteredElementCollector(doc).OfClass(typeof(WallType)).First().Id;
            // The profile lies in the plane x = 6000 mm; its third corner is (6, 6, 4) in metres,
            // the point that the wall check later reads from coordinates 6 to 8.
            wall = Wall.Create(doc, Loop(P(6000, 0, 0), P(6000, 6000, 0), P(6000, 6000, 4000), P(6000, 0, 4000)), wallType, level1.Id, true);
            var outline = new CurveLoop();
            foreach (Curve c in Loop(P(0, 0, 4000), P(6000, 0, 4000), P(6000, 6000, 4000), P(0, 6000, 4000))) outline.Append(c);
            ElementId floorType = new FilteredElementCollector(doc).OfClass(typeof(FloorType)).First().Id;
            floor = Floor.Create(doc, new List<CurveLoop> { outline }, floorType, level2.Id);
        }

        public void Dispose()
        {
            // Removes any trace listener a test left behind, so the next test does not write into
            // a deleted folder.
            System.Diagnostics.Trace.Listeners.Clear();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Calls the list's PopulateOriginal(string[]) by reflection with every line of the file,
        /// so one helper fills list types that share no interface, and returns the list for
        /// chaining. A type without that method makes GetMethod return null and the Invoke throw.
        /// </summary>
        static T Read<T>(T list, string file) where T : class
        {
            string[] data = File.ReadAllLines(file);
            typeof(T).GetMethod("PopulateOriginal").Invoke(list, new object[] { data });
            return list;
        }

        /// <summary>Runs ExportToMS as RevitToMS does, without the summary window.</summary>
        string Export(string length, bool selectedOnly, params Element[] selected)
        {
            string file = Path.Combine(dir, "model.RMS");
            // The static conversion factors must be set before ExportToMS is built, because the
            // export reads the unit setup from RevitToMS.
            RevitToMS.unitConversion = new UnitConversionFactors(length, "kN");
            var export = new ExportToMS(new UIDocument(doc), file, "15.02.01", "", "kN", length, selectedOnly,
                selected.Select(e => e.Id).ToList(), 0, 0, "", "2023");
            Assert.True(export.getElementData());
            Assert.True(export.writeRevitModelToMS());
            return file;
        }

        [Fact]
        public void StandAloneExportWritesTheModelTheImportReadsBack()
        {
            RevitToMS.MSFile = Path.Combine(dir, "model.RMS");
            RevitToMS.Logfilepath = Path.Combine(dir, "model.log");
            string[] summary = null;
            // The summary window opens while ExportToRMS runs. The timer ticks on the UI thread
            // every 100 ms; once the form is up, it copies the text box lines and closes the form
            // so the export can finish.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<ExportSummaryForm>().FirstOrDefault();
                if (form == null) return;
                timer.Stop();
                summary = form.Controls.OfType<TextBox>().First().Lines;
                form.Close();
            };
            timer.Start();
            var export = new RevitToMS { m_doc = new UIDocument(doc) };
            Assert.True(export.ExportToRMS(new ExternalCommandData(new UIApplication(app)), "m", "kN", false, new List<ElementId>(), 0, 0, false));

            string file = RevitToMS.MSFile;
            Assert.Contains("Frames: 2", summary);
            Assert.Contains("Columns: 1", summary);
            Assert.Contains("complete!", File.ReadAllText(RevitToMS.Logfilepath));

            // read as the import reads a base file: the same file as base and revision gives no change
            var data = new MSToDataModel();
            Assert.True(data.ReadOrigMelriLixMappingData(file) && data.ReadRevisedMelriLixMappingData(file));
            Assert.True(data.ReadOriginalMsData(file) && data.ReadRevisedMSData(file));
            Assert.Empty(data.DiffOfOrigAndRevisedMS());
            // Feet to metres, since the export was asked for m.
            Assert.Equal(0.3048, MSDataUnitSystem.Unit.LengthRatio, 6);

            var stories = data.DataStoryList.Revised;
            // The upper level at 4000 mm comes back as 4.0 in metres.
            Assert.Equal(4.0, stories[level2.Id.IntegerValue].level, 6);
            Assert.Equal("Level 1", stories[level1.Id.IntegerValue].sName);
            // Grid A runs from y = -1000 to 7000 mm, so its end is 7.0 m.
            Assert.Equal(7.0, data.DataGridLineList.Revised["A"].Y2, 6);
            Assert.Equal(2, data.DataGridLineList.Revised.Count);

            var map = data.DataMelriLixMappingList.Revised;
            var elements = data.DataElementList.Revised;
            // Goes from a Revit element id through the mapping list to the element's number in the
            // exported file, and from that number to the element.
            MsElement Of(Element e) => elements[map[e.Id.IntegerValue].m_iMSNumber];
            Assert.Equal(5, elements.Count);
            // Start (0, 0, 4) and end (6, 0, 4), in metres.
            Assert.Equal(new[] { 0, 0, 4, 6, 0, 4.0 }, Of(beam).Coordinates.Select(x => Math.Round(x, 6)));
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 4.0 }, Of(column).Coordinates.Select(x => Math.Round(x, 6)));
            Assert.Equal(ElementType.BRACE, Of(brace).Type);
            Assert.Equal(ElementType.WALL, Of(wall).Type);
            Assert.Equal(new[] { 6, 6, 4.0 }, Of(wall).Coordinates.Skip(6).Take(3).Select(x => Math.Round(x, 6)));
            // Five points of three coordinates each for the four-corner outline.
            Assert.Equal(5 * 3, Of(floor).Coordinates.Length);

            Assert.Equal("Steel Framing", data.DataSectionList.RevisedMSListFromISEC(Of(beam).SectionId).name);
            Assert.Equal("Steel Column", data.DataSectionList.RevisedMSListFromISEC(Of(column).SectionId).name);
            // 0.3 m here; the millimetre test expects 300 for the same floor.
            Assert.Equal(0.3, data.DataSurfaceList.Revised[Of(floor).SurfaceId].ThicknessIn, 6);
            Assert.Equal(MaterialType.CONC, data.DataMaterialList.Revised[Of(wall).MaterialId].type);
        }

        [Fact]
        public void SelectedOnlyExportsTheSelectedMembersWithAllLevelsAndGrids()
        {
            // Only the beam and the wall are selected; levels and grids are still expected in
            // full.
            string file = Export("m", true, beam, wall);

            var elements = Read(new DataElementList(), file).Original.Values;
            Assert.Equal(new[] { ElementType.BEAM, ElementType.WALL }, elements.Select(e => e.Type).ToArray());
            Assert.Equal(2, Read(new DataStoryList(), file).Original.Count);
            Assert.Equal(2, Read(new DataGridLineList(), file).Original.Count);
            // The mapping keys follow the order in which the ids were passed.
            Assert.Equal(new[] { beam.Id.IntegerValue, wall.Id.IntegerValue }, Read(new DataMelriLixMappingList(), file).MelriLixMappingList.Keys);
        }

        [Fact]
        public void WhatCannotBeExportedIsLoggedAndLeftOut()
        {
            string log = Path.Combine(dir, "skip.log");
            System.Diagnostics.Trace.Listeners.Clear();
            // Trace output from the export goes to skip.log. It is flushed and the listener
            // removed before the file is read.
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(log));
            // a slanted column, a wall of timber, a point load away from every node
            FamilySymbol col = column.Symbol;
            // The top is 1000 mm off in x over a 4000 mm height, so this column is not vertical.
            var slanted = doc.Create.NewFamilyInstance(Line.CreateBound(P(0, 6000, 0), P(1000, 6000, 4000)), col, level1, StructuralType.Column);
            Material wood = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Materials).Cast<Material>().First(m => m.Name.StartsWith("Wood"));
            var timber = (WallType)wall.WallType.Duplicate("Timber");
            CompoundStructure layers = timber.GetCompoundStructure();
            // One 100 mm wood layer as the only structural layer is what makes this wall type
            // timber.
            layers.SetLayers(new[] { new CompoundStructureLayer(Ft(100), MaterialFunctionAssignment.Structure, wood.Id) });
            timber.SetCompoundStructure(layers);
            var timberWall = Wall.Create(doc, Loop(P(0, 0, 0), P(0, 3000, 0), P(0, 3000, 4000), P(0, 0, 4000)), timber.Id, level1.Id, true);
            var dead = LoadCase.Create(doc, "DL", LoadNatureCategory.Dead);
            var load = PointLoad.Create(doc, P(3000, 3000, 2000), new XYZ(0, 0, -10), XYZ.Zero, dead.Id);

            string file = Export("m", false);
            System.Diagnostics.Trace.Flush();
            System.Diagnostics.Trace.Listeners.Clear();

            var map = Read(new DataMelriLixMappingList(), file).MelriLixMappingList;
            Assert.False(map.ContainsKey(slanted.Id.IntegerValue));
            Assert.False(map.ContainsKey(timberWall.Id.IntegerValue));
            // Five members remain: the beam, column, brace, wall and floor from the constructor.
            // The two added here are left out.
            Assert.Equal(5, map.Count);
            Assert.DoesNotContain("*CONLOAD", File.ReadAllText(file));
            string text = File.ReadAllText(log);
            Assert.Contains("Column " + slanted.Id + " is not vertical", text);
            Assert.Contains("Wall " + timberWall.Id + " will not be exported", text);
            Assert.Contains(load.Id + " Load: Not found", text);
        }

        [Fact]
        public void LengthsAndLoadsAreWrittenInTheAskedUnits()
        {
            var dead = LoadCase.Create(doc, "DL", LoadNatureCategory.Dead);
            // 10 kN down at the beam's far end, in Revit's internal force unit
            PointLoad.Create(doc, P(6000, 0, 4000), new XYZ(0, 0, -10000 / 0.3048), XYZ.Zero, dead.Id);

            string file = Export("mm", false);

            Assert.Equal("mm", Read(new MSDataUnitSystem(), file).Original["kN"].LengthUnit);
            Assert.Equal(4000, Read(new DataStoryList(), file).Original[level2.Id.IntegerValue].level, 6);
            var nodes = Read(new DataNodeList(), file).Original.Values;
            Assert.Contains(nodes, n => Math.Abs(n.cx - 6000) < 1e-6 && Math.Abs(n.cz - 4000) < 1e-6);
            // The floor is surface 1, and its 0.3 m thickness is written as 300 in millimetres.
            Assert.Equal(300, Read(new DataSurfaceList(), file).Original[1].ThicknessIn, 6);
            Assert.Equal("DL", Read(new DataSTLoadCaseList(), file).Original["DL"].lcName);
            // ElementAt(2) skips the *CONLOAD line and the line after it; field 3 of that record
            // is the vertical force.
            string conload = File.ReadAllLines(file).SkipWhile(l => !l.StartsWith("*CONLOAD")).ElementAt(2);
            Assert.Equal(-10, double.Parse(conload.Split(',')[3]), 6);
        }

        [Fact]
        public void LoadsAreWrittenInFileUnitsWithADecimalPointInACommaCulture()
        {
            var dead = LoadCase.Create(doc, "DL", LoadNatureCategory.Dead);
            // 2.5 kN down at the beam's far end, 1.5 kN/m2 down on the floor, in Revit's internal units
            PointLoad.Create(doc, P(6000, 0, 4000), new XYZ(0, 0, -2500 / 0.3048), XYZ.Zero, dead.Id);
            // Pressure in Revit's internal unit: 1 Pa equals 0.3048 of it, so 1.5 kN/m2 is -1500 ×
            // 0.3048.
            AreaLoad.Create(doc, floor.Id, new XYZ(0, 0, -1500 * 0.3048), dead.Id);
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture writes 2.5 as "2,5". If the export followed the thread culture, the
            // extra commas would split the records into more than 7 and 13 fields.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            string file;
            try { file = Export("m", false); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }

            string[] Record(string cmd) => File.ReadAllLines(file).SkipWhile(l => !l.StartsWith(cmd)).ElementAt(2).Split(',');
            Assert.Equal(7, Record("*CONLOAD").Length);
            Assert.Equal(-2.5, double.Parse(Record("*CONLOAD")[3], CultureInfo.InvariantCulture), 6);
            Assert.Equal(13, Record("*PRESSURE").Length);
            Assert.Equal(-1.5, double.Parse(Record("*PRESSURE")[9], CultureInfo.InvariantCulture), 6);
        }
    }
}
