/*
 * Base class for placing a Revit family instance from FrameInstanceData. TryPlaceElement checks
 * the symbol's category, asks the subclass to create the instance and then to set its parameters,
 * and returns the new id. Shared helpers activate symbols and write the MS_Id, MS_Status and
 * rotation parameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    internal abstract class PlacementHelper
    {
        protected AnalyticalModelUpdate _updater;

        public PlacementHelper(AnalyticalModelUpdate updater)
        {
            _updater = updater;
        }

        public bool TryPlaceElement(FrameInstanceData data, out ElementId elementId)
        {
            // Callers get ElementId(0) whenever placement is refused or fails.
            elementId = new ElementId(0);

            if (!MatchingCategory(data.Symbol))
                return false;

            FamilyInstance instance;
            if (GetFamilyInstance(data, out instance))
            {
                SetParameters(instance, data);
                elementId = instance.Id;
                return true;
            }
            return false;
        }

        protected void ActivateSymbol(FamilySymbol symbol)
        {
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
        }

        protected void SetRenleDorParameters(FamilyInstance instance)
        {
            // Stores the instance's own Revit id, as a double, in MS_Id and marks it New; a family
            // that lacks either parameter is left unchanged for that one.
            SetRenleDorIdParameter(instance, instance.Id.IntegerValue);
            SetRenleDorStatusParameter(instance);
        }

        protected void SetRenleDorStatusParameter(FamilyInstance instance)
        {
            Parameter renleDorStatus = instance.LookupParameter("MS_Status");
            if (renleDorStatus != null)
            {
                renleDorStatus.Set("New");
            }
        }

        protected void SetRenleDorIdParameter(FamilyInstance instance, int id)
        {
            Parameter renleDorId = instance.LookupParameter("MS_Id");
            if (renleDorId != null)
            {
                renleDorId.Set((double)id);
            }
        }

        protected void SetRotationParameter(FamilyInstance instance, double angle)
        {
            // A zero angle leaves the instance untouched; otherwise degrees become radians, e.g.
            // 90 gives about 1.5708.
            if (angle == 0)
                return;

            // convert to radians
            double radians = angle * (System.Math.PI / 180);
            instance.SetParameters(radians, new string[] { "Angle", "Cross-Section Rotation" });
        }

        protected abstract bool MatchingCategory(FamilySymbol symbol);

        protected abstract bool GetFamilyInstance(FrameInstanceData data, out FamilyInstance instance);

        protected abstract void SetParameters(FamilyInstance instance, FrameInstanceData data);
    }
}
