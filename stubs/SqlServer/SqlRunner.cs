// Stands in for SQL Server (LocalDB): runs the T-SQL a client sends on the SQLite file of its
// database (package Microsoft.Data.Sqlite), after the few translations the project's SQL needs,
// and writes the results as TDS tokens typed by the columns the schema declares.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlError : Exception
    {
        public readonly int Number;

        public SqlError(int number, string message) : base(message)
        {
            Number = number;
        }
    }

    // One SQLite file per database, made from <schema folder>/<database name>.sql on first use.
    public class Databases
    {
        static readonly object CreateLock = new object();
        readonly string _dataFolder;
        readonly string _schemaFolder;

        public Databases(string dataFolder, string schemaFolder)
        {
            _dataFolder = dataFolder;
            _schemaFolder = schemaFolder;
        }

        public SqliteConnection Open(string name)
        {
            string file = Path.Combine(_dataFolder, name + ".sqlite");
            string script = Path.Combine(_schemaFolder, name + ".sql");
            bool badName = name.Length == 0 || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.Contains("..");
            lock (CreateLock)
            {
                if (badName || (!File.Exists(file) && !File.Exists(script)))
                {
                    throw new SqlError(4060, $"Cannot open database \"{name}\" requested by the login. The login failed.");
                }
                if (!File.Exists(file))
                {
                    Create(file, File.ReadAllText(script));
                }
            }
            var connection = new SqliteConnection($"Data Source={file};Pooling=False");
            connection.Open();
            return connection;
        }

        // Text columns get SQLite's NOCASE collation, as SQL Server's default collation is
        // case-insensitive; (MAX) lengths are dropped.
        static void Create(string file, string script)
        {
            try
            {
                using (var connection = new SqliteConnection($"Data Source={file};Pooling=False"))
                {
                    connection.Open();
                    foreach (string statement in SqlRunner.Translate(script))
                    {
                        string sqlite = Regex.Replace(statement, @"\b(N?VARCHAR|N?CHAR|VARBINARY)\s*\(\s*(\d+|MAX)\s*\)",
                            m => (m.Groups[2].Value.ToUpperInvariant() == "MAX" ? m.Groups[1].Value : m.Value)
                                 + (m.Groups[1].Value.ToUpperInvariant() == "VARBINARY" ? "" : " COLLATE NOCASE"),
                            RegexOptions.IgnoreCase);
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = sqlite;
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (SqliteException e)
            {
                File.Delete(file);
                throw new SqlError(5170, "Cannot create the database from its schema script: " + e.Message);
            }
        }
    }

    public class SqlRunner : IDisposable
    {
        readonly SqliteConnection _db;

        public SqlRunner(SqliteConnection db)
        {
            _db = db;
        }

        public void Dispose() => _db.Dispose();

        public void Execute(string sql)
        {
            try
            {
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                throw ToSqlError(e);
            }
        }

        // A batch (inProc false) ends each statement with DONE; sp_executesql (inProc true) with
        // DONEINPROC, then RETURNSTATUS and DONEPROC.
        public void Run(string sql, Dictionary<string, object> parameters, TokenWriter tokens, bool inProc)
        {
            List<string> statements = Translate(sql);
            byte done = inProc ? TokenWriter.DoneInProcToken : TokenWriter.DoneToken;
            try
            {
                for (int i = 0; i < statements.Count; i++)
                {
                    bool more = inProc || i < statements.Count - 1;
                    RunStatement(statements[i], parameters, tokens, done, more ? TokenWriter.DoneMore : (ushort)0);
                }
                if (inProc)
                {
                    tokens.ReturnStatus(0);
                    tokens.Done(TokenWriter.DoneProcToken, 0, 0);
                }
                else if (statements.Count == 0)
                {
                    tokens.Done(TokenWriter.DoneToken, 0, 0);
                }
            }
            catch (SqlError e)
            {
                // Any error ends the rest of the batch here, always at severity 16. SQL Server
                // instead goes on with the next statement after many statement-level errors, such
                // as a constraint violation.
                tokens.Error(e.Number, e.Message, 16);
                tokens.Done(inProc ? TokenWriter.DoneProcToken : TokenWriter.DoneToken, TokenWriter.DoneError, 0);
            }
        }

        void RunStatement(string sql, Dictionary<string, object> parameters, TokenWriter tokens, byte done, ushort more)
        {
            string verb = Regex.Match(sql, @"^(?:\s|--[^\n]*\n|/\*.*?\*/)*(\w+)", RegexOptions.Singleline).Groups[1].Value.ToUpperInvariant();
            // SET options (NOCOUNT, FMTONLY, ...) have no SQLite counterpart: accepted and ignored.
            if (verb == "SET")
            {
                tokens.Done(done, more, 0);
                return;
            }
            try
            {
                using (var command = _db.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (var p in parameters)
                    {
                        command.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                    }
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                        {
                            ushort code = verb == "INSERT" || verb == "REPLACE" ? (ushort)0xC3 : verb == "DELETE" ? (ushort)0xC4 : verb == "UPDATE" ? (ushort)0xC5 : (ushort)0;
                            tokens.Done(done, (ushort)(more | (code != 0 ? TokenWriter.DoneCount : 0)), code != 0 ? reader.RecordsAffected : 0, code);
                            return;
                        }
                        int rows = WriteResult(reader, tokens);
                        tokens.Done(done, (ushort)(more | TokenWriter.DoneCount), rows, 0xC1);
                    }
                }
            }
            catch (SqliteException e)
            {
                throw ToSqlError(e);
            }
            catch (InvalidOperationException e)
            {
                // Microsoft.Data.Sqlite: "Must add values for the following parameters: @x"
                throw new SqlError(137, e.Message);
            }
        }

        // Reads every row first, so the column types can come from the values where the schema
        // declares none (expressions), and a value that doesn't fit its column fails before any
        // token is written.
        int WriteResult(SqliteDataReader reader, TokenWriter tokens)
        {
            int count = reader.FieldCount;
            string[] declared = new string[count];
            for (int i = 0; i < count; i++)
            {
                declared[i] = reader.GetDataTypeName(i);
            }
            var rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[count];
                for (int i = 0; i < count; i++)
                {
                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }
                rows.Add(row);
            }
            var columns = new List<Column>();
            for (int i = 0; i < count; i++)
            {
                var column = new Column { Name = reader.GetName(i), Kind = KindOf(declared[i], rows.Select(r => r[i])) };
                foreach (object[] row in rows)
                {
                    row[i] = Convert(row[i], column);
                }
                columns.Add(column);
            }
            tokens.ColumnMetadata(columns);
            foreach (object[] row in rows)
            {
                tokens.Row(columns, row);
            }
            return rows.Count;
        }

        // The declared type decides; SQLite names expression columns by their first value, and
        // "BLOB" for NULL, so those are typed from all the values instead.
        static ColumnKind KindOf(string declared, IEnumerable<object> values)
        {
            string t = (declared ?? "").ToUpperInvariant();
            var list = values.Where(v => v != null).ToList();
            bool fitsInt = list.All(v => !(v is long n) || (n >= int.MinValue && n <= int.MaxValue));
            if (t.Contains("BIGINT")) return ColumnKind.BigInt;
            if (t.Contains("SMALLINT")) return ColumnKind.SmallInt;
            if (t.Contains("TINYINT")) return ColumnKind.TinyInt;
            if (t.Contains("INT")) return fitsInt ? ColumnKind.Int : ColumnKind.BigInt;
            if (t.Contains("BIT") || t.Contains("BOOL")) return ColumnKind.Bit;
            // DECIMAL, NUMERIC and MONEY columns come back as float, so exact decimal values can
            // lose digits. SQL Server returns them as decimal or money.
            if (new[] { "FLOA", "DOUB", "REAL", "DEC", "NUM", "MONEY" }.Any(t.Contains)) return ColumnKind.Float;
            // Date, time and uniqueidentifier columns come back as text. SQL Server sends each of
            // these as its own type.
            if (new[] { "CHAR", "TEXT", "CLOB", "DATE", "TIME", "UNIQUEIDENTIFIER" }.Any(t.Contains)) return ColumnKind.NVarChar;
            if (t.Contains("BINARY") || t.Contains("IMAGE") || list.Any(v => v is byte[])) return ColumnKind.VarBinary;
            if (list.Count == 0 || list.Any(v => v is string)) return ColumnKind.NVarChar;
            if (list.Any(v => v is double)) return ColumnKind.Float;
            return fitsInt ? ColumnKind.Int : ColumnKind.BigInt;
        }

        static object Convert(object value, Column column)
        {
            if (value == null) return null;
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (column.Kind)
            {
                case ColumnKind.NVarChar:
                    string text = value is byte[] b ? Encoding.UTF8.GetString(b)
                        : value is double d ? d.ToString("R", inv) : System.Convert.ToString(value, inv);
                    column.Plp |= text.Length > 4000;
                    return text;
                case ColumnKind.VarBinary:
                    byte[] bytes = value as byte[] ?? Encoding.UTF8.GetBytes(System.Convert.ToString(value, inv));
                    column.Plp |= bytes.Length > 8000;
                    return bytes;
                case ColumnKind.Float:
                    if (value is string s && !double.TryParse(s, NumberStyles.Float, inv, out _))
                        throw new SqlError(8114, $"Error converting data type nvarchar to float: '{s}'.");
                    return System.Convert.ToDouble(value, inv);
                case ColumnKind.Bit:
                    if (value is string flag)
                    {
                        if (flag.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                        if (flag.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
                    }
                    return ToLong(value, column) != 0;
                default:
                    return ToLong(value, column);
            }
        }

        static long ToLong(object value, Column column)
        {
            if (value is long n) return n;
            if (value is double d && d == Math.Floor(d)) return (long)d;
            if (value is string s && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long parsed)) return parsed;
            throw new SqlError(245, $"Conversion failed when converting the value '{value}' of column '{column.Name}' to data type {column.Kind.ToString().ToLowerInvariant()}.");
        }

        static SqlError ToSqlError(SqliteException e)
        {
            // Microsoft.Data.Sqlite wraps the message as: SQLite Error 1: 'no such table: X'.
            Match m = Regex.Match(e.Message, @"^SQLite Error \d+: '(.*)'\.$", RegexOptions.Singleline);
            string message = m.Success ? m.Groups[1].Value : e.Message;
            int number = message.StartsWith("no such table") ? 208
                : message.StartsWith("no such column") ? 207
                : message.StartsWith("UNIQUE constraint") ? 2627
                : message.StartsWith("NOT NULL constraint") ? 515
                : message.Contains("syntax error") ? 102
                : 50000;
            return new SqlError(number, message);
        }

        // Splits a batch into statements at top-level ';' and translates the T-SQL forms the
        // project's SQL uses that SQLite reads otherwise: N'..' literals, [dbo]./dbo. prefixes,
        // SELECT TOP n, SCOPE_IDENTITY() and @@IDENTITY. [bracket] names and @parameters pass as
        // they are.
        public static List<string> Translate(string sql)
        {
            var statements = new List<string>();
            var sb = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int end;
                if (c == '\'' || c == '"' || c == '[')
                {
                    end = EndOfQuoted(sql, i, c == '[' ? ']' : c);
                    string quoted = sql.Substring(i, end - i);
                    // The N prefix is dropped, so a literal reads the same whether it is Unicode
                    // or not. SQL Server types a literal without N as varchar in the database
                    // collation.
                    if (c == '\'' && sb.Length > 0 && (sb[sb.Length - 1] == 'N' || sb[sb.Length - 1] == 'n')
                        && (sb.Length == 1 || !IsWordChar(sb[sb.Length - 2])))
                    {
                        sb.Length--;
                    }
                    int next = end;
                    while (next < sql.Length && char.IsWhiteSpace(sql[next])) next++;
                    if (quoted.Equals("[dbo]", StringComparison.OrdinalIgnoreCase) && next < sql.Length && sql[next] == '.')
                    {
                        i = next + 1;
                        continue;
                    }
                    sb.Append(quoted);
                }
                else if (c == '-' && At(sql, i, "--"))
                {
                    end = sql.IndexOf('\n', i);
                    end = end < 0 ? sql.Length : end;
                    sb.Append(sql, i, end - i);
                }
                else if (c == '/' && At(sql, i, "/*"))
                {
                    end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                    sb.Append(sql, i, end - i);
                }
                else if (c == ';')
                {
                    AddStatement(statements, sb.ToString());
                    sb.Clear();
                    end = i + 1;
                }
                else
                {
                    end = i;
                    while (end < sql.Length && "'\"[;-/".IndexOf(sql[end]) < 0) end++;
                    if (end == i) end++;
                    string code = sql.Substring(i, end - i);
                    code = Regex.Replace(code, @"(?<![\w\]@])dbo\s*\.", "", RegexOptions.IgnoreCase);
                    code = Regex.Replace(code, @"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()", RegexOptions.IgnoreCase);
                    sb.Append(code);
                }
                i = end;
            }
            AddStatement(statements, sb.ToString());
            return statements;
        }

        static void AddStatement(List<string> statements, string statement)
        {
            if (Regex.Replace(statement, @"--[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline).Trim().Length == 0) return;
            Match top = Regex.Match(statement, @"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*(?:\(\s*(\w+|@\w+)\s*\)|(\d+|@\w+))\s", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                string limit = top.Groups[2].Success ? top.Groups[2].Value : top.Groups[3].Value;
                statement = top.Groups[1].Value + statement.Substring(top.Length) + "\nLIMIT " + limit;
            }
            statements.Add(statement);
        }

        static int EndOfQuoted(string sql, int start, char close)
        {
            int i = start + 1;
            while (i < sql.Length)
            {
                if (sql[i] == close)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == close) { i += 2; continue; }
                    return i + 1;
                }
                i++;
            }
            return sql.Length;
        }

        static bool At(string sql, int i, string text) => string.CompareOrdinal(sql, i, text, 0, text.Length) == 0;

        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#';
    }
}
