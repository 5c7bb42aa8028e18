using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using DranemexRevitSectionMapping;
using MelriLix;
using Xunit;
using Settings = TalvaTo.Properties.Settings;
using BelveVo.My;

namespace Tests.Lookup
{
    /// <summary>
    /// The section lookups of the link (SharedFunctionClass over FamilyMappingHelper) against the
    /// SQL stand-in, with rows of the test's own (unique keys and names, removed after).
    /// </summary>
    public class LookupTests : IDisposable
    {
        readonly int pk = new Random().Next(100000, int.MaxValue);
        readonly string family = "UB-Universal Beams " + Guid.NewGuid().ToString("N");
        readonly string dir = Path.Combine(Path.GetTempPath(), "lookup-" + Guid.NewGuid().ToString("N"));
        readonly SharedFunctionClass functions = new SharedFunctionClass();

        public LookupTests()
        {
            Directory.CreateDirectory(dir);
            functions.SetUpTableColNameMap();
            MySettings.Default.IncludeUserSections = false;
        }

        public void Dispose()
        {
            MySettings.Default.IncludeUserSections = false;
            Setup.Sql(Settings.Default.RenleDorMappingConnection, "DELETE FROM [I-Sections] WHERE [PK] = @p0", pk);
            Setup.Sql(Settings.Default.UserMappingConnection, "DELETE FROM [I-Sections] WHERE [PK] = @p0", pk);
            Setup.Sql(Settings.Default.DefaultSectionsConnection, "DELETE FROM [Default Sections] WHERE [Id] = @p0", pk);
            Setup.Sql(Settings.Default.UserDirectMappingConnection, "DELETE FROM [User Sections] WHERE [RenleDor Section Name] = @p0", family);
            Directory.Delete(dir, true);
        }

        void InsertISection(string connection, string path)
        {
            Setup.Sql(connection, "INSERT INTO [I-Sections] ([PK], [Revit Framing/Column], [Revit Family Name], [RenleDor Section Type], [Path], [D], [B], [tw], [T], [r1]) " +
                "VALUES (@p0, 'Framing', @p1, 'UB, UC', @p2, 'd', 'bf', 'tw', 'tf', 'k=r1+T; r1=k-tf')", pk, family, path);
        }

        Section UB() => new Section { shape = "steelISection", name = "UB 203x133x25", familyName = family, MsSteelType = "UB" };

        [Fact]
        public void RenleDorDatabaseMapsTheSectionWithItsDefaultYear()
        {
            InsertISection(Settings.Default.RenleDorMappingConnection, "");
            Setup.Sql(Settings.Default.DefaultSectionsConnection, "INSERT INTO [Default Sections] ([Id], [Database], [Table Name], [Primary Key], [Year]) VALUES (@p0, 'RenleDor Database', 'I-Sections', @p0, '2019+')", pk);

            var found = functions.GetFamilyList(SectionShape.SteelISection, true, UB());
            var info = Assert.Single(found);
            Assert.False(info.IsUsersDatabase);
            Assert.Equal(family, info.FamilyName);
            Assert.Equal("UB! UC", info.SectionType);
            Assert.Equal(new[] { "D", "B", "tw", "T", "r1" }, info.ParameterMap.Keys);
            Assert.Equal("bf", info.ParameterMap["B"]);
            Assert.True(info.IsDefaultSection);
            Assert.Equal(2019, info.DefaultYear);

            // the columns' mapping and another section type find nothing
            Assert.Empty(functions.GetFamilyList(SectionShape.SteelISection, false, UB()));
            Section rsj = UB();
            rsj.MsSteelType = "RSJ";
            Assert.Empty(functions.GetFamilyList(SectionShape.SteelISection, true, rsj));
        }

        [Fact]
        public void UserDatabaseIsSearchedOnlyWhenTheLinkSettingSaysSo()
        {
            InsertISection(Settings.Default.UserMappingConnection, "");
            Assert.Empty(functions.GetFamilyList(SectionShape.SteelISection, true, UB()));

            MySettings.Default.IncludeUserSections = true;
            var info = Assert.Single(functions.GetFamilyList(SectionShape.SteelISection, true, UB()));
            Assert.True(info.IsUsersDatabase);
            Assert.False(info.IsDefaultSection);
        }

        [Fact]
        public void ModelTypesAndTheMappingOfAPlacedType()
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            var doc = new UIDocument(app.NewProjectDocument());
            var beams = functions.ExistingSectionList(BuiltInCategory.OST_StructuralFraming, doc);
            Assert.Equal(new[] { "Steel Framing" }, beams.Cast<FamilySymbol>().Select(s => s.Name));

            // a family whose type has the mapped parameters
            typeof(SharedFunctionClass).Assembly.GetType("MelriLix.ApplicationData").GetMethod("Initialize").Invoke(null, new object[] { new UIApplication(app) });
            string rfa = Path.Combine(dir, family + ".rfa");
            File.WriteAllText(rfa, "");
            File.WriteAllText(Path.ChangeExtension(rfa, ".txt"),
                ",d##length##millimeters,bf##length##millimeters,tw##length##millimeters,tf##length##millimeters,k##length##millimeters\r\nUB 203x133x25,203.2,133.2,5.7,7.8,15.4\r\n");
            Assert.True(doc.Document.LoadFamily(rfa, out Family loaded));
            var symbol = (FamilySymbol)doc.Document.GetElement(loaded.GetFamilySymbolIds().Single());

            Assert.Equal(SectionShape.None, functions.GetFamilyMappingInfo(symbol, true, StructuralMaterialType.Steel, false, "UB").Shape);
            InsertISection(Settings.Default.RenleDorMappingConnection, dir);
            var info = functions.GetFamilyMappingInfo(symbol, true, StructuralMaterialType.Steel, false, "UB");
            Assert.Equal(SectionShape.SteelISection, info.Shape);
            Assert.Equal(family, info.FamilyName);
            // the stored folder is read upper-cased, as on Windows; failing it, the library's framing folder
            Assert.EndsWith("Structural Framing", info.FamilyPath);
        }

        [Fact]
        public void UserSectionComesFromTheDirectMapping()
        {
            Section section = new Section { shape = "usersec", name = family };
            Setup.Sql(Settings.Default.UserDirectMappingConnection, "INSERT INTO [User Sections] VALUES (@p0, @p1, 'My Beams', 'MB 1')", family, dir);
            Assert.Null(functions.GetUserSection(section));

            MySettings.Default.IncludeUserSections = true;
            var user = functions.GetUserSection(section);
            Assert.Equal(new[] { dir, "My Beams", "MB 1" }, new[] { user.RevitFamilyPath, user.RevitFamilyName, user.RevitSymbolName });
            section.name = "not mapped";
            Assert.Null(functions.GetUserSection(section));
        }

        [Fact]
        public void DatabaseNotReachable()
        {
            Assert.True(functions.OpenDatabase(null));
            functions.CloseDatabase();
            string setting = Settings.Default.RenleDorMappingConnection;
            Settings.Default.RenleDorMappingConnection = "Data Source=127.0.0.1,1;Initial Catalog=RenleDor Section Mapping Database;User ID=renledor;Password=renledor;Connect Timeout=2";
            try
            {
                Assert.False(functions.OpenDatabase(null));

                // the import stops with its message
                var app = new Autodesk.Revit.ApplicationServices.Application();
                var doc = new UIDocument(app.NewProjectDocument());
                Type type = typeof(SharedFunctionClass).Assembly.GetType("MelriLix.AnalyticalModelUpdate");
                object updater = Activator.CreateInstance(type, null, doc, null, true, true, true, true, true, true, "2023");
                string message = null;
                Modal.Answer(form =>
                {
                    message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) as string;
                    return Modal.MessageBox("OK")(form);
                });
                Assert.False((bool)type.GetMethod("UpdateModelWithRevisedMSMember").Invoke(updater, null));
                Assert.Equal("Error connecting to the RenleDor Revit Family Mapping Database. Import aborted.", message);
            }
            finally
            {
                Settings.Default.RenleDorMappingConnection = setting;
            }
        }
    }
}
