/*
 * Supplies the beam-specific steps of the shared frame-element creation flow. The base class first
 * asks for a symbol cached by section id, then for one built from the section database, then for a
 * fallback default, and finally caches the result here. The constructor installs the beam
 * placement and level helpers that the base class calls during creation.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;

namespace MelriLix
{
    /// <summary>
    /// Class for creating beams.
    /// </summary>
    internal class BeamCreator : FrameElementCreator
    {
        public BeamCreator(AnalyticalModelUpdate updater) : base(updater)
        {
            // These helpers must be set here, because the base constructor only sets the updater
            // and the material helper, and creation uses both.
            _ph = new BeamPlacementHelper(updater);
            _lh = new BeamLevelHelper(updater);
        }

        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol)
        {
            return _updater.RvData.BeamMap.TryGetValue(id, out symbol);
        }

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol)
        {
            // Dictionary.Add throws on a duplicate id, so this relies on being called only after
            // the cache lookup for the same id has failed.
            _updater.RvData.BeamMap.Add(id, symbol);
        }

        protected override FamilySymbol GetDefaultSymbol(FamilySymbol symbol)
        {
            // Only a null symbol is replaced by the updater's default beam; a non-null symbol with
            // the warning name is returned unchanged.
            return symbol ?? _updater.DefaultBeam;
        }

        protected override FamilySymbol TryGetSymbolFromSectionDatabase(int id)
        {
            FamilySymbol symbol = null;
            // A section already recorded as unavailable yields null, which the caller treats as a
            // default, so the section list is not queried again.
            if (_updater.FramingSectionsNotAvailable.Contains(id)) return symbol;
            var section = _updater.MsData.DataSectionList
                .RevisedMSListFromISEC(id);
            symbol = _updater.GetRevitSymbolFromRenleDorSection(ref section, "beambrace", null,
                StructuralMaterialType.Generic);
            return symbol;
        }
    }
}
