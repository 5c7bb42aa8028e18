/*
 * Places curved beams in Revit from parsed element data by supplying the beam-specific symbol
 * hooks of the frame creator base. Create resolves the family symbol, level data and material,
 * converts the element's start, mid and end points to Revit units, and hands them to PlaceElement
 * before finalizing the new element. The symbol hooks use the updater's BeamMap as a cache keyed
 * by section id, and fall back to the updater's default beam.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Linq;

namespace MelriLix
{
    class CurvedBeamCreator : FrameElementCreator
    {
        public CurvedBeamCreator(AnalyticalModelUpdate updater) : base(updater)
        {
            _ph = new CurvedBeamPlacementHelper(updater);
            _lh = new CurvedBeamLevelHelper(updater);
        }

        public override void Create(MsElement element, XYZ top, XYZ btm)
        {
            FamilySymbol symbol = GetFamilySymbol(element);
            // Levels come from the top and bottom points passed in, not from the element's own arc
            // points.
            LevelData ld = GetLevelData(top, btm);
            Material material = GetMaterial(element);

            ElementId id = PlaceElement(new FrameInstanceData
            {
                StartPoint = ConvertToXYZ(element.StartPoint),
                MidPoint = ConvertToXYZ(element.MidPoint),
                EndPoint = ConvertToXYZ(element.EndPoint),
                Justification = element.ZJust,
                Symbol = symbol,
                Angle = element.Angle,
                Material = material,
                Level = ld
            });

            FinalizeCreation(id, element);
        }        
        
        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol)
        {
            return _updater.RvData.BeamMap.TryGetValue(id, out symbol);
        }

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol)
        {
            _updater.RvData.BeamMap.Add(id, symbol);
        }

        protected override FamilySymbol GetDefaultSymbol(FamilySymbol symbol)
        {
            // A null symbol from the earlier lookups is replaced by the default beam.
            return symbol ?? _updater.DefaultBeam;
        }

        protected override FamilySymbol TryGetSymbolFromSectionDatabase(int id)
        {
            FamilySymbol symbol = null;
            // Ids already known to have no framing section are skipped, and null is returned
            // without querying the section list.
            if (_updater.FramingSectionsNotAvailable.Contains(id))
            {
                return symbol;
            }

            // get from database
            Section section = _updater.MsData.DataSectionList.RevisedMSListFromISEC(id);
            symbol = _updater.GetRevitSymbolFromRenleDorSection(ref section, "beambrace", null, StructuralMaterialType.Generic);

            return symbol;
        }

        XYZ ConvertToXYZ(double[] coordinates)
        {
            return new XYZ(
                ConvertToRevitUnits(coordinates[0]),
                ConvertToRevitUnits(coordinates[1]),
                ConvertToRevitUnits(coordinates[2]));
        }

        double ConvertToRevitUnits(double value)
        {
            // Divides by the ratio, so with a ratio of 2 a stored length of 10 becomes 5.
            return value / MSDataUnitSystem.Unit.LengthRatio;
        }
    }
}
