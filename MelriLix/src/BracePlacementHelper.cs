/*
 * Places a brace along the resolved level axis and then sets its parameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    internal class BracePlacementHelper : PlacementHelper
    {
        public BracePlacementHelper(AnalyticalModelUpdate updater) :
            base(updater)
        {
        }

        /// <summary>
        /// The symbol is activated before NewFamilyInstance uses it. The axis runs from the level
        /// data's start point to its end point, and the bottom level hosts the brace.
        /// </summary>
        protected override bool GetFamilyInstance(FrameInstanceData data, out FamilyInstance instance)
        {
            ActivateSymbol(data.Symbol);
            Line axis = Line.CreateBound(data.Level.StartPoint, data.Level.EndPoint);
            instance = _updater.Document.Create.NewFamilyInstance(axis, data.Symbol, data.Level.Btm, StructuralType.Brace);
            return instance != null;
        }

        /// <summary>
        /// Accepts only symbols whose category is Structural Framing.
        /// </summary>
        protected override bool MatchingCategory(FamilySymbol symbol)
        {
            return symbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming;
        }

        /// <summary>
        /// Material is written only when one was given; otherwise the family's own material stays.
        /// </summary>
        protected override void SetParameters(FamilyInstance instance, FrameInstanceData data)
        {
            SetRenleDorParameters(instance);
            SetRotationParameter(instance, data.Angle);
            if(data.Material != null)
            {
                instance.SetParameter(data.Material.Id, "Structural Material");
            }
        }
    }
}
