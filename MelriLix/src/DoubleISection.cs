/*
 * Maps a double-I steel section in both directions between the Section record's D1 to D12 values
 * and named Property objects. SetDefaultValues or SetFromSection fills the Property fields and the
 * _properties list. GetNewSection then reads those fields to build a new Section, so one of the
 * two setters must have run before it. IsMatch is static and works on its own copies: it reads a
 * family symbol's parameters, scales lengths, and compares them with an existing Section within
 * 1e-7. The shape code "I+IR" versus "I+IL" carries the Left Side flag both ways.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NCalc;

namespace MelriLix
{
    internal class DoubleISection : RenleDorSection
    {
        public override string Shape
        {
            get
            {
                return "";
            }
        }

        public DoubleISection() { }
        public DoubleISection(Section newSection) : base(newSection) { }

        public override string FamilyName
        {
            get
            {
                // D10, which SetFromSection reads as the minor root radius, picks the family: any
                // value above 0.001 selects the independent-haunch family name.
                if (_section.D10 > 0.001)
                    return "I section with independent haunch";
                return "I section with haunch";
            }
        }

        /// <summary>
        /// Each of these fields is also held in _properties. Property is a reference type, so a
        /// value changed through that list is the value GetNewSection later reads.
        /// </summary>
        public Property LeftSide;
        public Property has_plates;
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

        public override void SetDefaultValues()
        {
            has_plates = new Property("Top & Bottom Plate", false);
            LeftSide = new Property("Left Side", false);
            t_plate = new Property("t_plt", 0);
            b_plate = new Property("b_plt", 0);
            tf1 = new Property("tf1", 0);
            tw1 = new Property("tw1", 0);
            bf1 = new Property("bf1", 0);
            r1 = new Property("r1", 0);
            bf = new Property("bf", 0);
            tf = new Property("tf", 0);
            tw = new Property("tw", 0);
            d1 = new Property("d1", 0);
            k = new Property("k", 0);
            d = new Property("d", 0);
            // Holds the same instances as the fields. The list must be rebuilt whenever the fields
            // are replaced.
            _properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                d1,
                bf1,
                tf1,
                tw1,
                k,
                r1,
                t_plate,
                b_plate,
                has_plates,
                LeftSide
            };
        }

        public override void SetFromSection()
        {
            double iDepth = _section.D1;
            double iTopFlange = _section.D2;
            double iTopFlangeThickness = _section.D3;
            double iWeb = _section.D4;
            // k is D3 plus D5, and GetNewSection gets D5 back as k minus tf. For example, D3 = 10
            // and D5 = 15 give k = 25 and a web height of 15.
            double iTotalFlangeThickness = iTopFlangeThickness + _section.D5;
            double iMinorDepth = _section.D6;
            double iMinorFlangeWidth = _section.D7;
            double iMinorFlangeThickness = _section.D8;
            double iMinorWebThickness = _section.D9;
            double iMinorRootRadius = _section.D10;
            double iPlateThickness = _section.D11;
            double iPlateCoverWidth = _section.D12;

            bool hasCoverPlate = false;

            if (iPlateThickness > 0)
            {
                hasCoverPlate = true;
            }
            else
            {
                // With no plate, a placeholder thickness of 0.01 is shown. GetNewSection writes 0
                // for the plate while the flag stays off, so the placeholder never reaches the new
                // Section.
                iPlateThickness = 0.01;
            }

            // D12 is added on each side of the top flange width. For example, D2 = 200 and D12 =
            // 25 give b_plt = 250.
            double coverPlateWidth = iPlateCoverWidth * 2 + iTopFlange;

            bool leftSide = false;
            if (_section.shape == "I+IR")
            {
                leftSide = true;
            }

            has_plates = new Property("Top & Bottom Plate", hasCoverPlate);
            LeftSide = new Property("Left Side", leftSide);
            t_plate = new Property("t_plt", iPlateThickness);
            b_plate = new Property("b_plt", coverPlateWidth);
            bf1 = new Property("bf1", iMinorFlangeWidth);
            tf1 = new Property("tf1", iMinorFlangeThickness);
            tw1 = new Property("tw1", iMinorWebThickness);
            r1 = new Property("r1", iMinorRootRadius);
            bf = new Property("bf", iTopFlange);
            tf = new Property("tf", iTopFlangeThickness);
            tw = new Property("tw", iWeb);
            d1 = new Property("d1", iMinorDepth);
            k = new Property("k", iTotalFlangeThickness);
            d = new Property("d", iDepth);

            // New Property instances were created above, so the list is rebuilt to point at them.
            // Without this it would still hold the previous objects and edits through it would be
            // lost.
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
                has_plates,
                LeftSide
            };
        }

        public override Section GetNewSection(FamilySymbol fs, Family fm)
        {
            double platePxl;

            // Reverses the width formula in SetFromSection: b_plt = 250 and bf = 200 give platePxl
            // = 25, the D12 value read earlier.
            platePxl = (b_plate.DoubleValue - bf.DoubleValue) / 2;

            // With plates off, the plate properties themselves are set to 0, so the change is also
            // visible through _properties after this call.
            if (!has_plates.BooleanValue)
            {
                platePxl = 0;
                t_plate.DoubleValue = 0;
                b_plate.DoubleValue = 0;
            }

            string typeName = "I+IL";
            if (LeftSide.BooleanValue)
            {
                typeName = "I+IR";
            }

            // k holds D3 plus D5, so subtracting tf puts the plain D5 value back into its slot.
            double webHeight = k.DoubleValue - tf.DoubleValue;

            // The dimension arguments follow the order in which SetFromSection reads D1 to D12,
            // with webHeight in the D5 slot and platePxl in the D12 slot. A section read and
            // written back therefore keeps its values.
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

        public static bool IsMatch(Family family, FamilySymbol symbol, Section section)
        {
            // These are local copies with zero and false defaults. A parameter the symbol lacks
            // keeps its default and is compared as that default.
            Property d = new Property("d", 0);
            Property bf = new Property("bf", 0);
            Property tf = new Property("tf", 0);
            Property tw = new Property("tw", 0);
            Property k = new Property("k", 0);
            Property d1 = new Property("d1", 0);
            Property bf1 = new Property("bf1", 0);
            Property tf1 = new Property("tf1", 0);
            Property tw1 = new Property("tw1", 0);
            Property r1 = new Property("r1", 0);
            Property t_plate = new Property("t_plt", 0);
            Property b_plate = new Property("b_plt", 0);
            Property has_plates = new Property("Top & Bottom Plate", false);
            Property LeftSide = new Property("Left Side", false);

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
                has_plates,
                LeftSide
            };

            // TryGetValue copies the symbol's value into the property; lengths are multiplied by
            // LengthRatio to get analysis units.
            foreach (Property prop in properties)
            {
                if (prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out bool flag))
                    prop.BooleanValue = flag;
                else if (!prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out double value))
                    prop.DoubleValue = value * MSDataUnitSystem.Unit.LengthRatio;
            }

            double platePxl;
            // Same plate overhang formula as GetNewSection, so a symbol built from it compares
            // equal on D12.
            platePxl = (b_plate.DoubleValue - bf.DoubleValue) / 2;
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
            // Built the same way as k in SetFromSection, so it pairs with the symbol's k.
            double iTotalFlangeThickness = iTopFlangeThickness + section.D5;
            double iMinorDepth = section.D6;
            double iMinorFlangeWidth = section.D7;
            double iMinorFlangeThickness = section.D8;
            double iMinorWebThickness = section.D9;
            double iMinorRootRadius = section.D10;
            double iPlateThickness = section.D11;
            double iPlateCoverWidth = section.D12;

            bool leftSide = false;
            if (section.shape == "I+IR")
            {
                leftSide = true;
            }

            // All twelve dimensions must agree within an absolute 1e-7 and the side flag must
            // match, or the result is false. A section without plates has D11 = 0, which matches
            // because t_plt is set to 0 when the symbol's plate flag is off.
            if (System.Math.Abs(iDepth - d.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTopFlange - bf.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTopFlangeThickness - tf.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iWeb - tw.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTotalFlangeThickness - k.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iMinorDepth - d1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iMinorFlangeWidth - bf1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iMinorFlangeThickness - tf1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iMinorWebThickness - tw1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iMinorRootRadius - r1.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iPlateThickness - t_plate.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iPlateCoverWidth - platePxl) < 0.0000001 &&
                leftSide == LeftSide.BooleanValue)
                return true;

            return false;
        }
    }
}
