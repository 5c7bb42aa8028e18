/*
 * Updates an existing beam in Revit to match an edited analysis element. The shared Modify flow in
 * FrameElementModifier calls these overrides to move the beam, swap its type or turn it. Beam
 * section ids are cached in BeamMap, which BraceCreator also reads and fills, so beams and braces
 * share one id-to-symbol cache. Levels and end offsets come from a BeamLevelHelper built in the
 * constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using System;
using System.Linq;

namespace MelriLix
{
    internal class BeamModifier : FrameElementModifier
    {
        public BeamModifier(AnalyticalModelUpdate updater) : base(updater) =>
            _lh = new BeamLevelHelper(updater);

        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol) =>
            _updater.RvData.BeamMap.TryGetValue(id, out symbol);

        /// <summary>
        /// Returns null at once for ids listed in FramingSectionsNotAvailable. Otherwise the
        /// section is fetched and matched against the mapping info of the beam's current symbol;
        /// the second argument is true here, while the column modifier passes false. When the
        /// mapped shape equals the section's shape string, the section takes the current family's
        /// name before the symbol lookup.
        /// </summary>
        protected override FamilySymbol TryGetSymbolFromSectionDatabase(FamilyInstance instance, int id)
        {
            if (_updater.FramingSectionsNotAvailable.Contains(id))
            {
                return null;
            }
            var section = _updater.MsData.DataSectionList.RevisedMSListFromISEC(id);
            var info = _updater.Functions.GetFamilyMappingInfo(instance.Symbol, true, instance.StructuralMaterialType, false, section.MsSteelType);
            if (info.Shape.ToString() == section.shape)
            {
                section.familyName = info.FamilyName;
            }
            return _updater.GetRevitSymbolFromRenleDorSection(ref section, "beambrace", instance.Symbol, instance.StructuralMaterialType);
        }

        protected override FamilySymbol GetDefaultSymbol() => _updater.DefaultBeam;

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol) => _updater.RvData.BeamMap.Add(id, symbol);
        

        /// <summary>
        /// Converts degrees to radians, so 90 becomes PI/2, and writes the value to both the
        /// "Angle" and "Cross-Section Rotation" parameters.
        /// </summary>
        protected override void ModifyAngle(ref FamilyInstance instance, MsElement element)
        {
            var angleRad = element.Angle * Math.PI / 180.0;
            instance.SetParameters(angleRad, new[] { "Angle", "Cross-Section Rotation" });
        }

        /// <summary>
        /// Returns without change if fewer than two points are given, if the beam has no curve
        /// location or if no levels resolve. Otherwise the curve is moved first, then the reference
        /// level is set, then the bottom offset goes to the start elevation and the top offset to
        /// the end elevation.
        /// </summary>
        protected override void ModifyCoordinates(ref FamilyInstance instance, MsElement element, params XYZ[] points)
        {
            if (points.Length < 2)
            {
                return;
            }

            XYZ startPoint = points[0];
            XYZ endPoint = points[1];
            if (!TryGetLocationCurve(instance, out LocationCurve lc))
            {
                return;
            }

            if (!_lh.TryGetLevels(startPoint, endPoint, out LevelData level))
            {
                return;
            }

            lc.Curve = Line.CreateBound(level.StartPoint, level.EndPoint);
            instance.SetParameter(level.Top.Id, BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            instance.SetParameter(level.BtmOffset, BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION);
            instance.SetParameter(level.TopOffset, BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION);
        }

        private bool TryGetLocationCurve(FamilyInstance instance, out LocationCurve lc)
        {
            lc = instance.Location as LocationCurve;
            return lc != null;
        }

    }
}
