using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace MelriLix
{
    internal class SymmetricalHaunch : RenleDorSection
    {
        public Property leftHnch;
        public Property rightHnch;
        public Property k;
        public Property d;
        public Property bf;
        public Property tf;
        public Property tw;
        public Property hnch_L1;
        public Property hnch_L2;
        public Property hnch_d1;
        public Property hnch_d2;
        public SymmetricalHaunch() { }
        public SymmetricalHaunch(Section newSection) : base(newSection) { }

        public override string Shape 
        { 
            get { return "HCH"; }            
        }

        public override string FamilyName 
        { 
            get 
            {
                // Picks the family name by whether the wrapped section's D10 value exceeds 0.001.
                if (_section.D10 > 0.001)
                {
                    return "I section with independent haunch";
                }
                else
                {
                    return "I section with haunch"; 
                }
            }
        }

        /// <summary>
        /// Every dimension starts at 0.0 and both haunch flags start true; _properties holds them
        /// in that listed order.
        /// </summary>
        public override void SetDefaultValues()
        {
            d = new Property("d", 0.0);
            bf = new Property("bf", 0.0);
            tf = new Property("tf", 0.0);
            tw = new Property("tw", 0.0);
            k = new Property("k", 0.0);
            hnch_L1 = new Property("hnch_L1", 0.0);
            hnch_L2 = new Property("hnch_L2", 0.0);
            hnch_d1 = new Property("hnch_d1", 0.0);
            hnch_d2 = new Property("hnch_d2", 0.0);
            leftHnch = new Property("Left Haunch", true);
            rightHnch = new Property("Right Haunch", true);
            _properties = new List<Property>() { k, d, bf, tf, tw, 
                hnch_L1, hnch_L2, hnch_d1, hnch_d2, leftHnch, rightHnch };
        }

        public override void SetFromSection()
        {
        }

        public override Section GetNewSection(FamilySymbol fs, Family fm)
        {
            // A cleared haunch flag sets the matching length to zero in the property itself, so
            // the change persists after this call.
            if (!leftHnch.BooleanValue)
            {
                hnch_L1.DoubleValue = 0;
            }

            if (!rightHnch.BooleanValue)
            {
                hnch_L2.DoubleValue = 0;
            }

            // Passed to Section right after tw; for example k = 1.5 and tf = 0.5 give 1.0.
            double depth = k.DoubleValue - tf.DoubleValue;

            return new Section(0,
                "HCH",
                fs.Name,
                "Steel", 
                fm.Name,
                "",
                "CC",
                d.DoubleValue,
                bf.DoubleValue,
                tf.DoubleValue,
                tw.DoubleValue,
                depth,
                hnch_L1.DoubleValue,
                hnch_L2.DoubleValue,
                hnch_d1.DoubleValue,
                hnch_d2.DoubleValue,
                0.0,
                0.0,
                0.0,
                0.0);
        }
    }
}
