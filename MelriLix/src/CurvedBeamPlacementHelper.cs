/*
 * Places a curved structural beam along an arc through three points and then sets its rotation,
 * material and justification; only structural framing types are accepted.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    class CurvedBeamPlacementHelper : PlacementHelper
    {
        public CurvedBeamPlacementHelper(AnalyticalModelUpdate updater) : base(updater)
        {
        }

        protected override bool GetFamilyInstance(FrameInstanceData data, out FamilyInstance instance)
        {
            ActivateSymbol(data.Symbol);
            // Arc.Create takes the two ends and a point the arc passes through, so MidPoint fixes
            // the curvature.
            var line = Arc.Create(data.StartPoint, data.EndPoint, data.MidPoint);
            instance = _updater.Document.Create.NewFamilyInstance(line, data.Symbol, data.Level.Top, StructuralType.Beam);

            return instance != null;
        }

        protected override bool MatchingCategory(FamilySymbol symbol)
        {
            return (symbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming);
        }

        protected override void SetParameters(FamilyInstance instance, FrameInstanceData data)
        {
            SetRenleDorParameters(instance);
            SetRotationParameter(instance, data.Angle);

            if (data.Material != null)
                instance.SetParameter(data.Material.Id, "Structural Material");
            // The single justification value is written to all three z-justification parameters.
            instance.SetParameters(data.Justification, "z Justification", "Start z Justification", "End z Justification");
        }
    }
}
