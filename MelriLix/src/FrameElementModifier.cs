/*
 * Holds the shared edit flow for existing frame members. Modify checks the element's edit flags
 * and calls the subclass overrides for coordinates, section and angle in that order. It counts
 * each edit in the summary and writes a status string to the instance. Section changes use the
 * subclass cache first, then the section database, then a default symbol, and the result is stored
 * in the cache under the section id.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    internal abstract class FrameElementModifier
    {
        protected AnalyticalModelUpdate _updater;

        protected LevelHelper _lh;

        /// <summary>
        /// Set to true when a default symbol replaced a section; nothing here resets it.
        /// </summary>
        protected bool _isDefault;

        protected abstract void ModifyCoordinates(ref FamilyInstance instance, MsElement element, params XYZ[] points);

        protected abstract void ModifyAngle(ref FamilyInstance instance, MsElement element);

        protected abstract bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol);

        protected abstract void AddSymbolToRevitMap(int id, FamilySymbol symbol);

        protected abstract FamilySymbol TryGetSymbolFromSectionDatabase(FamilyInstance instance, int id);

        protected abstract FamilySymbol GetDefaultSymbol();

        public FrameElementModifier(AnalyticalModelUpdate updater) => _updater = updater;

        /// <summary>
        /// Geometry and section edits also need the updater's matching switch, while angle edits
        /// need only the flag. For example, section and angle edits give the status "Changed
        /// Section Beta-Angle". MS_Status is written only when at least one edit ran.
        /// </summary>
        public void Modify(ref FamilyInstance instance, MsElement element, params XYZ[] points)
        {
            string status = "Changed";
            if (element.FlagEdit.Cord && _updater.UpdateGeometry)
            {
                ModifyCoordinates(ref instance, element, points);
                status += " Geometry";
                _updater.SummaryInfo.Edit.NumEndPointEdits++;
            }

            if (element.FlagEdit.Section && _updater.UpdateSections)
            {
                ModifySection(ref instance, element);
                status += " Section";
                _updater.SummaryInfo.Edit.NumSectionIdEdits++;
            }

            if (element.FlagEdit.Angle)
            {
                ModifyAngle(ref instance, element);
                status += " Beta-Angle";
                _updater.SummaryInfo.Edit.NumRotationEdits++;
            }

            if (status != "Changed")
            {
                instance.SetParameter(status, "MS_Status");
            }

        }

        /// <summary>
        /// A cached symbol is used as it is. Otherwise the database lookup decides the symbol and
        /// adds it to the cache under the section id.
        /// </summary>
        protected void ModifySection(ref FamilyInstance instance, MsElement element)
        {
            if (TryGetSymbolFromRevit(element.SectionId, out var symbol))
            {
                instance.Symbol = symbol;
                return;
            }

            instance.Symbol = TryGetSymbolFromRenleDor(instance, element.SectionId, out FamilySymbol _);
        }

        /// <summary>
        /// A null result or a symbol named "Warning!" is replaced by the default symbol and counted
        /// as a default section edit. The symbol is cached either way, so later elements with the
        /// same id get the same result.
        /// </summary>
        protected FamilySymbol TryGetSymbolFromRenleDor(FamilyInstance instance, int id, out FamilySymbol symbol)
        {
            symbol = TryGetSymbolFromSectionDatabase(instance, id);
            if (IsDefaultSymbol(symbol))
            {
                symbol = GetDefaultSymbol();
                _isDefault = true;
                _updater.SummaryInfo.Edit.NumDefaultSectionEdits++;
            }

            AddSymbolToRevitMap(id, symbol);

            return symbol;
        }

        protected bool IsDefaultSymbol(FamilySymbol symbol)
        {
            return symbol == null || symbol.Name == "Warning!";
        }
    }
}
