using System.IO;
using MelriLix;
using Revit.MS;
using Xunit;

namespace Tests.MelriLix
{
    /// <summary>
    /// What the export's writers put in the exchange file, the import's readers take back: stories,
    /// grid lines and thicknesses written in metres from Revit's feet.
    /// </summary>
    public class WriterReaderTests
    {
        [Fact]
        public void StoriesGridLinesAndThicknessesReadBackInFileUnits()
        {
            RevitToMS.unitConversion = new UnitConversionFactors("m", "kN");
            var stories = new MSCmdStory("STORY", "Stories", "; NAME, LEVEL, bFLDIAP, REVITID");
            Assert.True(stories.addStory("L1", 0, true, 11));
            Assert.True(stories.addStory("L2", 10, false, 12));
            Assert.False(stories.addStory("L2b", 10.0005, false, 13));
            var grids = new MSCmdGridLine("GRIDLINE", "Grid lines", "; NAME, X1, X2, Y1, Y2");
            grids.addGridLine("A", 0, 20, 5, 5);
            var thicknesses = new MSCmdThickness("THICKNESS", "Thicknesses", "; iTHK, TYPE, bSAME, THIK-IN, THIK-OUT, MATERIAL, SPANDIR");
            Assert.Equal(1, thicknesses.addThickness("VALUE", true, 1, 1, "CONCRETE", 0));
            Assert.Equal(-1, thicknesses.addThickness("VALUE", true, 1, 1, "CONCRETE", 0));

            using (var sw = new StreamWriter(new MemoryStream()))
            {
                stories.writeCmd(sw);
                grids.writeCmd(sw);
                thicknesses.writeCmd(sw);
                sw.Flush();
                sw.BaseStream.Position = 0;
                string[] lines = new StreamReader(sw.BaseStream).ReadToEnd().Split('\n');

                var storyList = new DataStoryList();
                storyList.PopulateOriginal(ref lines);
                var gridList = new DataGridLineList();
                gridList.PopulateOriginal(ref lines);
                var surfaces = new DataSurfaceList();
                surfaces.PopulateOriginal(ref lines);

                Assert.Equal(2, storyList.Original.Count);
                Assert.Equal(3.048, storyList.Original[12].level, 9);
                Assert.True(storyList.Original[11].bFLDIAP);
                Assert.Equal(6.096, gridList.Original["A"].X2, 9);
                Assert.Equal(1.524, gridList.Original["A"].Y1, 9);
                Assert.Equal(0.3048, surfaces.Original[1].ThicknessIn, 9);
                Assert.Equal("CONCRETE", surfaces.Original[1].MaterialName);
            }
        }
    }
}
