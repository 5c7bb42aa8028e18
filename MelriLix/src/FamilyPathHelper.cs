/*
 * Converts a family path stored in the mapping database into a Revit library directory for framing
 * or columns. GetRevitFamilyPath corrects the concrete/precast material from the family name and
 * picks a default library folder. It then inserts the Revit year into the stored path, moves the
 * library path to the stored path's country, and expands partial paths (leading backslash) and
 * [UDP] paths. It returns whichever of the expanded path and the year-substituted path exists as a
 * directory, checking in that order, and otherwise the country-adjusted library path. _material
 * can change inside a call and keeps that change for later calls on the same instance.
 */
using Autodesk.Revit.DB.Structure;
using TalvaTo;
using System.IO;
using System.Linq;

namespace MelriLix
{

    internal class FamilyPathHelper
    {
        private StructuralMaterialType _material;
        private bool _isFraming;

        public FamilyPathHelper(StructuralMaterialType material, bool isFraming)
        {
            _isFraming = isFraming;
            _material = material;
        }

        public string GetRevitFamilyPath(string familyPath, string familyName)
        {
            // A blank path returns "" before _material is touched.
            if (string.IsNullOrWhiteSpace(familyPath)) return "";
            // Must come before GetDefaultLibraryPath, which picks the material folder from
            // _material.
            UpdateMaterialIfPrecastConcrete(familyName);
            string defaultLibraryPath = GetDefaultLibraryPath();
            string databasePath = GetDatabasePathWithRevitYear(familyPath);
            string defaultLibraryPathCountryMatched = CountriesMatchLibraryPathUpdate(databasePath, defaultLibraryPath);
            string potentialPath = GetPotentialPath(databasePath, defaultLibraryPathCountryMatched);
            return GetPathWithValidDirectory(potentialPath, databasePath, defaultLibraryPathCountryMatched);
        }

        private string GetDatabasePathWithRevitYear(string familyPath)
        {
            return familyPath.ToUpper().Replace("[RVTYR]", ApplicationData.RevitYear);
        }

        private string CountriesMatchLibraryPathUpdate(string databasePath, string libraryPath)
        {
            string databaseCountry = GetCountry(databasePath);
            string defaultLibCountry = GetCountry(libraryPath);
            // The country is replaced only when both paths name a country and the countries differ.
            if (!CountriesMatchDefaultNotEmpty(databaseCountry, defaultLibCountry))
            {
                // The library path is lower-cased, and every occurrence of the default country
                // text is replaced, not only the folder segment.
                libraryPath = libraryPath.ToLower().Replace(defaultLibCountry, databaseCountry);
            }
            return libraryPath;
        }

        /// <summary>
        /// Returns the first KnownCountryPaths entry found either as a folder followed by a
        /// backslash or at the end of the path, lower-cased; list order decides overlaps, and ""
        /// means no country was found.
        /// </summary>
        private string GetCountry(string path)
        {
            path = path.ToLower();
            foreach (string str in GlobalData.KnownCountryPaths)
            {
                if (path.Contains(str.ToLower() + "\\") || path.EndsWith(str.ToLower()))
                {
                    return str.ToLower();
                }
            }
            return "";
        }

        private bool CountriesMatchDefaultNotEmpty(string databaseCountry, string defaultCountry)
        {
            return databaseCountry.EqualsIgnoreCase(defaultCountry) || string.IsNullOrWhiteSpace(defaultCountry) || string.IsNullOrWhiteSpace(databaseCountry);
        }

        private string GetPotentialPath(string databasePath, string libraryPath)
        {
            // Partial paths are checked first, so a path starting with a backslash is never
            // treated as a [UDP] path.
            if(IsPartialPath(databasePath))
            {
                return GetFamilyPathFromDatabaseAndLibrary(databasePath, libraryPath);
            }
            if (IsUserDefinedPath(databasePath))
            {
                return databasePath.ToUpper().Replace("[UDP]", ApplicationData.UserDefinedLibraryPath);
            }
            return databasePath;
        }

        private string GetFamilyPathFromDatabaseAndLibrary(string databasePath, string libraryPath)
        {
            // Drops the leading backslash. If the first segment is one of the listed countries and
            // the second is a non-blank non-country, only the second segment is kept:
            // "\UK\Steel\UB" becomes "steel", and the later segments are discarded.
            databasePath = databasePath.Substring(1);
            if (databasePath.Contains("\\"))
            {
                string[] countries = { "belgium", "china", "europe", "hong_kong", "south africa", "uk", "english", "us metric", "generic" };
                string[] segments = databasePath.ToLower().Split('\\');
                if (segments.Length > 1 && countries.Contains(segments[0]) && !countries.Contains(segments[1]) && !string.IsNullOrWhiteSpace(segments[1]))
                {
                    databasePath = segments[1].Trim();
                }
            }
            if (!libraryPath.EndsWith("\\"))
            {
                libraryPath += "\\";
            }
            // Any path mentioning renledor, in any casing, goes to the fixed add-in folder instead
            // of the library.
            if (databasePath.ToLower().Contains("renledor"))
            {
                return GetRenleDorPath();
            }
            string path = libraryPath.ToLower() + databasePath.ToLower();
            // Distinct removes every repeated segment wherever it occurs; for example
            // "c:\lib\steel\" joined with "steel" gives "c:\lib\steel".
            return string.Join("\\", path.Split('\\').Distinct());
        }

        internal string GetRenleDorPath()
        {
            string framing = _isFraming ? "Structural Framing" : "Structural Columns";
            // Framing uses the Structural Framing folder and columns the Structural Columns
            // folder, both under the Revit year.
            return string.Format(@"C:\ProgramData\RenleDor\RevitAddin\{0}\{1}\Steel", ApplicationData.RevitYear, framing);
        }

        private string GetPathWithValidDirectory(string potentialPath, string databasePath, string libraryPath)
        {
            // The library path is returned last without checking that it exists.
            if (Directory.Exists(potentialPath)) 
            {
                return potentialPath;
            }
            if (Directory.Exists(databasePath))
            {
                return databasePath;
            }
            return libraryPath;
        }

        private bool IsPartialPath(string path)
        {
            return path.StartsWith("\\");
        }

        private bool IsUserDefinedPath(string path)
        {
            return path.ToUpper().StartsWith("[UDP]");
        }

        private string GetDefaultLibraryPath()
        {
            // The test is case-sensitive, so only a root path containing lower-case "china"
            // selects the Chinese folder names.
            if(ApplicationData.MetricLibraryRootPath.Contains("china"))
            {
                return new ChineseIdentifiers().GetDefaultLibraryPath(_isFraming, _material);
            }
            return new LibraryIdentifiers().GetDefaultLibraryPath(_isFraming, _material);
        }

        private void UpdateMaterialIfPrecastConcrete(string familyName)
        {
            bool isChinesePrecast = familyName.ToLower().StartsWith("预制混凝土");
            bool isEnglishPrecast = familyName.ToLower().StartsWith("precast");
            // && binds more loosely than |, so this reads as Concrete && (English or Chinese
            // prefix); for example, Concrete with a name starting "Precast" becomes
            // PrecastConcrete.
            if (_material == StructuralMaterialType.Concrete && isEnglishPrecast | isChinesePrecast)
            {
                _material = StructuralMaterialType.PrecastConcrete;
            }
            // The reverse case turns PrecastConcrete back into Concrete when the name has neither
            // prefix; steel and wood are left alone.
            if (_material == StructuralMaterialType.PrecastConcrete && !(isEnglishPrecast | isChinesePrecast))
            {
                _material = StructuralMaterialType.Concrete;
            }
        }

        /// <summary>
        /// English folder names used under the metric library root.
        /// </summary>
        private class LibraryIdentifiers
        {
            public string StructuralColumns = "Structural Columns";
            public string StructuralFraming = "Structural Framing";
            public string PrecastConcrete = "Precast Concrete";
            public string Structural = "Structural";
            public string Concrete = "Concrete";
            public string Columns = "Columns";
            public string Framing = "Framing";
            public string Steel = "Steel";
            public string Wood = "Wood";

            /// <summary>
            /// Builds root\Structural Framing or root\Structural Columns and appends the material
            /// folder. If that folder does not exist, or the material is none of the four, the root
            /// is returned; a Steel column gives root\Structural Columns\Steel when that directory
            /// exists.
            /// </summary>
            public virtual string GetDefaultLibraryPath(bool framing, StructuralMaterialType material)
            {
                string materialPath = "";
                string frameOrColumn = framing ? StructuralFraming : StructuralColumns;
                string rootPath = Path.Combine(ApplicationData.MetricLibraryRootPath, frameOrColumn);

                if (material == StructuralMaterialType.PrecastConcrete)
                {
                    materialPath = Path.Combine(rootPath, PrecastConcrete);
                }
                if (material == StructuralMaterialType.Concrete)
                {
                    materialPath = Path.Combine(rootPath, Concrete);
                }
                if (material == StructuralMaterialType.Steel)
                {
                    materialPath = Path.Combine(rootPath, Steel);
                }
                if (material == StructuralMaterialType.Wood)
                {
                    materialPath = Path.Combine(rootPath, Wood);
                }
                return Directory.Exists(materialPath) ? materialPath : rootPath;
            }
        }

        /// <summary>
        /// These fields hide the base ones with new rather than overriding them, so the base method
        /// would still read the English values; the override repeats the method body so that it
        /// uses these fields.
        /// </summary>
        private class ChineseIdentifiers : LibraryIdentifiers
        {
            public new string StructuralColumns = "Structural Columns";
            public new string StructuralFraming = "Structural Framing";
            public new string PrecastConcrete = "预制混凝土";
            public new string Structural = "结构";
            public new string Concrete = "混凝土";
            public new string Framing = "框架";
            public new string Columns = "柱";
            public new string Wood = "木质";
            public new string Steel = "钢";
            public string Structure = "结构";

            public override string GetDefaultLibraryPath(bool framing, StructuralMaterialType material)
            {
                string materialPath = "";
                // Columns and framing sit one level deeper here, under the Structure folder.
                string frameOrColumn = framing ? Structure + "\\" + Framing : Structure + "\\" + Columns;
                string rootPath = Path.Combine(ApplicationData.MetricLibraryRootPath, frameOrColumn);

                if (material == StructuralMaterialType.PrecastConcrete)
                {
                    materialPath = Path.Combine(rootPath, PrecastConcrete);
                }
                if (material == StructuralMaterialType.Concrete)
                {
                    materialPath = Path.Combine(rootPath, Concrete);
                }
                if (material == StructuralMaterialType.Steel)
                {
                    materialPath = Path.Combine(rootPath, Steel);
                }
                if (material == StructuralMaterialType.Wood)
                {
                    materialPath = Path.Combine(rootPath, Wood);
                }
                return Directory.Exists(materialPath) ? materialPath : rootPath;
            }
        }
    }
}
