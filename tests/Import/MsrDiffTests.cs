/*
 * Writes a base and a revised .MSR file that share their sections and Revit mapping table, reads
 * both through MSToDataModel, and checks the change lists the diff methods return. Read always
 * reads in the same order: both mapping tables, then both model files. It then clears the model
 * levels. Each test varies only the Revit id of member 2, the revised map, the selection or the
 * document. The material test instead writes its own files and repeats the diff to show the base
 * stays intact. Each instance owns a temp folder that Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using MelriLix;
using Revit.MS;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// The update's comparison of a base file with the next revision: what each member and story
    /// becomes, and the texts the review window shows.
    /// </summary>
    public class MsrDiffTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));

        public MsrDiffTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        static string Msr(string stories, string elements, string map) => @"*VERSION
   15.02.01
*UNIT
   kN, m
*STORY
" + stories + @"
*SECTION
   1,  steelISection,  UB 203x133x25,  Steel,  UB-Universal Beams,  203.2, 133.2, 7.8, 5.7, 7.6, 0, 0, 0, 0, 0, 0, 0
   2,  steelISection,  UB 254x146x31,  Steel,  UB-Universal Beams,  251.4, 146.1, 8.6, 6.0, 7.6, 0, 0, 0, 0, 0, 0, 0
*ELEMENT
" + elements + @"
*REVITMGTMAP
" + map + "\n";

        /// <summary>
        /// Base members: beams 1 to 4 and brace 6, each on section 1 (fourth field) with angle 0
        /// (seventh field).
        /// </summary>
        const string BaseElements = @"   1,  BEAM,  1,  1,  2,  1,  0,  0, 0, 4,  6, 0, 4
   2,  BEAM,  1,  1,  3,  4,  0,  0, 3, 4,  6, 3, 4
   3,  BEAM,  1,  1,  5,  6,  0,  0, 6, 4,  6, 6, 4
   4,  BEAM,  1,  1,  7,  8,  0,  0, 9, 4,  6, 9, 4
   6,  BRACE,  1,  1,  9,  10,  0,  0, 0, 0,  6, 0, 4";

        /// <summary>
        /// Against the base: 1 is unchanged, 2 moves from y 3 to 3.5, 3 switches to section 2, 4 is
        /// gone, 5 is new and 6 turns from 0 to 90.
        /// </summary>
        const string RevisedElements = @"   1,  BEAM,  1,  1,  2,  1,  0,  0, 0, 4,  6, 0, 4
   2,  BEAM,  1,  1,  3,  4,  0,  0, 3.5, 4,  6, 3.5, 4
   3,  BEAM,  1,  2,  5,  6,  0,  0, 6, 4,  6, 6, 4
   5,  BRACE,  1,  1,  11,  12,  0,  6, 0, 0,  0, 0, 4
   6,  BRACE,  1,  1,  9,  10,  90,  0, 0, 0,  6, 0, 4";

        /// <summary>
        /// beam2Id is the Revit id mapped to member 2; a null revisedMap means the base table plus
        /// row 9005 for the new member 5.
        /// </summary>
        MSToDataModel Read(int beam2Id, string revisedMap, bool selEms = false, int[] selIds = null, UIDocument doc = null)
        {
            string map = $"  1001, 1, element\n  {beam2Id}, 2, element\n  1003, 3, element\n  1004, 4, element\n  1006, 6, element";
            // The revision renames Level 2 to Level 2a at the same 4 m and id 312, and adds Roof
            // at 8 m with no Revit id.
            string orig = MsrReadTests.Write(dir, "link1.MSR", Msr("   Level 1,  0,  YES,  311\n   Level 2,  4,  NO,  312", BaseElements, map));
            string rev = MsrReadTests.Write(dir, "link2.MSR", Msr("   Level 1,  0,  YES,  311\n   Level 2a,  4,  NO,  312\n   Roof,  8,  NO",
                RevisedElements, revisedMap ?? map + "\n  9005, 5, element"));
            // SelEms with SelEmIDs limits the diff to the selected Revit ids; Doc stays null
            // unless a test passes a document.
            var data = new MSToDataModel { SelEms = selEms, SelEmIDs = selIds, Doc = doc };
            Assert.True(data.ReadOrigMelriLixMappingData(orig));
            Assert.True(data.ReadRevisedMelriLixMappingData(rev));
            Assert.True(data.ReadOriginalMsData(orig));
            Assert.True(data.ReadRevisedMSData(rev));
            // Set after the reads, so the story diff has no existing Revit levels to match
            // against.
            data.DataStoryList.ModelLevelsList = new Dictionary<int, Level>();
            return data;
        }

        [Fact]
        public void MarksNewEditedDeletedAndLeavesUnchangedOut()
        {
            // Keyed by MSR member id; member 1 is identical in both files, so it must be absent.
            var changes = Read(1002, null).DiffOfOrigAndRevisedMS().Cast<MsElement>().ToDictionary(e => e.Id);

            Assert.False(changes.ContainsKey(1));

            Assert.Equal(MemberStatus.Edit, changes[2].Flag);
            // A y change alone sets only the coordinate flag; Shift gives both end points in
            // metres as written.
            Assert.True(changes[2].FlagEdit.Cord);
            Assert.False(changes[2].FlagEdit.Section || changes[2].FlagEdit.Angle);
            Assert.Equal(1002, changes[2].RevitId);
            Assert.Equal("(0, 3, 4) - (6, 3, 4)", changes[2].Original.Shift);
            Assert.Equal("(0, 3.5, 4) - (6, 3.5, 4)", changes[2].Revised.Shift);

            // Member 3 changes only its section number, so only the section flag is set; the texts
            // are the section names.
            Assert.True(changes[3].FlagEdit.Section);
            Assert.False(changes[3].FlagEdit.Cord || changes[3].FlagEdit.Angle);
            Assert.Equal("UB 203x133x25", changes[3].Original.Section);
            Assert.Equal("UB 254x146x31", changes[3].Revised.Section);

            Assert.True(changes[6].FlagEdit.Angle);
            Assert.Equal("90", changes[6].Revised.Angle);

            // Member 4 exists only in the base, so it is Delete and still carries its mapped Revit
            // id 1004.
            Assert.Equal(MemberStatus.Delete, changes[4].Flag);
            Assert.Equal(1004, changes[4].RevitId);

            // Member 5 exists only in the revision; its Revit id comes from the revised table's
            // 9005 row.
            Assert.Equal(MemberStatus.New, changes[5].Flag);
            Assert.Equal(9005, changes[5].RevitId);
            // Exactly the five changed members: 2, 3, 4, 5 and 6.
            Assert.Equal(5, changes.Count);
        }

        [Fact]
        public void ASelectionLinkKeepsOnlyTheSelectedMembersChanges()
        {
            var changes = Read(1002, null, true, new[] { 1002, 1006 }).DiffOfOrigAndRevisedMS().Cast<MsElement>();

            // Selecting 1002 and 1006 drops members 3 and 4 (1003, 1004), while the new member 5
            // stays although 9005 is not selected.
            Assert.Equal(new[] { 2, 5, 6 }, changes.Select(e => e.Id).OrderBy(i => i));
        }

        [Fact]
        public void StoriesAreNewOrEditedWithTheirDescriptions()
        {
            // Keyed by revised name; Level 1 is unchanged and absent.
            var stories = Read(1002, null).DiffOfOrigAndRevisedLevelMS().Cast<Story>().ToDictionary(s => s.sName);

            Assert.Equal(2, stories.Count);
            Assert.Equal(MemberStatus.Edit, stories["Level 2a"].Flag);
            // Description is the name plus the elevation in metres with three decimals.
            Assert.Equal("Level 2 4.000", stories["Level 2a"].OriginalLevelDescription);
            Assert.Equal("Level 2a 4.000", stories["Level 2a"].RevisedLevelDescription);
            Assert.Equal(MemberStatus.New, stories["Roof"].Flag);
            // Level is held in feet: 8 / 0.3048 ≈ 26.2467, compared to 9 places.
            Assert.Equal(8 / 0.3048, stories["Roof"].level, 9);
        }

        [Fact]
        public void MaterialsDiffLeavesTheBaseAsReadSoARepeatGivesTheSame()
        {
            string orig = MsrReadTests.Write(dir, "mat1.MSR", "*MATERIAL-MS\n   1,  STEEL,  S275,  275,  0\n   2,  CONC,  C30,  0,  30\n");
            string rev = MsrReadTests.Write(dir, "mat2.MSR", "*MATERIAL-MS\n   1,  STEEL,  S355,  355,  0\n   3,  STEEL,  S275,  275,  0\n");
            var data = new MSToDataModel();
            Assert.True(data.ReadOriginalMsData(orig));
            Assert.True(data.ReadRevisedMSData(rev));

            // Two passes: the second must give the same flags, which holds only if the diff leaves
            // Original as read.
            for (int run = 0; run < 2; run++)
            {
                var changes = data.DataMaterialList.DiffOfOrigAndRevisedMaterialMS().Cast<MsMaterial>().ToDictionary(m => m.iMAT);
                // Material 1 goes from S275 to S355 (Edit), 2 is only in the base (Delete), 3 is
                // only in the revision (New).
                Assert.Equal(new[] { MemberStatus.Edit, MemberStatus.Delete, MemberStatus.New }, changes.Values.OrderBy(m => m.iMAT).Select(m => m.Flag).ToArray());
            }
            Assert.Equal(2, data.DataMaterialList.Original.Count);
        }

        [Fact]
        public void AMemberAlsoMovedInRevitShowsItsCurrentPlace()
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            Document doc = app.NewProjectDocument();
            // First structural framing type available in the new project.
            FamilySymbol beamType = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .First(s => s.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming);
            Level level = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().First();
            FamilyInstance beam;
            using (var t = new Transaction(doc, "place"))
            {
                t.Start();
                beamType.Activate();
                // moved in Revit to y = 3.2 m since the base file
                beam = doc.Create.NewFamilyInstance(Line.CreateBound(new XYZ(0, 3.2, 4) / 0.3048, new XYZ(6, 3.2, 4) / 0.3048),
                    beamType, level, StructuralType.Beam);
                t.Commit();
            }

            // The placed beam's Revit id becomes member 2's mapping, so the diff can look the beam
            // up in the document.
            var changes = Read(beam.Id.IntegerValue, null, doc: new UIDocument(doc)).DiffOfOrigAndRevisedMS().Cast<MsElement>();
            MsElement moved = changes.Single(e => e.Id == 2);

            // Current reports the document's location converted back to metres (3.2), distinct
            // from base 3 and revised 3.5.
            Assert.Equal("(0, 3.2, 4) - (6, 3.2, 4)", moved.Current.Shift);
        }
    }
}
