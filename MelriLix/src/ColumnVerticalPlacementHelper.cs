/*
 * Creates a vertical structural column instance and sets it up from a FrameInstanceData.
 * GetFamilyInstance activates the symbol and places the instance at the level data's StartPoint on
 * its Top level. SetParameters then writes the base and top levels with their offsets, both
 * vertical projection parameters, the rotation about the column axis, and the structural material
 * when one is given.
 */
using Autodesk.Revit.DB;
using System;

namespace MelriLix
{
    internal class ColumnVerticalPlacementHelper : PlacementHelper
    {
        public ColumnVerticalPlacementHelper(AnalyticalModelUpdate updater) : base(updater)
        {
        }

        protected override bool GetFamilyInstance(FrameInstanceData data, out FamilyInstance instance)
        {
            ActivateSymbol(data.Symbol);
            // SetParameters later writes the base and top level parameters explicitly, so those do
            // not depend on the level passed here.
            instance = _updater.Document.Create.NewFamilyInstance(data.Level.StartPoint, data.Symbol, data.Level.Top, Autodesk.Revit.DB.Structure.StructuralType.Column);
            return instance != null;
        }

        protected override bool MatchingCategory(FamilySymbol symbol)
        {
            // Only symbols in the Structural Columns category count as a match.
            return symbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns;
        }

        protected override void SetParameters(FamilyInstance instance, FrameInstanceData data)
        {
            SetRenleDorParameters(instance);
            SetLevelParameters(instance, data.Level);
            instance.SetParameters(new ElementId(-2), new string[] { "Top Vertical Projection", "Bottom Vertical Projection" });
            SetElementAlignment(instance, data.Level, data.Angle);
            if (data.Material != null)
            {
                instance.SetParameters(data.Material.Id, new string[] { "Structural Material" });
            }
        }

        protected virtual void SetElementAlignment(FamilyInstance instance, LevelData levelData, double angle)
        {
            double rotation;
            string instanceName = instance.Name.ToLower();

            // Channel-like names (containing "pfc" or "chan", ignoring case) get an extra 180
            // degrees. Example: an angle of 0 gives 90 degrees (π/2 radians) normally and 270
            // degrees (3π/2) for a channel.
            if(instanceName.Contains("pfc") || instanceName.Contains("chan"))
            {
                rotation = -(angle - 90 - 180) * Math.PI / 180; //align to element
            }
            else
            {
                rotation = -(angle - 90) * Math.PI / 180; //align to element
            }

            // The axis runs from the bottom point to the top point, so the column turns about its
            // own centreline.
            Line axis = Line.CreateBound(levelData.StartPoint, levelData.EndPoint);
            ElementTransformUtils.RotateElement(_updater.Document, instance.Id, axis, rotation);
        }

        protected virtual void SetLevelParameters(FamilyInstance instance, LevelData levelData)
        {
            SetBaseLevelParameter(instance, levelData);
            SetTopLevelParameter(instance, levelData);
            SetBottomOffsetParameter(instance, levelData);
            SetTopOffsetParameter(instance, levelData);
        }

        protected void SetTopOffsetParameter(FamilyInstance instance, LevelData levelData)
        {
            Parameter param = instance.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM);
            // The ?. skips the write when the family has no such parameter.
            param?.Set(levelData.TopOffset);
        }

        protected void SetBottomOffsetParameter(FamilyInstance instance, LevelData levelData)
        {
            Parameter param = instance.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM);
            param?.Set(levelData.BtmOffset);
        }

        protected void SetBaseLevelParameter(FamilyInstance instance, LevelData levelData)
        {
            Parameter param = instance.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            // Btm and Top are dereferenced without a null check, so the level data must hold both
            // levels.
            param?.Set(levelData.Btm.Id);
        }

        protected void SetTopLevelParameter(FamilyInstance instance, LevelData levelData)
        {
            Parameter param = instance.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            param?.Set(levelData.Top.Id);
        }
    }
}
