using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using MelriLix;
using Xunit;

namespace Tests.Lookup
{
    /// <summary>
    /// The built-up section shapes (HaunchSection, IChanSection, ...) against a type of their family:
    /// IsMatch, which the lookup asks of an existing type, and SetAndGetNewSection, which reads a type
    /// back into a section. Lengths in mm; the type's lengths come from its catalogue.
    /// </summary>
    public class SectionTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "sections-" + Guid.NewGuid().ToString("N"));
        readonly Document doc = new Autodesk.Revit.ApplicationServices.Application().NewProjectDocument();

        public SectionTests()
        {
            string[] original = { "*UNIT", "   N, MM" }, revised = { "*UNIT", "   N, MM" };
            var units = new MSDataUnitSystem();
            units.PopulateOriginal(ref original);
            units.PopulateRevised(ref revised);
        }

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>A family of one type "T1": lengths and Yes/No flags as "name=value" lists.</summary>
        FamilySymbol Type(string family, string lengths, string flags)
        {
            var cells = lengths.Split(',').Select(c => c.Split('=')).Select(c => (c[0] + "##length##millimeters", c[1]))
                .Concat(flags.Split(',').Select(c => c.Split('=')).Select(c => (c[0] + "##other##", c[1]))).ToList();
            Setup.Family(Path.Combine(dir, family), "," + string.Join(",", cells.Select(c => c.Item1)), "T1," + string.Join(",", cells.Select(c => c.Item2)));
            Assert.True(doc.LoadFamily(Path.Combine(dir, family + ".rfa"), out Family loaded));
            return (FamilySymbol)doc.GetElement(loaded.GetFamilySymbolIds().Single());
        }

        static Type Shape(string name) => typeof(LinkManager).Assembly.GetType("MelriLix." + name);

        static double[] Values(FamilySymbol s) => s.Parameters.Cast<Parameter>().Select(p => p.AsDouble() + p.AsInteger()).ToArray();

        static Section Dimensions(string shape, string d)
        {
            double[] v = d.Split(',').Select(double.Parse).Concat(new double[12]).ToArray();
            return new Section(0, shape, "T1", "Steel", "", "", "CC", v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], v[9], v[10], v[11], 0);
        }

        const string IWithPlates = "d=400,bf=180,tf=10,tw=8,k=30,d1=50,bf1=100,tf1=12,tw1=6,r1=5";
        const string IDimensions = "400,180,10,8,20,50,100,12,6,5,15,10";

        [Theory]
        [InlineData("HaunchSection", "HCH", "d=400,bf=180,tf=10,tw=8,k=30,hnch_L1=1000,hnch_L2=800,hnch_d1=600,hnch_d2=550,hnch_bf=0,hnch_tf=0,hnch_tw=0",
            "Left Haunch=1,Right Haunch=1", "400,180,10,8,20,1000,800,600,550")]
        [InlineData("IChanSection", "I+[", IWithPlates + ",t_plate=15,b_plate=200", "Bottom Plate=1", IDimensions)]
        [InlineData("DoubleISection", "I+I", IWithPlates + ",t_plt=15,b_plt=200", "Top & Bottom Plate=1,Left Side=0", IDimensions)]
        [InlineData("IHollowSection", "I+HS", "d=400,bf=180,tf=10,tw=8,k=30,Ht=50,b=100,t=6,t_Plt=15,b_Plt=200", "Top & Bottom Plate=1,Left Side=0",
            "400,180,10,8,20,50,100,6,0,0,15,10")]
        [InlineData("ShsWithPlatesSection", "HS+PLT", "Height=200,Width=100,Thickness=8,plt_top_t=10,plt_top_proj=20,plt_bot_t=12,plt_bot_proj=25",
            "Top Plate=1,Bottom Plate=1,Plate Left Projection=1,Plate Right Projection=0", "200,100,8,1,10,20,12,25")]
        [InlineData("PlatedSection", "IPLT", "d=400,bf=180,tf=10,tw=8,k=30,plt_top_t=15,plt_top_proj=20,plt_bot_t=12,plt_bot_proj=25",
            "Plate Left Projection=0,Plate Right Projection=1,Top Plate=1,Bottom Plate=1", "400,180,10,8,20,2,15,20,12,25")]
        public void ExistingTypeMatchesItsSectionAndIsLeftAsItWas(string shape, string code, string lengths, string flags, string dimensions)
        {
            FamilySymbol type = Type(shape, lengths, flags);
            double[] before = Values(type);

            Assert.True((bool)Shape(shape).GetMethod("IsMatch").Invoke(null, new object[] { type.Family, type, Dimensions(code, dimensions) }));
            Assert.Equal(before, Values(type));
        }

        [Theory]
        [InlineData("IChanSection", "I+[", IWithPlates + ",t_plate=15,b_plate=200", "Bottom Plate=1", IDimensions)]
        [InlineData("DoubleISection", "I+IL", IWithPlates + ",t_plt=15,b_plt=200", "Top & Bottom Plate=1,Left Side=0", IDimensions)]
        [InlineData("ShsWithPlatesSection", "HS+PLT", "Height=200,Width=100,Thickness=8,plt_top_t=10,plt_top_proj=20,plt_bot_t=12,plt_bot_proj=25",
            "Top Plate=1,Bottom Plate=1,Plate Left Projection=1,Plate Right Projection=0", "200,100,8,1,10,20,12,25")]
        public void TypeReadsBackAsItsSection(string shape, string code, string lengths, string flags, string dimensions)
        {
            FamilySymbol type = Type(shape, lengths, flags);
            object section = Activator.CreateInstance(Shape(shape));

            var read = (Section)Shape(shape).GetMethod("SetAndGetNewSection").Invoke(section, new object[] { type, type.Family });
            Assert.Equal(new[] { code, "T1", shape }, new[] { read.shape, read.name, read.familyName });
            Assert.Equal(Dimensions(code, dimensions).Parameters, read.Parameters.Select(v => Math.Round(v, 9)));
        }
    }
}
