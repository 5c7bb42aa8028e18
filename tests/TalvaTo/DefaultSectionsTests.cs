using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using TalvaTo;
using Xunit;

namespace Tests.TalvaTo
{
    /// <summary>
    /// The default sections window against the SQL stand-in (the connection settings' defaults).
    /// The tests' own rows have keys from 9000 up and are removed afterwards.
    /// </summary>
    public class DefaultSectionsTests : IDisposable
    {
        private const string RenleDor = "RenleDor Database", User = "User Database";

        public DefaultSectionsTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            foreach (string connection in new[] { Connection(RenleDor), Connection(User) })
                Exec(connection, "DELETE FROM [I-Sections] WHERE [PK] >= 9000");
            Exec(SqlFunctions.defDatabase(), "DELETE FROM [Default Sections] WHERE [Primary Key] >= 9000");
        }

        private static string Connection(string database)
        {
            return database == User ? global::TalvaTo.Properties.Settings.Default.UserMappingConnection : global::TalvaTo.Properties.Settings.Default.RenleDorMappingConnection;
        }

        private static List<object[]> Exec(string connection, string sql, params object[] values)
        {
            var rows = new List<object[]>();
            using (var con = new SqlConnection(connection))
            using (var cmd = new SqlCommand(sql, con))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                con.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        private static void AddISection(string database, int pk, string framing, string name, string type)
        {
            Exec(Connection(database), "INSERT INTO [I-Sections] ([PK], [Revit Framing/Column], [Revit Family Name], [RenleDor Section Type], [Path]) VALUES (@p0, @p1, @p2, @p3, @p4)",
                pk, framing, name, type, @"\Structural Framing\Steel");
        }

        /// <summary>Year of each saved default of the test's rows, by key and database.</summary>
        private static List<string> Defaults()
        {
            return Exec(SqlFunctions.defDatabase(), "SELECT [Database], [Primary Key], [Year], [Table Name], [Section Type], [Revit Framing/Column] FROM [Default Sections] WHERE [Primary Key] >= 9000")
                .Select(x => string.Join("|", x)).OrderBy(x => x).ToList();
        }

        private static DefaultSections Open(string framing = "Framing", string type = "UB")
        {
            var form = new DefaultSections();
            form.Show();
            Application.DoEvents();
            Combo(form, "comboBox4").SelectedIndex = Combo(form, "comboBox4").Items.IndexOf(framing);
            Combo(form, "comboBox5").SelectedIndex = Combo(form, "comboBox5").Items.IndexOf(type);
            return form;
        }

        private static ComboBox Combo(Form form, string name)
        {
            return (ComboBox)form.Controls.Find(name, true)[0];
        }

        private static DataGridView Grid(Form form)
        {
            return (DataGridView)form.Controls.Find("dataGridView1", true)[0];
        }

        /// <summary>The grid's rows as "database|family|year|ticked".</summary>
        private static List<string> Rows(Form form)
        {
            return Grid(form).Rows.Cast<DataGridViewRow>().Where(x => (int)x.Cells[3].Value >= 9000)
                .Select(x => x.Cells[1].Value + "|" + x.Cells[4].Value + "|" + x.Cells[2].Value + "|" + (x.Cells[0].Value as bool? == true)).ToList();
        }

        /// <summary>Clicks the check box of the family's row, answering the year dialog if it opens.</summary>
        private static void Click(DefaultSections form, string family, string year = null)
        {
            DataGridView grid = Grid(form);
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(x => (string)x.Cells[4].Value == family);
            if (year != null)
                Modal.Answer(f =>
                {
                    if (!(f is RevitYearDialog))
                        return false;
                    Modal.All(f).OfType<ComboBox>().First().Text = year;
                    return Modal.Click<RevitYearDialog>(year == "" ? "Cancel" : "OK")(f);
                });
            grid.CurrentCell = row.Cells[0];
            form.grid_CellClick(grid, new DataGridViewCellEventArgs(0, row.Index));
        }

        [Fact]
        public void TickedSectionIsSavedAsDefaultAndUntickedIsRemoved()
        {
            AddISection(RenleDor, 9001, "Framing", "Default Beam", "UB");
            DefaultSections form = Open();
            Click(form, "Default Beam", "2021");
            form.Close();
            Assert.Equal(new[] { "RenleDor Database|9001|2021|I-Sections|UB|Framing" }, Defaults());

            form = Open();
            Assert.Equal(new[] { "RenleDor Database|Default Beam|2021|True" }, Rows(form));
            Click(form, "Default Beam");
            Assert.Empty(Defaults());
            form.Close();
        }

        [Fact]
        public void GridHoldsBothDatabasesFilteredByFramingAndSectionType()
        {
            AddISection(RenleDor, 9011, "Framing", "R UB", "UB");
            AddISection(User, 9012, "Framing", "U UB", "UB");
            AddISection(RenleDor, 9013, "Framing", "R UC", "UC");
            AddISection(User, 9014, "Column", "U Col", "UB");

            DefaultSections form = Open();
            Assert.Equal(new[] { "RenleDor Database|R UB||False", "User Database|U UB||False" }, Rows(form));
            Assert.Equal(new[] { "UB", "UC" }, Combo(form, "comboBox5").Items.Cast<string>().Where(x => x == "UB" || x == "UC"));
            Combo(form, "comboBox5").SelectedIndex = Combo(form, "comboBox5").Items.IndexOf("UC");
            Assert.Equal(new[] { "RenleDor Database|R UC||False" }, Rows(form));
            Combo(form, "comboBox4").SelectedIndex = 1;
            Combo(form, "comboBox5").SelectedIndex = Combo(form, "comboBox5").Items.IndexOf("UB");
            Assert.Equal(new[] { "User Database|U Col||False" }, Rows(form));

            // A section form whose table has no section-type column leaves the filter off.
            Combo(form, "comboBox3").SelectedIndex = Combo(form, "comboBox3").Items.IndexOf("Flat Sections");
            Assert.False(Combo(form, "comboBox5").Enabled);
            form.Close();
        }

        [Fact]
        public void OneDefaultPerRevitVersionAndCancelSavesNone()
        {
            AddISection(RenleDor, 9021, "Framing", "A", "UB");
            AddISection(RenleDor, 9022, "Framing", "B", "UB");
            DefaultSections form = Open();
            Click(form, "A", "");
            Assert.Empty(Defaults());
            Assert.Equal("RenleDor Database|A||False", Rows(form)[0]);

            Click(form, "A", "2021");
            Click(form, "B", "2021");
            Assert.Equal(new[] { "RenleDor Database|A|2021|False", "RenleDor Database|B|2021|True" }, Rows(form));
            Assert.Equal(new[] { "RenleDor Database|9022|2021|I-Sections|UB|Framing" }, Defaults());

            Click(form, "A", "2022");
            Assert.Equal(new[] { "RenleDor Database|9021|2022|I-Sections|UB|Framing", "RenleDor Database|9022|2021|I-Sections|UB|Framing" }, Defaults());
            form.Close();
        }

        [Fact]
        public void OverviewStepsOnFirstStartAndFromHelp()
        {
            global::TalvaTo.Properties.Settings.Default.DisplayOverview = true;
            DefaultSections form = Open();
            var steps = Enumerable.Range(1, 5).Select(i => form.Controls.Find("panel" + i, true)[0]).ToList();
            foreach (string next in new[] { "button1", "button2", "button3", "button4", "button6" })
            {
                Assert.Equal(1, steps.Count(x => x.Visible));
                ((Button)form.Controls.Find(next, true)[0]).PerformClick();
            }
            Assert.DoesNotContain(steps, x => x.Visible);
            form.Close();
            global::TalvaTo.Properties.Settings.Default.Reload();
            Assert.False(global::TalvaTo.Properties.Settings.Default.DisplayOverview);

            form = Open();
            steps = Enumerable.Range(1, 5).Select(i => form.Controls.Find("panel" + i, true)[0]).ToList();
            Assert.DoesNotContain(steps, x => x.Visible);
            ((Button)form.Controls.Find("button5", true)[0]).PerformClick();
            Assert.True(steps[0].Visible);
            form.Close();
        }
    }
}
