/*
 * Updates existing curved beam instances from revised element data by supplying the beam-specific
 * hooks of the frame modifier base. Symbols are looked up first in the updater's BeamMap, then in
 * the section database, with the default beam as fallback. Angle changes are converted to radians.
 * Coordinate changes rebuild the arc through level-adjusted end points, then set the reference
 * level and the end elevations.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    class CurvedBeamModifier : FrameElementModifier
    {
        public CurvedBeamModifier(AnalyticalModelUpdate updater) : base(updater)
        {
            _lh = new CurvedBeamLevelHelper(updater);
        }

        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol)
        {
            return _updater.RvData.BeamMap.TryGetValue(id, out symbol);
        }

        protected override FamilySymbol TryGetSymbolFromSectionDatabase(FamilyInstance instance, int id)
        {
            // if id is not available, return null.
            if (_updater.FramingSectionsNotAvailable.Contains(id))
            {
                return null;
            }

            // get from database
            Section section = _updater.MsData.DataSectionList.RevisedMSListFromISEC(id);

            MSFamilyMappingInfo oldFamilyInfo = _updater.Functions.GetFamilyMappingInfo(instance.Symbol, true, instance.StructuralMaterialType, false, section.MsSteelType);

            // When the instance's current family has the same shape as the new section, its family
            // name is copied onto the section before the symbol lookup.
            if (oldFamilyInfo.Shape.ToString() == section.shape)
            {
                section.familyName = oldFamilyInfo.FamilyName;
            }

            return _updater.GetRevitSymbolFromRenleDorSection(ref section, "beambrace", instance.Symbol, instance.StructuralMaterialType);
        }

        protected override FamilySymbol GetDefaultSymbol()
        {
            return _updater.DefaultBeam;
        }

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol)
        {
            _updater.RvData.BeamMap.Add(id, symbol);
        }

        protected override void ModifyAngle(ref FamilyInstance instance, MsElement element)
        {
            // Converts degrees to radians, so 90 becomes π/2, about 1.5708.
            double angle = element.Angle * Math.PI / 180;
            instance.SetParameters(angle, "Angle", "Cross-Section Rotation");
        }

        protected override void ModifyCoordinates(ref FamilyInstance instance, MsElement element, params XYZ[] points)
        {
            LocationCurve lc;
            bool gotLocationCurve = TryGetLocationCurve(instance, out lc);
            if (!gotLocationCurve)
            {
                return;
            }

            // Points are expected in the order start, end, mid; with fewer than three, the
            // instance is left unchanged.
            if (points.Length < 3)
            {
                return;
            }

            XYZ start = points[0];
            XYZ end = points[1];
            XYZ mid = points[2];

            // get level data
            LevelData levelData;
            bool gotLevelData = _lh.TryGetLevels(start, end, out levelData);
            if (!gotLevelData)
            {
                return;
            }

            // move curve to new start/mid/end points
            Curve newArc = Autodesk.Revit.DB.Arc.Create(levelData.StartPoint, levelData.EndPoint, mid);
            lc.Curve = newArc;

            // set reference level and end offsets
            instance.SetParameter(levelData.Top.Id, BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            // End 0 elevation gets the bottom offset and end 1 gets the top offset, both set on
            // the instance whose reference level was just set to Top.
            instance.SetParameter(levelData.BtmOffset, BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
            instance.SetParameter(levelData.TopOffset, BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
        }

        bool TryGetLocationCurve(FamilyInstance instance, out LocationCurve lc)
        {
            lc = instance.Location as LocationCurve;
            return lc != null;
        }
    }
}
