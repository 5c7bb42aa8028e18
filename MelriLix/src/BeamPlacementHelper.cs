/*
 * Places a beam as a structural framing instance along the line between the level data's start and
 * end points, hosted on the top level. It then writes the rotation, the material when one was
 * found, and the same justification value to each z-justification parameter.
 */
using Autodesk.Revit.DB;

namespace MelriLix
{
    /// <summary>
    /// Class to place beam.
    /// </summary>
    internal class BeamPlacementHelper : PlacementHelper
    {
        public BeamPlacementHelper(AnalyticalModelUpdate updater) : base(updater)
        {
        }

        protected override bool GetFamilyInstance(FrameInstanceData data, out FamilyInstance instance)
        {
            // Activation comes first, since Revit will not place an instance of an inactive
            // symbol.
            ActivateSymbol(data.Symbol);
            // CreateBound throws when the two points coincide or are closer than Revit's
            // short-curve tolerance.
            Line line = Line.CreateBound(data.Level.StartPoint, data.Level.EndPoint);
            instance = _updater.Document.Create.NewFamilyInstance(line, data.Symbol, data.Level.Top, Autodesk.Revit.DB.Structure.StructuralType.Beam);
            return (instance != null);
        }

        protected override bool MatchingCategory(FamilySymbol symbol)
        {
            return symbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming;
        }

        protected override void SetParameters(FamilyInstance instance, FrameInstanceData data)
        {
            SetRenleDorParameters(instance);
            SetRotationParameter(instance, data.Angle);
            // When no material was resolved, the family's own structural material is left as it
            // is.
            if (data.Material != null) instance.SetParameter(data.Material.Id, "Structural Material");
            // The single justification integer goes to all three names; any name that is missing,
            // read-only or not integer-stored is skipped silently.
            instance.SetParameters(data.Justification, "z Justification", "Start z Justification", "End z Justification");
        }
    }
}
