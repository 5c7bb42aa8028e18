/*
 * Supplies the type lookups used to place new braces; placement goes through BracePlacementHelper
 * and levels through BeamLevelHelper. Braces read and fill BeamMap, the same section-id cache that
 * beams use.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    internal class BraceCreator : FrameElementCreator
    {
        public BraceCreator(AnalyticalModelUpdate updater) : base(updater)
        {
            _ph = new BracePlacementHelper(updater);
            _lh = new BeamLevelHelper(updater);
        }

        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol) => _updater.RvData.BeamMap.TryGetValue(id, out symbol);

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol) => _updater.RvData.BeamMap.Add(id, symbol);
        /// <summary>
        /// Keeps the symbol it is given and falls back to the updater's default beam only when that
        /// symbol is null.
        /// </summary>
        protected override FamilySymbol GetDefaultSymbol(FamilySymbol symbol)
        {
            if (symbol == null)
            {
                return _updater.DefaultBeam;
            }

            return symbol;
        }

        /// <summary>
        /// Ids listed in FramingSectionsNotAvailable give null. No instance exists yet, so the
        /// lookup passes a null symbol and the Generic material type in place of an existing
        /// element's values.
        /// </summary>
        protected override FamilySymbol TryGetSymbolFromSectionDatabase(int id)
        {
            FamilySymbol symbol = null;
            if (_updater.FramingSectionsNotAvailable.Contains(id))
            {
                return symbol;
            }

            Section section = _updater.MsData.DataSectionList.RevisedMSListFromISEC(id);
            symbol = _updater.GetRevitSymbolFromRenleDorSection(ref section, "beambrace", null, StructuralMaterialType.Generic);
            return symbol;
        }
    }
}
