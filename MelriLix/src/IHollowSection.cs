using System.Collections.Generic;
using Autodesk.Revit.DB;
using NCalc;

namespace MelriLix
{
    internal class IHollowSection : RenleDorSection
    {
        public IHollowSection() { }
        public IHollowSection(Section newSection) : base(newSection) { }

        public override string FamilyName
        {
            get
            {
                if (_section.D10 > 0.001)
                    return "I section with independent haunch";
                return "I section with haunch";
            }
        }

        public override string Shape
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Each of these fields is also held in _properties. Property is a reference type, so edits
        /// made through that list are what GetNewSection reads.
        /// </summary>
        public Property LeftSide;
        public Property has_Plates;
        public Property k;
        public Property d;
        public Property b;
        public Property t;
        public Property bf;
        public Property tf;
        public Property tw;
        public Property Ht;
        public Property t_Plt;
        public Property b_Plt;

        public override void SetDefaultValues()
        {
            has_Plates = new Property("Top & Bottom Plate", false);
            LeftSide = new Property("Left Side", false);
            t_Plt = new Property("t_Plt", 0);
            b_Plt = new Property("b_Plt", 0);
            bf = new Property("bf", 0);
            tf = new Property("tf", 0);
            tw = new Property("tw", 0);
            Ht = new Property("Ht", 0);
            k = new Property("k", 0);
            b = new Property("b", 0);
            t = new Property("t", 0);
            d = new Property("d", 0);
            _properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                k,
                Ht,
                b,
                t,
                t_Plt,
                b_Plt,
                has_Plates,
                LeftSide
            };
        }

        /// <summary>
        /// D7 and D8 carry hollow width and thickness; D9 and D10 are ignored here, and k = D3 + D5
        /// as for the other shapes.
        /// </summary>
        public override void SetFromSection()
        {
            double iDepth = _section.D1;
            double iTopFlange = _section.D2;
            double iTopFlangeThickness = _section.D3;
            double iWeb = _section.D4;
            // Stored as k. GetNewSection subtracts tf to get D5 back, so D3 = 10 and D5 = 15 give
            // k = 25 and a web height of 15.
            double iTotalFlangeThickness = iTopFlangeThickness + _section.D5;
            double iHollowHeight = _section.D6;
            double iHollowWidth = _section.D7;
            double iHollowThickness = _section.D8;
            double iPlateThickness = _section.D11;
            double iPlateCoverWidth = _section.D12;

            bool hasCoverPlate = false;

            if (iPlateThickness > 0)
            {
                hasCoverPlate = true;
            }
            else
            {
                // Placeholder thickness shown when there is no plate. GetNewSection writes 0
                // instead while the plate flag stays off.
                iPlateThickness = 0.01;
            }

            // D12 is added on each side of bf. For example, D2 = 200 and D12 = 25 give b_Plt =
            // 250.
            double coverPlateWidth = iPlateCoverWidth * 2 + iTopFlange;

            bool leftSide = false;
            if (_section.shape == "I+HSR")
            {
                leftSide = true;
            }

            has_Plates = new Property("Top & Bottom Plate", hasCoverPlate);
            LeftSide = new Property("Left Side", leftSide);
            t_Plt = new Property("t_Plt", iPlateThickness);
            b_Plt = new Property("b_Plt", coverPlateWidth);
            bf = new Property("bf", iTopFlange);
            tf = new Property("tf", iTopFlangeThickness);
            tw = new Property("tw", iWeb);
            Ht = new Property("Ht", iHollowHeight);
            b = new Property("b", iHollowWidth);
            t = new Property("t", iHollowThickness);
            k = new Property("k", iTotalFlangeThickness);
            d = new Property("d", iDepth);

            // Rebuilt so the list points at the new instances created above rather than the
            // previous ones.
            _properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                k,
                Ht,
                b,
                t,
                t_Plt,
                b_Plt,
                has_Plates,
                LeftSide
            };
        }

        /// <summary>
        /// Writes the hollow thickness t into both D8 and D9 and 0 into D10, so a round trip always
        /// gives a D9 equal to D8.
        /// </summary>
        public override Section GetNewSection(FamilySymbol fs, Family fm)
        {
            double platePxl;

            // Reverses the width formula in SetFromSection: b_Plt = 250 and bf = 200 give 25.
            platePxl = (b_Plt.DoubleValue - bf.DoubleValue) / 2;

            // Setting the plate properties to 0 also changes what _properties shows after this
            // call.
            if (!has_Plates.BooleanValue)
            {
                platePxl = 0;
                t_Plt.DoubleValue = 0;
                b_Plt.DoubleValue = 0;
            }

            string typeName = "I+HSL";
            if (LeftSide.BooleanValue)
            {
                typeName = "I+HSR";
            }

            double webHeight = k.DoubleValue - tf.DoubleValue;

            // The plate values fill the D11 and D12 slots that SetFromSection reads back, so a
            // plate with an overhang of 25 on bf = 200 survives a round trip.
            return new Section(
                0, typeName, fs.Name,
                "Steel", fm.Name, "",
                "CC",
                d.DoubleValue,
                bf.DoubleValue,
                tf.DoubleValue,
                tw.DoubleValue,
                webHeight,
                Ht.DoubleValue,
                b.DoubleValue,
                t.DoubleValue,
                t.DoubleValue,
                0, t_Plt.DoubleValue,
                platePxl, 0);
        }

        public static bool IsMatch(Family family, FamilySymbol symbol, Section section)
        {
            Property d = new Property("d", 0);
            Property bf = new Property("bf", 0);
            Property tf = new Property("tf", 0);
            Property tw = new Property("tw", 0);
            Property k = new Property("k", 0);
            Property Ht = new Property("Ht", 0);
            Property b = new Property("b", 0);
            Property t = new Property("t", 0);
            Property t_Plt = new Property("t_Plt", 0);
            Property b_Plt = new Property("b_Plt", 0);
            // Local copies with zero and false defaults. A parameter the symbol lacks is compared
            // at its default.
            Property has_Plates = new Property("Top & Bottom Plate", false);
            Property LeftSide = new Property("Left Side", false);

            List<Property> properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                k,
                Ht,
                b,
                t,
                t_Plt,
                b_Plt,
                has_Plates,
                LeftSide
            };

            foreach (Property prop in properties)
            {
                if (prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out bool flag))
                    prop.BooleanValue = flag;
                else if (!prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out double value))
                    prop.DoubleValue = value * MSDataUnitSystem.Unit.LengthRatio;
            }

            double platePxl;
            // Same overhang formula as GetNewSection, so a symbol it produced compares equal on
            // D12.
            platePxl = (b_Plt.DoubleValue - bf.DoubleValue) / 2;
            if (!has_Plates.BooleanValue)
            {
                t_Plt.DoubleValue = 0;
                b_Plt.DoubleValue = 0;
                platePxl = 0;
            }

            double iDepth = section.D1;
            double iTopFlange = section.D2;
            double iTopFlangeThickness = section.D3;
            double iWeb = section.D4;
            double iTotalFlangeThickness = iTopFlangeThickness + section.D5;
            double iHollowHeight = section.D6;
            double iHollowWidth = section.D7;
            double iHollowThickness = section.D8;
            double iPlateThickness = section.D11;
            double iPlateCoverWidth = section.D12;

            bool leftSide = false;
            // The side flag comes from the shape code, the same way SetFromSection reads it.
            if (section.shape == "I+HSR")
            {
                leftSide = true;
            }

            // D11 is compared with t_Plt after that value has been set to 0, so a section without
            // plates (D11 = 0) matches a symbol whose plate flag is off, whatever t_Plt it stores.
            if (System.Math.Abs(iDepth - d.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTopFlange - bf.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTopFlangeThickness - tf.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iWeb - tw.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iTotalFlangeThickness - k.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iHollowHeight - Ht.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iHollowWidth - b.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iHollowThickness - t.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iPlateThickness - t_Plt.DoubleValue) < 0.0000001 &&
                System.Math.Abs(iPlateCoverWidth - platePxl) < 0.0000001 &&
                leftSide == LeftSide.BooleanValue)
                return true;

            return false;
        }
    }
}
