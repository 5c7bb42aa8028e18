using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace MelriLix
{
    /// <summary>
    /// Class for getting materials.
    /// </summary>
    internal class MaterialHelper
    {
        private AnalyticalModelUpdate _updater;

        public MaterialHelper(AnalyticalModelUpdate updater)
        {
            _updater = updater;
        }

        /// <summary>
        /// Gets a material to apply to a Revit element based on an element from RenleDor.
        /// </summary>
        /// <param name="element">Element from RenleDor.</param>
        /// <param name="material">Revit material to apply.</param>
        public bool TryGetMaterial(MsElement element, out Material material)
        {
            // The cache is checked first, then the database name, which may find, match by prefix,
            // or create a material.
            if (TryGetMaterialFromRevit(element.MaterialId, out material)) return true;
            if (TryGetMaterialFromRenleDor(element.MaterialId, out material)) return true;
            return false;
        }

        /// <summary>
        /// Try to get a material from the previously added records in the RvData dictionary.
        /// </summary>
        /// <param name="id">Material id from RenleDor element.</param>
        /// <param name="material">Revit material to be returned.</param>
        /// <returns>True if the material exists within the RvData dictionary. False if not.</returns>
        private bool TryGetMaterialFromRevit(int id, out Material material)
        {
            return _updater.RvData.MaterialMap.TryGetValue(id, out material);
        }

        /// <summary>
        /// Try to get a material from the RenleDor database if it doesn't exist within the previously added records within the RvData dictionary.
        /// </summary>
        /// <param name="id">Material id from RenleDor element</param>
        /// <param name="material">Revit material to be returned.</param>
        /// <returns>True if a matching material exists within the RenleDor database.</returns>
        private bool TryGetMaterialFromRenleDor(int id, out Material material)
        {
            material = null;
            // A database material is used only when its id exists in the revised list and its name
            // resolves to a Revit material.
            if (_updater.MsData.DataMaterialList.Revised.TryGetValue(id, out MsMaterial msMaterial)
                && TryGetMaterialFromName(msMaterial.mName, out material))
                return true;
            return false;
        }

        /// <summary>
        /// Get a Revit material based on its name from RenleDor.
        /// </summary>
        /// <param name="name">Name of material according to RenleDor database.</param>
        /// <param name="material">Revit material to be returned.</param>
        /// <returns>True if a valid material is found.</returns>
        public bool TryGetMaterialFromName(string name, out Material material)
        {
            material = null;

            FilteredElementCollector collector = new FilteredElementCollector(_updater.Document);
            ElementCategoryFilter filter = new ElementCategoryFilter(BuiltInCategory.OST_Materials);
            collector.WherePasses(filter);

            // The order is exact name, then the first material whose name starts with this one,
            // then a newly created steel material.
            if (TryGetExactMaterialMatch(collector, name, out material)) return true;
            if (TryGetCloseMaterialMatch(collector, name, out material)) return true;
            if (TryCreateMaterial(collector, name, out material)) return true;
            return false;
        }

        /// <summary>
        /// Get a material with the exact same name from within the active Revit document.
        /// </summary>
        /// <param name="collector">Filtered element collector with a built in category filter for Materials.</param>
        /// <param name="name">Name of the Revit material to get.</param>
        /// <param name="material">Revit material to be returned.</param>
        /// <returns>True if a valid material is found.</returns>
        private bool TryGetExactMaterialMatch(FilteredElementCollector collector, string name, out Material material)
        {
            material = null;
            // The name comparison is exact and case-sensitive, and the first match in collector
            // order wins.
            var result = collector.ToElements().Where(x => x.Name == name);
            if (result.Count() > 0)
            {
                material = result.First() as Material;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get a material starting with the same name from within the active Revit document.
        /// For instance, if the material was 'Steel' then a Revit material named 'Steel - Grade S355' would be selected.
        /// </summary>
        /// <param name="collector">Filtered element collector with a built in category filter for Materials.</param>
        /// <param name="name">Name of the Revit material to get.</param>
        /// <param name="material">Revit material to be returned.</param>
        /// <returns>True if a valid match is found.</returns>
        private bool TryGetCloseMaterialMatch(FilteredElementCollector collector, string name, out Material material)
        {
            material = null;
            var materials = collector.ToElements();
            foreach (Element element in materials)
            {
                // StartsWith uses the current culture and is case-sensitive, and an empty name
                // matches the first material in the collector.
                if (element.Name.StartsWith(name))
                {
                    material = element as Material;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Create a new material if name is steel variant.
        /// </summary>
        /// <param name="collector">Filtered element collector containing all materials in the active Revit document.</param>
        /// <param name="name">Name of the material.</param>
        /// <param name="material">Revit material to be returned.</param>
        /// <returns>True if a valid Revit material is generated/returned.</returns>
        private bool TryCreateMaterial(FilteredElementCollector collector, string name, out Material material)
        {
            material = null;
            // Only names containing "steel" and not "275" are created. A name must also contain
            // "355" or "460" to get a grade.
            if (!name.ToLower().Contains("steel")) return false;
            if (name.Contains("275")) return false;
            var result = collector.ToElements().Where(x => x.Name.StartsWith("Metal - Steel"));
            if (result.Count() > 0)
            {
                if (!GetNewMaterialNameAndType(name, out string newName, out var grade)) return false;
                var mat = result.First() as Material;
                // The duplicate takes the database name, not newName from
                // GetNewMaterialNameAndType. Duplicate throws if that name is already in use.
                if (!DuplicateMaterial(mat, name, out material)) return false;
                if (!TryCreateNewAsset(grade, out PropertySetElement pse)) return false;
                // The new asset becomes the structural aspect of the duplicated material.
                material.SetMaterialAspectByPropertySet(MaterialAspect.Structural, pse.Id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any grade other than S355 gets the S460 values. The numbers are in Revit internal units,
        /// not SI.
        /// </summary>
        private bool TryCreateNewAsset(SteelGrade grade, out PropertySetElement pse)
        {
            pse = null;
            try
            {
                StructuralAsset asset;
                if (grade == SteelGrade.S355)
                {
                    asset = new StructuralAsset("Steel S355", StructuralAssetClass.Metal)
                    {
                        Behavior = StructuralBehavior.Isotropic,
                        Density = 222.3675114,
                        SubClass = "Steel"
                    };
                    asset.SetThermalExpansionCoefficient(0.000012); // 0.7e-5 in/(in*°F) ~ m/(m*K)
                    asset.SetShearModulus(24384000000);
                    asset.SetYoungModulus(62484000000);
                    asset.SetPoissonRatio(0.3); // .3
                    asset.MinimumTensileStrength = 149352000; // 21666.9psi ~ N/m^2
                    asset.MinimumYieldStress = 108204000;
                }
                else
                {
                    asset = new StructuralAsset("Steel S460", StructuralAssetClass.Metal)
                    {
                        Behavior = StructuralBehavior.Isotropic,
                        Density = 222.3675114,
                        SubClass = "Steel"
                    };
                    asset.SetThermalExpansionCoefficient(0.000012); // 0.7e-5 in/(in*°F) ~ m/(m*K)
                    asset.SetShearModulus(24384000000);
                    asset.SetYoungModulus(62484000000);
                    asset.SetPoissonRatio(0.3); // .3
                    asset.MinimumTensileStrength = 195072000; // 28300psi ~ N/m^2
                    asset.MinimumYieldStress = 140208000;
                }
                // An asset of the grade made for an earlier material is used again, as
                // PropertySetElement.Create throws on a name already in use.
                pse = new FilteredElementCollector(_updater.Document).OfClass(typeof(PropertySetElement)).Cast<PropertySetElement>().FirstOrDefault(x => x.Name == asset.Name)
                    ?? PropertySetElement.Create(_updater.Document, asset);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return false;
        }

        private bool DuplicateMaterial(Material original, string name, out Material duplicate)
        {
            duplicate = original.Duplicate(name);
            return duplicate != null;
        }

        /// <summary>
        /// "355" is checked before "460", so a name holding both is graded S355.
        /// </summary>
        private bool GetNewMaterialNameAndType(string msName, out string name, out SteelGrade grade)
        {
            grade = SteelGrade.S275;
            name = "";
            if (msName.Contains("355"))
            {
                name = "Metal - Steel S355";
                grade = SteelGrade.S355;
                return true;
            }
            if (msName.Contains("460"))
            {
                name = "Metal - Steel S460";
                grade = SteelGrade.S460;
                return true;
            }
            return false;
        }

        private enum SteelGrade
        {
            S275,
            S355,
            S460
        }
    }
}
