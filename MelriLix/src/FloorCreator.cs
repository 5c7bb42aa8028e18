/*
 * Builds a Revit floor from an analysis surface element. The element's flat coordinate list is
 * converted to document units and split into closed loops, all laid at the lowest point's height.
 * The first loop becomes the floor and each later loop is cut from it as an opening. The floor
 * type comes from FloorTypeHelper and the base level from FloorLevelHelper. The new floor's id is
 * recorded against the element's RevitId.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace MelriLix
{
    internal class FloorCreator
    {
        protected AnalyticalModelUpdate _updater;

        protected FloorLevelHelper _flh;
        protected FloorTypeHelper _fth;

        public FloorCreator(AnalyticalModelUpdate updater)
        {
            _updater = updater;
            _flh = new FloorLevelHelper(updater);
            _fth = new FloorTypeHelper(updater);
        }

        /// <summary>
        /// The base level is the level data's bottom level. The id pair is recorded only when both
        /// the floor id and the element's RevitId are nonzero.
        /// </summary>
        public void Create(MsElement element, XYZ top, XYZ btm)
        {
            LevelData levelData = GetLevelData(top, btm);
            FloorType floorType = GetFloorType(element);

            SlopedSurfaceHelper ssh = new SlopedSurfaceHelper(element);
            List<double> converted = GetConvertedCoordinates(element);
            MsPoint min = GetMinimumPoint(converted);
            Floor floor = GetFloor(converted, min, ssh, levelData.Btm, floorType);

            if (floor.Id.IntegerValue != 0 && element.RevitId != 0)
            {
                _updater.ElementIdRevitIdMap.Add(element.RevitId, floor.Id.IntegerValue);
            }

            _updater.Document.Regenerate();
        }

        /// <summary>
        /// The coordinates are read as x,y,z triples, and each step draws an edge from one point to
        /// the next; each point's own Z is ignored in favour of min.Z. An edge whose end returns to
        /// the loop start closes the loop, and the extra i += 3 skips the repeated closing point.
        /// For example, 15 values form a square P0..P4 with P4 equal to P0. Edges come from i = 0,
        /// 3, 6 and 9, the loop closes at i = 9, and the next loop starts at value 15.
        /// </summary>
        private Floor GetFloor(List<double> c, MsPoint min, SlopedSurfaceHelper ssh, Level baseLevel, FloorType floorType)
        {
            CurveArray profile = new CurveArray();
            XYZ start = new XYZ();
            bool newLoop = true;
            int loopCount = 0;

            Floor floor = null;

            for (int i = 0; i < c.Count - 3; i += 3)
            {
                XYZ outerEndPoint = new XYZ(c[i + 3], c[(i + 3) + 1], min.Z);
                XYZ outerStartPoint = new XYZ(c[i], c[i + 1], min.Z);

                if (newLoop)
                {
                    profile = _updater.Application.Create.NewCurveArray();
                    start = new XYZ(outerStartPoint.X, outerStartPoint.Y, outerStartPoint.Z);
                    ++loopCount;
                }

                newLoop = false;
                var line = Line.CreateBound(outerStartPoint, outerEndPoint);
                profile.Append(line);

                if (ClosingBoundary(outerEndPoint, start))
                {
                    newLoop = true;

                    if (loopCount == 1)
                    {
                        CreateNewFloor(ref floor, ssh, profile, baseLevel, floorType);
                    }
                    else
                    {
                        // Later loops are cut as openings in the floor made from the first loop,
                        // so they need that first loop to close first.
                        _updater.Document.Create.NewOpening(floor, profile, true);
                    }

                    i += 3;
                }
            }

            return floor;
        }

        /// <summary>
        /// The floor is created inside a sub-transaction. A sloped surface passes the helper's
        /// arrow and angle and then sets the floor type again. The document is regenerated after
        /// commit, before any openings are added.
        /// </summary>
        private void CreateNewFloor(ref Floor floor, SlopedSurfaceHelper ssh, CurveArray profile, Level baseLevel, FloorType floorType)
        {
            using (SubTransaction trans = new SubTransaction(_updater.Document))
            {
                trans.Start();

                var curves = ConvertToCurveLoopList(profile);
                if (ssh.IsSloped)
                {
                    floor = Floor.Create(_updater.Document, curves, floorType.Id, baseLevel.Id, true, ssh.Arrow, ssh.Angle);
                    floor.FloorType = floorType;
                }
                else
                {
                    floor = Floor.Create(_updater.Document, curves, floorType.Id, baseLevel.Id);
                }

                trans.Commit();
            }
            _updater.Document.Regenerate();
        }

        /// <summary>
        /// Puts every curve of the profile into one outer loop, so the floor is created with
        /// exactly one boundary.
        /// </summary>
        private IList<CurveLoop> ConvertToCurveLoopList(CurveArray curve)
        {
            // Treated as the outer loop; openings are added separately
            CurveLoop outerLoop = new CurveLoop();

            foreach (Curve c in curve)
            {
                outerLoop.Append(c);
            }

            return new List<CurveLoop>()
            {
                outerLoop
            };
        }

        /// <summary>
        /// Compares squared distance with 0.001, so points about 0.0316 units apart or closer count
        /// as the same point.
        /// </summary>
        private bool ClosingBoundary(XYZ a, XYZ b)
        {
            XYZ c = b - a;
            double Norm = c.X * c.X + c.Y * c.Y + c.Z * c.Z;
            return (Norm < 0.001);
        }

        private List<double> GetConvertedCoordinates(MsElement element)
        {
            var list = new List<double>();
            foreach (var c in element.Coordinates)
            {
                // Each raw value is divided by the unit length ratio, the same ratio
                // FloorTypeHelper uses for thickness.
                list.Add(c / MSDataUnitSystem.Unit.LengthRatio);
            }
            return list;
        }

        private MsPoint GetMinimumPoint(List<double> coordinates)
        {
            double z = double.MaxValue;
            MsPoint min = new MsPoint();
            // Every point is tested for the minimum, the last one too. An empty list returns a
            // default MsPoint.
            for (int i = 0; i <= coordinates.Count - 3; i += 3)
            {
                var temp = new MsPoint
                {
                    X = coordinates[i],
                    Y = coordinates[i + 1],
                    Z = coordinates[i + 2]
                };

                if (temp.Z < z)
                {
                    z = temp.Z;
                    min = temp;
                }
            }

            return min;
        }

        /// <summary>
        /// The success flag from TryGetLevels is ignored, so the out value is returned whether or
        /// not any levels were found.
        /// </summary>
        private LevelData GetLevelData(XYZ top, XYZ btm)
        {
            _flh.TryGetLevels(top, btm, out LevelData levelData);
            return levelData;
        }

        private FloorType GetFloorType(MsElement element)
        {
            _fth.TryGetFloorType(element, out FloorType floorType);
            return floorType;
        }
    }
}
