using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;

namespace MelriLix
{
    /// <summary>
    /// Abstract class for creating frame elements that is inherited by the Beam and Column creator classes.
    /// </summary>
    abstract class FrameElementCreator
    {
        protected AnalyticalModelUpdate _updater;
        protected PlacementHelper _ph;
        protected MaterialHelper _mh;
        protected LevelHelper _lh;

        /// <summary>
        /// Set by SetDefaultSymbol for the element being made; cleared when the next element's
        /// symbol is looked up.
        /// </summary>
        private bool _isDefault;

        protected abstract bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol);
        protected abstract FamilySymbol TryGetSymbolFromSectionDatabase(int id);
        protected abstract void AddSymbolToRevitMap(int id, FamilySymbol symbol);
        protected abstract FamilySymbol GetDefaultSymbol(FamilySymbol symbol);

        public FrameElementCreator(AnalyticalModelUpdate updater)
        {
            _updater = updater;
            _mh = new MaterialHelper(updater);
        }

        /// <summary>
        /// Create an element in the active Revit document based on an element from RenleDor.
        /// </summary>
        /// <param name="element">Element from RenleDor to create in the active Revit document.</param>
        /// <param name="top">XYZ representing the top point of the element.</param>
        /// <param name="btm">XYZ representing the bottom point of the element.</param>
        public virtual void Create(MsElement element, XYZ top, XYZ btm)
        {
            FamilySymbol symbol = GetFamilySymbol(element);
            LevelData levelData = GetLevelData(top, btm);
            Material material =  GetMaterial(element);
            ElementId id = PlaceElement(new FrameInstanceData()
            {
                Justification = element.ZJust,
                Symbol = symbol,
                Angle = element.Angle,
                Material = material,
                Level = levelData
            });
            FinalizeCreation(id, element);
        }

        /// <summary>
        /// Place the element in the active Revit document.
        /// </summary>
        /// <param name="data">Object containing data necessary to place the element.</param>
        /// <returns>ElementId of the family instance if placement was successful.</returns>
        protected ElementId PlaceElement(FrameInstanceData data)
        {
            // The success flag is ignored, so the returned id reflects whatever the helper left in
            // it when placement failed.
            _ph.TryPlaceElement(data, out ElementId id);
            return id;
        }

        /// <summary>
        /// Get the level data for the element.
        /// </summary>
        /// <param name="top">XYZ representing the top point of the element</param>
        /// <param name="btm">XYZ representing the bottom point of the element</param>
        /// <returns>LevelData object containing information about the levels of the element.</returns>
        protected LevelData GetLevelData(XYZ top, XYZ btm)
        {
            _lh.TryGetLevels(top, btm, out LevelData levelData);
            return levelData;

        }

        /// <summary>
        /// Get the material of the element.
        /// </summary>
        /// <param name="element">RenleDor element to get the appropriate Revit material from.</param>
        /// <returns>Revit material if successful.</returns>
        protected Material GetMaterial(MsElement element)
        {
            _mh.TryGetMaterial(element, out Material material);
            return material;
        }

        /// <summary>
        /// Update the lists following the creation of the element in the active Revit document.
        /// </summary>
        /// <param name="instanceId">Id of family instance.</param>
        /// <param name="element">RenleDor element.</param>
        protected void FinalizeCreation(ElementId instanceId, MsElement element)
        {
            // An id of 0 marks a failed placement, and a RevitId of 0 marks an element with no key
            // to record. The first mapping stored for a RevitId is kept.
            if (instanceId.IntegerValue != 0
                && element.RevitId != 0
                && !_updater.ElementIdRevitIdMap.ContainsKey(element.RevitId))
            {
                _updater.ElementIdRevitIdMap.Add(element.RevitId, instanceId.IntegerValue);
            }
            if (instanceId.IntegerValue != 0 && _isDefault)
            {
                // Beams and braces are recorded as framing sections, columns as column sections.
                if ((_updater.Document.GetElement(instanceId) as FamilyInstance)?.StructuralType != StructuralType.Column)
                {
                    _updater.FramingSectionsNotAvailable.Add(element.SectionId);
                }
                else
                {
                    _updater.ColumnSectionsNotAvailable.Add(element.SectionId);
                }
            }
        }

        /// <summary>
        /// Get the family symbol for the element.
        /// </summary>
        /// <param name="element">RenleDor element to get Revit family symbol from.</param>
        /// <returns>Revit family symbol if successful.</returns>
        protected FamilySymbol GetFamilySymbol(MsElement element)
        {
            _isDefault = false;
            // Get a symbol from the list/dictionary based on the MS element's section id
            if (TryGetSymbolFromRevit(element.SectionId, out FamilySymbol symbol))
            {
                return symbol;
            }
            // The symbol doesn't already exist in the document, so we use the RenleDor database to search for a match
            return TryGetSymbolFromRenleDor(element.SectionId);
        }

        /// <summary>
        /// Search for a symbol using the MS element's SectionId.
        /// </summary>
        /// <param name="id">MS section id.</param>
        protected FamilySymbol TryGetSymbolFromRenleDor(int id)
        {
            // Get symbol from elementtypes added to Revit document
            FamilySymbol symbol = TryGetSymbolFromSectionDatabase(id);
            // Check if the symbol is null, or has the default name
            if (IsDefaultSymbol(symbol))
            {
                SetDefaultSymbol(ref symbol, id);
            }
            AddSymbolToRevitMap(id, symbol);
            // Return the symbol
            return symbol;
        }

        protected bool IsDefaultSymbol(FamilySymbol symbol)
        {
            // Any symbol whose name is exactly "Warning!" is treated as a default, the same as
            // null.
            return symbol == null || symbol.Name == "Warning!";
        }

        /// <summary>
        /// Duplicate a default symbol and name it according to the missing sectionid from RenleDor.
        /// </summary>
        /// <param name="symbol">Default symbol to be duplicated</param>
        /// <param name="id">Sectionid of the missing symbol.</param>
        private void SetDefaultSymbol(ref FamilySymbol symbol, int id)
        {
            var defaultSymbol = GetDefaultSymbol(symbol);
            var revSection = _updater.MsData.DataSectionList
                .RevisedMSListFromISEC(id);
            string trunc = revSection.name;
            // Square brackets become parentheses before the type is duplicated. For example,
            // "UB[203]" gives "Warning! UB(203) not found".
            if (trunc.Contains("[")) trunc = trunc.Replace("[", "(");
            if (trunc.Contains("]")) trunc = trunc.Replace("]", ")");
            string typeName = $"Warning! {trunc} not found";
            try
            {
                // Duplicate throws when the type name already exists, and in that case the default
                // symbol itself is used and the section is still counted as a default.
                symbol = defaultSymbol.Duplicate(typeName) as FamilySymbol;
            }
            catch (Exception)
            {
                symbol = defaultSymbol;
            }

            _isDefault = true;
            _updater.SummaryInfo.NumDefaultSections++;
        }

    }
}
