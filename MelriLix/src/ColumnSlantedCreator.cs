/*
 * Supplies the type lookups used to place new slanted columns. Placement goes through
 * ColumnSlantedPlacementHelper and levels through ColumnLevelHelper. The section-id cache is
 * ColumnMap, the one the vertical column modifier uses.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    internal class ColumnSlantedCreator : FrameElementCreator
    {
        public ColumnSlantedCreator(AnalyticalModelUpdate updater) : base(updater)
        {
            _ph = new ColumnSlantedPlacementHelper(updater);
            _lh = new ColumnLevelHelper(updater);
        }

        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol) => 
            _updater.RvData.ColumnMap.TryGetValue(id, out symbol);

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol) =>
            _updater.RvData.ColumnMap.Add(id, symbol);

        protected override FamilySymbol GetDefaultSymbol(FamilySymbol symbol)
        {
            if (symbol == null)
            {
                return _updater.DefaultColumn;
            }
            return symbol;
        }

        /// <summary>
        /// Ids in ColumnSectionsNotAvailable give null. The lookup passes an empty category string
        /// where braces pass "beambrace", along with a null symbol and the Generic material type.
        /// </summary>
        protected override FamilySymbol TryGetSymbolFromSectionDatabase(int id)
        {
            FamilySymbol symbol = null;
            if (_updater.ColumnSectionsNotAvailable.Contains(id))
            {
                return symbol;
            }

            Section section = _updater.MsData.DataSectionList.RevisedMSListFromISEC(id);
            symbol = _updater.GetRevitSymbolFromRenleDorSection(ref section, "", null, StructuralMaterialType.Generic);

            return symbol;
        }
    }

}
