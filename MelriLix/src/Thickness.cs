/*
 * Holds one thickness entry and orders entries by value rather than by number. CompareTo checks
 * inner thickness, then outer thickness, then span direction, each with a 0.0001 tolerance, and
 * finally the layer text.
 */
using System;

namespace MelriLix
{
    public struct Thickness:System.IComparable
    {
        private const double PRECISION = 0.0001;

         public Thickness(int iTHK,string sType, bool bSAME, double dTHIK_IN,double dTHIK_OUT,string LayerInfo,double SpanDir)
        {
            this.iTHK = iTHK;
            this.sType = sType;
            this.bSAME = bSAME;
            this.dTHIK_IN = dTHIK_IN;
            this.dTHIK_OUT = dTHIK_OUT;
            this.LayerInfo = LayerInfo;
            this.SpanDir = SpanDir;
        }
        public int iTHK;
        public string sType;
        public double dTHIK_IN;
        public double dTHIK_OUT;
        public bool bSAME;
        public string LayerInfo;
        public double SpanDir;

        public int CompareTo(object obj)
        {
            Thickness temp = (Thickness)obj;

            // Example: inner 0.2 against 0.20005 differs by -0.00005, which is inside the
            // tolerance, so the comparison moves on to the outer thickness.
            if (this.dTHIK_IN - temp.dTHIK_IN > PRECISION)
            {
                return 1;
            }
            if (this.dTHIK_IN - temp.dTHIK_IN < -PRECISION)
            {
                return -1;
            }

            if (this.dTHIK_OUT - temp.dTHIK_OUT > PRECISION)
            {
                return 1;
            }
            if (this.dTHIK_OUT - temp.dTHIK_OUT < -PRECISION)
            {
                return -1;
            }

            if (this.SpanDir - temp.SpanDir > PRECISION)
            {
                return 1;
            }
            if (this.SpanDir - temp.SpanDir < -PRECISION)
            {
                return -1;
            }

            // Layer text is compared ignoring case; any difference returns -1 in both directions,
            // and a null LayerInfo, as in a default Thickness, throws on ToLower.
            if (this.LayerInfo.ToLower() != temp.LayerInfo.ToLower())
                return -1;

            return 0;
        }
    }
}
