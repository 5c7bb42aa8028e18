/*
 * Carries the symbol, material, level data, justification and rotation angle gathered for one
 * element to the placement helper.
 */
using Autodesk.Revit.DB;

namespace MelriLix
{
    internal class FrameInstanceData
    {
        public FamilySymbol Symbol { get; set; }

        public Material Material { get; set; }

        public LevelData Level { get; set; }

        public int Justification { get; set; }

        public double Angle { get; set; }

        public XYZ StartPoint { get; set; }

        public XYZ MidPoint { get; set; }

        public XYZ EndPoint { get; set; }
    }
}
