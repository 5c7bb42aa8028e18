using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace MelriLix
{
    /// <summary>
    /// Reads the comparison base (original) and the new analysis file (revised) into the Data*List
    /// readers, and works out which stories and members are new, edited or deleted.
    /// </summary>
    public class MSToDataModel
    {
        /// <summary>
        /// When set, edits and deletions are kept only for members whose Revit id is in SelEmIDs.
        /// </summary>
        public bool SelEms;
        public int[] SelEmIDs;
        public UIDocument Doc;
        public SharedFunctionClass func;

        /// <summary>
        /// The story differences, as handed back by the updater.
        /// </summary>
        public ArrayList DiffStoryList { get; set; }

        /// <summary>
        /// Tolerance for coordinates, in the file's length unit (as MsElement uses).
        /// </summary>
        private const double PRECISION = 0.0005;

        private MSDataUnitSystem _unit = new MSDataUnitSystem();

        public DataStoryList DataStoryList { get; } = new DataStoryList();
        public DataGridLineList DataGridLineList { get; } = new DataGridLineList();
        public DataMaterialList DataMaterialList { get; } = new DataMaterialList();
        public DataSectionList DataSectionList { get; } = new DataSectionList();
        public DataSurfaceList DataSurfaceList { get; } = new DataSurfaceList();
        public DataElementList DataElementList { get; } = new DataElementList();
        public DataResultsList DataResultsList { get; } = new DataResultsList();
        public DataMelriLixMappingList DataMelriLixMappingList { get; } = new DataMelriLixMappingList();

        #region Reading
        /// <summary>
        /// An empty path (a new model) leaves the original mapping empty.
        /// </summary>
        public bool ReadOrigMelriLixMappingData(string path)
        {
            return Read(path, true, (ref string[] lines) => DataMelriLixMappingList.PopulateOriginal(ref lines));
        }

        public bool ReadRevisedMelriLixMappingData(string path)
        {
            return Read(path, false, (ref string[] lines) => DataMelriLixMappingList.PopulateRevised(ref lines));
        }

        /// <summary>
        /// An empty path (a new model) leaves every original list empty. The unit is read first,
        /// because the revised read compares its unit against it.
        /// </summary>
        public bool ReadOriginalMsData(string path)
        {
            return Read(path, true, (ref string[] lines) =>
            {
                _unit.PopulateOriginal(ref lines);
                DataStoryList.PopulateOriginal(ref lines);
                DataGridLineList.PopulateOriginal(ref lines);
                DataMaterialList.PopulateOriginal(ref lines);
                DataSectionList.PopulateOriginal(ref lines);
                DataSurfaceList.PopulateOriginal(ref lines);
                DataElementList.PopulateOriginal(ref lines);
                DataElementList.RefreshOriginalCopy();
                DataResultsList.PopulateOriginal(ref lines);
            });
        }

        public bool ReadRevisedMSData(string path)
        {
            return Read(path, false, (ref string[] lines) =>
            {
                _unit.PopulateRevised(ref lines);
                DataStoryList.PopulateRevised(ref lines);
                DataGridLineList.PopulateRevised(ref lines);
                DataMaterialList.PopulateRevised(ref lines);
                DataSectionList.PopulateRevised(ref lines);
                DataSurfaceList.PopulateRevised(ref lines);
                DataElementList.PopulateRevised(ref lines);
                DataResultsList.PopulateRevised(ref lines);
            });
        }

        private delegate void Populate(ref string[] lines);

        private bool Read(string path, bool emptyMeansNew, Populate populate)
        {
            if (emptyMeansNew && string.IsNullOrEmpty(path))
            {
                return true;
            }
            try
            {
                string[] lines = File.ReadAllLines(path);
                populate(ref lines);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("{0:G} {1}: {2}", DateTime.Now, path, ex.Message));
                return false;
            }
        }
        #endregion Reading

        #region Differences
        /// <summary>
        /// New and edited stories (levels in Revit units), with the descriptions the review shows.
        /// </summary>
        public ArrayList DiffOfOrigAndRevisedLevelMS()
        {
            // The list's diff removes the stories it matches from Original.
            var originals = new Dictionary<int, Story>(DataStoryList.Original);
            ArrayList changes = DataStoryList.DiffOfOrigAndRevisedLevelMS();
            double ratio = MSDataUnitSystem.Unit.LengthRatio;

            for (int i = 0; i < changes.Count; i++)
            {
                Story story = (Story)changes[i];
                // "" unless the model's level differs from the original: the review marks a conflict otherwise
                story.CurLevelDescription = "";
                story.RevisedLevelDescription = DescribeLevel(story.sName, story.level * ratio);
                Story original;
                if (story.Flag == MemberStatus.Edit && originals.TryGetValue(story.revitID, out original))
                {
                    story.OriginalLevelDescription = DescribeLevel(original.sName, original.level);
                    Level level = GetRevitElement(story.revitID) as Level;
                    if (level != null && (level.Name != original.sName || Math.Abs(level.ProjectElevation * ratio - original.level) > PRECISION))
                    {
                        story.CurLevelDescription = DescribeLevel(level.Name, level.ProjectElevation * ratio);
                    }
                }
                changes[i] = story;
            }
            return changes;
        }

        /// <summary>
        /// Members matched by number: one missing from the original is New, one missing from the
        /// revised file is Delete, and one whose coordinates, section or angle changed is Edit;
        /// unchanged members are left out. Each member carries its Revit id from the mapping.
        /// </summary>
        public ArrayList DiffOfOrigAndRevisedMS()
        {
            ArrayList changes = new ArrayList();
            Dictionary<int, MsElement> originals = DataElementList.Original;
            Dictionary<int, MsElement> revised = DataElementList.Revised;

            foreach (MsElement element in revised.Values)
            {
                element.FlagEdit.Initialize();
                element.Original.Initialize();
                element.Current.Initialize();
                element.Revised.Initialize();
                element.RevitId = GetRevitId(DataMelriLixMappingList.Revised, element.Id);

                MsElement original;
                if (!originals.TryGetValue(element.Id, out original))
                {
                    element.Flag = MemberStatus.New;
                    changes.Add(element);
                    continue;
                }

                if (element.RevitId == 0)
                {
                    element.RevitId = GetRevitId(DataMelriLixMappingList.Original, original.Id);
                }
                element.FlagEdit.Cord = !CoordinatesMatch(element, original);
                element.FlagEdit.Section = SectionChanged(element, original);
                element.FlagEdit.Angle = !element.AnglesMatch(original);

                if (!element.FlagEdit.Cord && !element.FlagEdit.Section && !element.FlagEdit.Angle)
                {
                    element.Flag = MemberStatus.Original;
                    continue;
                }
                element.Flag = MemberStatus.Edit;
                element.FlagEdit.Original = false;
                Describe(element, original);
                if (InSelection(element.RevitId)) changes.Add(element);
            }

            foreach (MsElement original in originals.Values)
            {
                if (revised.ContainsKey(original.Id)) continue;

                MsElement deleted = new MsElement(original);
                deleted.Flag = MemberStatus.Delete;
                deleted.RevitId = GetRevitId(DataMelriLixMappingList.Original, original.Id);
                if (InSelection(deleted.RevitId)) changes.Add(deleted);
            }

            return changes;
        }

        private bool InSelection(int revitId)
        {
            return !SelEms || SelEmIDs == null || SelEmIDs.Contains(revitId);
        }

        private static int GetRevitId(Dictionary<int, MelriLixElementMap> map, int msNumber)
        {
            return map.Values
                .Where(x => x.m_sMSType == "element" && x.m_iMSNumber == msNumber)
                .Select(x => x.m_idRevitElementID.IntegerValue)
                .FirstOrDefault();
        }

        private static bool CoordinatesMatch(MsElement a, MsElement b)
        {
            if (a.Coordinates.Length != b.Coordinates.Length) return false;
            for (int i = 0; i < a.Coordinates.Length; i++)
            {
                if (Math.Abs(a.Coordinates[i] - b.Coordinates[i]) > PRECISION) return false;
            }
            return true;
        }

        /// <summary>
        /// Another section number, or the same number now naming another section.
        /// </summary>
        private bool SectionChanged(MsElement element, MsElement original)
        {
            if (element.SectionId != original.SectionId) return true;
            Section before, after;
            return DataSectionList.Original.TryGetValue(original.SectionId, out before)
                && DataSectionList.Revised.TryGetValue(element.SectionId, out after)
                && before.name != after.name;
        }

        /// <summary>
        /// Original and revised texts for what changed; the current text only where the Revit
        /// member no longer matches the original file (a change made on both sides).
        /// </summary>
        private void Describe(MsElement element, MsElement original)
        {
            double ratio = MSDataUnitSystem.Unit.LengthRatio;
            FamilyInstance instance = GetRevitElement(element.RevitId) as FamilyInstance;

            element.Original.Shift = DescribePoints(original.Coordinates);
            element.Revised.Shift = DescribePoints(element.Coordinates);
            element.Original.Section = SectionName(DataSectionList.Original, original.SectionId);
            element.Revised.Section = SectionName(DataSectionList.Revised, element.SectionId);
            element.Original.Angle = original.Angle.ToString();
            element.Revised.Angle = element.Angle.ToString();
            if (instance == null) return;

            LocationCurve curve = instance.Location as LocationCurve;
            if (curve != null && original.Coordinates.Length >= 6)
            {
                XYZ p0 = curve.Curve.GetEndPoint(0) * ratio, p1 = curve.Curve.GetEndPoint(1) * ratio;
                double[] c = original.Coordinates;
                XYZ o0 = new XYZ(c[0], c[1], c[2]), o1 = new XYZ(c[3], c[4], c[5]);
                bool same = (p0.DistanceTo(o0) < PRECISION && p1.DistanceTo(o1) < PRECISION)
                    || (p0.DistanceTo(o1) < PRECISION && p1.DistanceTo(o0) < PRECISION);
                if (!same)
                {
                    element.Current.Shift = DescribePoints(new[] { p0.X, p0.Y, p0.Z, p1.X, p1.Y, p1.Z });
                }
            }

            if (!SameName(instance.Symbol.Name, element.Original.Section))
            {
                element.Current.Section = instance.Symbol.Name;
            }

            Parameter rotation = instance.LookupParameter("Cross-Section Rotation");
            if (rotation != null)
            {
                double degrees = rotation.AsDouble() * 180 / Math.PI;
                if (!new MsElement { Angle = degrees }.AnglesMatch(original))
                {
                    element.Current.Angle = degrees.ToString();
                }
            }
        }

        /// <summary>
        /// Type names drop or swap the brackets of section names, and case may differ.
        /// </summary>
        private static bool SameName(string a, string b)
        {
            Func<string, string> plain = s => new string(s.Where(ch => char.IsLetterOrDigit(ch)).ToArray()).ToLower();
            return plain(a) == plain(b);
        }

        private static string SectionName(Dictionary<int, Section> sections, int id)
        {
            Section section;
            return sections.TryGetValue(id, out section) ? section.name : id.ToString();
        }

        private Element GetRevitElement(int revitId)
        {
            if (Doc == null || revitId == 0) return null;
            return Doc.Document.GetElement(new ElementId(revitId));
        }

        private static string DescribeLevel(string name, double elevation)
        {
            return name + " " + elevation.ToString("0.000");
        }

        private static string DescribePoints(double[] c)
        {
            var points = new List<string>();
            for (int i = 0; i + 2 < c.Length; i += 3)
            {
                points.Add(String.Format("({0:0.###}, {1:0.###}, {2:0.###})", c[i], c[i + 1], c[i + 2]));
            }
            return string.Join(" - ", points);
        }
        #endregion Differences
    }
}
