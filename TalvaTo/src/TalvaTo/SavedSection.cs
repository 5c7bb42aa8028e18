/*
 * Holds eight values (seven strings and an integer key) in one object that can only be created
 * through the nested Builder. A caller chains the Builder's With methods in any order, then calls
 * Build, which copies the collected values into a new instance. Each field's value in the result
 * comes from whichever setter ran last for it.
 */
using System;


namespace TalvaTo
{
    public class SavedSection
    {

        /// <summary>
        /// These fields are public and writable, so they can still be changed after Build has
        /// returned the object.
        /// </summary>
        public String path;
        public String database;
        public String revitYear;
        public String familyName;
        public String sectionType;
        public String sqlTableName;
        public String columnOrFraming;
        public Int32 primaryKey;


        /// <summary>
        /// This constructor is private, so Builder.Build is the only way to create an instance. It
        /// copies its arguments as given and does not check them.
        /// </summary>
        private SavedSection(String path, String database, String revitYear, String familyName, String sectionType,
                            String sqlTableName, String columnOrFraming, Int32 primaryKey)
        {
            this.path = path;
            this.database = database;
            this.revitYear = revitYear;
            this.familyName = familyName;
            this.sectionType = sectionType;
            this.sqlTableName = sqlTableName;
            this.columnOrFraming = columnOrFraming;
            this.primaryKey = primaryKey;

        }


        /// <summary>
        /// Each With method overwrites any earlier value for its field and returns this same
        /// builder, which lets calls be chained.
        /// </summary>
        public class Builder
        {
            private String path;
            private String database;
            private String revitYear;
            private String familyName;
            private String sectionType;
            private String sqlTableName;
            private String columnOrFraming;
            private Int32 primaryKey;

            public Builder() { }


            public SavedSection.Builder WithPath(String path)
            {
                this.path = path;
                return this;
            }
            public SavedSection.Builder WithDatabase(String database)
            {
                this.database = database;
                return this;
            }
            public SavedSection.Builder WithRevitYear(String revitYear)
            {
                // Both null and "" are stored as "". If this method is never called, the field
                // stays null.
                this.revitYear = String.IsNullOrEmpty(revitYear) ? "" : revitYear;
                return this;
            }
            public SavedSection.Builder WithFamilyName(String familyName)
            {
                this.familyName = familyName;
                return this;
            }
            public SavedSection.Builder WithSectionType(String sectionType)
            {
                this.sectionType = sectionType;
                return this;
            }
            public SavedSection.Builder WithSqlTableName(String sqlTableName)
            {
                this.sqlTableName = sqlTableName;
                return this;
            }
            public SavedSection.Builder WithColumnOrFraming(String columnOrFraming)
            {
                this.columnOrFraming = columnOrFraming;
                return this;
            }
            public SavedSection.Builder WithPrimaryKey(Int32 primaryKey)
            {
                this.primaryKey = primaryKey;
                return this;
            }

            /// <summary>
            /// Build can be called more than once, and each call makes a new object from the
            /// current values. Any string that was never set is null, and primaryKey defaults to 0.
            /// </summary>
            public SavedSection Build()
            {
                return new SavedSection(
                    path,
                    database,
                    revitYear,
                    familyName, 
                    sectionType, 
                    sqlTableName, 
                    columnOrFraming, 
                    primaryKey);
            }
        }






    }


}
