using System.Collections.Generic;
using System;
using Autodesk.Revit.DB;
using NCalc;

namespace MelriLix
{
    internal class HaunchSection : RenleDorSection
    {
        public HaunchSection() { }
        public HaunchSection(Section newSection) : base(newSection) { }

        public override string FamilyName
        {
            get
            {
                // SetFromSection reads D10 as the haunch flange width, and any value above 0.001
                // selects the independent-haunch family name.
                if (_section.D10 > 0.001)
                    return "I section with independent haunch";
                return "I section with haunch";
            }
        }

        public override string Shape
        {
            get
            {
                return "HCH";
            }
        }

        /// <summary>
        /// Set only by the two setters, which put the same instances into _properties.
        /// GetNewSection reads them back after any edits made through that list.
        /// </summary>
        Property hnch_L1, hnch_L2, hnch_d1, hnch_d2, hnch_bf, hnch_tf, hnch_tw,
            leftHnch, rightHnch, k, d, bf, tf, tw;

        public override void SetDefaultValues()
        {
            // Both haunch flags start on, while the lengths and depths start at 0.
            rightHnch = new Property("Right Haunch", true);
            leftHnch = new Property("Left Haunch", true);
            hnch_L1 = new Property("hnch_L1", 0);
            hnch_L2 = new Property("hnch_L2", 0);
            hnch_d1 = new Property("hnch_d1", 0);
            hnch_d2 = new Property("hnch_d2", 0);
            hnch_bf = new Property("hnch_bf", 0);
            hnch_tf = new Property("hnch_tf", 0);
            hnch_tw = new Property("hnch_tw", 0);
            bf = new Property("bf", 0);
            tf = new Property("tf", 0);
            tw = new Property("tw", 0);
            k = new Property("k", 0);
            d = new Property("d", 0);

            _properties = new List<Property>
            {
                k,
                d,
                bf,
                tf,
                tw,
                hnch_L1,
                hnch_L2,
                hnch_d1,
                hnch_d2,
                hnch_bf,
                hnch_tf,
                hnch_tw,
                leftHnch,
                rightHnch
            };
        }

        public override void SetFromSection()
        {
            double sD1 = _section.D1;
            double sD2 = _section.D2;
            double sD3 = _section.D3;
            double sD4 = _section.D4;
            // sD5 holds D3 plus D5 and becomes k. GetNewSection subtracts tf again, so D3 = 12 and
            // D5 = 20 give k = 32 and a web height of 20.
            double sD5 = sD3 + _section.D5;
            double sD6 = _section.D6;
            double sD7 = _section.D7;
            double sD8 = _section.D8;
            double sD9 = _section.D9;
            double sD10 = _section.D10;
            double sD11 = _section.D11;
            double sD12 = _section.D12;

            // A side counts as haunched only when both its length and its depth are positive.
            bool sectionHasLeftHaunch = sD6 > 0 && sD8 > 0;
            bool sectionHasRightHaunch = sD7 > 0 && sD9 > 0;

            double leftHnchLength = sD6;
            double rightHnchLength = sD7;
            double hnchd_1 = sD8;
            double hnchd_2 = sD9;
            // Absent haunches get placeholder values. A length under 0.001 becomes 1, and a depth
            // smaller than the flange thickness D3 becomes the full depth D1; for example, D1 =
            // 400, D3 = 12 and D8 = 0 give hnch_d1 = 400. The flags above were taken from the raw
            // values, so the placeholders do not change them.
            if (leftHnchLength < 0.001)
                leftHnchLength = 1;
            if (rightHnchLength < 0.001)
                rightHnchLength = 1;
            if (hnchd_1 < sD3)
                hnchd_1 = sD1;
            if (hnchd_2 < sD3)
                hnchd_2 = sD1;

            this.rightHnch = new Property("Right Haunch", sectionHasRightHaunch);
            this.leftHnch = new Property("Left Haunch", sectionHasLeftHaunch);
            hnch_L1 = new Property("hnch_L1", leftHnchLength);
            hnch_L2 = new Property("hnch_L2", rightHnchLength);
            hnch_d1 = new Property("hnch_d1", hnchd_1);
            hnch_d2 = new Property("hnch_d2", hnchd_2);
            hnch_bf = new Property("hnch_bf", sD10);
            hnch_tf = new Property("hnch_tf", sD11);
            hnch_tw = new Property("hnch_tw", sD12);
            bf = new Property("bf", sD2);
            tf = new Property("tf", sD3);
            tw = new Property("tw", sD4);
            k = new Property("k", sD5);
            d = new Property("d", sD1);

            // Rebuilt because every field now refers to a new instance.
            _properties = new List<Property>
            {
                k,
                d,
                bf,
                tf,
                tw,
                hnch_L1,
                hnch_L2,
                hnch_d1,
                hnch_d2,
                hnch_bf,
                hnch_tf,
                hnch_tw,
                leftHnch,
                this.rightHnch
            };
        }

        public override Section GetNewSection(FamilySymbol fs, Family fm)
        {
            // A side that is switched off gets length 0, so the placeholder length of 1 from
            // SetFromSection does not reach the new Section. The depths are written as they stand.
            if (!leftHnch.BooleanValue)
            {
                hnch_L1.DoubleValue = 0;
            }

            if (!rightHnch.BooleanValue)
            {
                hnch_L2.DoubleValue = 0;
            }

            // Undoes the D3 plus D5 sum from SetFromSection, putting D5 back in its slot.
            double webHeight = k.DoubleValue - tf.DoubleValue;

            // The dimension arguments follow SetFromSection's reads: L1 and L2 go to D6 and D7,
            // the depths to D8 and D9, and the haunch flange and web to D10 to D12.
            return new Section(
                0, "HCH", fs.Name,
                "Steel", fm.Name, "",
                "CC",
                d.DoubleValue,
                bf.DoubleValue,
                tf.DoubleValue,
                tw.DoubleValue,
                webHeight,
                hnch_L1.DoubleValue,
                hnch_L2.DoubleValue,
                hnch_d1.DoubleValue,
                hnch_d2.DoubleValue,
                hnch_bf.DoubleValue,
                hnch_tf.DoubleValue,
                hnch_tw.DoubleValue,
                0);
        }

        public static bool IsMatch(Family family, FamilySymbol symbol, Section section)
        {
            Property k = new Property("k", 0);
            Property d = new Property("d", 0);
            Property bf = new Property("bf", 0);
            Property tf = new Property("tf", 0);
            Property tw = new Property("tw", 0);
            Property hnch_L1 = new Property("hnch_L1", 0);
            Property hnch_L2 = new Property("hnch_L2", 0);
            Property hnch_d1 = new Property("hnch_d1", 0);
            Property hnch_d2 = new Property("hnch_d2", 0);
            Property hnch_bf = new Property("hnch_bf", 0);
            Property hnch_tf = new Property("hnch_tf", 0);
            Property hnch_tw = new Property("hnch_tw", 0);
            // A flag parameter the symbol lacks counts as on, while a missing dimension counts as
            // 0.
            Property leftHnch = new Property("Left Haunch", true);
            Property rightHnch = new Property("Right Haunch", true);
            bool symbolHasIndependentHaunch = false;

            List<Property> properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                k,
                hnch_L1,
                hnch_L2,
                hnch_d1,
                hnch_d2,
                hnch_bf,
                hnch_tf,
                hnch_tw,
                leftHnch,
                rightHnch
            };

            foreach (Property prop in properties)
            {
                if (prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out bool flag))
                    prop.BooleanValue = flag;
                else if (!prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out double value))
                    prop.DoubleValue = value * MSDataUnitSystem.Unit.LengthRatio;
            }

            double iDepth = section.D1;
            double iTopFlange = section.D2;
            double iTopFlangeThickness = section.D3;
            double iWeb = section.D4;
            // Pairs with the symbol's k, which SetFromSection builds as D3 plus D5.
            double iTotalFlangeThickness = iTopFlangeThickness + section.D5;
            double iLeftHaunchLength = section.D6;
            double iRightHaunchLength = section.D7;
            double iLeftHaunchDepth = section.D8;
            double iRightHaunchDepth = section.D9;
            double iHaunchFlangeWidth = section.D10;
            double iHaunchFlangeThickness = section.D11;
            double iHaunchWebThickness = section.D12;

            // Presence is judged here by any positive D10 or hnch_bf for the independent haunch,
            // and by length alone for each side.
            bool sectionHasIndependentHaunch = iHaunchFlangeWidth > 0;
            symbolHasIndependentHaunch = hnch_bf.DoubleValue > 0;
            bool sectionHasLeftHaunch = iLeftHaunchLength > 0;
            bool sectionHasRightHaunch = iRightHaunchLength > 0;

            // Dimensions are compared only when all three presence checks agree; otherwise the
            // result is false.
            if (sectionHasIndependentHaunch == symbolHasIndependentHaunch
                && leftHnch.BooleanValue == sectionHasLeftHaunch
                && rightHnch.BooleanValue == sectionHasRightHaunch)
            {
                // Without an independent haunch, the haunch flange and web values are compared
                // too. With one, only the main section, the two lengths and hnch_d2 are checked.
                if (!symbolHasIndependentHaunch)
                {
                    if (System.Math.Abs(iDepth - d.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iTopFlange - bf.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iTopFlangeThickness - tf.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iWeb - tw.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iTotalFlangeThickness - k.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iLeftHaunchLength - hnch_L1.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iRightHaunchLength - hnch_L2.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iRightHaunchDepth - hnch_d2.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iHaunchFlangeWidth - hnch_bf.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iHaunchFlangeThickness - hnch_tf.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iHaunchWebThickness - hnch_tw.DoubleValue) < 0.0000001)
                        return true;
                }
                else
                {
                    if (System.Math.Abs(iDepth - d.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iTopFlange - bf.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iTopFlangeThickness - tf.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iWeb - tw.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iTotalFlangeThickness - k.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iLeftHaunchLength - hnch_L1.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iRightHaunchLength - hnch_L2.DoubleValue) < 0.0000001 &&
                        System.Math.Abs(iRightHaunchDepth - hnch_d2.DoubleValue) < 0.0000001)
                        return true;
                }
            }

            return false;
        }
    }
}
