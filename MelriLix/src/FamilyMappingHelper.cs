/*
 * Looks up Revit family records for a section in SQL Server tables and turns matching rows into
 * MSFamilyMappingInfo objects. Each query selects from one section table, keeps rows for framing
 * or columns, optionally matches the family name with LIKE, and appends that table's own WHERE
 * text; rows are then filtered by section type. FindFamily walks every section info from
 * SqlSectionInfo.GetSections(true). It stops at the first row whose shape variations and Double
 * parameters match the given Revit symbol and whose resolved path is not blank. FindAllFamilies
 * queries only the first table for the current shape and keeps every row that passes the name and
 * type check. TableColumnMap has to be set before any row is read.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using TalvaTo;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace MelriLix
{
    internal class FamilyMappingHelper
    {
        /// <summary>
        /// Column positions of the fields every row needs; they are looked up again for each row.
        /// </summary>
        private struct Ordinal
        {
            public int Frame;
            public int Name;
            public int Type;
            public int Path;
            public int Key;
        }

        /// <summary>
        /// Raw values of one result row before they become an MSFamilyMappingInfo.
        /// </summary>
        private struct Record
        {
            public bool UsersDatabase;
            public string Frame;
            public string Name;
            public string Type;
            public string Path;
            public int Key;
        }

        /// <summary>
        /// The outer key is a table name wrapped in brackets; the inner map goes from a trimmed
        /// database column name to the record name stored in the family's ParameterMap.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> TableColumnMap { get; set; }

        /// <summary>
        /// FindFamily overwrites this for each section info it tries, so every result is stamped
        /// with the shape of the table it came from.
        /// </summary>
        private SectionShape _shape;
        private string _sectionType;
        private string _familyName;
        private bool _isFraming;

        public FamilyMappingHelper(SectionShape shape, string familyName, string sectionType, bool isFraming)
        {
            _sectionType = sectionType;
            _familyName = familyName;
            _isFraming = isFraming;
            _shape = shape;
        }

        /// <summary>
        /// Leaves _shape at its default value until FindFamily sets it.
        /// </summary>
        public FamilyMappingHelper(string familyName, bool isFraming, string sectionType = "")
        {
            _sectionType = sectionType;
            _familyName = familyName;
            _isFraming = isFraming;
        }

        public bool FindFamily(string connectionString, FamilySymbol section, out MSFamilyMappingInfo family)
        {
            // If no table matches, family may still hold the last rejected row, so callers must go
            // by the return value.
            family = default(MSFamilyMappingInfo);
            foreach (SqlSectionInfo info in SqlSectionInfo.GetSections(true))
            {
                _shape = info.Shape;
                // Tables are tried in GetSections order, and the first accepted row wins.
                if (FindMatchingFamily(connectionString, info, section, ref family))
                {
                    return true;
                }
            }
            return false;
        }

        public bool FindAllFamilies(string connectionString, out List<MSFamilyMappingInfo> families)
        {
            families = new List<MSFamilyMappingInfo>();
            if (FindMatchingSqlSectionInfo(_shape, out SqlSectionInfo info))
            {
                FindMatchingFamilies(connectionString, info, ref families);
            }
            return families.Count > 0;
        }

        private bool FindMatchingFamily(string connectionString, SqlSectionInfo info, FamilySymbol section, ref MSFamilyMappingInfo family)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(GetQueryString(info), con))
            {
                // Bound on every query but only referenced when _familyName is not null; because
                // the filter uses LIKE, % and _ in the name act as wildcards.
                cmd.Parameters.AddWithValue("@familyName", _familyName ?? "");
                con.Open();
                using (SqlDataReader rs = cmd.ExecuteReader())
                {
                    if (!rs.HasRows) return false;
                    while (rs.Read())
                    {
                        Record record = GetRecord(rs, connectionString);
                        if (FamilyNameAndSectionTypeValid(record))
                        {
                            family = GetFamily(info, record, rs);
                            // A row is accepted only when its shape variations fit the symbol,
                            // every parameter it names exists on the symbol as a Double according
                            // to HasMatchingRecord, and its resolved path is not blank.
                            if (family.CheckSectionShapeVariations(section) && ParameterCountMatch(family, section) && !string.IsNullOrWhiteSpace(family.FamilyPath))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private void FindMatchingFamilies(string connectionString, SqlSectionInfo info, ref List<MSFamilyMappingInfo> families)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(GetQueryString(info), con))
            {
                cmd.Parameters.AddWithValue("@familyName", _familyName ?? "");
                con.Open();
                using (SqlDataReader rs = cmd.ExecuteReader())
                {
                    if (!rs.HasRows) return;
                    while (rs.Read())
                    {
                        Record record = GetRecord(rs, connectionString);
                        // A row with a blank section type is kept without checking its family name
                        // or _sectionType; other rows need a name and a matching type. Unlike
                        // FindMatchingFamily, no parameter or path check is made here.
                        if (string.IsNullOrWhiteSpace(record.Type) || FamilyNameAndSectionTypeValid(record))
                        {
                            families.Add(GetFamily(info, record, rs));
                        }
                    }
                }
            }
        }

        private MSFamilyMappingInfo GetFamily(SqlSectionInfo info, Record record, SqlDataReader rs)
        {
            Dictionary<string, string> map = GetParameterMap(info.Table.Name, rs);
            MSFamilyMappingInfo family = GetFamilyInfo(record, map);
            // Each row passed to GetFamily costs a second query, against the default database.
            if (IsDefaultSection(family.IsUsersDatabase, info.Name, record.Key, out int year))
            {
                family.DefaultYear = year;
                family.IsDefaultSection = true;
            }
            // Path resolution checks directories on disk, so the result depends on which library
            // folders exist.
            FamilyPathHelper pathHelper = new FamilyPathHelper(info.Material.Id, _isFraming);
            family.FamilyPath = pathHelper.GetRevitFamilyPath(family.FamilyPath, family.FamilyName);
            return family;
        }

        private bool FindMatchingSqlSectionInfo(SectionShape shape, out SqlSectionInfo info)
        {
            List<SqlSectionInfo> infos = SqlSectionInfo.GetSections(true);
            info = new SqlSectionInfo();
            // Only the first section info with this shape is used; if there is none, info is a new
            // SqlSectionInfo and false is returned.
            if (infos.Any(x => x.Shape == shape))
            {
                info = infos.Where(x => x.Shape == shape).First();
                return true;
            }
            return false;
        }

        private string GetQueryString(SqlSectionInfo info)
        {
            string frame = _isFraming ? "Framing" : "Column";
            // Example: with _isFraming true and a family name set, this builds SELECT * FROM
            // [table] WHERE [Revit Framing/Column] = 'Framing' AND [Revit Family Name] LIKE
            // @familyName, followed by the table's own filter.
            string families = $"SELECT * FROM [{info.Table.Name}]";
            string frameFilter = $"WHERE [Revit Framing/Column] = '{frame}'";
            string nameFilter = _familyName == null ? "" : "AND [Revit Family Name] LIKE @familyName";
            // Appended verbatim after the framing and name filters, so any text here has to
            // continue the existing WHERE clause.
            string sectionFilter = info.Query.Where ?? "";
            return $"{families} {frameFilter} {nameFilter} {sectionFilter}";
        }

        private Ordinal GetOrdinals(SqlDataReader rs)
        {
            // GetOrdinal throws IndexOutOfRangeException when a required column is absent; only
            // the section type column is optional.
            return new Ordinal()
            {
                Frame = rs.GetOrdinal("Revit Framing/Column"),
                Name = rs.GetOrdinal("Revit Family Name"),
                Type = TryGetSectionTypeOrdinal(rs),
                Path = rs.GetOrdinal("Path"),
                Key = rs.GetOrdinal("PK")
            };
        }

        private Record GetRecord(SqlDataReader rs, string connectionString)
        {
            Ordinal ords = GetOrdinals(rs);
            
            // The catalog test is case-sensitive, so only a catalog name containing "User" in that
            // casing counts as the user's database.
            return new Record()
            {
                UsersDatabase = new SqlConnectionStringBuilder(connectionString).InitialCatalog.Contains("User"),
                Frame = TryGetStringValue(ords.Frame, rs),
                Type = TryGetStringValue(ords.Type, rs),
                Name = TryGetStringValue(ords.Name, rs),
                Path = TryGetStringValue(ords.Path, rs),
                Key = TryGetIntValue(ords.Key, rs)
            };
        }

        private bool SectionTypesMatch(string databaseType)
        {
            // A blank _sectionType accepts every database type.
            return string.IsNullOrWhiteSpace(_sectionType) || SectionTypesMatch(_sectionType, databaseType);
        }

        private bool SectionTypesMatch(string msType, string dbType)
        {
            //RenleDor data for this is not clean.
            if (dbType.Contains(","))
            {
                // Example: dbType "UB, UC" and msType "uc" split into "UB" and " UC", and the
                // trimmed, lower-cased " UC" equals "uc".
                foreach (string type in dbType.Split(','))
                {
                    if (type.ToLower().Trim() == msType.ToLower().Trim())
                    {
                        return true;
                    }
                }
            }
            // Without a comma, or when no item matched, the whole strings are compared after
            // trimming and lower-casing.
            return msType.ToLower().Trim() == dbType.ToLower().Trim();
        }

        private bool FamilyNameAndSectionTypeValid(Record record)
        {
            if (string.IsNullOrWhiteSpace(record.Name))
            {
                return false;
            }
            if (!SectionTypesMatch(record.Type))
            {
                return false;
            }
            return true;
        }

        private MSFamilyMappingInfo GetFamilyInfo(Record record, Dictionary<string, string> parameterMap)
        {
            // Commas in the section type are stored as "!".
            return new MSFamilyMappingInfo()
            {
                SectionType = record.Type.Replace(",", "!"),
                IsUsersDatabase = record.UsersDatabase,
                FamilyName = record.Name,
                FamilyPath = record.Path,
                IsFramingElement = _isFraming,
                Shape = _shape,
                HasSwappedLegs = HasSwappedLegs(parameterMap),
                ParameterMap = parameterMap
            };
        }

        private bool HasSwappedLegs(Dictionary<string, string> parameterMap)
        {
            if (_shape != SectionShape.SteelUnEqAngSLBB)
            {
                return false;
            }
            parameterMap.TryGetValue("Long/Short Leg", out string swapLeg);
            // Only SteelUnEqAngSLBB rows whose "Long/Short Leg" value is exactly "Both" count as swapped.
            return swapLeg == "Both";
        }

        private Dictionary<string, string> GetParameterMap(string tableName, SqlDataReader rs)
        {
            Dictionary<string, string> parameterMap = new Dictionary<string, string>();
            tableName = FormatTableName(tableName);
            for (int i = 0; i < rs.FieldCount; i++)
            {
                string columnName = rs.GetName(i).Trim();
                // Throws NullReferenceException if TableColumnMap has not been set. Only
                // columns listed for the bracketed table name are kept.
                if (TableColumnMap.TryGetValue(tableName, out Dictionary<string, string> columnMap) && 
                    columnMap.TryGetValue(columnName, out string recordName))
                {
                    string value = "null";
                    // A value GetString cannot return as a string, DBNull included, stays the
                    // literal "null", which GetValueRevitParameters later drops.
                    try { value = rs.GetString(i); } catch { }
                    // Two columns mapped to the same record name make Add throw ArgumentException.
                    parameterMap.Add(recordName, value);
                }
            }
            return parameterMap;
        }

        private bool ParameterCountMatch(MSFamilyMappingInfo family, FamilySymbol section)
        {
            // Every expanded parameter name must match a Double parameter on the symbol; an empty
            // list gives 0 == 0, so it counts as a match.
            int matchCount = 0;
            List<string> parameters = GetRevitParameters(family);
            parameters.ForEach(x =>
            {
                if (section.Parameters.HasMatchingRecord(x, StorageType.Double)) matchCount++;
            });
            return matchCount == parameters.Count;
        }

        private List<string> GetRevitParameters(MSFamilyMappingInfo family)
        {
            List<string> parameters = new List<string>();
            foreach (string parameter in family.ParameterMap.Values)
            {
                parameters.AddRange(GetValueRevitParameters(parameter));
            }
            return parameters;
        }

        private List<string> GetValueRevitParameters(string parameter)
        {
            List<string> parameters = new List<string>();
            if (parameter.Contains(","))
            {
                // Comma-separated items are added without trimming.
                parameters.AddRange(parameter.Split(','));
            }
            // User-Defined Properties: "Building Code=Indian_Steel_Code;ComparisonMethod=string;"
            else if (parameter.Contains("=") && parameter.Contains(";"))
            {
                // Takes the text before the first ';', then the name before its '=', so the
                // example above yields "Building Code".
                int end = parameter.IndexOf(";");
                string subStr = parameter.Substring(0, end);
                string paraName = subStr.Substring(0, subStr.IndexOf("="));
                parameters.Add(paraName);
            }
            else if(parameter.ToLower() != "null")
            {
                parameters.Add(parameter);  
            }
            return parameters;
        }

        private string FormatTableName(string name)
        {
            // Example: "Steel I" becomes "[Steel I]"; names already in brackets are unchanged.
            if (!name.StartsWith("[")) name = "[" + name;
            if (!name.EndsWith("]")) name += "]";
            return name;
        }

        private string TryGetStringValue(int ordinal, SqlDataReader rs)
        {
            string value = "";
            rs.TryGetString(ordinal, out value);
            return value;
        }

        private int TryGetSectionTypeOrdinal(SqlDataReader rs)
        {
            if (rs.TryGetOrdinal("RenleDor Section Type", out int ordinal))
            {
                return ordinal;
            }
            else if (rs.TryGetOrdinal("MSSectionType", out ordinal))
            {
                return ordinal;
            }
            // Returns -1 when neither section type column exists; GetRecord then reads Type
            // through this ordinal.
            return -1;
        }

        private int TryGetIntValue(int ordinal, SqlDataReader rs)
        {
            // A null key becomes -1, which is then used in the default-section lookup.
            if (rs.IsDBNull(ordinal))
            {
                return -1;
            }
            return rs.GetInt32(ordinal);
        }

        /// <summary>
        /// Searches the [Default Sections] table of the default database for a row with this key,
        /// table name and database, and reads its Year.
        /// </summary>
        private bool IsDefaultSection(bool isUsersDatabase, string tableName, int primaryKey, out int defaultYear)
        {
            defaultYear = -1;
            string str = GetDefaultQueryString(isUsersDatabase, tableName, primaryKey);
            using (SqlConnection con = new SqlConnection(SqlFunctions.defDatabase()))
            using (SqlCommand cmd = new SqlCommand(str, con))
            {
                cmd.Parameters.AddWithValue("@tableName", tableName ?? "");
                con.Open();
                using (SqlDataReader rs = cmd.ExecuteReader())
                {
                    if(!rs.HasRows) return false;
                    while (rs.Read())
                    {
                        // The first row without a readable, non-blank Year ends the search with
                        // false instead of trying later rows.
                        if(!rs.TryGetOrdinal("Year", out int yearOrdinal)) return false;
                        if(!rs.TryGetString(yearOrdinal, out string defYearString)) return false;
                        if(string.IsNullOrWhiteSpace(defYearString)) return false;
                        if (defYearString.Contains("+"))
                        {
                            // A '+' is stripped, so a value written as N+ parses as the number N.
                            defYearString = defYearString.Replace("+", "");
                        }
                        if (int.TryParse(defYearString, out defaultYear))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private string GetDefaultQueryString(bool isUsersDatabase, string tableName, int primaryKey)
        {
            // The flag picks which source database the default row must belong to.
            string dbName = isUsersDatabase ? "User Database" : "RenleDor Database";
            string table = "SELECT * FROM [Default Sections]";
            string pk = $"WHERE [Primary Key] = {primaryKey}";
            string tableNameFilter = "AND [Table Name] = @tableName";
            string database = $"AND [Database] = '{dbName}'";
            return $"{table} {pk} {tableNameFilter} {database}";
        }
    }
}
