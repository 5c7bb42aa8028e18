/*
 * Builds SQL statement text by appending fragments to one string. Each method adds a keyword, a
 * bracketed identifier or a formatted list, with a trailing separator, and returns the same
 * instance so calls can be chained. The order of the calls alone decides the statement's shape,
 * and nothing checks it. Go hands back the accumulated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalvaTo
{
    class Query
    {
        /// <summary>
        /// This is the only state. Every builder method appends to it and nothing clears it, so
        /// reusing an instance keeps extending the same statement.
        /// </summary>
        string compiledQuery = "";


        public Query Update()
        {
            compiledQuery += "UPDATE ";
            return this;
        }

        public Query SelectAll()
        {
            compiledQuery += "SELECT * ";
            return this;
        }

        /// <summary>
        /// Brackets each name and separates them with commas, with only a space after the last. For
        /// example, {"A","B"} appends "[A], [B] ", and an empty array appends nothing.
        /// </summary>
        public Query Select(params string[] columns)
        {
            for (int i = 0; i < columns.Length; i++)
            {
                if (i == columns.Length - 1)
                {
                    compiledQuery += "[" + columns[i] + "] ";
                } else
                {
                    compiledQuery += "[" + columns[i] + "], ";
                }
            }
            return this;
        }

        /// <summary>
        /// A call with exactly one string argument binds to this overload rather than the params
        /// version, and the output is the same.
        /// </summary>
        public Query Select(string column)
        {
            compiledQuery += "[" + column + "] ";
            return this;
        }

        /// <summary>
        /// Walks the pairs in dictionary enumeration order through ElementAt. Values are inserted
        /// unquoted, so the caller supplies literal SQL text: {"A":"1","B":"'x'"} appends "[A] = 1,
        /// [B] = 'x' ".
        /// </summary>
        public Query Set(Dictionary<string, string> columnValues)
        {
            for (int i = 0; i < columnValues.Count; i++)
            {
                if (i == columnValues.Count - 1)
                {
                    compiledQuery += "[" + columnValues.ElementAt(i).Key + "] = " + columnValues.ElementAt(i).Value + " ";
                }
                else
                {
                    compiledQuery += "[" + columnValues.ElementAt(i).Key + "] = " + columnValues.ElementAt(i).Value + ", ";
                }
            }
            return this;
        }

        public Query From()
        {
            compiledQuery += "FROM ";
            return this;
        }

        public Query Delete()
        {
            compiledQuery += "DELETE ";
            return this;
        }

        public Query Where()
        {
            compiledQuery += "WHERE ";
            return this;
        }

        public Query InsertInto()
        {
            compiledQuery += "INSERT INTO ";
            return this;
        }
        public Query UsersDatabase()
        {
            compiledQuery += "[Revit Section Mapping Database] ";
            return this;
        }
        public Query RenleDorDatabase()
        {
            compiledQuery += "[RenleDor Section Mapping Database] ";
            return this;
        }
        public Query Table(string table)
        {
            compiledQuery += "[" + table + "] ";
            return this;
        }

        /// <summary>
        /// The closing parenthesis is written only with the last name, so an empty array leaves "("
        /// unclosed.
        /// </summary>
        public Query Columns(string[] columns)
        {
            compiledQuery += "(";
            for (int i = 0; i < columns.Length; i++)
            {
                if (i == columns.Length - 1)
                {
                    compiledQuery += "[" + columns[i] + "]) ";
                } else
                {
                    compiledQuery += "[" + columns[i] + "], ";
                }
            }
            return this;
        }

        public Query Parameter(string parameter)
        {
            compiledQuery += "[" + parameter + "] ";
            return this;
        }

        /// <summary>
        /// Writes the value's ToString after "= ", so a null value throws here.
        /// </summary>
        public Query Value(object value)
        {
            compiledQuery += "= " + value.ToString() + " ";
            return this;
        }

        public Query Values(object[] values)
        {
            int lengthOfArray = values.Length;
            compiledQuery += "VALUES (";
            for (int i = 0; i < lengthOfArray; i++)
            {
                // Null entries are written back into the caller's array as empty strings, and they
                // end up as ''.
                if (values[i] == null)
                    values[i] = "";

                
                int x;

                // A value whose text parses as an int is emitted bare, without quotes.
                bool isInt = int.TryParse(values[i].ToString(), out x);
                if (!isInt)
                {
                    // "true" or "false" in any case becomes "1" or "0", replaces the entry in the
                    // caller's array, and is then emitted bare like an int.
                    int hasTrueOrFalse = CheckTrueFalse(values[i].ToString());
                    if (hasTrueOrFalse != -1)
                    {
                        values[i] = hasTrueOrFalse.ToString();

                        isInt = int.TryParse(values[i].ToString(), out x);

                    }

                }

                // Only the last element closes the list with ") ". The others get ", ".
                if (isInt && i != lengthOfArray - 1)
                {
                    compiledQuery += values[i].ToString() + ", ";
                }
                else if (isInt && i == lengthOfArray - 1)
                {
                    compiledQuery += values[i].ToString() + ") ";
                }
                else if (i == lengthOfArray - 1)
                {
                    // Other text is single-quoted, with inner quotes doubled, so it's becomes
                    // 'it''s'.
                    compiledQuery += "'" + values[i].ToString().Replace("'", "''") + "') ";
                }
                else
                {
                    compiledQuery += "'" + values[i].ToString().Replace("'", "''") + "', ";
                }
            }
            return this;
        }

        /// <summary>
        /// Appends a fixed column list and named @ parameters whose values must be bound by whoever
        /// executes the command. Unlike the other fragments, no trailing space follows.
        /// </summary>
        public Query NewRow()
        {
            compiledQuery += "([Id], [Database], [Revit Family Name], [Path]," +
                " [Revit Framing/Column], [Table Name], [Section Type], [Primary Key]) VALUES " +
                "(@id, @database, @familyName, @path, @framing, @sqlTable, @sectionType, @primaryKey)";
            return this;
        }

        /// <summary>
        /// Compares lowercased text and returns -1 when the value is neither word.
        /// </summary>
        public int CheckTrueFalse(string value)
        {
            if (value.ToLower() == "true") //true
            {
                return 1;
            }
            else if (value.ToLower() == "false") //false
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the text without resetting it.
        /// </summary>
        public string Go()
        {
            return compiledQuery;
        }
    }
}
