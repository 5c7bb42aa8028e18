using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using MelriLix;

namespace Tests
{
    /// <summary>What the tests set up around the add-in: database rows, a family library, a new Revit session.</summary>
    static class Setup
    {
        /// <summary>Runs a statement on the SQL stand-in, the values as @p0, @p1, ...</summary>
        public static void Sql(string connection, string sql, params object[] values)
        {
            using (var con = new SqlConnection(connection))
            using (var cmd = new SqlCommand(sql, con))
            {
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>An (empty) family file with its type catalogue beside it: the header line, then a line a type.</summary>
        public static void Family(string path, params string[] catalogue)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path + ".rfa", "");
            File.WriteAllLines(path + ".txt", catalogue);
        }

        /// <summary>The add-in keeps the library folder and Revit year it first found for the session: a new session.</summary>
        public static void NewRevitSession()
        {
            foreach (string field in new[] { "_libraryRootPath", "_revitYear" })
                typeof(LinkManager).Assembly.GetType("MelriLix.ApplicationData").GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
