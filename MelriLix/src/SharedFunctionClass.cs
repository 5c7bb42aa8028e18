using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using TalvaTo;

namespace MelriLix
{
    /// <summary>
    /// Section lookups for the link: the family types already in the model, and the section
    /// mapping databases searched through FamilyMappingHelper. The User databases are searched
    /// only when the link window's "Include User Sections" setting is on.
    /// </summary>
    public class SharedFunctionClass
    {
        public class UserSection
        {
            public string RevitFamilyPath;
            public string RevitFamilyName;
            public string RevitSymbolName;
        }

        public string RevitYear;
        public double UnitConversionLength;
        public string MetricLibraryPath;

        private Dictionary<string, Dictionary<string, string>> _tableColumnMap;
        private string _mappingConnection = TalvaTo.Properties.Settings.Default.RenleDorMappingConnection;
        private SqlConnection _connection;

        /// <summary>
        /// The family types of the category that the model holds.
        /// </summary>
        public ArrayList ExistingSectionList(BuiltInCategory category, UIDocument doc)
        {
            ArrayList list = new ArrayList();
            using (var collector = new FilteredElementCollector(doc.Document))
            {
                foreach (Element element in collector.OfClass(typeof(FamilySymbol)).ToElements())
                {
                    if (element.Category != null && element.Category.Id.IntegerValue == (int)category)
                    {
                        list.Add(element);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// For each mapping table, its dimension columns in the analysis program's parameter order,
        /// keyed by the names the mapping code reads (MSFamilyMappingInfo.ParameterMap).
        /// </summary>
        public void SetUpTableColNameMap()
        {
            _tableColumnMap = TableColumns.ToDictionary(x => "[" + x.Key + "]", x => x.Value.ToDictionary(column => column));
        }

        // The dimension columns of each table (TalvaTo/sql), after its filter columns; a
        // column's name is the name the mapping code reads it under.
        private static readonly Dictionary<string, string[]> TableColumns = new Dictionary<string, string[]>()
        {
            { "CHNL_Sections", new[] { "Single/Double", "D", "B", "tw", "T", "r1", "Spacing" } },
            { "CHS_Section", new[] { "D", "t" } },
            { "Conc_Circular_Sections", new[] { "D" } },
            { "Conc_L_Sections", new[] { "D", "B", "tf", "tw" } },
            { "Conc_Rect_Sections", new[] { "D", "B" } },
            { "Conc_T_Sections", new[] { "D", "B", "tf", "tw" } },
            { "EQL_Angle_Sections", new[] { "Single/Double", "A", "t", "r1", "r2", "Spacing" } },
            { "I-Sections", new[] { "D", "B", "tw", "T", "r1" } },
            { "SHS_RHS_Sections", new[] { "D", "B", "t" } },
            { "Timber_Circular_Sections", new[] { "D" } },
            { "Timber_Rect_Sections", new[] { "D", "B" } },
            { "UNEQL_Angle_Sections", new[] { "Single/Double", "Long/Short Leg", "A", "B", "t", "r1", "r2", "Spacing" } },
            { "ASB_Sections", new[] { "D", "Bt", "Bb", "tw", "T", "r1", "tp" } },
            { "Flat_Sections", new[] { "D", "B" } },
            { "Round_Bar_Sections", new[] { "D" } },
            { "Square_Bar_Sections", new[] { "D" } },
            { "Cellular_Sections", new[] { "End Hole Start", "D", "B", "tw", "T", "r1", "Db", "Bb", "twb", "Tb", "Do", "S", "S1", "S end" } },
            { "Plated_I_Sections", new[] { "D", "B", "tw", "T", "tp", "Bp" } },
            { "T_Sections", new[] { "D", "B", "tw", "T", "r1" } },
        };

        /// <summary>
        /// Opens the RenleDor mapping database (the given connection string, or the setting's) and
        /// keeps it open until CloseDatabase; false when it cannot be reached.
        /// </summary>
        public bool OpenDatabase(string connectionString)
        {
            _mappingConnection = connectionString ?? TalvaTo.Properties.Settings.Default.RenleDorMappingConnection;
            try
            {
                _connection = new SqlConnection(_mappingConnection);
                _connection.Open();
                return true;
            }
            catch (SqlException)
            {
                _connection = null;
                return false;
            }
        }

        public void CloseDatabase()
        {
            _connection?.Close();
            _connection = null;
        }

        /// <summary>
        /// The mapped families of the shape, those of the User database first.
        /// </summary>
        public List<MSFamilyMappingInfo> GetFamilyList(SectionShape shape, bool framing, Section section)
        {
            string familyName = string.IsNullOrEmpty(section.familyName) ? null : section.familyName;
            var result = new List<MSFamilyMappingInfo>();
            foreach (string connectionString in MappingConnections())
            {
                var helper = new FamilyMappingHelper(shape, familyName, section.MsSteelType, framing) { TableColumnMap = _tableColumnMap };
                if (helper.FindAllFamilies(connectionString, out List<MSFamilyMappingInfo> families))
                {
                    result.AddRange(families);
                }
            }
            return result;
        }

        /// <summary>
        /// The mapping of the symbol's family; a Shape of None when no table maps it.
        /// </summary>
        public MSFamilyMappingInfo GetFamilyMappingInfo(FamilySymbol symbol, bool framing, StructuralMaterialType material, bool anySectionType, string steelType)
        {
            foreach (string connectionString in MappingConnections())
            {
                var helper = new FamilyMappingHelper(symbol.Family.Name, framing, anySectionType ? "" : steelType) { TableColumnMap = _tableColumnMap };
                if (helper.FindFamily(connectionString, symbol, out MSFamilyMappingInfo family))
                {
                    return family;
                }
            }
            return default(MSFamilyMappingInfo);
        }

        /// <summary>
        /// The family and type that the User Section Direct Mapping Database gives the section's
        /// name; null when there is none or User sections are left out.
        /// </summary>
        public UserSection GetUserSection(Section section)
        {
            if (!IncludeUserSections)
            {
                return null;
            }
            string query = "SELECT [Revit Family Path], [Revit Family Name], [Revit Symbol Name] FROM [User Sections] WHERE [RenleDor Section Name] = @name";
            using (SqlConnection con = new SqlConnection(TalvaTo.Properties.Settings.Default.UserDirectMappingConnection))
            using (SqlCommand cmd = new SqlCommand(query, con))
            {
                cmd.Parameters.AddWithValue("@name", section.name ?? "");
                con.Open();
                using (SqlDataReader rs = cmd.ExecuteReader())
                {
                    if (!rs.Read())
                    {
                        return null;
                    }
                    return new UserSection()
                    {
                        RevitFamilyPath = rs.GetString(0),
                        RevitFamilyName = rs.GetString(1),
                        RevitSymbolName = rs.GetString(2)
                    };
                }
            }
        }

        /// <summary>
        /// The folder of the families that come with the add-in.
        /// </summary>
        public string GetRenleDorFamilyDirectory(bool framing)
        {
            return new FamilyPathHelper(StructuralMaterialType.Steel, framing).GetRenleDorPath();
        }

        private static bool IncludeUserSections => BelveVo.My.MySettings.Default.IncludeUserSections;

        private IEnumerable<string> MappingConnections()
        {
            if (IncludeUserSections)
            {
                yield return TalvaTo.Properties.Settings.Default.UserMappingConnection;
            }
            yield return _mappingConnection;
        }
    }
}
