using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using System.Linq;
using System;

namespace MelriLix
{
    /// <summary>
    /// Finds or builds a Revit wall type for an analytical surface. A type built here is cached in
    /// the updater's WallTypeMap under the surface id, so the next wall of that surface reuses it.
    /// </summary>
    internal class WallTypeHelper
    {
        private AnalyticalModelUpdate _updater;

        public WallTypeHelper(AnalyticalModelUpdate updater)
        {
            _updater = updater;
        }

        /// <summary>
        /// The cached map is checked first. Only on a miss is the surface looked up in the revised
        /// surface data. Returns false with a null type if neither source gives one.
        /// </summary>
        public bool TryGetWallType(MsElement element, out WallType wallType)
        {
            if (TryGetWallTypeFromRevit(element.SurfaceId, out wallType))
                return true;

            if (TryGetWallTypeFromRenleDor(element.SurfaceId, out wallType))
                return true;

            return false;
        }

        private bool TryGetWallTypeFromRevit(int id, out WallType wallType)
        {
            return _updater.RvData.WallTypeMap.TryGetValue(id, out wallType);
        }

        private bool TryGetWallTypeFromRenleDor(int id, out WallType wallType)
        {
            wallType = null;

            // if the surface id is in the renledor data
            if (_updater.MsData.DataSurfaceList.Revised.Any(x => x.Value.Id == id))
            {
                // The Any check above guarantees a match, so FirstOrDefault never yields null
                // here.
                var surface = _updater.MsData.DataSurfaceList.Revised.Values.Where(x => x.Id == id).FirstOrDefault();

                // try to get a generic 300 mm wall with the style of material
                if (TryGetWallTypeFromWallName(surface, out wallType))
                    return true;

                // if material wall does not exit, get a default wall type and change properties
                if (TryGetDefaultWallType(surface, out wallType))
                {
                    // Only types built from the default are cached. A type found by name is looked
                    // up in the document again on every call. Add throws if the id is already
                    // present, but the id reaches here only after a cache miss.
                    _updater.RvData.WallTypeMap.Add(id, wallType);
                    return true;
                }
            }

            return false;
        }

        private bool TryGetWallTypeFromWallName(MsSurface surface, out WallType wallType)
        {
            wallType = null;
            var type = GetNameFromMsSurface(surface);
            // The name must match the one SetWallTypeProperties gives, e.g. "Concrete 12.00" for a
            // concrete surface 12 thick, so a type made earlier is found by name instead of
            // duplicated.
            var name = type + " " + string.Format("{0:#0.00}", surface.ThicknessIn);

            var wallTypes = GetWallTypesFromDocument();

            if (wallTypes.Any(x => x.Name == name))
            {
                wallType = wallTypes.Where(x => x.Name == name).First();
                return true;
            }

            return false;
        }

        private bool TryGetDefaultWallType(MsSurface surface, out WallType wallType)
        {
            var wallTypes = GetWallTypesFromDocument();

            // the Generic 300mm wall might have been deleted if the boundary is curved (NULL Reference)
            if (TryGetGenericWallType(wallTypes, out wallType))
            {
                wallType = SetWallTypeProperties(surface, wallType);
                return true;
            }

            // if it is curved, try to get another wall type from the document
            if (TryGetFirstValidWall(wallTypes, out wallType))
            {
                wallType = SetWallTypeProperties(surface, wallType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only a type with a compound structure can take new layers. A type without one is
        /// skipped, even if the name matches.
        /// </summary>
        private bool TryGetGenericWallType(List<WallType> wallTypes, out WallType wallType)
        {
            wallType = null;
            var genericWalls = wallTypes.Where(x => x.Name == "Generic 300mm").ToList();

            foreach (WallType wType in genericWalls)
            {
                if (wType.GetCompoundStructure() != null)
                {
                    wallType = wType;
                    return true;
                }
            }
            return false;
        }

        private bool TryGetFirstValidWall(List<WallType> wallTypes, out WallType wallType)
        {
            wallType = null;

            foreach (WallType wType in wallTypes)
            {
                if (wType.GetCompoundStructure() != null)
                {
                    wallType = wType;
                    return true;
                }
            }

            return false;
        }

        // change the properties of the compound structure, so they match the analytical surface
        private WallType SetWallTypeProperties(MsSurface surface, WallType wallType)
        {
            MaterialHelper materialHelper = new MaterialHelper(_updater);
            var name = GetNameFromMsSurface(surface);

            if (materialHelper.TryGetMaterialFromName(name, out Material material))
            {
                // The source type is duplicated rather than edited, so other walls of that type
                // keep their structure. If no material matches, the source type is returned
                // unchanged and gets no new name.
                wallType = wallType.Duplicate(name + " " + string.Format("{0:#0.00}", surface.ThicknessIn)) as WallType;
                wallType.Name = name + " " + string.Format("{0:#0.00}", surface.ThicknessIn);

                var structure = GetCompoundStructure(wallType, surface, material);
                wallType.SetCompoundStructure(structure);
            }

            return wallType;
        }

        private CompoundStructure GetCompoundStructure(WallType wallType, MsSurface surface, Material material)
        {
            List<CompoundStructureLayer> layers = GetCompoundStructureLayers(surface, material);
            CompoundStructure structure = wallType.GetCompoundStructure();
            structure.SetLayers(layers);

            return structure;
        }

        private List<CompoundStructureLayer> GetCompoundStructureLayers(MsSurface surface, Material material)
        {
            var layers = new List<CompoundStructureLayer>();

            // Surface thickness is in analysis units. Dividing by LengthRatio gives document
            // length, the same conversion the coordinates get.
            var thickness = surface.ThicknessIn / MSDataUnitSystem.Unit.LengthRatio;
            // One structural layer of the full thickness replaces all layers of the duplicated
            // type.
            CompoundStructureLayer layer = new CompoundStructureLayer(thickness, MaterialFunctionAssignment.Structure, material.Id);
            layers.Add(layer);

            return layers;
        }

        // GetName from MS Surface
        private string GetNameFromMsSurface(MsSurface surface)
        {
            // Match is case-insensitive on the prefix. Any other material gives an empty name, so
            // the type name lookup becomes " " plus the thickness.
            string name = "";

            if (surface.MaterialName.ToUpper().StartsWith("CONCRETE"))
                name = "Concrete";
            else if (surface.MaterialName.ToUpper().StartsWith("STEEL"))
                name = "Steel";
            else if (surface.MaterialName.ToUpper().StartsWith("WOOD"))
                name = "Wood";

            return name;
        }

        private List<WallType> GetWallTypesFromDocument()
        {
            FilteredElementCollector collector = new FilteredElementCollector(_updater.Document);
            collector.OfClass(typeof(WallType));

            return collector.Cast<WallType>().ToList();
        }
    }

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
            // Defines Compount Profile and Points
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
