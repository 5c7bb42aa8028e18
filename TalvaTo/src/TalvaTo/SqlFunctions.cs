namespace TalvaTo
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    /// <summary>
    /// The SQL of the default sections window: the section tables of the RenleDor and User
    /// mapping databases, and the [Default Sections] table of the Default Sections Database.
    /// </summary>
    public class SqlFunctions
    {
        private const string DefaultSectionsTable = "Default Sections";

        /// <summary>
        /// The section-type column goes by one of these names, depending on the database.
        /// </summary>
        private static readonly string[] SectionTypeColumns = { "RenleDor Section Type", "MSSectionType" };

        /// <summary>
        /// Connection string of the Default Sections Database.
        /// </summary>
        public static string defDatabase()
        {
            return Properties.Settings.Default.DefaultSectionsConnection;
        }

        /// <summary>
        /// The mapping databases by the name the [Database] column of a default holds.
        /// </summary>
        private static Dictionary<string, string> mappingDatabases()
        {
            return new Dictionary<string, string>
            {
                { "RenleDor Database", Properties.Settings.Default.RenleDorMappingConnection },
                { "User Database", Properties.Settings.Default.UserMappingConnection },
            };
        }

        /// <summary>
        /// All saved default sections.
        /// </summary>
        /// <param name="connectionString">Connection string of the Default Sections Database.</param>
        public DataTable selectAll(string connectionString)
        {
            return fill(connectionString, new Query().SelectAll().From().Table(DefaultSectionsTable).Go());
        }

        /// <summary>
        /// SQL table that holds the sections of a section form.
        /// </summary>
        public string getSqlTableName(List<SqlSectionInfo> sections, string sectionName)
        {
            return sections.First(x => x.Name == sectionName).Table.Name;
        }

        /// <summary>
        /// Grid rows of a section table from both mapping databases, in the column order the window
        /// reads: database, year, primary key, family name, path, section type.
        /// </summary>
        public DataTable getDataGridViewContents(string table, string columnOrFraming, string sectionType)
        {
            DataTable contents = new DataTable();
            contents.Columns.Add("Database");
            contents.Columns.Add("Year");
            contents.Columns.Add("Primary Key", typeof(int));
            contents.Columns.Add("Revit Family Name");
            contents.Columns.Add("Path");
            contents.Columns.Add("Section Type");

            foreach (var database in mappingDatabases())
            {
                string query = new Query().SelectAll().From().Table(table).Where().Parameter("Revit Framing/Column").Value("@framing").Go();
                DataTable rows = fill(database.Value, query, new SqlParameter("@framing", columnOrFraming ?? ""));
                string typeColumn = SectionTypeColumns.FirstOrDefault(x => rows.Columns.Contains(x));

                foreach (DataRow row in rows.Rows)
                {
                    string type = typeColumn == null ? "" : row[typeColumn] as string ?? "";
                    if (typeColumn != null && !String.IsNullOrEmpty(sectionType) && type != sectionType)
                    {
                        continue;
                    }
                    contents.Rows.Add(database.Key, "", Convert.ToInt32(row["PK"]), row["Revit Family Name"] as string ?? "", row["Path"] as string ?? "", type);
                }
            }
            return contents;
        }

        /// <summary>
        /// Section types found in a section table of either mapping database.
        /// </summary>
        public List<string> getSectionTypes(string table)
        {
            List<string> types = new List<string>();
            foreach (string connectionString in mappingDatabases().Values)
            {
                DataTable rows = fill(connectionString, new Query().SelectAll().From().Table(table).Go());
                string typeColumn = SectionTypeColumns.FirstOrDefault(x => rows.Columns.Contains(x));
                if (typeColumn != null)
                {
                    types.AddRange(rows.AsEnumerable().Select(x => x[typeColumn] as string).Where(x => !String.IsNullOrWhiteSpace(x)));
                }
            }
            return types;
        }

        /// <summary>
        /// True if the section table has a section-type column in either mapping database.
        /// </summary>
        public bool hasSectionTypeColumn(string table)
        {
            string query = new Query().SelectAll().From().Table(table).Go() + "WHERE 1 = 0";
            return mappingDatabases().Values.Any(x => SectionTypeColumns.Any(fill(x, query).Columns.Contains));
        }

        /// <summary>
        /// Saves a default section with its Revit year, in place of the default it replaces.
        /// </summary>
        public void update(SavedSection section)
        {
            // One default per Revit version: the row with the same key goes first.
            delete(section);
            using (SqlConnection con = new SqlConnection(defDatabase()))
            {
                con.Open();
                SqlCommand next = new SqlCommand("SELECT COALESCE(MAX([Id]), 0) + 1 FROM [Default Sections]", con);
                int id = Convert.ToInt32(next.ExecuteScalar());
                SqlCommand insert = new SqlCommand(new Query().InsertInto().Table(DefaultSectionsTable).NewRow().Go(), con);
                insert.Parameters.AddWithValue("@id", id);
                insert.Parameters.AddWithValue("@database", section.database ?? "");
                insert.Parameters.AddWithValue("@familyName", section.familyName ?? "");
                insert.Parameters.AddWithValue("@path", section.path ?? "");
                insert.Parameters.AddWithValue("@framing", section.columnOrFraming ?? "");
                insert.Parameters.AddWithValue("@sqlTable", section.sqlTableName ?? "");
                insert.Parameters.AddWithValue("@sectionType", section.sectionType ?? "");
                insert.Parameters.AddWithValue("@primaryKey", section.primaryKey);
                insert.ExecuteNonQuery();
                SqlCommand year = new SqlCommand("UPDATE [Default Sections] SET [Year] = @year WHERE [Id] = @id", con);
                year.Parameters.AddWithValue("@year", section.revitYear ?? "");
                year.Parameters.AddWithValue("@id", id);
                year.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes the default section with the key of the given one (column/framing, table,
        /// section type, year and database).
        /// </summary>
        public void delete(SavedSection section)
        {
            string query = new Query().Delete().From().Table(DefaultSectionsTable).Where().Go() +
                "[Revit Framing/Column] = @framing AND [Table Name] = @sqlTable AND [Section Type] = @sectionType AND [Year] = @year AND [Database] = @database";
            using (SqlConnection con = new SqlConnection(defDatabase()))
            using (SqlCommand cmd = new SqlCommand(query, con))
            {
                cmd.Parameters.AddWithValue("@framing", section.columnOrFraming ?? "");
                cmd.Parameters.AddWithValue("@sqlTable", section.sqlTableName ?? "");
                cmd.Parameters.AddWithValue("@sectionType", section.sectionType ?? "");
                cmd.Parameters.AddWithValue("@year", section.revitYear ?? "");
                cmd.Parameters.AddWithValue("@database", section.database ?? "");
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        private static DataTable fill(string connectionString, string query, params SqlParameter[] parameters)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(query, con))
            using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
            {
                cmd.Parameters.AddRange(parameters);
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }
    }
}
