using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelriLix;
using Revit.MS;
using Xunit;

namespace Tests.MelriLix
{
    /// <summary>
    /// What the export's writers put in the exchange file, the import's readers take back: stories,
    /// grid lines and thicknesses written in metres from Revit's feet; how two elements or two
    /// materials of the file compare.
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

        [Fact]
        public void ElementsCompareByGeometryAndIds()
        {
            MsElement Frame(params double[] c) => new MsElement(1, ElementType.BEAM, 1, 1, 1, 2, 0, c);
            MsElement Wall(int points) => new MsElement(1, ElementType.WALL, 1, 0, 0, 1, new double[points * 3]);
            Assert.Equal(0, Frame(-1, -2, 0, 5, -2, 0).CompareTo(Frame(-1, -2, 0, 5, -2, 0)));
            Assert.Equal(1, Frame(0, 0, 0, 1, 0, 0).CompareTo(Frame(1, 0, 0, 2, 0, 0)));
            // the same line the other way round
            Assert.Equal(0, Frame(-6, 0, 0, 0, 0, 0).CompareTo(Frame(0, 0, 0, -6, 0, 0)));
            Assert.Equal(1, Frame(0, 0, 0, 6, 0, 0).CompareTo(Frame(0, 0, 0)));
            Assert.Equal(1, Wall(3).CompareTo(Wall(4)));
            MsElement wall = Wall(4), other = Wall(4);
            other.SurfaceId = 2;
            Assert.Equal(1, wall.CompareTo(other));
        }

        [Fact]
        public void MaterialsOfTwoTypesSortTheSameWhateverTheirOrder()
        {
            var steel = new MsMaterial(1, MaterialType.STEEL, "S355", false, 0, 0, 0, 0, 0, 355, 0);
            var concrete = new MsMaterial(2, MaterialType.CONC, "C30", false, 0, 0, 0, 0, 0, 0, 30);
            var one = new List<MsMaterial> { concrete, steel };
            var two = new List<MsMaterial> { steel, concrete };
            one.Sort();
            two.Sort();
            Assert.Equal(new[] { 1, 2 }, one.Select(m => m.iMAT));
            Assert.Equal(new[] { 1, 2 }, two.Select(m => m.iMAT));
        }
    }
}
