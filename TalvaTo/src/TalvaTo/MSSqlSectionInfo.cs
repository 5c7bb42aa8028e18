/*
 * Builds a catalogue of SQL section tables, where each SqlSectionInfo entry links a table name and
 * id, an optional WHERE fragment and a dimension count to a structural material type and a
 * SectionShape value. GetSections assembles the catalogue by calling one private factory per
 * entry. Each factory fills a private Builder, and Build passes the stored values to the full
 * constructor. A finished list can be wrapped in another SqlSectionInfo through the list
 * constructor, whose GetSectionNamesWithMaterial then filters the entries by material name.
 * Material, table and query details live in three small structs held as public fields.
 */
namespace TalvaTo
{
    using Autodesk.Revit.DB.Structure;
    using DranemexRevitSectionMapping;
    using System;
    using System.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// One catalogue entry pairs a database table and an optional row filter with a structural
    /// material type and section shape; an instance built from a list instead serves as a lookup
    /// over that list.
    /// </summary>
    public class SqlSectionInfo
    {
        /// <summary>
        /// Only the full constructor sets this; the three-argument, list and parameterless
        /// constructors leave it at the enum's default value.
        /// </summary>
        public SectionShape Shape { get; set; }
        /// <summary>
        /// This is a public field rather than a property, so the constructors can assign
        /// Material.Name and Material.Id in place.
        /// </summary>
        public MaterialInfo Material;
        public TableInfo Table;
        /// <summary>
        /// Where holds a SQL fragment and ParameterCount the number of dimensions the entry takes;
        /// both stay at null and 0 unless the full constructor sets them.
        /// </summary>
        public QueryInfo Query;
        /// <summary>
        /// Entries over the same table share this name, so it is not unique: with allVariations
        /// true there are three "Unequal Angle Sections" entries.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This holds the caller's list by reference, not a copy, so entries added to that list
        /// later are seen by GetSectionNamesWithMaterial.
        /// </summary>
        private List<SqlSectionInfo> _sections;

        /// <summary>
        /// whereClause is appended after an existing condition, so a non-empty value must begin
        /// with " AND "; the default empty string adds no filter.
        /// </summary>
        public SqlSectionInfo(string name, string tableName, int tableId, SectionShape shape, string materialName, StructuralMaterialType materialId, int parameterCount, string whereClause = "")
        {
            // Query, Material and Table are struct fields, so these member assignments write into
            // this instance's own copies; the same writes through a property would not compile.
            Query.ParameterCount = parameterCount;
            // An explicit null is stored as null, the same value the Builder passes when no filter
            // was set.
            Query.Where = whereClause;
            Material.Name = materialName;
            Material.Id = materialId;
            Table.Name = tableName;
            Table.Id = tableId;
            Shape = shape;
            Name = name;
        }

        /// <summary>
        /// Leaves Shape, Material and Query at their defaults: null material name, zero parameter
        /// count, null Where.
        /// </summary>
        public SqlSectionInfo(string name, string tableName, int tableId)
        {
            // Material.Name stays null here, so such entries never match a non-null material in
            // GetSectionNamesWithMaterial.
            Table.Name = tableName;
            Table.Id = tableId;
            Name = name;
        }

        /// <summary>
        /// Only this constructor sets _sections; on instances from the other constructors
        /// GetSectionNamesWithMaterial throws because the list is null.
        /// </summary>
        public SqlSectionInfo(List<SqlSectionInfo> sections)
        {
            _sections = sections;
        }

        /// <summary>
        /// Every member stays at its default, including a null _sections.
        /// </summary>
        public SqlSectionInfo() { }

        /// <summary>
        /// Matches by exact, case-sensitive name ("Steel", "Timber", "Concrete"); names repeat
        /// across entries sharing a table, so duplicates can come back.
        /// </summary>
        public string[] GetSectionNamesWithMaterial(string material)
        {
            // Over GetSections(true), "Steel" yields 17 names with "Unequal Angle Sections" three
            // times, "Timber" yields 2 and "Concrete" 4. ToArray takes a snapshot, so later list
            // changes do not alter the returned array. A null material matches entries whose
            // material name was never set.
            return _sections.Where(x => x.Material.Name == material).Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Every setter is optional; anything not set reaches the constructor as its default, for
        /// example a null Where when no filter is given.
        /// </summary>
        private class Builder
        {
            /// <summary>
            /// The fields start at their defaults: the enum default for the shape, and zeroed
            /// structs with null strings for material, table and query.
            /// </summary>
            public Builder()
            {

            }

            /// <summary>
            /// Each setter writes one field and returns the same builder for chaining, so call
            /// order does not matter and a repeated call overwrites the earlier value.
            /// </summary>
            public Builder WithMaterialId(StructuralMaterialType id)
            {
                // _material is a struct field, so this sets the property on the builder's own copy
                // in place.
                _material.Id = id;
                return this;
            }

            public Builder WithMaterialName(string name)
            {
                _material.Name = name;
                return this;
            }

            public Builder WithSectionShape(SectionShape shape)
            {
                _shape = shape;
                return this;
            }

            public Builder WithTableName(string name)
            {
                _table.Name = name;
                return this;
            }

            public Builder WithTableId(int id)
            {
                _table.Id = id;
                return this;
            }

            public Builder WithWhereClause(string where)
            {
                _query.Where = where;
                return this;
            }

            public Builder WithParameterCount(int count)
            {
                _query.ParameterCount = count;
                return this;
            }

            public Builder WithName(string name)
            {
                _name = name;
                return this;
            }

            /// <summary>
            /// Build can be called more than once; each call makes a new entry from the current
            /// values, and later setter calls do not change entries already built.
            /// </summary>
            public SqlSectionInfo Build()
            {
                // _query.Where passes straight through, so an unset filter arrives as null rather
                // than the constructor's empty-string default.
                return new SqlSectionInfo(_name, _table.Name, _table.Id, _shape, _material.Name, _material.Id, _query.ParameterCount, _query.Where);
            }

            /// <summary>
            /// These are held as struct fields so the setters can change their members in place,
            /// and Build reads them back member by member.
            /// </summary>
            private MaterialInfo _material;
            private SectionShape _shape;
            private TableInfo _table;
            private QueryInfo _query;
            private string _name;
        }

        /// <summary>
        /// allVariations adds the double-angle and non-equidistant cellular entries ahead of the
        /// standard list, so the standard entries keep their relative order either way.
        /// </summary>
        public static List<SqlSectionInfo> GetSections(bool allVariations)
        {
            // A fresh list is built on each call, so one caller adding or removing entries does
            // not affect another.
            var sections = new List<SqlSectionInfo>();

            // These four share tables with later single or equidistant entries and differ only in
            // filter, shape and parameter count.
            if (allVariations)
            {
                // With allVariations true the list holds 23 entries, the first four being these;
                // with false it holds 19.
                sections.Add(GetEqualAngleDouble());
                sections.Add(GetCellularStart());
                sections.Add(GetLLBB());
                sections.Add(GetSLBB());
            }

            // The standard entries run steel first, then the two timber entries, then the four
            // concrete ones, and GetSectionNamesWithMaterial returns names in this order.
            sections.Add(GetUnequalAngle());
            sections.Add(GetEqualAngle());
            sections.Add(GetCellular());
            sections.Add(GetChannel());
            sections.Add(GetPlated());
            sections.Add(GetSquare());
            sections.Add(GetRound());
            sections.Add(GetFlat());
            sections.Add(GetRhs());
            sections.Add(GetAsb());
            sections.Add(GetChs());
            sections.Add(GetT());
            sections.Add(GetI());
            sections.Add(GetTimberCirc());
            sections.Add(GetTimberRect());
            sections.Add(GetConcRect());
            sections.Add(GetConcCirc());
            sections.Add(GetConcL());
            sections.Add(GetConcT());

            return sections;
        }

        /// <summary>
        /// Same table and id as GetCellular; the filter splits the rows, and this variant takes one
        /// more dimension, 13 against 12.
        /// </summary>
        private static SqlSectionInfo GetCellularStart()
        {
            // This entry takes 'Non-equidistant' rows and GetCellular takes 'Equidistant' ones, so
            // a row with any other value in that column reaches neither cellular entry.
            return new Builder()
                .WithWhereClause(" AND [End Hole Start] = 'Non-equidistant'")
                .WithSectionShape(SectionShape.SteelCellularStartDist)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("Cellular_Sections")
                .WithName("Cellular Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(13)
                .WithTableId(16)
                .Build();
        }

        private static SqlSectionInfo GetEqualAngleDouble()
        {
            // This entry shares EQL_Angle_Sections, id 6 and six dimensions with GetEqualAngle;
            // only the 'Double' filter and the SteelEqAngLL shape differ.
            return new Builder()
                .WithWhereClause(" AND [Single/Double] = 'Double'")
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelEqAngLL)
                .WithTableName("EQL_Angle_Sections")
                .WithName("Equal Angle Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(6)
                .WithTableId(6)
                .Build();
        }

        /// <summary>
        /// Built by the same rules as GetChannel but with seven dimensions instead of five;
        /// GetSections adds neither double-channel entry.
        /// </summary>
        private static SqlSectionInfo GetChannelDoubleBB()
        {
            // Both double-channel entries carry the same filter, table and dimension count, so
            // they select the same rows and differ only in shape.
            return new Builder()
                .WithWhereClause(" AND [Single/Double] = 'Double'")
                .WithSectionShape(SectionShape.SteelChanBBDouble)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("CHNL_Sections")
                .WithName("Channel Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(7)
                .WithTableId(0)
                .Build();
        }

        private static SqlSectionInfo GetChannelDoubleTT()
        {
            // Identical to GetChannelDoubleBB apart from the SteelChanTTDouble shape.
            return new Builder()
                .WithWhereClause(" AND [Single/Double] = 'Double'")
                .WithSectionShape(SectionShape.SteelChanTTDouble)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("CHNL_Sections")
                .WithName("Channel Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(7)
                .WithTableId(0)
                .Build();
        }

        /// <summary>
        /// Rows qualify when the short leg is named, or when the leg value is 'Both', so a 'Both'
        /// row matches this entry and GetLLBB alike.
        /// </summary>
        private static SqlSectionInfo GetSLBB()
        {
            // LIKE 'Short%' accepts any value starting with Short. The parentheses keep the OR
            // inside the leg test; without them AND binds first and a 'Both' row would pass even
            // when it is 'Single'.
            return new Builder()
                .WithWhereClause(" AND [Single/Double] = 'Double' AND ([Long/Short Leg] LIKE 'Short%' OR [Long/Short Leg] = 'Both')")
                .WithSectionShape(SectionShape.SteelUnEqAngSLBB)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("UNEQL_Angle_Sections")
                .WithName("Unequal Angle Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(8)
                .WithTableId(11)
                .Build();
        }

        private static SqlSectionInfo GetLLBB()
        {
            // This mirrors GetSLBB using 'Long%', keeping table 11 and eight dimensions, and
            // differs only in the leg filter and shape.
            return new Builder()
                .WithWhereClause(" AND [Single/Double] = 'Double' AND ([Long/Short Leg] LIKE 'Long%' OR [Long/Short Leg] = 'Both')")
                .WithSectionShape(SectionShape.SteelUnEqAngLLBB)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("UNEQL_Angle_Sections")
                .WithName("Unequal Angle Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(8)
                .WithTableId(11)
                .Build();
        }

        private static SqlSectionInfo GetUnequalAngle()
        {
            // The 'Single' filter keeps these rows apart from the two double-angle entries over
            // the same table, which are added only when allVariations is true.
            return new Builder()
                .WithWhereClause(" AND [Single/Double] = 'Single'")
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelUnEqAng)
                .WithTableName("UNEQL_Angle_Sections")
                .WithName("Unequal Angle Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(8)
                .WithTableId(11)
                .Build();
        }

        private static SqlSectionInfo GetEqualAngle()
        {
            return new Builder()
                .WithWhereClause(" AND [Single/Double] = 'Single'")
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelEqAng)
                .WithTableName("EQL_Angle_Sections")
                .WithName("Equal Angle Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(6)
                .WithTableId(6)
                .Build();
        }

        private static SqlSectionInfo GetCellular()
        {
            // When allVariations is false this is the only cellular entry, so non-equidistant rows
            // of Cellular_Sections are then covered by no entry.
            return new Builder()
                .WithWhereClause(" AND [End Hole Start] = 'Equidistant'")
                .WithSectionShape(SectionShape.SteelCellular)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("Cellular_Sections")
                .WithName("Cellular Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(12)
                .WithTableId(16)
                .Build();
        }

        private static SqlSectionInfo GetChannel()
        {
            // Table id 0 equals the Builder's default, so dropping WithTableId here would still
            // build the same entry.
            return new Builder()
                .WithWhereClause(" AND [Single/Double] = 'Single'")
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelChnl)
                .WithTableName("CHNL_Sections")
                .WithName("Channel Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(5)
                .WithTableId(0)
                .Build();
        }

        /// <summary>
        /// No filter, so every row of the table maps to this single shape.
        /// </summary>
        private static SqlSectionInfo GetPlated()
        {
            // Every entry from here down to GetConcT sets no filter, so its Where stays null.
            return new Builder()
                .WithSectionShape(SectionShape.SteelPlatedISection)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("Plated_I_Sections")
                .WithName("Plated I-Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(6)
                .WithTableId(17)
                .Build();
        }

        private static SqlSectionInfo GetSquare()
        {
            // Square and round bars take one dimension, the smallest count in the catalogue,
            // shared with the timber and concrete circular entries.
            return new Builder()
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelSquare)
                .WithTableName("Square_Bar_Sections")
                .WithName("Square Bar Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(1)
                .WithTableId(15)
                .Build();
        }

        private static SqlSectionInfo GetRound()
        {
            return new Builder()
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelRound)
                .WithTableName("Round_Bar_Sections")
                .WithName("Round Bar Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(1)
                .WithTableId(14)
                .Build();
        }

        private static SqlSectionInfo GetFlat()
        {
            return new Builder()
                .WithSectionShape(SectionShape.SteelFlatPlate)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("Flat_Sections")
                .WithName("Flat Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(2)
                .WithTableId(13)
                .Build();
        }

        /// <summary>
        /// One entry covers both rectangular and square hollow rows under the SHS shape, using
        /// three dimensions.
        /// </summary>
        private static SqlSectionInfo GetRhs()
        {
            return new Builder()

                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelSHS)
                .WithTableName("SHS_RHS_Sections")
                .WithName("RHS & SHS Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(3)
                .WithTableId(8)
                .Build();
        }

        private static SqlSectionInfo GetChs()
        {
            // The table name is singular, unlike the plural names elsewhere, and is used exactly
            // as written.
            return new Builder()
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelCHS)
                .WithTableName("CHS_Section")
                .WithMaterialName("Steel")
                .WithName("CHS Sections")
                .WithParameterCount(2)
                .WithTableId(1)
                .Build();
        }

        private static SqlSectionInfo GetAsb()
        {
            return new Builder()
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithSectionShape(SectionShape.SteelASB)
                .WithTableName("ASB_Sections")
                .WithName("ASB Sections")
                .WithMaterialName("Steel")
                .WithParameterCount(7)
                .WithTableId(12)
                .Build();
        }

        private static SqlSectionInfo GetT()
        {
            return new Builder()
                .WithSectionShape(SectionShape.SteelTSection)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("T_Sections")
                .WithMaterialName("Steel")
                .WithName("T-Sections")
                .WithParameterCount(5)
                .WithTableId(18)
                .Build();
        }

        private static SqlSectionInfo GetI()
        {
            // The table name contains a hyphen, so SQL Server needs it delimited, for example in
            // brackets, wherever it appears in a statement.
            return new Builder()
                .WithSectionShape(SectionShape.SteelISection)
                .WithMaterialId(StructuralMaterialType.Steel)
                .WithTableName("I-Sections")
                .WithMaterialName("Steel")
                .WithName("I-Sections")
                .WithParameterCount(5)
                .WithTableId(7)
                .Build();
        }

        private static SqlSectionInfo GetTimberRect()
        {
            // Timber entries pair the material name "Timber" with the Wood material type, so
            // GetSectionNamesWithMaterial must be given "Timber", not "Wood".
            return new Builder()
                .WithSectionShape(SectionShape.TimberRectangular)
                .WithMaterialId(StructuralMaterialType.Wood)
                .WithName("Timber Rectangular Sections")
                .WithTableName("Timber_Rect_Sections")
                .WithMaterialName("Timber")
                .WithParameterCount(2)
                .WithTableId(10)
                .Build();
        }

        private static SqlSectionInfo GetTimberCirc()
        {
            return new Builder()
                .WithSectionShape(SectionShape.TimberCircular)
                .WithMaterialId(StructuralMaterialType.Wood)
                .WithTableName("Timber_Circular_Sections")
                .WithName("Timber Circular Sections")
                .WithMaterialName("Timber")
                .WithParameterCount(1)
                .WithTableId(9)
                .Build();
        }

        private static SqlSectionInfo GetConcRect()
        {
            // The rectangular concrete entry takes two dimensions; the L and T entries take four
            // each.
            return new Builder()
                .WithMaterialId(StructuralMaterialType.Concrete)
                .WithSectionShape(SectionShape.ConcRectSection)
                .WithName("Concrete Rectangular Sections")
                .WithTableName("Conc_Rect_Sections")
                .WithMaterialName("Concrete")
                .WithParameterCount(2)
                .WithTableId(4)
                .Build();
        }

        private static SqlSectionInfo GetConcCirc()
        {
            return new Builder()
                .WithMaterialId(StructuralMaterialType.Concrete)
                .WithSectionShape(SectionShape.ConcCircular)
                .WithTableName("Conc_Circular_Sections")
                .WithName("Concrete Circular Sections")
                .WithMaterialName("Concrete")
                .WithParameterCount(1)
                .WithTableId(2)
                .Build();
        }

        private static SqlSectionInfo GetConcL()
        {
            return new Builder()
                .WithMaterialId(StructuralMaterialType.Concrete)
                .WithSectionShape(SectionShape.ConcLSection)
                .WithTableName("Conc_L_Sections")
                .WithName("Concrete L Sections")
                .WithMaterialName("Concrete")
                .WithParameterCount(4)
                .WithTableId(3)
                .Build();
        }

        private static SqlSectionInfo GetConcT()
        {
            return new Builder()
                .WithMaterialId(StructuralMaterialType.Concrete)
                .WithSectionShape(SectionShape.ConcTSection)
                .WithTableName("Conc_T_Sections")
                .WithName("Concrete T Sections")
                .WithMaterialName("Concrete")
                .WithParameterCount(4)
                .WithTableId(5)
                .Build();
        }
    }

    /// <summary>
    /// Value types: copying an info struct copies its fields, so changing the copy leaves the
    /// owning SqlSectionInfo unchanged.
    /// </summary>
    public struct MaterialInfo
    {
        /// <summary>
        /// GetSectionNamesWithMaterial compares Name, while Id carries the platform's structural
        /// material type.
        /// </summary>
        public string Name { get; set; }
        public StructuralMaterialType Id { get; set; }
    }

    public struct TableInfo
    {
        public string Name { get; set; }
        /// <summary>
        /// In the catalogue each table name pairs with one id, and the ids 0 through 18 each belong
        /// to a different table.
        /// </summary>
        public int Id { get; set; }
    }

    public struct QueryInfo
    {
        /// <summary>
        /// The Builder leaves this null when no filter is set, while the full constructor defaults
        /// it to empty, so code reading it can see either.
        /// </summary>
        public string Where { get; set; }
        public int ParameterCount { get; set; }
    }
}
