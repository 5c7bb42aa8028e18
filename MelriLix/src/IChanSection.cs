/*
 * Converts between an analysis Section of shape "I+[" and the parameters of the haunch I-section
 * family. SetDefaultValues or SetFromSection assign the Property fields and rebuild _properties
 * from them. GetNewSection reads those same fields back into a new Section, so it relies on one of
 * the two having run. IsMatch is static and works only on its own local properties, filled from a
 * family symbol and compared with a given section.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NCalc;

namespace MelriLix
{
    /// <summary>
    /// Maps the I-with-channel analysis shape "I+[" to and from the haunch I-section family types;
    /// it has no left or right variant.
    /// </summary>
    internal class IChanSection : RenleDorSection
    {
        public IChanSection() { }
        public IChanSection(Section newSection) : base(newSection) { }

        public override string FamilyName
        {
            get
            {
                // For this shape SetFromSection reads D10 as the channel root radius r1, so a
                // radius above 0.001 is what selects the independent-haunch family.
                if (_section.D10 > 0.001)
                    return "I section with independent haunch";
                return "I section with haunch";
            }
        }

        public override string Shape
        {
            get
            {
                // GetNewSection writes this same string as the type of the section it builds.
                return "I+[";
            }
        }

        /// <summary>
        /// These are assigned by SetDefaultValues or SetFromSection. GetNewSection reads them and
        /// may zero t_plate and b_plate.
        /// </summary>
        public Property bottom_plate;
        public Property k;
        public Property d;
        public Property bf;
        public Property tf;
        public Property tw;
        public Property d1;
        public Property r1;
        public Property bf1;
        public Property tf1;
        public Property tw1;
        public Property t_plate;
        public Property b_plate;

        /// <summary>
        /// Uses the "t_plate" and "b_plate" parameter names, unlike the "t_plt" and "b_plt" names
        /// in DoubleISection, and a "Bottom Plate" flag instead of "Top &amp; Bottom Plate".
        /// </summary>
        public override void SetDefaultValues()
        {
            bottom_plate = new Property("Bottom Plate", false);
            t_plate = new Property("t_plate", 0);
            b_plate = new Property("b_plate", 0);
            bf1 = new Property("bf1", 0);
            tf1 = new Property("tf1", 0);
            tw1 = new Property("tw1", 0);
            bf = new Property("bf", 0);
            tf = new Property("tf", 0);
            tw = new Property("tw", 0);
            d1 = new Property("d1", 0);
            r1 = new Property("r1", 0);
            k = new Property("k", 0);
            d = new Property("d", 0);
            // The list order here is the same as in SetFromSection and IsMatch.
            _properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                k,
                d1,
                bf1,
                tf1,
                tw1,
                r1,
                t_plate,
                b_plate,
                bottom_plate
            };
        }

        public override void SetFromSection()
        {
            double iDepth = _section.D1;
            double iTopFlange = _section.D2;
            double iTopFlangeThickness = _section.D3;
            double iWeb = _section.D4;
            // k holds the total of flange thickness and D5, e.g. D3 12 and D5 18 give k 30.
            // GetNewSection subtracts tf to get D5 back.
            double iTotalFlangeThickness = iTopFlangeThickness + _section.D5;
            double iChannelDepth = _section.D6;
            double iChannelFlangeWidth = _section.D7;
            double iChannelFlangeThickness = _section.D8;
            double iChannelWebThickness = _section.D9;
            // Read as r1 here; this D10 also drives FamilyName.
            double iChannelRootRadius = _section.D10;
            double iPlateThickness = _section.D11;
            double iPlateCoverWidth = _section.D12;

            bool hasCoverPlate = false;

            // Only a strictly positive D11 counts as a plate, so zero or negative thickness both
            // mark it as absent.
            if (iPlateThickness > 0)
            {
                hasCoverPlate = true;
            }
            else
            {
                // A missing plate becomes 0.01 thick so the family keeps a valid plate size; the
                // Bottom Plate flag records that it is absent.
                iPlateThickness = 0.01;
            }

            // The family wants full plate width: twice the per-side overhang plus the top flange,
            // e.g. 2 * 10 + 180 = 200.
            double coverPlateWidth = iPlateCoverWidth * 2 + iTopFlange;
            bottom_plate = new Property("Bottom Plate", hasCoverPlate);
            b_plate = new Property("b_plate", coverPlateWidth);
            t_plate = new Property("t_plate", iPlateThickness);
            bf1 = new Property("bf1", iChannelFlangeWidth);
            tf1 = new Property("tf1", iChannelFlangeThickness);
            tw1 = new Property("tw1", iChannelWebThickness);
            r1 = new Property("r1", iChannelRootRadius);
            bf = new Property("bf", iTopFlange);
            tf = new Property("tf", iTopFlangeThickness);
            tw = new Property("tw", iWeb);
            d1 = new Property("d1", iChannelDepth);
            k = new Property("k", iTotalFlangeThickness);
            d = new Property("d", iDepth);

            _properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                k,
                d1,
                bf1,
                tf1,
                tw1,
                r1,
                t_plate,
                b_plate,
                bottom_plate
            };

        }

        /// <summary>
        /// Rebuilds an "I+[" section; overhang = (b_plate - bf) / 2 and D5 = k - tf reverse the
        /// conversions in SetFromSection.
        /// </summary>
        public override Section GetNewSection(FamilySymbol fs, Family fm)
        {
            double platePxl;

            // The overhang is taken before the flag is checked, e.g. b_plate 200 and bf 180 give
            // 10 per side.
            platePxl = (b_plate.DoubleValue - bf.DoubleValue) / 2;

            // With no bottom plate, overhang and plate sizes become 0 on the stored properties
            // too, not only in the result.
            if (!bottom_plate.BooleanValue)
            {
                platePxl = 0;
                t_plate.DoubleValue = 0;
                b_plate.DoubleValue = 0;
            }

            string typeName = "I+[";

            // Reverses the k sum, e.g. k 30 and tf 12 give 18 for D5.
            double webHeight = k.DoubleValue - tf.DoubleValue;

            // The dimensions are passed in D1..D12 order: d, bf, tf, tw, D5, d1, bf1, tf1, tw1,
            // r1, plate thickness, then per-side overhang.
            return new Section(
                0, typeName, fs.Name,
                "Steel", fm.Name, "",
                "CC",
                d.DoubleValue,
                bf.DoubleValue,
                tf.DoubleValue,
                tw.DoubleValue,
                webHeight,
                d1.DoubleValue,
                bf1.DoubleValue,
                tf1.DoubleValue,
                tw1.DoubleValue,
                r1.DoubleValue,
                t_plate.DoubleValue,
                platePxl, 0);
        }

        /// <summary>
        /// Reads the symbol's values into fresh properties and compares them in analysis units
        /// within 1e-7; there is no side flag to check.
        /// </summary>
        public static bool IsMatch(Family family, FamilySymbol symbol, Section section)
        {
            Property k = new Property("k", 0);
            Property d = new Property("d", 0);
            Property bf = new Property("bf", 0);
            Property tf = new Property("tf", 0);
            Property tw = new Property("tw", 0);
            Property r1 = new Property("r1", 0);
            Property d1 = new Property("d1", 0);
            Property bf1 = new Property("bf1", 0);
            Property tf1 = new Property("tf1", 0);
            Property tw1 = new Property("tw1", 0);
            Property t_plate = new Property("t_plate", 0);
            Property b_plate = new Property("b_plate", 0);
            // This looks up the symbol's "Bottom Plate" flag, the same name SetDefaultValues uses.
            Property has_plates = new Property("Bottom Plate", false);

            List<Property> properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                k,
                d1,
                bf1,
                tf1,
                tw1,
                r1,
                t_plate,
                b_plate,
                has_plates
            };

            // A parameter the symbol lacks leaves its property at 0 or false. Only lengths are
            // scaled by LengthRatio; flags are copied as they are.
            foreach (Property prop in properties)
            {
                if (prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out bool flag))
                    prop.BooleanValue = flag;
                else if (!prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out double value))
                    prop.DoubleValue = value * MSDataUnitSystem.Unit.LengthRatio;
            }

            // The overhang is derived from full plate width so it can be compared with D12, which
            // holds the per-side value.
            double platePxl;
            platePxl = (b_plate.DoubleValue - bf.DoubleValue) / 2;
            // Zeroing here lets a symbol without a plate match a section whose D11 and D12 are 0.
            // The 0.01 thickness that SetFromSection writes for a missing plate therefore never
            // takes part in the comparison.
            if (!has_plates.BooleanValue)
            {
                t_plate.DoubleValue = 0;
                b_plate.DoubleValue = 0;
                platePxl = 0;
            }

            double iDepth = section.D1;
            double iTopFlange = section.D2;
            double iTopFlangeThickness = section.D3;
            double iWeb = section.D4;
            double iTotalFlangeThickness = iTopFlangeThickness + section.D5;
            double iChannelDepth = section.D6;
            double iChannelFlangeWidth = section.D7;
            double iChannelFlangeThickness = section.D8;
            double iChannelWebThickness = section.D9;
            double iChannelRootRadius = section.D10;
            double iPlateThickness = section.D11;
            double iPlateCoverWidth = section.D12;

            // section.shape is not read and no flag is compared, so the match rests only on the
            // twelve dimensions, each within 1e-7.
            if (System.Math.Abs(iDepth - d.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTopFlange - bf.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTopFlangeThickness - tf.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iWeb - tw.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTotalFlangeThickness - k.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iChannelDepth - d1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iChannelFlangeWidth - bf1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iChannelFlangeThickness - tf1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iChannelWebThickness - tw1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iChannelRootRadius - r1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iPlateThickness - t_plate.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iPlateCoverWidth - platePxl) < 0.0000001)
                return true;

            return false;
        }
    }
}
