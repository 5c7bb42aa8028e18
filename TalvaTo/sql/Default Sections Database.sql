-- Default Sections Database: the default section chosen per section table, column/framing,
-- section type, Revit year and mapping database (DefaultSections.cs, Query.NewRow).
-- [Database] is 'RenleDor Database' or 'User Database'; [Primary Key] is the row's [PK] in that
-- database's table [Table Name]; [Year] is the Revit year, e.g. '2019' or '2019+'.
-- SQL that both SQL Server and SQLite read.

CREATE TABLE [Default Sections] (
    [Id] INT NOT NULL PRIMARY KEY,
    [Database] NVARCHAR(50) NOT NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Path] NVARCHAR(400) NULL,
    [Revit Framing/Column] NVARCHAR(50) NULL,
    [Table Name] NVARCHAR(255) NULL,
    [Section Type] NVARCHAR(255) NULL,
    [Primary Key] INT NOT NULL,
    [Year] NVARCHAR(10) NULL
);
