/*
 * Updates an existing vertical column to match an edited analysis element, through the shared
 * Modify flow in FrameElementModifier. Coordinate edits reset the base and top levels and their
 * offsets and force the vertical style. Angle edits turn the column about a vertical axis through
 * its location point. Section lookups use ColumnMap and ColumnSectionsNotAvailable.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using System;
using System.Linq;


namespace MelriLix
{
    internal class ColumnVerticalModifier : FrameElementModifier
    {
        public ColumnVerticalModifier(AnalyticalModelUpdate updater) : base(updater) =>
            _lh = new ColumnLevelHelper(updater);

        protected override bool TryGetSymbolFromRevit(int id, out FamilySymbol symbol) =>
            _updater.RvData.ColumnMap.TryGetValue(id, out symbol);

        /// <summary>
        /// Works like the beam version but passes false as the second mapping argument and an empty
        /// category string. When the mapped shape matches the section shape, the section carries
        /// the current family's name into the symbol lookup.
        /// </summary>
        protected override FamilySymbol TryGetSymbolFromSectionDatabase(FamilyInstance instance, int id)
        {
            if (_updater.ColumnSectionsNotAvailable.Contains(id))
            {
                return null;
            }
            var section = _updater.MsData.DataSectionList.RevisedMSListFromISEC(id);
            var info = _updater.Functions.GetFamilyMappingInfo(instance.Symbol, false, instance.StructuralMaterialType, false, section.MsSteelType);
            if (info.Shape.ToString() == section.shape)
            {
                section.familyName = info.FamilyName;
            }
            return _updater.GetRevitSymbolFromRenleDorSection(ref section, "", instance.Symbol, instance.StructuralMaterialType);
        }

        protected override FamilySymbol GetDefaultSymbol() => 
            _updater.DefaultColumn;

        protected override void AddSymbolToRevitMap(int id, FamilySymbol symbol) =>
            _updater.RvData.ColumnMap.Add(id, symbol);

        /// <summary>
        /// Returns without change if the column has no point location. The axis is a vertical line
        /// one unit long, from the location point straight up.
        /// </summary>
        protected override void ModifyAngle(ref FamilyInstance instance, MsElement element)
        {
            if (!TryGetLocationPoint(instance, out LocationPoint point))
            {
                return;
            }

            var point1 = point.Point;
            XYZ point2 = new XYZ(point.Point.X, point.Point.Y, (point.Point.Z + 1.0));
            Line axis = Line.CreateBound(point1, point2);
            // Converts the analysis angle to a relative turn, as placement does: a quarter turn
            // (and a half turn more for channels) is taken off, degrees become radians with the
            // sign reversed, and the current rotation is taken off.
            // Example: angle 0 and current rotation 0 give PI/2.
            string name = instance.Name.ToLower();
            // The channel check looks at the instance's type name in lower case. For example, a
            // channel with analysis angle 0 and current rotation 0 gets a turn of 270, so the
            // angle is -((0 - 270) * PI / 180), which is 3PI/2.
            var turn = name.Contains("pfc") || name.Contains("chan") ? 90.0 + 180.0 : 90.0;
            var angle = -((element.Angle - turn) * Math.PI / 180.0) - point.Rotation;
            ElementTransformUtils.RotateElement(_updater.Document, instance.Id, axis, angle);

        }

        /// <summary>
        /// Returns early if fewer than two points are given or no levels resolve. Levels are set
        /// before the column is forced vertical and moved to the start point, and the offsets are
        /// written after the move. Both vertical projection parameters then receive the same
        /// element id, -2.
        /// </summary>
        protected override void ModifyCoordinates(ref FamilyInstance instance, MsElement element, params XYZ[] points)
        {
            if (points.Length < 2)
            {
                return;
            }
            XYZ startPoint = points[0];
            XYZ endPoint = points[1];
            if (!_lh.TryGetLevels(startPoint, endPoint, out LevelData level))
            {
                return;
            }
            instance.SetParameter(level.Btm.Id, BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            instance.SetParameter(level.Top.Id, BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            instance.SetParameter(Convert.ToInt32(SlantedOrVerticalColumnType.CT_Vertical), BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM);
            if (instance.Location is LocationPoint point) point.Point = level.StartPoint;
            instance.SetParameter(level.TopOffset, BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
            instance.SetParameter(level.BtmOffset, BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
            instance.SetParameters(new ElementId(-2), new[] { "Top Vertical Projection", "Bottom Vertical Projection" });
        }

        private bool TryGetLocationPoint(FamilyInstance instance, out LocationPoint point)
        {
            point = instance.Location as LocationPoint;
            return point != null;
        }

    }
}
