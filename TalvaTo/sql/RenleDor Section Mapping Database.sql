-- RenleDor Section Mapping Database: the section tables that SqlSectionInfo (MSSqlSectionInfo.cs) names.
-- One row maps a Revit family to a section form: [Revit Framing/Column] is 'Framing' or 'Column';
-- [RenleDor Section Type] holds one type or a comma list ("UB, UC"); [Path] the family folder.
-- The columns after [Path] are the filter columns of SqlSectionInfo's Where clauses and the
-- section's dimensions in RenleDor's order; a dimension cell names the Revit parameter(s) it
-- sets: one name, a comma list, a formula "name=expr; ...", or n/a.
-- SQL that both SQL Server and SQLite read.

CREATE TABLE [CHNL_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [Single/Double] NVARCHAR(255) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [tw] NVARCHAR(255) NULL,
    [T] NVARCHAR(255) NULL,
    [r1] NVARCHAR(255) NULL,
    [Spacing] NVARCHAR(255) NULL
);

CREATE TABLE [CHS_Section] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [t] NVARCHAR(255) NULL
);

CREATE TABLE [Conc_Circular_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL
);

CREATE TABLE [Conc_L_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [tf] NVARCHAR(255) NULL,
    [tw] NVARCHAR(255) NULL
);

CREATE TABLE [Conc_Rect_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL
);

CREATE TABLE [Conc_T_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [tf] NVARCHAR(255) NULL,
    [tw] NVARCHAR(255) NULL
);

CREATE TABLE [EQL_Angle_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [Single/Double] NVARCHAR(255) NULL,
    [A] NVARCHAR(255) NULL,
    [t] NVARCHAR(255) NULL,
    [r1] NVARCHAR(255) NULL,
    [r2] NVARCHAR(255) NULL,
    [Spacing] NVARCHAR(255) NULL
);

CREATE TABLE [I-Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [tw] NVARCHAR(255) NULL,
    [T] NVARCHAR(255) NULL,
    [r1] NVARCHAR(255) NULL
);

CREATE TABLE [SHS_RHS_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [t] NVARCHAR(255) NULL
);

CREATE TABLE [Timber_Circular_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL
);

CREATE TABLE [Timber_Rect_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL
);

CREATE TABLE [UNEQL_Angle_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [Single/Double] NVARCHAR(255) NULL,
    [Long/Short Leg] NVARCHAR(255) NULL,
    [A] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [t] NVARCHAR(255) NULL,
    [r1] NVARCHAR(255) NULL,
    [r2] NVARCHAR(255) NULL,
    [Spacing] NVARCHAR(255) NULL
);

CREATE TABLE [ASB_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [Bt] NVARCHAR(255) NULL,
    [Bb] NVARCHAR(255) NULL,
    [tw] NVARCHAR(255) NULL,
    [T] NVARCHAR(255) NULL,
    [r1] NVARCHAR(255) NULL,
    [tp] NVARCHAR(255) NULL
);

CREATE TABLE [Flat_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL
);

CREATE TABLE [Round_Bar_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL
);

CREATE TABLE [Square_Bar_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL
);

CREATE TABLE [Cellular_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [End Hole Start] NVARCHAR(255) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [tw] NVARCHAR(255) NULL,
    [T] NVARCHAR(255) NULL,
    [r1] NVARCHAR(255) NULL,
    [Db] NVARCHAR(255) NULL,
    [Bb] NVARCHAR(255) NULL,
    [twb] NVARCHAR(255) NULL,
    [Tb] NVARCHAR(255) NULL,
    [Do] NVARCHAR(255) NULL,
    [S] NVARCHAR(255) NULL,
    [S1] NVARCHAR(255) NULL,
    [S end] NVARCHAR(255) NULL
);

CREATE TABLE [Plated_I_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [tw] NVARCHAR(255) NULL,
    [T] NVARCHAR(255) NULL,
    [tp] NVARCHAR(255) NULL,
    [Bp] NVARCHAR(255) NULL
);

CREATE TABLE [T_Sections] (
    [PK] INT NOT NULL PRIMARY KEY,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [RenleDor Section Type] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [D] NVARCHAR(255) NULL,
    [B] NVARCHAR(255) NULL,
    [tw] NVARCHAR(255) NULL,
    [T] NVARCHAR(255) NULL,
    [r1] NVARCHAR(255) NULL
);
