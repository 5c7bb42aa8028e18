/*
 * Turns an MsElement's stored coordinates into Revit points by dividing them by the unit length
 * ratio. Indices 0 to 2 give the bottom and 3 to 5 give the top, and curved beams also get a
 * midpoint. The constructor also classifies the element as a vertical or slanted column and, for
 * either, swaps the ends so that BtmPoint is the lower one.
 */
using Autodesk.Revit.DB;

namespace MelriLix
{
    internal class PointHelper
    {
        public bool IsVerticalColumn { get; set; }

        public bool IsSlantedColumn { get; set; }

        public XYZ TopPoint { get; set; }

        public XYZ BtmPoint { get; set; }

        public XYZ MidPoint { get; set; }

        public PointHelper(MsElement element)
        {
            SetPoints(element);
        }

        private void SetPoints(MsElement element)
        {
            TopPoint = GetTopPoint(element);
            BtmPoint = GetBtmPoint(element);

            if (element.Type == ElementType.CURVEDBEAM)
            {
                MidPoint = GetCurveMidpoint(element);
            }

            IsVerticalColumn = CheckIfVerticalColumn();
            // Braces are never tested for slant, so IsSlantedColumn stays false for them, though a
            // brace with matching X and Y still counts as vertical.
            if (!IsVerticalColumn && element.Type != ElementType.BRACE)
            {
                IsSlantedColumn = CheckIfSlantedColumn();
            }
            // Only columns are reordered; other elements keep the end order from the file.
            if (IsVerticalColumn || IsSlantedColumn)
            {
                CheckPointsAreOrdered();
            }
        }

        private XYZ GetBtmPoint(MsElement element)
        {
            double ratio = MSDataUnitSystem.Unit.LengthRatio;

            double xbtm = element.Coordinates[0] / ratio;
            double ybtm = element.Coordinates[1] / ratio;
            double zbtm = element.Coordinates[2] / ratio;

            return new XYZ(xbtm, ybtm, zbtm);
        }

        private XYZ GetTopPoint(MsElement element)
        {
            double ratio = MSDataUnitSystem.Unit.LengthRatio;

            double xtop = element.Coordinates[3] / ratio;
            double ytop = element.Coordinates[4] / ratio;
            double ztop = element.Coordinates[5] / ratio;

            return new XYZ(xtop, ytop, ztop);
        }

        private XYZ GetCurveMidpoint(MsElement element)
        {
            double ratio = MSDataUnitSystem.Unit.LengthRatio;

            double xMid = element.MidPoint[0] / ratio;
            double yMid = element.MidPoint[1] / ratio;
            double zMid = element.MidPoint[2] / ratio;

            return new XYZ(xMid, yMid, zMid);
        }

        private void CheckPointsAreOrdered()
        {
            if (BtmPoint.Z > TopPoint.Z)
            {
                XYZ temp = new XYZ(TopPoint.X, TopPoint.Y, TopPoint.Z);
                TopPoint = BtmPoint;
                BtmPoint = temp;
            }
        }

        private bool CheckIfVerticalColumn()
        {
            // X and Y must each differ by less than 0.001 in the converted units, and Z is not
            // checked.
            double tolerance = 0.001;
            bool sameX = (System.Math.Abs(TopPoint.X - BtmPoint.X) < tolerance);
            bool sameY = (System.Math.Abs(TopPoint.Y - BtmPoint.Y) < tolerance);

            return sameX && sameY;
        }

        private bool CheckIfSlantedColumn()
        {
            double angleDegrees = 0;
            double tolerance = 0.001;

            double vertLength = System.Math.Abs(BtmPoint.Z - TopPoint.Z);
            double horzLength = GetHorizontalDeviation(BtmPoint, TopPoint);

            // The angle is measured up from the horizontal and stays zero when the ends barely
            // differ in plan. More than 60 degrees counts as slanted: horizontal 1 and vertical 2
            // give about 63.4 degrees, while 1 and 1 give 45.
            if (horzLength > tolerance)
            {
                angleDegrees = GetAngleDegrees(horzLength, vertLength);
            }

            return angleDegrees > 60;
        }

        private double GetHorizontalDeviation(XYZ p1, XYZ p2)
        {
            double deltaX = p2.X - p1.X;
            double deltaY = p2.Y - p1.Y;
            double deltaXSquared = deltaX * deltaX;
            double deltaYSquared = deltaY * deltaY;
            // This is the plan distance only, e.g. offsets of 3 and 4 give 5.
            return System.Math.Abs(System.Math.Sqrt(deltaXSquared + deltaYSquared));
        }

        private double GetAngleDegrees(double horzLength, double vertLength)
        {
            double angle = System.Math.Atan(vertLength / horzLength);
            return angle * (180 / System.Math.PI);
        }



    }
}
