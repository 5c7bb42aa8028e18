/*
 * Reads one full .MSR file as a new model, passing empty paths for the base, and checks where each
 * section's values land; the same test is then repeated under a comma-decimal culture. Write saves
 * text with CRLF line ends and is shared with MsrDiffTests. A further test feeds a thickness block
 * straight to DataThicknessList, and the last test shows that a missing path makes a read return
 * false.
 */
using System;
using System.IO;
using System.Linq;
using MelriLix;
using Revit.MS;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// The .MSR readers as the import joins them: MSToDataModel reads a file (new model: no base)
    /// into the Data*List readers.
    /// </summary>
    public class MsrReadTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));

        public MsrReadTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        internal static string Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            // Every \n becomes \r\n; text already holding \r\n would come out with \r\r\n.
            File.WriteAllText(path, text.Replace("\n", "\r\n"));
            return path;
        }

        /// <summary>
        /// Holds comment lines starting with ';', blank lines between blocks, extra trailing fields
        /// on some rows, and vertex rows under the wall and floor, with one blank line inside the
        /// wall's vertices.
        /// </summary>
        const string Msr = @"*VERSION
   15.02.01

*UNIT  ; Unit System
; FORCE, LENGTH
   kN, m

*STORY  ; Stories
; NAME, LEVEL, bFLDIAP, REVITID
   Level 1,  0,  YES,  311, 0, 0, 0, 0, 0
   Roof,  7.5,  NO

*GRIDLINE  ; Grid lines
   A,  0,  0,  -1,  9

*MATERIAL-MS  ; Materials
   1,  STEEL,  S275,  275,  0
   2,  CONC,  C30,  0,  30

*SECTION  ; Sections
; iSEC, SHAPE, NAME, MATERIAL, FAMILY, D1, ..., D12
   1,  steelISection,  UB 203x133x25,  Steel,  UB-Universal Beams,  203.2, 133.2, 7.8, 5.7, 7.6, 0, 0, 0, 0, 0, 0, 12.5,  UC

*THICKNESS  ; Thickness
   1,  WALL,  YES,  0.3,  0.3,  Concrete,  0
   2,  FLOOR,  NO,  0.2,  0.25

*ELEMENT  ; Elements
   1,  BEAM,  1,  1,  2,  1,  0,  0, 0, 4,  6, 0, 4,  2
   2,  BRACE,  1,  1,  3,  4,  30,  0, 0, 0,  6, 0, 4
   3,  CURVEDBEAM,  1,  1,  5,  6,  0,  0:0:4,  3:1:4,  6:0:4,  1
   4,  WALL,  2,  0,  4,  0,  1
      0, 0, 0
      6, 0, 0

      6, 0, 4
      0, 0, 4
   5,  FLOOR,  2,  0,  10,  0,  2
      0, 0, 4
      6, 0, 4
      6, 6, 4
      0, 6, 4
      0, 0, 4
      2, 2, 4
      3, 2, 4
      3, 3, 4
      2, 3, 4
      2, 2, 4
   6,  BEAM,  1,  1,  7,  8,  90,  6, 0, 0,  6, 0, 4

*RESULTS  ; Results
   1, 1.5, 2.5, 0.1, 0.2, 10, 12, 11, -3, -4, 1, 2, 1.5, -1, -2, 50, 20, 0.3, 0.4, 0.5, 12, SD19

*REVITMGTMAP
; RevitID, MGTID,   MGTType
  1001, 1, element
  1002, 2, element
  311, 0, level
  2001, 1, section
";

        [Fact]
        public void ReadsEveryRecordOfANewModelsFile()
        {
            string path = Write(dir, "model1.MSR", Msr);
            var data = new MSToDataModel();

            // An empty base path still counts as a successful read and leaves the base tables
            // empty.
            Assert.True(data.ReadOrigMelriLixMappingData(""));
            Assert.True(data.ReadRevisedMelriLixMappingData(path));
            Assert.True(data.ReadOriginalMsData(""));
            Assert.True(data.ReadRevisedMSData(path));

            // stories: by Revit id, or by elevation in thousandths when the row has none
            Assert.Equal("Level 1", data.DataStoryList.Revised[311].sName);
            Assert.True(data.DataStoryList.Revised[311].bFLDIAP);
            // Roof has no Revit id, so it is keyed by its elevation: 7.5 × 1000 = 7500.
            Assert.Equal(7.5, data.DataStoryList.Revised[7500].level);
            Assert.Equal(9, data.DataGridLineList.Revised["A"].Y2);
            // Length unit m gives the ratio 0.3048, metres per foot.
            Assert.Equal(0.3048, MSDataUnitSystem.Unit.LengthRatio, 6);

            var els = data.DataElementList.Revised;
            // Six values for two end points; the trailing 2 on this row is read as ZJust.
            Assert.Equal(new double[] { 0, 0, 4, 6, 0, 4 }, els[1].Coordinates);
            Assert.Equal(2, els[1].ZJust);
            Assert.Equal(ElementType.BRACE, els[2].Type);
            Assert.Equal(30, els[2].Angle);
            Assert.Equal(ElementType.CURVEDBEAM, els[3].Type);
            // Curved-beam points are written as x:y:z; the middle point becomes MidPoint and the
            // last fills coordinates 3 to 5.
            Assert.Equal(new double[] { 3, 1, 4 }, els[3].MidPoint);
            Assert.Equal(new double[] { 6, 0, 4 }, els[3].Coordinates.Skip(3).Take(3));
            // vertex rows (a blank line among them) belong to their wall/floor, not read as members
            Assert.Equal(ElementType.WALL, els[4].Type);
            // The wall row declares 4 vertices, giving 12 coordinates; Skip(9) is the fourth
            // vertex (0,0,4), which follows the blank line.
            Assert.Equal(new double[] { 0, 0, 4 }, els[4].Coordinates.Skip(9));
            Assert.Equal(1, els[4].SurfaceId);
            Assert.Equal(ElementType.FLOOR, els[5].Type);
            // Ten vertex rows under the floor give 30 coordinates.
            Assert.Equal(30, els[5].Coordinates.Length);
            Assert.Equal(90, els[6].Angle);
            // Vertex rows are not counted as members, so there are six.
            Assert.Equal(6, els.Count);

            Section section = data.DataSectionList.RevisedMSListFromISEC(1);
            Assert.Equal("steelISection", section.shape);
            Assert.Equal("UB 203x133x25", section.name);
            Assert.Equal("UB-Universal Beams", section.familyName);
            // The trailing UC after the twelve dimensions is MsSteelType, and D12 (12.5) is
            // Parameters[11].
            Assert.Equal("UC", section.MsSteelType);
            Assert.Equal(133.2, section.D2);
            Assert.Equal(12.5, section.Parameters[11]);
            // An unknown section number gives a section with an empty name.
            Assert.Equal("", data.DataSectionList.RevisedMSListFromISEC(9).name);

            Assert.Equal("Concrete", data.DataSurfaceList.Revised[1].MaterialName);
            // The second thickness value, 0.25, is ThicknessOut.
            Assert.Equal(0.25, data.DataSurfaceList.Revised[2].ThicknessOut);
            Assert.Equal(MaterialType.CONC, data.DataMaterialList.Revised[2].type);
            Assert.Equal(30, data.DataMaterialList.Revised[2].fc);
            Assert.Equal(12, data.DataResultsList.Revised[1].CompNoOfStuds);
            Assert.Equal("SD19", data.DataResultsList.Revised[1].CompStudType);

            var map = data.DataMelriLixMappingList.Revised;
            // Keyed by Revit id: 1002 maps to MSR member 2, and row 2001 is typed section.
            Assert.Equal(2, map[1002].m_iMSNumber);
            Assert.Equal("section", map[2001].m_sMSType);
            Assert.Empty(data.DataElementList.Original);

            // a new model: every member and story is new
            data.DataStoryList.ModelLevelsList = new System.Collections.Generic.Dictionary<int, Autodesk.Revit.DB.Level>();
            // With an empty base, both stories come back from the diff.
            Assert.Equal(2, data.DiffOfOrigAndRevisedLevelMS().Count);
            var members = data.DiffOfOrigAndRevisedMS().Cast<MsElement>().ToList();
            Assert.Equal(6, members.Count);
            // Every member is New, and member 2 keeps its mapped Revit id.
            Assert.All(members, m => Assert.Equal(MemberStatus.New, m.Flag));
            Assert.Equal(1002, members.Single(m => m.Id == 2).RevitId);
        }

        [Fact]
        public void ReadsTheSameUnderACommaLocale()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma and treats '.' as a group separator, so any
            // culture-bound parse would misread values such as 7.5.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                ReadsEveryRecordOfANewModelsFile();
            }
            finally
            {
                // Restored even when an assertion fails, so other tests run under the original
                // culture.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ThicknessesReadWithPointDecimalsUnderACommaLocaleAndTheBaseTableListsAsDeleted()
        {
            string[] lines = { "*THICKNESS", "   1,  WALL,  YES,  0.3,  0.3,  Concrete,  0", "   2,  FLOOR,  NO,  0.2,  0.25", "*ELEMENT" };
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var table = new DataThicknessList();
                // Read as the base table only, so the revised side stays empty.
                table.ReadOriginalMSCmd(ref lines);
                Assert.Equal(0.25, ((Thickness)table.OrigMSList[2]).dTHIK_OUT);
                // With no revision, both thickness rows come back flagged Delete, as Section
                // objects.
                var deleted = table.DiffOfOrigAndRevisedThicknessMS().Cast<Section>().OrderBy(s => s.Id).ToList();
                Assert.Equal(new[] { 1, 2 }, deleted.Select(s => s.Id));
                Assert.All(deleted, s => Assert.Equal(MemberStatus.Delete, s.Flag));

                var data = new MSToDataModel();
                // The same lines, joined and written to a file, read as a revised model into
                // DataSurfaceList.
                Assert.True(data.ReadRevisedMSData(Write(dir, "thickness.MSR", string.Join("\n", lines))));
                Assert.Equal(0.25, data.DataSurfaceList.Revised[2].ThicknessOut);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AMissingFileIsAFailedRead()
        {
            var data = new MSToDataModel();
            // A missing file makes both reads return false.
            Assert.False(data.ReadOriginalMsData(Path.Combine(dir, "none.MSR")));
            Assert.False(data.ReadRevisedMelriLixMappingData(Path.Combine(dir, "none.MSR")));
        }
    }
}
