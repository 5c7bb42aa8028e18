-- User Section Direct Mapping Database: its table joins with the section lookups (SharedFunctionClass.GetUserSection).
-- One row per RenleDor user section name: the Revit family file (folder and name) and type it is placed as.
-- SQL that both SQL Server and SQLite read.

CREATE TABLE [User Sections] (
    [RenleDor Section Name] NVARCHAR(255) NOT NULL PRIMARY KEY,
    [Revit Family Path] NVARCHAR(400) NULL,
    [Revit Family Name] NVARCHAR(255) NULL,
    [Revit Symbol Name] NVARCHAR(255) NULL
);
