/*
 * Sets up a slanted column once it has been placed. It reuses the vertical column helper and
 * changes three steps: the level parameters, the column style and the rotation.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    internal class ColumnSlantedPlacementHelper : ColumnVerticalPlacementHelper
    {
        public ColumnSlantedPlacementHelper(AnalyticalModelUpdate updater) :
            base(updater)
        {
        }

        /// <summary>
        /// Base and top levels are set before the column is made slanted and its curve is redrawn.
        /// The rotation comes after that, since it turns the column about the same start-to-end
        /// axis. Material is written only when one is given.
        /// </summary>
        protected override void SetParameters(FamilyInstance instance, FrameInstanceData data)
        {
            SetRenleDorParameters(instance);
            SetLevelParameters(instance, data.Level);
            SetSlantedColumnParameter(instance, data.Level);
            SetElementAlignment(instance, data.Level, data.Angle);
            if (data.Material != null)
            {
                instance.SetParameter(data.Material.Id, "Structural Material");
            }
        }

        /// <summary>
        /// Only the base and top level parameters are set here; the vertical helper's other level
        /// steps are skipped.
        /// </summary>
        protected override void SetLevelParameters(FamilyInstance instance, LevelData levelData)
        {
            SetBaseLevelParameter(instance, levelData);
            SetTopLevelParameter(instance, levelData);
        }

        protected override void SetElementAlignment(FamilyInstance instance, LevelData levelData, double angle)
        {
            // The angle is turned from degrees into radians with no quarter-turn offset, unlike
            // the vertical column's.
            var angleRad = (angle) * Math.PI / 180.0;
            Line axis = Line.CreateBound(levelData.StartPoint, levelData.EndPoint);
            // The column turns about its own axis, from the start point to the end point. For
            // example, 90 degrees gives a turn of PI/2.
            ElementTransformUtils.RotateElement(_updater.Document, instance.Id, axis, angleRad);
        }

        /// <summary>
        /// If the instance has no slanted-column type parameter, nothing changes, not even the
        /// curve. Otherwise the column is switched to the end-point style and its curve is then set
        /// to the level data's start and end points.
        /// </summary>
        private void SetSlantedColumnParameter(FamilyInstance instance, LevelData levelData)
        {
            Parameter param = instance.get_Parameter(BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM);
            if (param != null)
            {
                param.Set(Convert.ToInt32(SlantedOrVerticalColumnType.CT_EndPoint));
                if (instance.Location is LocationCurve lc) lc.Curve = Line.CreateBound(levelData.StartPoint, levelData.EndPoint);
            }
        }
    }
}
