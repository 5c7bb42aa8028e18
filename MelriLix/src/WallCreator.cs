using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using System.Linq;
using System;

namespace MelriLix
{
    /// <summary>
    /// Builds one Revit wall, with its openings, from an analytical element. A wall that is made is
    /// recorded in the updater's id map.
    /// </summary>
    internal class WallCreator
    {
        protected AnalyticalModelUpdate _updater;

        protected WallLevelHelper _wlh;
        protected WallTypeHelper _wth;

        public WallCreator(AnalyticalModelUpdate updater)
        {
            _updater = updater;

            _wlh = new WallLevelHelper(updater);
            _wth = new WallTypeHelper(updater);
        }

        public void Create(MsElement element)
        {
            // Any failure is swallowed, so one bad element does not stop the others. That element
            // then gets no wall and no map entry.
            try
            {
                // get the wall type
                WallType wallType = GetWallType(element);

                // get the converted coordinates list from dataUnitSystem
                List<double> convertedCoordinates = GetConvertedCoordinates(element);

                // get generated wall
                Wall wall = GetWall(convertedCoordinates, wallType);

                // add element id to element map
                if (wall.Id.IntegerValue != 0 && element.RevitId != 0)
                {
                    // A RevitId of 0 marks an element with no key to record, so walls without one
                    // don't share the key 0. Add throws on a duplicate key, and the catch below
                    // then drops the Regenerate call.
                    _updater.ElementIdRevitIdMap.Add(element.RevitId, wall.Id.IntegerValue);
                }

                // Regenerate the document after recreating
                _updater.Document.Regenerate();
            }

            catch
            {
            }
        }

        // get the list of coordinates from MS element
        // divide it by the length ratio from the DataUnitSystem
        private List<double> GetConvertedCoordinates(MsElement element)
        {
            List<double> convertedCoordinates = new List<double>();

            foreach (var val in element.Coordinates)
            {
                convertedCoordinates.Add(val / MSDataUnitSystem.Unit.LengthRatio);
            }

            return convertedCoordinates;
        }

        // Get Wall from Surface
        private Wall GetWall(List<double> c, WallType wallType)
        {
            // Defines Compound Profile and Points
            var profile = new List<Curve>();
            var points = new List<XYZ>();

            var start = new XYZ();
            var first = true;
            int i = 0;

            double min = double.MaxValue;
            double max = double.MinValue;

            Wall wall = null;

            // Stops before the last triple, because each step also reads the next point as the
            // segment end.
            for (int p = 0; p < c.Count - 3; p += 3)
            {
                var end = new XYZ(c[p + 3], c[p + 4], c[p + 5]);
                var curr = new XYZ(c[p], c[p + 1], c[p + 2]);

                // if first, set start point and initialize list
                if (first)
                {
                    start = new XYZ(curr.X, curr.Y, curr.Z);

                    // i counts loops. Loop 1 fills the profile. Later loops reset only the opening
                    // point list.
                    if (i == 0)
                        profile = new List<Curve>();
                    else
                        points = new List<XYZ>();

                    i++;
                }
                
                first = false;

                // wall profile 
                if (i == 1)
                {
                    // create new line
                    profile.Add(Line.CreateBound(curr, end));

                    // Only segment start points are sampled. In a closed loop every vertex is some
                    // segment's start, so min and max still span the outline's height.
                    min = Math.Min(min, curr.Z);
                    max = Math.Max(max, curr.Z);
                }
                // opening
                else
                    points.Add(curr);

                // if the line closes the boundary, generate a wall or opening
                if (ClosingBoundary(end, start))
                {
                    first = true;

                    if (i == 1)
                    {
                        // Only Z matters for level lookup, so X and Y are zero.
                        XYZ bottom = new XYZ(0, 0, min);
                        XYZ top = new XYZ(0, 0, max);
                        LevelData level = GetLevelData(top, bottom);

                        // create wall according to level data
                        CreateNewWall(ref wall, profile, wallType, level);
                    }

                    // generate opening
                    else CreateNewOpening(ref wall, points);

                    // skip the repeated closing point, so the next loop starts at a fresh vertex
                    p += 3;
                }
            }

            return wall;
        }

        // create a Revit model wall from start to end info
        private void CreateNewWall(ref Wall wall, List<Curve> profile, WallType wallType, LevelData level)
        {
            using (SubTransaction subTransaction = new SubTransaction(_updater.Document))
            {
                subTransaction.Start();

                // The Top level goes in as the creation level. Base, height and offsets are then
                // set from the level data, so the wall spans between the matched levels.
                wall = Wall.Create(_updater.Document, profile, wallType.Id, level.Top.Id, true);

                wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).Set(level.Btm.Id);
                wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(level.Top.Id);

                wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).Set(level.BtmOffset);
                wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).Set(level.TopOffset);

                subTransaction.Commit();
            }

            _updater.Document.Regenerate();
        }

        private void CreateNewOpening(ref Wall wall, List<XYZ> points)
        {
            // At least three points are needed to form an opening. Smaller loops are skipped.
            if (points.Count > 2)
            {
                // calculate corner points
                XYZ corner1 = new XYZ(points[0].X, points[0].Y, points[0].Z);
                XYZ corner2 = new XYZ(points[1].X, points[1].Y, points[1].Z);

                // Start from the first point so min and max come from real values, not sentinels.
                var bottom = points[0].Z;
                var top = points[0].Z;
                var maxHoriz = 0.0;

                // find corner points
                for (int i = 0; i < points.Count; i++)
                {
                    CheckCornerPoints(points, points[i], ref maxHoriz, ref corner1, ref corner2);

                    bottom = Math.Min(bottom, points[i].Z);
                    top = Math.Max(top, points[i].Z);
                }

                // The opening box takes its plan corners from the farthest-apart pair of points
                // and its height from the full Z range. A rectangular loop becomes the rectangle
                // with its diagonal at the two corners.
                corner1 = new XYZ(corner1.X, corner1.Y, bottom);
                corner2 = new XYZ(corner2.X, corner2.Y, top);

                // An opening loop read before any wall loop would pass a null wall here.
                _updater.Document.Create.NewOpening(wall, corner1, corner2);
            }
        }

        // update corners based on the greatest distance between two points
        private void CheckCornerPoints(List<XYZ> points, XYZ currentPoint, ref double horz, ref XYZ corner1, ref XYZ corner2)
        {
            // Get all points
            for (int i = 0; i < points.Count; i++)
            {
                // Only plan distance counts. The corners come from the pair with the greatest XY
                // separation, e.g. points (0,0) and (3,4) are 5 apart.
                var temp = points[i] - currentPoint;

                // Horizontal distance
                var tempX = temp.X * temp.X;
                var tempY = temp.Y * temp.Y;
                var dist = Math.Sqrt(tempX + tempY);

                // Update new max value
                if (dist > horz)
                {
                    corner1 = new XYZ(currentPoint.X, currentPoint.Y, 0);
                    corner2 = new XYZ(points[i].X, points[i].Y, 0);
                    horz = dist;
                }
            }
        }

        // determine if it closes the boundary
        private bool ClosingBoundary(XYZ end, XYZ start)
        {
            var dist = end - start;
            return dist.GetLength() < .01;
        }

        private LevelData GetLevelData(XYZ top, XYZ btm)
        {
            // get the points found for the top and bottom level
            _wlh.TryGetLevels(top, btm, out LevelData level);

            return level;
        }

        private WallType GetWallType(MsElement element)
        {
            // The result is ignored, so a null type can reach Wall creation and throw there. The
            // catch in Create then absorbs it.
            _wth.TryGetWallType(element, out WallType wallType);

            return wallType;
        }
    }
}
