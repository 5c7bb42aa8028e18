/*
 * Supplies the column-specific steps for a frame element modifier. Symbols are looked up in, and
 * added to, the column map by integer id. A missing symbol is fetched from the section database
 * unless that id has already failed, and the default column is the fallback. Placed columns are
 * turned about a vertical axis to the element angle. Slanted columns are pinned to bottom and top
 * levels found by the level helper and redrawn as end-point columns.
 */
using Autodesk.Revit.DB;

namespace MelriLix
{
    internal class ColumnSlantedModifier : FrameElementModifier
    {
        public ColumnSlantedModifier(AnalyticalModelUpdate updater) : base(updater)
        {
            // The level helper is built once per modifier and reused by every ModifyCoordinates
            // call.
            _lh = new ColumnLevelHelper(updater);
        }

        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol)
        {
            return _updater.RvData.ColumnMap.TryGetValue(id, out symbol);
        }

        protected override FamilySymbol TryGetSymbolFromSectionDatabase(FamilyInstance instance, int id)
        {
            //  Has a match already been tried? if so don't do it twice
            if (_updater.ColumnSectionsNotAvailable.Contains(id))
            {
                return null;
            }

            var section = _updater.MsData.DataSectionList.RevisedMSListFromISEC(id);
            var catalogueInfo = _updater.Functions.GetFamilyMappingInfo(instance.Symbol, false, instance.StructuralMaterialType, false, section.MsSteelType);
            // The catalogue family name replaces the section's own only when the catalogue shape,
            // as text, equals the section shape string exactly; otherwise the section keeps its
            // family name for the symbol lookup.
            if (catalogueInfo.Shape.ToString() == section.shape)
            {
                section.familyName = catalogueInfo.FamilyName;
            }

            // get new symbol
            return _updater.GetRevitSymbolFromRenleDorSection(ref section, "", instance.Symbol, instance.StructuralMaterialType);
        }

        protected override FamilySymbol GetDefaultSymbol()
        {
            return _updater.DefaultColumn;
        }

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol)
        {
            _updater.RvData.ColumnMap.Add(id, symbol);
        }

        protected override void ModifyAngle(ref FamilyInstance instance, MsElement element)
        {
            if (!TryGetLocationPoint(instance, out LocationPoint locationPoint))
            {
                return;
            }

            //The rotation of the element in degrees will be relative to the Z-axis
            var p1 = locationPoint.Point;
            var p2 = new XYZ(locationPoint.Point.X, locationPoint.Point.Y, locationPoint.Point.Z + 1.0);
            var axis = Line.CreateBound(p1, p2);

            // Rotation is applied as a difference, so the column ends at the element angle
            // whatever its current rotation. For example, an element angle of 90 degrees (1.5708
            // rad) on an instance already at 0.5 rad turns it by 1.0708 rad.
            double angle = (element.Angle * System.Math.PI / 180.0) - locationPoint.Rotation;
            ElementTransformUtils.RotateElement(_updater.Document, instance.Id, axis, angle);
        }

        protected override void ModifyCoordinates(ref FamilyInstance instance, MsElement element, params XYZ[] points)
        {
            // Only the first two points are used, as start and end; with fewer points the instance
            // is left unchanged.
            if (points.Length < 2)
            {
                return;
            }

            var startPoint = points[0];
            var endPoint = points[1];
            LevelData levels;
            if (!_lh.TryGetLevels(startPoint, endPoint, out levels))
            {
                return;
            }

            //  Apply the column locations and styles
            instance.SetParameter(levels.Btm.Id, BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            instance.SetParameter(levels.Top.Id, BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            instance.SetParameter((double)(int)SlantedOrVerticalColumnType.CT_EndPoint, BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM);
            var location = instance.Location as LocationCurve;
            if (location != null)
            {
                // The curve is rebuilt from the points returned with the levels, not from the raw
                // start and end points, and only for instances located by a curve.
                location.Curve = Line.CreateBound(levels.StartPoint, levels.EndPoint);
            }
        }

        private bool TryGetLocationPoint(FamilyInstance instance, out LocationPoint point)
        {
            point = instance.Location as LocationPoint;
            return point != null;
        }
    }
}
