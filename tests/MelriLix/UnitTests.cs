using System;
using System.Resources;
using MelriLix;
using Xunit;

namespace Tests.MelriLix
{
    /// <summary>
    /// The units of an exchange file: the *UNIT reader sets the factors from the revised units,
    /// the export window's combos list the units in enum order, and the text resource is found.
    /// </summary>
    public class UnitTests
    {
        [Fact]
        public void UnitSectionSetsFactorsFromRevisedUnits()
        {
            string[] original = { "*UNIT", "   KN, M", "*STORY", "   L1, 0.0" };
            string[] revised = { "; model", "*UNIT", "   N, MM", "*STORY" };
            var units = new MSDataUnitSystem();
            units.PopulateOriginal(ref original);
            units.PopulateRevised(ref revised);

            Assert.Equal("MM", units.Revised["N"].LengthUnit);
            // 10 ft is 3048 mm; a 1 kN point load is 1000 N
            Assert.Equal(3048, 10 * MSDataUnitSystem.Unit.LengthRatio, 6);
            Assert.Equal(1000, 1000 / 0.3048 * MSDataUnitSystem.Unit.PointLoadRatio, 6);
            // 1 kN/m is 1 N/mm; 1 kN*m is 1e6 N*mm
            Assert.Equal(1, 1000 / 0.3048 * 0.3048 * MSDataUnitSystem.Unit.LineLoadForceRatio, 9);
            Assert.Equal(1e6, 1000 / 0.3048 / 0.3048 * MSDataUnitSystem.Unit.PointLoadMomentRatio, 3);
        }

        [Fact]
        public void FactorsForImperialUnitsAndUnknownUnit()
        {
            var f = new UnitConversionFactors("in", "kips");
            Assert.Equal(12, f.LengthRatio);
            // 1 kip/ft^2 in internal units is 1/144 kip/in^2
            Assert.Equal(1.0 / 144, 4448.2216152605 / 0.3048 * f.AreaLoadRatio, 9);
            Assert.Throws<ArgumentException>(() => new UnitConversionFactors("yd", "kN"));
        }

        [Fact]
        public void ExportWindowCombosFollowTheEnums()
        {
            using (var form = new StartExportMSForm())
            {
                form.setDefaultUnits(new[] { "kgf", "in" });
                form.setDefaultSectionDB("METRIC");
                Assert.Equal("kgf", form.getForceUnit());
                Assert.Equal("in", form.getLengthUnit());
                Assert.Equal(SectionDB.AISC2K_SI.ToString(), form.getDBName());
            }
            var texts = new ResourceManager("MelriLix.MelriLixText", typeof(StartExportMSForm).Assembly);
            Assert.Equal("Frame Releases", texts.GetString("FrameReleases"));
        }
    }
}
