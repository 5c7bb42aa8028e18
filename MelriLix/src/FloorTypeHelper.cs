/*
 * Finds or makes the Revit floor type for an analysis surface. FloorTypeMap, keyed by surface id,
 * is checked first. After that, the surface is looked up in the revised surface list, and a
 * document type named after its material family and thickness is tried. If none exists, a base
 * type with a compound structure is duplicated and given a single structural layer of the
 * surface's material and thickness. Only types from that last path are added to the map.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using System;
using System.Collections.Generic;
using System.Linq;


namespace MelriLix
{
    internal class FloorTypeHelper
    {
        private AnalyticalModelUpdate _updater;

        public FloorTypeHelper(AnalyticalModelUpdate updater) => _updater = updater;
        public bool TryGetFloorType(MsElement element, out FloorType floorType)
        {
            if (TryGetFloorTypeFromRevit(element.SurfaceId, out floorType))
            {
                return true;
            }

            if (TryGetFloorTypeFromRenleDor(element.SurfaceId, out floorType))
            {
                return true;
            }

            return false;
        }

        private bool TryGetFloorTypeFromRevit(int id, out FloorType floorType) =>
            _updater.RvData.FloorTypeMap.TryGetValue(id, out floorType);

        /// <summary>
        /// Returns false when no revised surface has the id. A type found by name is returned
        /// without being added to FloorTypeMap, so the next call searches the document again.
        /// </summary>
        private bool TryGetFloorTypeFromRenleDor(int id, out FloorType floorType)
        {
            floorType = null;

            if (_updater.MsData.DataSurfaceList.Revised.Any(x => x.Value.Id == id))
            {
                // Surface exists in the RenleDor data
                MsSurface surface = _updater.MsData.DataSurfaceList.Revised.Values.Where(x => x.Id == id).FirstOrDefault();

                // See if RenleDor Surface has the same Name in Revit
                if (TryGetFloorTypeFromFloorName(surface, out floorType))
                {
                    return true;
                }

                // If it doesn't, try to Duplicate a type from the generic one
                if (TryGetDefaultFloorType(surface, out floorType))
                {
                    _updater.RvData.FloorTypeMap.Add(id, floorType);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The name is the material family plus the thickness to two decimals, so "CONCRETE 25"
        /// with ThicknessIn 8 gives "Concrete 8.00". An unmatched material gives an empty family,
        /// and the name then starts with a space.
        /// </summary>
        private bool TryGetFloorTypeFromFloorName(MsSurface surface, out FloorType floorType)
        {
            floorType = null;

            string name = GetNameFromMsFloor(surface);
            name += $" {surface.ThicknessIn:#0.00}";

            var floorTypes = GetFloorTypesFromDocument();
            if (floorTypes.Any(x => x.Name == name))
            {
                floorType = floorTypes.Where(x => x.Name == name).First();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefers a "Generic 300mm" type with a compound structure. Otherwise it takes the first
        /// document type that has one. Types without a compound structure are skipped, because the
        /// new layers replace that structure.
        /// </summary>
        private bool TryGetDefaultFloorType(MsSurface surface, out FloorType floorType)
        {
            var floorTypes = GetFloorTypesFromDocument();

            if (TryGetGenericFloorType(floorTypes, out floorType))
            {
                floorType = SetFloorTypeProperties(surface, floorType);
                return true;
            }

            if (TryGetFirstValidFloor(floorTypes, out floorType))
            {
                floorType = SetFloorTypeProperties(surface, floorType);
                return true;
            }

            return false;
        }

        private bool TryGetGenericFloorType(List<FloorType> floorTypes, out FloorType floorType)
        {
            floorType = null;
            List<FloorType> genericFloors = floorTypes.Where(x => x.Name == "Generic 300mm").ToList();
            foreach (var floor in genericFloors)
            {
                CompoundStructure structure = floor.GetCompoundStructure();
                if (structure != null)
                {
                    floorType = floor;
                    return true;
                }
            }

            return false;
        }

        private bool TryGetFirstValidFloor(List<FloorType> floorTypes, out FloorType floorType)
        {
            floorType = null;
            foreach (var type in floorTypes)
            {
                CompoundStructure structure = type.GetCompoundStructure();
                if (structure != null)
                {
                    floorType = type;
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Duplicates and reshapes the type only when a material named after the family is found.
        /// Otherwise the base type comes back unchanged, and the caller then caches that base type
        /// for the surface id.
        /// </summary>
        private FloorType SetFloorTypeProperties(MsSurface surface, FloorType floorType)
        {
            MaterialHelper mh = new MaterialHelper(_updater);
            string name = GetNameFromMsFloor(surface);
            if (mh.TryGetMaterialFromName(name, out Material material))
            {
                floorType = floorType.Duplicate($"{name} {surface.ThicknessIn:#0.00}") as FloorType;
                floorType.Name = $"{name} {surface.ThicknessIn:#0.00}";
                CompoundStructure newStructure = GetCompoundStructure(floorType, surface, material);
                floorType.SetCompoundStructure(newStructure);
            }

            return floorType;
        }

        /// <summary>
        /// The compound structure is replaced by a single layer, and index 0 marks that layer as
        /// the structural one.
        /// </summary>
        private CompoundStructure GetCompoundStructure(FloorType floorType, MsSurface surface, Material material)
        {
            var layers = GetCompoundStructureLayers(surface, material);
            CompoundStructure structure = floorType.GetCompoundStructure();
            
            structure.StructuralMaterialIndex = 0;
            structure.SetLayers(layers);
            return structure;
        }

        private List<CompoundStructureLayer> GetCompoundStructureLayers(MsSurface surface, Material material)
        {
            List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();
            // Thickness is divided by the same length ratio used for floor coordinates.
            double thickness = surface.ThicknessIn / MSDataUnitSystem.Unit.LengthRatio;
            var layer = new CompoundStructureLayer(thickness, MaterialFunctionAssignment.Structure, material.Id);
            layers.Add(layer);
            return layers;
        }

        /// <summary>
        /// The prefix match ignores case and the branches are tried in order: concrete, then steel,
        /// then wood. Any other material gives an empty string.
        /// </summary>
        private string GetNameFromMsFloor(MsSurface surface)
        {
            string name = "";
            if (surface.MaterialName.ToUpper().StartsWith("CONCRETE"))
            {
                name = "Concrete";
            }
            else if (surface.MaterialName.ToUpper().StartsWith("STEEL"))
            {
                name = "Steel";
            }
            else if (surface.MaterialName.ToUpper().StartsWith("WOOD"))
            {
                name = "Wood";
            }

            return name;
        }

        private List<FloorType> GetFloorTypesFromDocument()
        {
            FilteredElementCollector collector = new FilteredElementCollector(_updater.Document);
            collector.OfClass(typeof(FloorType));

            return collector.Cast<FloorType>().ToList();
        }
    }
}
