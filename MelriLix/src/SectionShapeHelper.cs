/*
 * Checks and refines a steel section shape using a map of option keys to string values, where leg
 * keys name parameters to read from a FamilySymbol, sometimes as a comma-separated pair. A caller
 * builds the helper with that map and a shape, then calls CheckSectionShapeVariations. That call
 * may reassign Shape, set HasSwappedLegs and remove resolved option entries from Parameters.
 * Because the dictionary is stored by reference, the caller sees those removals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace MelriLix
{
    class SectionShapeHelper
    {
        public Dictionary<string, string> Parameters { get; set; }
        public SectionShape Shape { get; set; }
        /// <summary>
        /// Only SetUnequalAngleShape sets this, and only for the "Both" option when the leg named
        /// under "A" measures shorter than the one under "B".
        /// </summary>
        public bool HasSwappedLegs { get; set; }

        public SectionShapeHelper(Dictionary<string, string> parameters, SectionShape shape)
        {
            this.Parameters = parameters;
            this.Shape = shape;
        }

        /// <summary>
        /// The checks run in order and each one may reassign Shape, so a later check can run on the
        /// new value. For example, SteelEqAngLL can become SteelEqAng and then go through the SteelEqAng
        /// check too, which finds "Single/Double" already removed. Shapes not listed here return
        /// true.
        /// </summary>
        public bool CheckSectionShapeVariations(FamilySymbol section)
        {
            bool success = true;

            if (Shape == SectionShape.SteelUnEqAng)
            {
                success = IsUnequalAngleSection(section);
            }

            if (Shape == SectionShape.SteelEqAngLL)
            {
                success = IsEqualAngleSection(section);
            }

            if (Shape == SectionShape.SteelEqAng)
            {
                success = IsEqualAngleSection(section);
            }

            if (Shape == SectionShape.SteelSHS)
            {
                success = IsSquareSection(section);
            }

            if (Shape == SectionShape.SteelCellular)
            {
                success = IsSteelCellularSection();
            }

            if (Shape == SectionShape.SteelChnl)
            {
                success = IsChannelSection();
            }

            return success;
        }

        /// <summary>
        /// Fails when there is no "D" entry. A single parameter name with no comma passes without
        /// reading the family, while a comma pair must have matching values.
        /// </summary>
        private bool IsSquareSection(FamilySymbol section)
        {
            const string key = "D";

            if (Parameters.TryGetValue(key, out string values))
            {
                if (!values.Contains(","))
                    return true;

                return LegsSameLength(section.Parameters, values);
            }
            
            return false;
        }

        private bool LegsSameLength(ParameterSet parameters, string values)
        {
            // Only the first two names are compared, with a tolerance of 0.001; for example,
            // values of 0.1 and 0.1005 differ by 0.0005 and count as equal.
            string[] legs = values.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            parameters.TryGetValue(legs[0], out double legA);
            parameters.TryGetValue(legs[1], out double legB);

            return Math.Abs(legA - legB) < 0.001;
        }

        private bool IsEqualAngleSection(FamilySymbol section)
        {
            const string key = "A";

            if (Parameters.TryGetValue(key, out string values))
            {
                if (!values.Contains(","))
                    return MatchFound();

                return LegsSameLength(section.Parameters, values) && MatchFound();
            }

            return false;
        }

        /// <summary>
        /// Always returns true once the shape is normalised, so IsEqualAngleSection's result rests
        /// only on the "A" entry and the leg comparison.
        /// </summary>
        private bool MatchFound()
        {
            SetEqualAngleShape();

            return true;
        }

        private void SetEqualAngleShape()
        {
            const string key = "Single/Double";

            if (!Parameters.TryGetValue(key, out string sec))
                return;

            // "double" in any case keeps "Spacing" for the paired angles; any other value drops
            // it. The key is then removed, so a later check finds it missing and returns early.
            if (sec.EqualsIgnoreCase("double"))
                Shape = SectionShape.SteelEqAngLL;
            else
            {
                Shape = SectionShape.SteelEqAng;
                Parameters.Remove("Spacing");
            }

            Parameters.Remove(key);
        }

        private bool IsUnequalAngleSection(FamilySymbol section)
        {
            const string keySingleDouble = "Single/Double";
            const string keyLongShort = "Long/Short Leg";

            // Without "Single/Double" the section is rejected. A value other than single or double
            // leaves Shape unchanged and still returns true.
            if (!Parameters.TryGetValue(keySingleDouble, out string sec))
                return false;

            bool success = true;
            if (sec.EqualsIgnoreCase("double"))
            {
                success = SetUnequalAngleShape(section.Parameters);
            }

            if (sec.EqualsIgnoreCase("single"))
            {
                Parameters.Remove("Spacing");
            }

            // Both option keys are removed even when SetUnequalAngleShape has failed.
            Parameters.Remove(keyLongShort);
            Parameters.Remove(keySingleDouble);

            return success;
        }

        private bool SetUnequalAngleShape(ParameterSet parameterSet)
        {
            const string tag = "Long/Short Leg";

            if (!Parameters.TryGetValue(tag, out string longShortLegOption))
                return false;

            if (!Parameters.TryGetValue("A", out string longLegField))
                return false;

            if (!Parameters.TryGetValue("B", out string shortLegField))
                return false;

            parameterSet.TryGetValue(longLegField, out double longLeg);
            parameterSet.TryGetValue(shortLegField, out double shortLeg);

            // Legs within 0.001 of each other are rejected, since such a section is not an unequal
            // angle.
            if (Math.Abs(longLeg - shortLeg) < 0.001)
                return false;

            if (longShortLegOption == "Both")
            {
                // Example: with long leg 0.2 and short leg 0.3, the legs are swapped, so the shape
                // becomes SteelUnEqAngSLBB.
                HasSwappedLegs = longLeg < shortLeg;

                Shape = HasSwappedLegs ? SectionShape.SteelUnEqAngSLBB : SectionShape.SteelUnEqAngLLBB;

            }

            if (longShortLegOption == "Long Leg")
                Shape = SectionShape.SteelUnEqAngLLBB;


            if (longShortLegOption == "Short Leg")
                Shape = SectionShape.SteelUnEqAngSLBB;

            return true;
        }

        private bool IsSteelCellularSection()
        {
            const string tag = "End Hole Start";

            // A cellular section without a hole-start option passes unchanged.
            if (!Parameters.TryGetValue(tag, out string holeType))
                return true;

            // Non-equidistant holes keep "S end" for the start distance, while equidistant ones
            // drop it; both remove the option key.
            if (holeType.EqualsIgnoreCase("non-equidistant"))
                Shape = SectionShape.SteelCellularStartDist;

            if (holeType.EqualsIgnoreCase("equidistant"))
                Parameters.Remove("S end");

            Parameters.Remove("End Hole Start");

            return true;
        }

        private bool IsChannelSection()
        {
            const string tag = "Single/Double";

            // A channel without "Single/Double" passes unchanged. "double" switches to the
            // back-to-back shape and keeps "Spacing", and "single" drops it.
            if (!Parameters.TryGetValue(tag, out string channelType))
                return true;

            if (channelType.EqualsIgnoreCase("double"))
                Shape = SectionShape.SteelChanBBDouble;

            if (channelType.EqualsIgnoreCase("single"))
                Parameters.Remove("Spacing");

            Parameters.Remove(tag);

            return true;
        }
    }
}
