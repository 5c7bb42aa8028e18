/*
 * Holds the host levels, offsets and end points found for one element. IsSet requires the start
 * point and both levels, but not the end point.
 */
using Autodesk.Revit.DB;

namespace MelriLix
{
    class LevelData
    {
        public double TopOffset { get; set; }

        public double BtmOffset { get; set; }

        public XYZ StartPoint { get; set; } = null;

        public XYZ EndPoint { get; set; } = null;

        public Level Top { get; set; } = null;

        public Level Btm { get; set; } = null;

        public bool IsSet()
        {
            return StartPoint != null && Top != null && Btm != null;
        }
    }
}
