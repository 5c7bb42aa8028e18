/*
 * Supplies the column-specific parts of frame element creation: a vertical-column placement
 * helper, a column level helper, and symbol lookup through the updater's column map, its default
 * column and the section database.
 */
using Autodesk.Revit.DB;

namespace MelriLix
{
    internal class ColumnVerticalCreator : FrameElementCreator
    {
        public ColumnVerticalCreator(AnalyticalModelUpdate updater) : base(updater)
        {
            _ph = new ColumnVerticalPlacementHelper(updater);
            _lh = new ColumnLevelHelper(updater);
        }

        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol)
        {
            return _updater.RvData.ColumnMap.TryGetValue(id, out symbol);
        }

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol)
        {
            _updater.RvData.ColumnMap.Add(id, symbol);
        }

        protected override FamilySymbol GetDefaultSymbol(FamilySymbol symbol)
        {
            // A null symbol falls back to the updater's DefaultColumn.
            return symbol ?? _updater.DefaultColumn;
        }

        protected override FamilySymbol TryGetSymbolFromSectionDatabase(int id)
        {
            FamilySymbol revitSymbol = null;
            // Ids listed in ColumnSectionsNotAvailable return null without querying the section
            // database.
            if (_updater.ColumnSectionsNotAvailable.Contains(id)) return revitSymbol;
            Section section = _updater.MsData.DataSectionList.RevisedMSListFromISEC(id);
            revitSymbol = _updater.GetRevitSymbolFromRenleDorSection(ref section, "", null, Autodesk.Revit.DB.Structure.StructuralMaterialType.Generic);
            return revitSymbol;
        }
    }
}
