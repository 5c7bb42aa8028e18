/*
 * Shows section records in a grid, filtered by material, section form, column or framing use and
 * section type, and lets the user tick one row as a default section tied to a Revit year. On load
 * it builds its helpers, reads every saved default into savedDefaults, sets the filter boxes and
 * fills the grid. Each filter change stores its value and refills the grid, and after every refill
 * the saved defaults are ticked again. A checkbox click either unticks a row and deletes its
 * record, or asks for a year and saves the row through SqlFunctions. A five-panel overview walks
 * through the window and opens by itself only while a saved setting asks for it.
 */
namespace TalvaTo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Form for choosing default sections, with the grid and filter state held in the fields below.
    /// </summary>
    public class DefaultSections : Form
    {
        /// <summary>
        /// The three filter values passed to getDataGridViewContents; setObjects gives them
        /// starting values and the combo box handlers overwrite them.
        /// </summary>
        string sectionType;
        string sqlTableName;
        string columnOrFraming;

        /// <summary>
        /// Database helper used for every read, update and delete in this window.
        /// </summary>
        SqlFunctions sql;
        SqlSectionInfo section;
        /// <summary>
        /// Section descriptions from GetSections(false), used to map a section form name shown in
        /// comboBox3 to its SQL table name.
        /// </summary>
        List<SqlSectionInfo> allSections;
        /// <summary>
        /// In-memory copy of the default-sections table, filled once on load and then kept in step
        /// by updateDefaultSectionRecords and removeFromList; updateDgv reads it to re-tick rows.
        /// </summary>
        List<SavedSection> savedDefaults;

        private IContainer components = null;
        private ComboBox comboBox3;
        private Label label3;
        private DataGridView dataGridView1;
        private Label label5;
        private ComboBox comboBox5;
        private Label label2;
        private ComboBox comboBox2;
        private Label label4;
        private ComboBox comboBox4;
        private DataGridViewCheckBoxColumn DefaultSection;
        private Panel panel1;
        private Label label1;
        private Button button1;
        private PictureBox pictureBox1;
        private Panel panel2;
        private PictureBox pictureBox2;
        private Button button2;
        private Label label6;
        private Panel panel3;
        private Button button3;
        private PictureBox pictureBox3;
        private Label label7;
        private Panel panel4;
        private Button button4;
        private PictureBox pictureBox4;
        private Label label8;
        private Button button5;
        private Panel panel5;
        private Button button6;
        private PictureBox pictureBox5;
        private Label label9;
        private Button button7;

        /// <summary>
        /// Initializes the default sections window.
        /// </summary>
        public DefaultSections()
        {
            // Only builds and wires controls; all data loading waits for the Load event.
            InitializeComponent();
        }

        /// <summary>
        /// Action to perform when the window loads.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void DefaultSections_Load(object sender, EventArgs e)
        {
            // setObjects must run first because every later step uses sql, section and
            // savedDefaults; savedDefaults is filled before the combo boxes are set so that the
            // grid refills their handlers trigger can already tick saved rows.
            setObjects();
            setDefaultSectionsList();
            setComboBoxValuesAtStartUp();
            displayOverview();
            updateDgv();
        }

        /// <summary>
        /// Event that occurs when user selects something in combobox 2.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The section forms offered depend on the chosen material, so comboBox3 gets a new
            // list before the grid is refreshed.
            comboBox3.DataSource = section.GetSectionNamesWithMaterial(comboBox2.Text);
            updateDgv();
        }

        /// <summary>
        /// Event that occurs when user selects something in combobox 3.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The table name comes from the displayed form name, and setComboBox5 must follow
            // because it reads the section types from that table.
            sqlTableName = sql.getSqlTableName(allSections, comboBox3.Text);
            setComboBox5();
            updateDgv();
        }

        /// <summary>
        /// Event that occurs when user selects something in combobox 4.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Kept in a field so that updateDgv and later refills use the same filter.
            columnOrFraming = comboBox4.Text;
            updateDgv();
        }

        /// <summary>
        /// Event that occurs when user selects something in combobox 5.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void comboBox5_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty text here means the table has no section types, as set by setComboBox5.
            sectionType = comboBox5.Text;
            updateDgv();
        }

        /// <summary>
        /// Fills the contents of the dataGridView.
        /// </summary>
        private void updateDgv()
        {
            // The designer checkbox column stays at index 0 and the bound columns follow it; the
            // rest of the class reads them by position as 1 database, 2 year, 3 primary key, 4
            // family name and 5 path.
            dataGridView1.DataSource = sql.getDataGridViewContents(sqlTableName, columnOrFraming, sectionType);
            // The key is hidden from view but still read by createNewSection and valuesMatch.
            dataGridView1.Columns[3].Visible = false; // Hide primary key column.

            foreach (DataGridViewColumn column in dataGridView1.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                // Every cell changes only through code: grid_CellClick sets the tick itself, so the
                // checkbox cell must not toggle itself as well (Mono's does so after CellClick).
                column.ReadOnly = true;
            }

            // Rebinding drops every tick, so each saved default is ticked again; defaults outside
            // the current filter match no row and change nothing.
            foreach (var item in savedDefaults)
            {
                setCheckboxAndYear(item, true);
            }
        }

        /// <summary>
        /// Fills section type combobox with these options.
        /// </summary>
        /// <returns>Section types from selected sql table</returns>
        private string[] fillWithSectionTypes()
        {
            // Duplicates are removed, so for example UB, UC, UB becomes UB, UC.
            return sql.getSectionTypes(sqlTableName).Distinct().ToArray();
        }

        /// <summary>
        /// Sets content for section type combobox. Disables it if category doesn't have multiple section types.
        /// </summary>
        public void setComboBox5()
        {
            var sectionTypes = fillWithSectionTypes();

            // The box is only enabled when the table has a section-type column and the list holds
            // a real value; setting SelectedIndex to 0 runs comboBox5_SelectedIndexChanged, which
            // stores the first type. Otherwise the text is cleared, and createNewSection then
            // saves an empty section type.
            if (sql.hasSectionTypeColumn(sqlTableName) && !IsNullOrEmpty(sectionTypes))
            {
                comboBox5.Enabled = true;
                comboBox5.DataSource = sectionTypes;
                comboBox5.SelectedIndex = 0;
            }
            else
            {
                comboBox5.Text = "";
                comboBox5.Enabled = false;
            }
        }

        /// <summary>
        /// Test if array is null or empty.
        /// </summary>
        /// <param name="array">Array of items to test.</param>
        /// <returns>True if array is null or empty, else false.</returns>
        private Boolean IsNullOrEmpty(Array array)
        {
            // Null and zero-length arrays both count as empty.
            if (array == null || array.Length == 0)
            {
                return true;
            }

            // A single null element also counts as empty, so { null } gives true while { null,
            // "UC" } gives false.
            if (array.Length == 1 && array.GetValue(0) == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the default sections data when user clicks checkbox.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        public void grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Attached to the grid in setObjects, not in the designer.
            var dgv = (DataGridView)sender;

            // An index of -1 means a header was clicked, which is ignored.
            if (e.RowIndex != -1 && e.ColumnIndex != -1)
            {
                // Only checkbox cells react; clicks on any other cell leave the data untouched.
                if (!(dgv.CurrentCell is DataGridViewCheckBoxCell))
                {
                    return;
                }

                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    if (dgv.CurrentCell.RowIndex == row.Index)
                    {
                        // Built before the tick changes, so it carries the year currently in the
                        // row, which removeFromList needs in order to match.
                        SavedSection section = createNewSection(row.Index);

                        // A null value, as in a row that was never ticked, counts as unticked.
                        if (row.Cells[0].Value != null && (Boolean)row.Cells[0].Value == true)
                        {
                            row.Cells[0].Value = false;
                            removeFromList(section);
                            // The record is removed from both the in-memory list and the database.
                            sql.delete(section);
                        }
                        else
                        {
                            row.Cells[0].Value = true;
                            // The tick is set first and only kept if the year dialog returns OK.
                            askUserForRevitYearAndSave(row.Index);
                        }
                    }
                }
                
                // Commits the pending cell edit so the new tick shows at once.
                dataGridView1.EndEdit(); // Call this so that user doesn't have to click off cell.
            }
        }

        /// <summary>
        /// Opens dialog asking user for revit year and saves value as default section.
        /// </summary>
        /// <param name="rowIndex">Row index of selected default</param>
        private void askUserForRevitYearAndSave(int rowIndex)
        {
            // Modal dialog that asks for the Revit year of the new default.
            RevitYearDialog revitYearDialog = new RevitYearDialog();
            revitYearDialog.StartPosition = FormStartPosition.CenterScreen;
            var result = revitYearDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                // The year is written into the row before saving because createNewSection reads
                // the year from cell 2.
                dataGridView1.Rows[rowIndex].Cells[2].Value = revitYearDialog.year; // Set year cell row
                // Update tables
                updateDefaultSectionRecords(rowIndex);
            }
            else if (result == DialogResult.Cancel)
            {
                // Cancel reverts the tick; any other result leaves the cell as it is and saves
                // nothing.
                dataGridView1.Rows[rowIndex].Cells[0].Value = false;
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is released here.
            revitYearDialog.Dispose();
        }

        /// <summary>
        /// Update records in database with new default section.
        /// </summary>
        /// <param name="rowIndex">Row index of new default.</param>
        private void updateDefaultSectionRecords(int rowIndex)
        {
            // alreadyInList swaps out an existing default with the same filters, year and
            // database, so ticking a second row for that combination replaces the first instead of
            // adding to the list.
            SavedSection section = createNewSection(rowIndex);

            if (!alreadyInList(section))
            {
                savedDefaults.Add(section);
            }

            // The database is updated whether the entry was added or replaced.
            sql.update(section);
        }

        /// <summary>
        /// Creates a new section from the selected row.
        /// </summary>
        /// <param name="rowIndex">Row index of selected section.</param>
        /// <returns>A saved section object representing the selected row.</returns>
        private SavedSection createNewSection(int rowIndex)
        {
            // Row data comes from the cells by position, while the filter values come from the
            // combo box texts; cell 3 must hold a boxed int or the cast throws.
            return new SavedSection.Builder()
                                                   .WithFamilyName(dataGridView1.Rows[rowIndex].Cells[4].Value.ToString())
                                                   .WithRevitYear(dataGridView1.Rows[rowIndex].Cells[2].Value.ToString())
                                                   .WithDatabase(dataGridView1.Rows[rowIndex].Cells[1].Value.ToString())
                                                   .WithPrimaryKey((int)dataGridView1.Rows[rowIndex].Cells[3].Value)
                                                   .WithPath(dataGridView1.Rows[rowIndex].Cells[5].Value.ToString())
                                                   .WithColumnOrFraming(comboBox4.Text)
                                                   .WithSqlTableName(comboBox3.Text)
                                                   .WithSectionType(comboBox5.Text)
                                                   .Build();
        }

        /// <summary>
        /// Checks if new default section is already found in the default section table.
        /// </summary>
        /// <param name="newSection">New default section that user wants to save.</param>
        /// <returns>True if value exists in table, false if not.</returns>
        private Boolean alreadyInList(SavedSection newSection)
        {
            // The match ignores family name, primary key and path, so any two sections with the
            // same filters, year and database count as the same default.
            for (int i = 0; i < savedDefaults.Count; i++)
            {
                if (newSection.columnOrFraming == savedDefaults[i].columnOrFraming &&
                   newSection.sqlTableName == savedDefaults[i].sqlTableName &&
                   newSection.sectionType == savedDefaults[i].sectionType &&
                   newSection.revitYear == savedDefaults[i].revitYear &&
                   newSection.database == savedDefaults[i].database)
                {
                    // The row of the replaced default is unticked in the grid when it is shown;
                    // the new row was already ticked by grid_CellClick.
                    setCheckboxAndYear(savedDefaults[i], false);
                    savedDefaults[i] = newSection;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes a default sections from the list of saved default sections if it's in it
        /// </summary>
        /// <param name="section">Section that might be in list of default sections</param>
        private void removeFromList(SavedSection section)
        {
            // Uses the same key as alreadyInList, so the year in the section decides which entry
            // goes.
            for (int i = 0; i < savedDefaults.Count; i++)
            {
                if (section.columnOrFraming == savedDefaults[i].columnOrFraming &&
                   section.sqlTableName == savedDefaults[i].sqlTableName &&
                   section.sectionType == savedDefaults[i].sectionType &&
                   section.revitYear == savedDefaults[i].revitYear &&
                   section.database == savedDefaults[i].database)
                {
                    savedDefaults.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Sets default sections by reading the contents of the default sections table.
        /// </summary>
        private void setDefaultSectionsList()
        {
            // Reads every stored default; each column name below must exist in the returned table.
            DataTable dt = sql.selectAll(SqlFunctions.defDatabase());

            foreach (DataRow row in dt.Rows)
            {
                SavedSection defaultSection = new SavedSection.Builder()
                                                              .WithColumnOrFraming(row.Field<string>("Revit Framing/Column"))
                                                              .WithFamilyName(row.Field<string>("Revit Family Name"))
                                                              .WithSectionType(row.Field<string>("Section Type"))
                                                              .WithSqlTableName(row.Field<string>("Table Name"))
                                                              .WithPrimaryKey(row.Field<int>("Primary Key"))
                                                              .WithDatabase(row.Field<string>("Database"))
                                                              .WithRevitYear(row.Field<string>("Year"))
                                                              .WithPath(row.Field<string>("Path"))
                                                              .Build();

                // Only the list is filled here; updateDgv applies the ticks later.
                savedDefaults.Add(defaultSection);
            }
        }

        /// <summary>
        /// Sets checkbox and year for saved default sections.
        /// </summary>
        /// <param name="section">Section that is a default section.</param>
        /// <param name="checkState">State to change checkbox to.</param>
        private void setCheckboxAndYear(SavedSection section, Boolean checkState)
        {
            // Only the first matching row is changed, and its year cell is set so the stored year
            // shows.
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (valuesMatch(row, section))
                {
                    row.Cells[0].Value = checkState;
                    row.Cells[2].Value = section.revitYear;
                    break;
                }
            }
        }

        /// <summary>
        /// Checks if the values match from the database matches a row in the dataGridView.
        /// </summary>
        /// <param name="row">Row that represents a section table value.</param>
        /// <param name="section">Default section object.</param>
        /// <returns>True if values match.</returns>
        private Boolean valuesMatch(DataGridViewRow row, SavedSection section)
        {
            // Rows are matched on the identity of the section itself (family name, database,
            // primary key and path), unlike the filter-based key in alreadyInList.
            if (row.Cells[4].Value.ToString() == section.familyName &&
                row.Cells[1].Value.ToString() == section.database &&
                (int)row.Cells[3].Value == section.primaryKey &&
                row.Cells[5].Value.ToString() == section.path)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the contents of the combo boxes at startup.
        /// </summary>
        private void setComboBoxValuesAtStartUp()
        {
            // Set combobox 2.
            comboBox2.SelectedIndex = 0;

            // Set with I-Sections as default.
            comboBox3.SelectedIndex = 12;

            // Set default Column/Framing combobox
            comboBox4.SelectedIndex = 0;

            // Each SelectedIndex assignment here runs that box's SelectedIndexChanged handler when
            // the index changes, so the filter fields and grid are rebuilt in order; the index 12
            // for comboBox3 requires the first material to have at least thirteen section forms.
            comboBox5.SelectedIndex = 0;
        }

        /// <summary>
        /// Sets some of the objects that are to be used throughout the class.
        /// </summary>
        public void setObjects()
        {
            // The argument to GetSections is passed as shown; the same list feeds SqlSectionInfo
            // and getSqlTableName.
            allSections = SqlSectionInfo.GetSections(false);
            savedDefaults = new List<SavedSection>();
            section = new SqlSectionInfo(allSections);
            sql = new SqlFunctions();
            // These starting filters hold until the combo box handlers replace them during
            // setComboBoxValuesAtStartUp.
            sectionType = "UC";
            sqlTableName = "I-Sections";
            columnOrFraming = "Framing";

            // The click handler is attached here, so each call to this method adds one more
            // subscription.
            dataGridView1.CellClick += grid_CellClick;
        }

        /// <summary>
        /// Opens overview cartoon if settings are set to do so.
        /// </summary>
        private void displayOverview()
        {
            // The setting is cleared and saved right after the panel opens, so the overview opens
            // by itself only until it has been shown once.
            if (Properties.Settings.Default.DisplayOverview)
            {
                panel1.Visible = true;
                Properties.Settings.Default["DisplayOverview"] = false;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Changes panel 1 opacity to zero when the user clicks on panel 1's arrow.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Each Next button hides its panel and shows the following one, stepping through
            // panels 1 to 5.
            panel1.Visible = false;
            panel2.Visible = true;
        }

        /// <summary>
        /// Changes panel 2 opacity to zero when the user clicks on panel 2's arrow.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void button2_Click(object sender, EventArgs e)
        {
            panel2.Visible = false;
            panel3.Visible = true;
        }

        /// <summary>
        /// Changes panel 3 opacity to zero when the user clicks on panel 3's arrow.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void button3_Click(object sender, EventArgs e)
        {
            panel3.Visible = false;
            panel4.Visible = true;
        }

        /// <summary>
        /// Changes panel 4 opacity to zero when the user clicks on panel 4's arrow.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void button4_Click(object sender, EventArgs e)
        {
            panel4.Visible = false;
            panel5.Visible = true;
        }

        /// <summary>
        /// Completely closes overview panel.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void button6_Click(object sender, EventArgs e)
        {
            // Done ends the walk-through by hiding the last panel.
            panel5.Visible = false;
        }

        /// <summary>
        /// Displays the overview panel if it's not already opened.
        /// </summary>
        /// <param name="sender">Object that creates the event.</param>
        /// <param name="e">Parameters of the event.</param>
        private void button5_Click(object sender, EventArgs e)
        {
            // The help button restarts from panel 1 only when no panel is open, so a second
            // walk-through never starts on top of one in progress.
            Boolean isOverviewVisible = panel1.Visible == true || panel2.Visible == true || panel3.Visible == true || panel4.Visible == true || panel5.Visible == true;

            if (!isOverviewVisible)
            {
                panel1.Visible = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // base.Dispose still releases the controls added to the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls of the window.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DefaultSections));
            comboBox3 = new ComboBox();
            label3 = new Label();
            dataGridView1 = new DataGridView();
            DefaultSection = new DataGridViewCheckBoxColumn();
            label5 = new Label();
            comboBox5 = new ComboBox();
            label2 = new Label();
            comboBox2 = new ComboBox();
            label4 = new Label();
            comboBox4 = new ComboBox();
            panel1 = new Panel();
            button7 = new Button();
            pictureBox1 = new PictureBox();
            button1 = new Button();
            label1 = new Label();
            panel2 = new Panel();
            button2 = new Button();
            pictureBox2 = new PictureBox();
            label6 = new Label();
            panel3 = new Panel();
            button3 = new Button();
            pictureBox3 = new PictureBox();
            label7 = new Label();
            panel4 = new Panel();
            button4 = new Button();
            pictureBox4 = new PictureBox();
            label8 = new Label();
            panel5 = new Panel();
            button6 = new Button();
            pictureBox5 = new PictureBox();
            label9 = new Label();
            button5 = new Button();
            ((ISupportInitialize)dataGridView1).BeginInit();
            panel1.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            panel2.SuspendLayout();
            ((ISupportInitialize)pictureBox2).BeginInit();
            panel3.SuspendLayout();
            ((ISupportInitialize)pictureBox3).BeginInit();
            panel4.SuspendLayout();
            ((ISupportInitialize)pictureBox4).BeginInit();
            panel5.SuspendLayout();
            ((ISupportInitialize)pictureBox5).BeginInit();
            SuspendLayout();
            // 
            // comboBox3
            // 
            comboBox3.FormattingEnabled = true;
            comboBox3.Location = new Point(178, 26);
            comboBox3.Name = "comboBox3";
            comboBox3.Size = new Size(160, 21);
            comboBox3.TabIndex = 3;
            comboBox3.SelectedIndexChanged += comboBox3_SelectedIndexChanged;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Arial", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label3.Location = new Point(178, 9);
            label3.Name = "label3";
            label3.Size = new Size(87, 14);
            label3.TabIndex = 6;
            label3.Text = "SECTION FORM";
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] { DefaultSection });
            dataGridView1.Location = new Point(15, 53);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.Size = new Size(827, 416);
            dataGridView1.TabIndex = 6;
            // 
            // DefaultSection
            // 
            DefaultSection.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            DefaultSection.HeaderText = "Default Section";
            DefaultSection.Name = "DefaultSection";
            DefaultSection.Width = 77;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new Font("Arial", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label5.Location = new Point(507, 9);
            label5.Name = "label5";
            label5.Size = new Size(83, 14);
            label5.TabIndex = 11;
            label5.Text = "SECTION TYPE";
            // 
            // comboBox5
            // 
            comboBox5.FormattingEnabled = true;
            comboBox5.Items.AddRange(new object[] { "I-Section", "CHS", "SHS & RHS" });
            comboBox5.Location = new Point(510, 26);
            comboBox5.Name = "comboBox5";
            comboBox5.Size = new Size(160, 21);
            comboBox5.TabIndex = 5;
            comboBox5.SelectedIndexChanged += comboBox5_SelectedIndexChanged;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Arial", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label2.Location = new Point(12, 9);
            label2.Name = "label2";
            label2.Size = new Size(62, 14);
            label2.TabIndex = 13;
            label2.Text = "MATERIAL";
            // 
            // comboBox2
            // 
            comboBox2.FormattingEnabled = true;
            comboBox2.Items.AddRange(new object[] { "Steel", "Timber", "Concrete" });
            comboBox2.Location = new Point(12, 26);
            comboBox2.Name = "comboBox2";
            comboBox2.Size = new Size(160, 21);
            comboBox2.TabIndex = 2;
            comboBox2.SelectedIndexChanged += comboBox2_SelectedIndexChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new Font("Arial", 8F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label4.Location = new Point(341, 9);
            label4.Name = "label4";
            label4.Size = new Size(106, 14);
            label4.TabIndex = 15;
            label4.Text = "COLUMN/FRAMING";
            // 
            // comboBox4
            // 
            comboBox4.FormattingEnabled = true;
            comboBox4.Items.AddRange(new object[] { "Framing", "Column" });
            comboBox4.Location = new Point(344, 26);
            comboBox4.Name = "comboBox4";
            comboBox4.Size = new Size(160, 21);
            comboBox4.TabIndex = 4;
            comboBox4.SelectedIndexChanged += comboBox4_SelectedIndexChanged;
            // 
            // panel1
            // 
            panel1.BackColor = SystemColors.ButtonHighlight;
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(button7);
            panel1.Controls.Add(pictureBox1);
            panel1.Controls.Add(button1);
            panel1.Controls.Add(label1);
            panel1.Location = new Point(142, 64);
            panel1.Name = "panel1";
            panel1.Size = new Size(340, 137);
            panel1.TabIndex = 16;
            panel1.Visible = false;
            // 
            // button7
            // 
            button7.Enabled = false;
            button7.FlatStyle = FlatStyle.Flat;
            button7.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            button7.Location = new Point(-1, -1);
            button7.Name = "button7";
            button7.Size = new Size(340, 26);
            button7.TabIndex = 3;
            button7.Text = "Overview";
            button7.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            pictureBox1.BackColor = SystemColors.ButtonHighlight;
            pictureBox1.Image = Properties.Resources.appbar_arrow_up;
            pictureBox1.Location = new Point(3, 31);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(76, 76);
            pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 2;
            pictureBox1.TabStop = false;
            // 
            // button1
            // 
            button1.FlatStyle = FlatStyle.Flat;
            button1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            button1.Location = new Point(-1, 113);
            button1.Name = "button1";
            button1.Size = new Size(340, 23);
            button1.TabIndex = 1;
            button1.Text = "Next";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // label1
            // 
            label1.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(85, 31);
            label1.Name = "label1";
            label1.Size = new Size(248, 76);
            label1.TabIndex = 0;
            label1.Text = "Filter database records according to their material, section form, whether they're a column or framing member, and the section type.";
            // 
            // panel2
            // 
            panel2.BackColor = SystemColors.ButtonHighlight;
            panel2.BorderStyle = BorderStyle.FixedSingle;
            panel2.Controls.Add(button2);
            panel2.Controls.Add(pictureBox2);
            panel2.Controls.Add(label6);
            panel2.Location = new Point(498, 78);
            panel2.Name = "panel2";
            panel2.Size = new Size(295, 111);
            panel2.TabIndex = 17;
            panel2.Visible = false;
            // 
            // button2
            // 
            button2.FlatStyle = FlatStyle.Flat;
            button2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            button2.Location = new Point(-1, 87);
            button2.Name = "button2";
            button2.Size = new Size(295, 23);
            button2.TabIndex = 1;
            button2.Text = "Next";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // pictureBox2
            // 
            pictureBox2.BackColor = SystemColors.ButtonHighlight;
            pictureBox2.Image = Properties.Resources.appbar_arrow_left;
            pictureBox2.Location = new Point(3, 3);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(76, 76);
            pictureBox2.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox2.TabIndex = 2;
            pictureBox2.TabStop = false;
            // 
            // label6
            // 
            label6.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label6.Location = new Point(85, 3);
            label6.Name = "label6";
            label6.Size = new Size(202, 76);
            label6.TabIndex = 0;
            label6.Text = "View records that match your filter options and select a default section to be used with imports.";
            // 
            // panel3
            // 
            panel3.BackColor = SystemColors.ButtonHighlight;
            panel3.BorderStyle = BorderStyle.FixedSingle;
            panel3.Controls.Add(button3);
            panel3.Controls.Add(pictureBox3);
            panel3.Controls.Add(label7);
            panel3.Location = new Point(263, 207);
            panel3.Name = "panel3";
            panel3.Size = new Size(315, 109);
            panel3.TabIndex = 18;
            panel3.Visible = false;
            // 
            // button3
            // 
            button3.FlatStyle = FlatStyle.Flat;
            button3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            button3.Location = new Point(-1, 85);
            button3.Name = "button3";
            button3.Size = new Size(315, 23);
            button3.TabIndex = 1;
            button3.Text = "Next";
            button3.UseVisualStyleBackColor = true;
            button3.Click += button3_Click;
            // 
            // pictureBox3
            // 
            pictureBox3.BackColor = SystemColors.ButtonHighlight;
            pictureBox3.Image = Properties.Resources.appbar_calendar_year;
            pictureBox3.Location = new Point(3, 3);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new Size(76, 76);
            pictureBox3.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox3.TabIndex = 2;
            pictureBox3.TabStop = false;
            // 
            // label7
            // 
            label7.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label7.Location = new Point(85, 3);
            label7.Name = "label7";
            label7.Size = new Size(225, 76);
            label7.TabIndex = 0;
            label7.Text = "After selecting a default section you'll need to provide the year from which the section is compatible with Revit.";
            // 
            // panel4
            // 
            panel4.BackColor = SystemColors.ButtonHighlight;
            panel4.BorderStyle = BorderStyle.FixedSingle;
            panel4.Controls.Add(button4);
            panel4.Controls.Add(pictureBox4);
            panel4.Controls.Add(label8);
            panel4.Location = new Point(289, 181);
            panel4.Name = "panel4";
            panel4.Size = new Size(253, 110);
            panel4.TabIndex = 19;
            panel4.Visible = false;
            // 
            // button4
            // 
            button4.FlatStyle = FlatStyle.Flat;
            button4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            button4.Location = new Point(-1, 86);
            button4.Name = "button4";
            button4.Size = new Size(253, 23);
            button4.TabIndex = 1;
            button4.Text = "Next";
            button4.UseVisualStyleBackColor = true;
            button4.Click += button4_Click;
            // 
            // pictureBox4
            // 
            pictureBox4.BackColor = SystemColors.ButtonHighlight;
            pictureBox4.Image = Properties.Resources.appbar_information_circle;
            pictureBox4.Location = new Point(3, 3);
            pictureBox4.Name = "pictureBox4";
            pictureBox4.Size = new Size(76, 76);
            pictureBox4.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox4.TabIndex = 2;
            pictureBox4.TabStop = false;
            // 
            // label8
            // 
            label8.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label8.Location = new Point(85, 3);
            label8.Name = "label8";
            label8.Size = new Size(161, 76);
            label8.TabIndex = 0;
            label8.Text = "Only one section can act as a default section for each version of Revit. ";
            // 
            // panel5
            // 
            panel5.BackColor = SystemColors.ButtonHighlight;
            panel5.BorderStyle = BorderStyle.FixedSingle;
            panel5.Controls.Add(button6);
            panel5.Controls.Add(pictureBox5);
            panel5.Controls.Add(label9);
            panel5.Location = new Point(584, 58);
            panel5.Name = "panel5";
            panel5.Size = new Size(253, 110);
            panel5.TabIndex = 20;
            panel5.Visible = false;
            // 
            // button6
            // 
            button6.FlatStyle = FlatStyle.Flat;
            button6.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            button6.Location = new Point(-1, 86);
            button6.Name = "button6";
            button6.Size = new Size(253, 23);
            button6.TabIndex = 1;
            button6.Text = "Done";
            button6.UseVisualStyleBackColor = true;
            button6.Click += button6_Click;
            // 
            // pictureBox5
            // 
            pictureBox5.BackColor = SystemColors.ButtonHighlight;
            pictureBox5.Image = Properties.Resources.appbar_book_perspective_help;
            pictureBox5.Location = new Point(3, 3);
            pictureBox5.Name = "pictureBox5";
            pictureBox5.Size = new Size(76, 76);
            pictureBox5.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox5.TabIndex = 2;
            pictureBox5.TabStop = false;
            // 
            // label9
            // 
            label9.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label9.Location = new Point(85, 3);
            label9.Name = "label9";
            label9.Size = new Size(163, 76);
            label9.TabIndex = 0;
            label9.Text = "You can view this overview at any time simply by clicking the help button.";
            // 
            // button5
            // 
            button5.FlatAppearance.BorderSize = 0;
            button5.FlatStyle = FlatStyle.Flat;
            button5.Image = Properties.Resources.StatusAnnotations_Help_and_inconclusive_16xLG;
            button5.Location = new Point(676, 24);
            button5.Name = "button5";
            button5.Size = new Size(23, 23);
            button5.TabIndex = 20;
            button5.UseVisualStyleBackColor = true;
            button5.Click += button5_Click;
            // 
            // DefaultSections
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Window;
            ClientSize = new Size(851, 481);
            Controls.Add(panel5);
            Controls.Add(panel2);
            Controls.Add(button5);
            Controls.Add(panel4);
            Controls.Add(panel3);
            Controls.Add(panel1);
            Controls.Add(label4);
            Controls.Add(comboBox4);
            Controls.Add(label2);
            Controls.Add(comboBox2);
            Controls.Add(label5);
            Controls.Add(comboBox5);
            Controls.Add(dataGridView1);
            Controls.Add(label3);
            Controls.Add(comboBox3);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "DefaultSections";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Default Sections";
            Load += DefaultSections_Load;
            ((ISupportInitialize)dataGridView1).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ((ISupportInitialize)pictureBox2).EndInit();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            ((ISupportInitialize)pictureBox3).EndInit();
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            ((ISupportInitialize)pictureBox4).EndInit();
            panel5.ResumeLayout(false);
            panel5.PerformLayout();
            ((ISupportInitialize)pictureBox5).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
