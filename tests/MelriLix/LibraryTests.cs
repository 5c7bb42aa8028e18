using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.Revit.UI;
using DranemexRevitSectionMapping;
using MelriLix;
using Xunit;
using Settings = TalvaTo.Properties.Settings;
using RevitApp = Autodesk.Revit.ApplicationServices.Application;

namespace Tests.MelriLix
{
    /// <summary>
    /// The family library: the folder a mapping row's path resolves to, the values a family's
    /// parameters take from a section, and the names and resources of the installation's language.
    /// </summary>
    public class LibraryTests : IDisposable
    {
        readonly int pk = new Random().Next(100000, int.MaxValue);
        readonly string family = "UB-Universal Beams " + Guid.NewGuid().ToString("N");
        readonly string dir = Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"));

        public LibraryTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Setup.Sql(Settings.Default.RenleDorMappingConnection, "DELETE FROM [I-Sections] WHERE [PK] = @p0", pk);
            Setup.NewRevitSession();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MappedCountryFolderReplacesTheLibraryCountry()
        {
            Setup.Sql(Settings.Default.RenleDorMappingConnection, "INSERT INTO [I-Sections] ([PK], [Revit Framing/Column], [Revit Family Name], [RenleDor Section Type], [Path], [D], [B], [tw], [T], [r1]) " +
                "VALUES (@p0, 'Framing', @p1, 'UB', '\\UK\\Sections', 'd', 'bf', 'tw', 'tf', 'r')", pk, family);
            var app = new RevitApp { VersionNumber = "2022" };
            typeof(LinkManager).Assembly.GetType("MelriLix.ApplicationData").GetMethod("Initialize").Invoke(null, new object[] { new UIApplication(app) });
            var functions = new SharedFunctionClass();
            functions.SetUpTableColNameMap();
            var section = new Section { shape = "steelISection", name = "UB 203x133x25", familyName = family, MsSteelType = "UB" };
            string FamilyPath() => Assert.Single(functions.GetFamilyList(SectionShape.SteelISection, true, section)).FamilyPath;

            // a library without a country folder: its framing folder
            app.LibraryPaths["Metric Library"] = Path.Combine(dir, "lib");
            Setup.NewRevitSession();
            Assert.Equal(Path.Combine(dir, "lib", "Structural Framing"), FamilyPath());

            // the library of another country: the mapped country's folder (lower-cased, as the add-in writes it)
            Directory.CreateDirectory(Path.Combine(dir, "uk", "lib", "structural framing", "sections"));
            app.LibraryPaths["Metric Library"] = dir + "\\Europe\\lib";
            Setup.NewRevitSession();
            Assert.True(Directory.Exists(FamilyPath()));
        }

        [Fact]
        public void PathWithoutCountryStaysInTheLibraryCountry()
        {
            string library = dir + "\\UK";
            Directory.CreateDirectory(Path.Combine(dir, "uk", "structural framing", "steel"));
            var info = new MSFamilyMappingInfo { FamilyPath = "\\Structural Framing\\Steel" };
            info.setFullFamilyPath(library, "", "2022", true);
            Assert.Equal((library + "\\Structural Framing\\Steel").ToLower(), info.FamilyPath);
        }

        [Fact]
        public void NamesAfterAFailingOneAreStillGivenTheirValues()
        {
            // the first value is a formula over T, which the map lacks
            var info = new MSFamilyMappingInfo { ParameterMap = new Dictionary<string, string> { { "r1", "k=r1+T; r1=k-tf" }, { "D", "d" }, { "B", "bf" } } };
            var section = new Section { D1 = 0.0076, D2 = 0.2032, D3 = 0.1332 };
            var map = (Dictionary<string, double>)typeof(LinkManager).Assembly.GetType("MelriLix.FamilyUtils")
                .GetMethod("GetRevitNameSectionValueMap", new[] { typeof(List<string>), typeof(MSFamilyMappingInfo), typeof(Section) })
                .Invoke(null, new object[] { info.ParameterMap.Values.ToList(), info, section });
            Assert.Equal(new[] { "d", "bf" }, map.Keys);
            Assert.Equal(0.1332, map["bf"]);
        }

        [Fact]
        public void KoreanInstallationWithItsRegion()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            FieldInfo resources = typeof(LocalizationUtilities).GetField("csRevitResourcePath", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ko-KR");
                LocalizationUtilities.initializeRevitString();
                Assert.Equal("RevitKOR.dll", resources.GetValue(null));
                // no Revit resource library here: the English names stay
                Assert.Equal(new[] { "Dead", "Structural Framing" }, new[] { LocalizationUtilities.csDead, LocalizationUtilities.csStructuralFraming });
                using (var form = new StartExportMSForm())
                {
                    form.setDefaultSectionDB("METRIC");
                    Assert.Equal(SectionDB.KS.ToString(), form.getDBName());
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
                resources.SetValue(null, "RevitENU.dll");
            }
        }
    }
}
