/*
 * Finds a Revit wall type for an analytical surface element by its SurfaceId. The id is first
 * looked up in the WallTypeMap of the updater's Revit data. Failing that, the surface is looked up
 * in the updater's revised surface list. A type named after its material and thickness, such as
 * "Concrete 12.00", is then taken from the document. Otherwise one is made by duplicating a wall
 * type that has a compound structure and giving it a single structural layer of the matching
 * material. Only a type reached through that last path is added to WallTypeMap.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using System.Linq;
using System;

namespace MelriLix
{
    internal class WallTypeHelper
    {
        /// <summary>
        /// Shared source of the Revit data, the surface data and the document for every lookup.
        /// </summary>
        private AnalyticalModelUpdate _updater;

        public WallTypeHelper(AnalyticalModelUpdate updater)
        {
            _updater = updater;
        }

        /// <summary>
        /// Gives false with wallType null when neither the map nor the surface data yields a type.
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
                // Any has already shown a match, so surface is not null here; the first surface
                // with the id is used.
                var surface = _updater.MsData.DataSurfaceList.Revised.Values.Where(x => x.Id == id).FirstOrDefault();

                // try to get a generic 300 mm wall with the style of material
                if (TryGetWallTypeFromWallName(surface, out wallType))
                    return true;

                // if material wall does not exist, get a default wall type and change properties
                if (TryGetDefaultWallType(surface, out wallType))
                {
                    // Caching the id here makes the next call for this surface return the new type
                    // from the map instead of duplicating again.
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
            // The #0.00 format keeps at least one integer digit and two decimals, so a thickness
            // of 12 gives "Concrete 12.00" and 0.5 gives "Concrete 0.50". The name must match the
            // one SetWallTypeProperties gives the types it creates.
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
        /// Only types with a compound structure qualify, since layers are set on that structure
        /// later; among same-named types the first with one wins.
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

            // Fallback: the first type in collector order that has a compound structure, whatever
            // its name.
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

            // If no material matches the name, the given type comes back unchanged, and the caller
            // still caches it.
            if (materialHelper.TryGetMaterialFromName(name, out Material material))
            {
                // Duplicate adds a new type to the document under the material-and-thickness name,
                // so TryGetWallTypeFromWallName finds it by name on later calls.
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

            // Dividing ThicknessIn by the unit system's LengthRatio gives the layer width in
            // Revit's internal length; the wall gets only this one structural layer.
            var thickness = surface.ThicknessIn / MSDataUnitSystem.Unit.LengthRatio;
            CompoundStructureLayer layer = new CompoundStructureLayer(thickness, MaterialFunctionAssignment.Structure, material.Id);
            layers.Add(layer);

            return layers;
        }

        // GetName from MS Surface
        private string GetNameFromMsSurface(MsSurface surface)
        {
            // Materials starting with none of the three prefixes give an empty name; matching is
            // on the upper-cased name, so "concrete C30" gives "Concrete".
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
            // Queried anew on each call, so types duplicated earlier in the same run are included.
            FilteredElementCollector collector = new FilteredElementCollector(_updater.Document);
            collector.OfClass(typeof(WallType));

            return collector.Cast<WallType>().ToList();
        }
    }
}
