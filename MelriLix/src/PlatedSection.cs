/*
 * Converts a plated I-section between its numbered dimensions and a list of named family-parameter
 * properties. SetDefaultValues or SetFromSection fills the Property fields and _properties.
 * GetNewSection then reads those same field objects, possibly edited in between, and builds an
 * "IPLT" section from them, so one of the two setup methods must run first. The static IsMatch
 * works apart from any instance: it reads a family symbol's parameters and tests them against a
 * section's dimensions, decoding the side code and the plate values the same way SetFromSection
 * does.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelriLix
{
    /// <summary>
    /// Plated I-section. Maps section dimensions D1–D10 to the family parameters and back.
    /// </summary>
    internal class PlatedSection : RenleDorSection
    {
        /// <summary>
        /// Nine length properties and four on/off flags (the two projections and the two plates).
        /// They are public so callers can edit them between setup and GetNewSection, and they stay
        /// null until SetDefaultValues or SetFromSection runs.
        /// </summary>
        public Property left_proj;
        public Property right_proj;
        public Property bot_plate;
        public Property top_plate;
        public Property k;
        public Property d;
        public Property bf;
        public Property tf;
        public Property tw;
        public Property top_t;
        public Property top_proj;
        public Property bot_t;
        public Property bot_proj;

        public override string Shape
        {
            get
            {
                return "I+[";
            }
        }

        public PlatedSection()
        {
        }


        public PlatedSection(Section newSection) : base(newSection)
        {
        }

        public override string FamilyName
        {
            get { return "";}
        }

        /// <summary>
        /// Each call builds new Property objects and a new _properties list, so references taken
        /// from an earlier call no longer belong to the list.
        /// </summary>
        public override void SetDefaultValues()
        {
            this.right_proj = new Property("Plate Right Projection", true);
            this.left_proj = new Property("Plate Left Projection", true);
            this.bot_plate = new Property("Bottom Plate", false);
            this.top_plate = new Property("Top Plate", false);
            // Dimensions default to 0, both projections are on and both plates are off.
            this.top_proj = new Property("plt_top_proj", 0);
            this.bot_proj = new Property("plt_bot_proj", 0);
            this.top_t = new Property("plt_top_t", 0);
            this.bot_t = new Property("plt_bot_t", 0);
            this.bf = new Property("bf", 0);
            this.tf = new Property("tf", 0);
            this.tw = new Property("tw", 0);
            this.d = new Property("d", 0);
            this.k = new Property("k", 0);

            // Thirteen properties: the length values first, then the four flags.
            this._properties = new List<Property>
            {
                this.d,
                this.bf,
                this.tf,
                this.tw,
                this.k,
                this.top_t,
                this.top_proj,
                this.bot_t,
                this.bot_proj,
                this.left_proj,
                this.right_proj,
                this.bot_plate,
                this.top_plate,
            };
        }

        public override void SetFromSection()
        {
            // D1 is d, D2 bf, D3 tf, D4 tw, D5 the fillet added to tf to give k, and D6 the plate
            // side code. D7/D8 are the top plate thickness and projection, and D9/D10 the bottom
            // ones.
            double D1 = _section.D1;
            double D2 = _section.D2;
            double D3 = _section.D3;
            double D4 = _section.D4;
            double D5 = _section.D5;
            double D6 = _section.D6;
            double D7 = _section.D7;
            double D8 = _section.D8;
            double D9 = _section.D9;
            double D10 = _section.D10;

            double tf = D3;
            // k is the distance from the flange face to the end of the fillet, e.g. tf 10 with D5
            // 12 gives k 22.
            double kdistance = tf + D5;
            double side_code = D6;
            double plt_top_t = D7;
            double plt_top_proj = D8;
            double plt_bot_t = D9;
            double plt_bot_proj = D10;


            // D6 = 2 turns off the left projection and D6 = 1 turns off the right one. Any other
            // value keeps both.
            bool has_left_proj = System.Math.Abs(side_code - 2.0) > 0.01;
            bool has_right_proj = System.Math.Abs(side_code - 1.0) > 0.01;
            bool bot_plate = false;
            // A plate thickness of zero or less means there is no plate. The thickness is still
            // set to 0.01 rather than 0.
            if(plt_bot_t > 0)
            {
                bot_plate = true;
            }
            else
            {
                // The bottom projection from D10 is kept as read even when the plate is absent.
                // Only the thickness becomes 0.01, e.g. D9 = 0 gives bot_plate false and plt_bot_t
                // 0.01.
                plt_bot_t = 0.01;
            }
            bool top_plate = false;
            if (plt_top_t > 0)
            {
                top_plate = true;
            }
            else
            {
                plt_top_t = 0.01;
            }

            // These fields are replaced rather than updated, so the objects SetDefaultValues made
            // are dropped.
            this.right_proj = new Property("Plate Right Projection", has_right_proj);
            this.left_proj = new Property("Plate Left Projection", has_left_proj);
            this.bot_plate = new Property("Bottom Plate", bot_plate);
            this.top_proj = new Property("plt_top_proj", plt_top_proj);
            this.bot_proj = new Property("plt_bot_proj", plt_bot_proj);
            this.top_plate = new Property("Top Plate", top_plate);
            this.bot_t = new Property("plt_bot_t", plt_bot_t);
            this.top_t = new Property("plt_top_t", plt_top_t);
            this.bf = new Property("bf", D2);
            this.tf = new Property("tf", tf);
            this.tw = new Property("tw", D4);
            this.k = new Property("k", kdistance);
            this.d = new Property("d", D1);

            // Same members as in SetDefaultValues, with the two plate flags at the end.
            this._properties = new List<Property>
            {
                this.d,
                this.bf,
                this.tf,
                this.tw,
                this.k,
                this.top_t,
                this.top_proj,
                this.bot_t,
                this.bot_proj,
                this.left_proj,
                this.right_proj,
                this.top_plate,
                this.bot_plate,
            };
        }

        /// <summary>
        /// The property objects are changed in place, so after this call an absent plate's
        /// thickness reads 0 instead of 0.01 for anyone holding the fields or _properties.
        /// </summary>
        public override Section GetNewSection(FamilySymbol fs, Family fm)
        {
            // An absent plate is written back with zero thickness and projection, replacing the
            // 0.01 placeholder.
            if (!this.top_plate.BooleanValue)
            {
                this.top_t.DoubleValue = 0.0;
                this.top_proj.DoubleValue = 0.0;
            }
            if (!this.bot_plate.BooleanValue)
            {
                this.bot_t.DoubleValue = 0.0;
                this.bot_proj.DoubleValue = 0.0;
            }
            // This reverses the side code: 1 means left only, 2 means right only, and 0 means both
            // or neither.
            double side_code = 0.0;
            // Both flags off also gives 0, and SetFromSection reads 0 back as both projections on.
            if (!this.right_proj.BooleanValue && this.left_proj.BooleanValue)
            {
                side_code = 1.0;
            }
            else if (this.right_proj.BooleanValue && !this.left_proj.BooleanValue)
            {
                side_code = 2.0;
            }
            // The section stores the fillet, not k, e.g. k 1.2 with tf 0.8 gives D5 0.4.
            double D5 = this.k.DoubleValue - this.tf.DoubleValue;

            // The arguments are id 0, shape "IPLT", the type's name as section name, material
            // "Steel", the family name, an empty steel type and offset "CC". D1–D10 then follow in
            // the order SetFromSection reads them, and D11–D13 are 0.
            return new Section(
                   0,
                   "IPLT",
                   fs.Name,
                   "Steel",
                   fm.Name,
                   "",
                   "CC",
                   this.d.DoubleValue,
                   this.bf.DoubleValue,
                   this.tf.DoubleValue,
                   this.tw.DoubleValue,
                   D5,
                   side_code,
                   this.top_t.DoubleValue,
                   this.top_proj.DoubleValue,
                   this.bot_t.DoubleValue,
                   this.bot_proj.DoubleValue,
                   0.0,
                   0.0,
                   0.0);
        }

        /// <summary>
        /// Builds its own thirteen properties with the same names and defaults as SetDefaultValues.
        /// When the symbol has no value for a name, the default stands: lengths 0, both projections
        /// on and both plates off.
        /// </summary>
        public static bool IsMatch(Family family, FamilySymbol symbol, Section section)
        {
            Property d = new Property("d", 0.0);
            Property bf = new Property("bf", 0.0);
            Property tf = new Property("tf", 0.0);
            Property tw = new Property("tw", 0.0);
            Property k = new Property("k", 0.0);
            Property plt_top_t = new Property("plt_top_t", 0.0);
            Property plt_top_proj = new Property("plt_top_proj", 0.0);
            Property plt_bot_t = new Property("plt_bot_t", 0.0);
            Property plt_bot_proj = new Property("plt_bot_proj", 0.0);
            Property left_proj = new Property("Plate Left Projection", true);
            Property right_proj = new Property("Plate Right Projection", true);
            Property bot_plate = new Property("Bottom Plate", false);
            Property top_plate = new Property("Top Plate", false);

            List<Property> properties = new List<Property>
            {
                d,
                bf,
                tf,
                tw,
                k,
                plt_top_t,
                plt_top_proj,
                plt_bot_t,
                plt_bot_proj,
                left_proj,
                right_proj,
                bot_plate,
                top_plate
            };

            // Each dimension is multiplied by the unit length ratio when it is read from the
            // symbol.
            foreach (Property p in properties)
            {
                // Flags are read without scaling. If a lookup fails, the property keeps its
                // default.
                if (p.IsBoolean && symbol.Parameters.TryGetValue(p.Name, out bool flag))
                {
                    p.BooleanValue = flag;
                }
                else if (!p.IsBoolean && symbol.Parameters.TryGetValue(p.Name, out double value))
                {
                    p.DoubleValue = value*MSDataUnitSystem.Unit.LengthRatio;
                }
            } 
            // When a plate is off, the family's thickness and projection are ignored. The section
            // must then hold values within 1e-7 of zero in those slots, e.g. D9 = 0 and D10 = 0
            // match a symbol with Bottom Plate off even if its plt_bot_t is 0.01.
            if (!top_plate.BooleanValue)
            {
                plt_top_t.DoubleValue = 0.0;
                plt_top_proj.DoubleValue = 0.0;
            }
            if (!bot_plate.BooleanValue)
            {
                plt_bot_t.DoubleValue = 0.0;
                plt_bot_proj.DoubleValue = 0.0;
            }

            // Only the symbol's lengths are scaled by the length ratio. The section's D values are
            // used as stored, so both sides must end up in the same unit.
            double D1 = section.D1; // D
            double D2 = section.D2; // bf
            double D3 = section.D3; // tf
            double D4 = section.D4; // tw
            // k is rebuilt as tf plus the fillet, the same way SetFromSection builds it.
            double D5 = D3 + section.D5; // k
            double D6 = section.D6; // side code
            double D7 = section.D7; // plt_top_t
            double D8 = section.D8; // plt_top_proj
            double D9 = section.D9; // plt_bot_t
            double D10 = section.D10; // plt_bot_proj

            // side code
            bool has_left_proj = System.Math.Abs(D6 - 2.0) > 0.01;
            bool has_right_proj = System.Math.Abs(D6 - 1.0) > 0.01;

            // Dimensions must match within 1e-7. The projection flags must also match the side
            // code.
            if
            (
                System.Math.Abs(D1 - d.DoubleValue) < 0.0000001 &&
                System.Math.Abs(D2 - bf.DoubleValue) < 0.0000001 &&
                System.Math.Abs(D3 - tf.DoubleValue) < 0.0000001 &&
                System.Math.Abs(D4 - tw.DoubleValue) < 0.0000001 &&
                System.Math.Abs(D5 - k.DoubleValue) < 0.0000001 &&
                System.Math.Abs(D7 - plt_top_t.DoubleValue) < 0.0000001 &&
                System.Math.Abs(D8 - plt_top_proj.DoubleValue) < 0.0000001 &&
                System.Math.Abs(D9 - plt_bot_t.DoubleValue) < 0.0000001 &&
                System.Math.Abs(D10 - plt_bot_proj.DoubleValue) < 0.0000001 &&
                has_left_proj == left_proj.BooleanValue &&
                has_right_proj == right_proj.BooleanValue
            )

            {
                return true;
            }

            return false;
        }                
    }
}
