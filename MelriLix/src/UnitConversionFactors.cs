using System;

namespace MelriLix
{
    /// <summary>
    /// Factors from Revit's internal units (feet; force in kg*ft/s^2, i.e. 0.3048 N) to the
    /// analysis units named by LengthUnitItems and ForceUnitItems: multiply an internal value by
    /// a ratio to get the analysis value, divide an analysis value to get the internal one.
    /// </summary>
    public class UnitConversionFactors
    {
        public double LengthRatio { get; private set; }
        public double PointLoadRatio { get; private set; }
        public double PointLoadMomentRatio { get; private set; }
        public double LineLoadForceRatio { get; private set; }
        public double AreaLoadRatio { get; private set; }
        public double PointSpringRatio { get; private set; }
        public double RotationalPointSpringRatio { get; private set; }

        /// <summary>
        /// Unit names are matched without case, e.g. "m", "MM", "kN"; an unknown name throws
        /// ArgumentException.
        /// </summary>
        public UnitConversionFactors(string length, string force)
        {
            double l, f;
            switch ((LengthUnitItems)Enum.Parse(typeof(LengthUnitItems), length.Trim(), true))
            {
                case LengthUnitItems.ft: l = 1; break;
                case LengthUnitItems.IN: l = 12; break;
                case LengthUnitItems.m: l = 0.3048; break;
                case LengthUnitItems.cm: l = 30.48; break;
                default: l = 304.8; break;
            }
            // newtons of one internal force unit, then per analysis force unit
            const double internalN = 0.3048;
            switch ((ForceUnitItems)Enum.Parse(typeof(ForceUnitItems), force.Trim(), true))
            {
                case ForceUnitItems.kips: f = internalN / 4448.2216152605; break;
                case ForceUnitItems.lbf: f = internalN / 4.4482216152605; break;
                case ForceUnitItems.tonf: f = internalN / 9806.65; break;
                case ForceUnitItems.kN: f = internalN / 1000; break;
                case ForceUnitItems.N: f = internalN; break;
                default: f = internalN / 9.80665; break;
            }
            LengthRatio = l;
            PointLoadRatio = f;
            PointLoadMomentRatio = f * l;
            LineLoadForceRatio = f / l;
            AreaLoadRatio = f / (l * l);
            PointSpringRatio = f / l;
            RotationalPointSpringRatio = f * l;
        }
    }
}
