/*
 * Describes a section with height, width and thickness, plus optional top and bottom plates and
 * side projections. It converts between a Section's D1 to D8 dimensions and a list of named
 * properties whose names are used as family type parameter names. SetDefaultValues or
 * SetFromSection fills the properties, and GetNewSection writes them back into a new Section. The
 * static IsMatch reads a family type's parameters and compares them with a section. D4 encodes
 * which sides carry a projection: 1 means left only, 2 means right only, and any other value means
 * both; a plate counts as present when its section thickness is above zero.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using MelriLix;
using System;

namespace MelriLix
{
    /// <summary>
    /// Builds on RenleDorSection, which supplies the _section being read and the _properties list
    /// filled here.
    /// </summary>
    class ShsWithPlatesSection : RenleDorSection
    {
        private Property _thickness;
        private Property _height;
        private Property _width;
        private Property _hasLhsProjection;
        private Property _hasRhsProjection;
        private Property _hasTopPlate;
        private Property _hasBtmPlate;
        private Property _btmProjection;
        private Property _topProjection;
        private Property _topThickness;
        private Property _btmThickness;

        /// <summary>
        /// Written as the shape of every section GetNewSection builds.
        /// </summary>
        public override string Shape => "HS+PLT";

        public override string FamilyName => "";

        public ShsWithPlatesSection(Section newSection) : base(newSection)
        {

        }

        public ShsWithPlatesSection() : base()
        {
        }

        public override void SetDefaultValues()
        {
            // Defaults have both side projections on, both plates off and all dimensions at zero.
            _hasRhsProjection = new Property("Plate Right Projection", true);
            _hasLhsProjection = new Property("Plate Left Projection", true);
            _hasBtmPlate = new Property("Bottom Plate", false);
            _hasTopPlate = new Property("Top Plate", false);
            _topProjection = new Property("plt_top_proj", 0d);
            _btmProjection = new Property("plt_bot_proj", 0d);
            _topThickness = new Property("plt_top_t", 0d);
            _btmThickness = new Property("plt_bot_t", 0d);
            _thickness = new Property("Thickness", 0d);
            _height =  new Property("Height", 0d);
            _width = new Property("Width", 0d);  
            // The list order is the same here, in SetFromSection and in IsMatch.
            _properties = new List<Property>() { _width,_height, _thickness, _topThickness, _btmThickness, _btmProjection, _topProjection, _hasTopPlate, _hasBtmPlate, _hasLhsProjection, _hasRhsProjection };
        }

        public override void SetFromSection()
        {
            // The D slots are read as follows: D1 height, D2 width, D3 thickness, D4 side code, D5
            // and D6 top plate thickness and projection, and D7 and D8 bottom plate thickness and
            // projection.
            var thickness = _section.D3;
            var height = _section.D1;
            var width = _section.D2;
            var btmProjection = _section.D8;
            var btmThickness = _section.D7;
            var topProjection = _section.D6;
            var topThickness = _section.D5;
            var rhsIdentifier = _section.D4;

            // D4 within 0.01 of 2 means the left side is absent, and within 0.01 of 1 means the
            // right side is absent; so D4 = 1 gives left only, 2 gives right only, and 0 gives
            // both sides.
            bool hasLhs = Math.Abs(rhsIdentifier - 2) > 0.01;
            bool hasRhs = Math.Abs(rhsIdentifier - 1) > 0.01;
            bool hasTopPlate = topThickness > 0;
            bool hasBtmPlate = btmThickness > 0;

            // An absent plate keeps a thickness of 0.01 while its flag is false; GetNewSection
            // resets it to 0, so 0.01 is not carried into a new Section.
            topThickness = hasTopPlate ? topThickness : 0.01;
            btmThickness = hasBtmPlate ? btmThickness : 0.01;


            // The properties are replaced with new objects, so the list below must be rebuilt to
            // refer to them instead of the old ones.
            _hasRhsProjection = new Property("Plate Right Projection", hasRhs);
            _hasLhsProjection = new Property("Plate Left Projection", hasLhs);
            _hasBtmPlate = new Property("Bottom Plate", hasBtmPlate);
            _hasTopPlate = new Property("Top Plate", hasTopPlate);
            _btmProjection = new Property("plt_bot_proj", btmProjection);
            _topProjection = new Property("plt_top_proj", topProjection);
            _btmThickness = new Property("plt_bot_t", btmThickness);
            _topThickness = new Property("plt_top_t", topThickness);
            _thickness = new Property("Thickness", thickness);
            _height = new Property("Height", height);
            _width = new Property("Width", width);


            _properties = new List<Property>() { _width, _height, _thickness, _topThickness, _btmThickness, _btmProjection, _topProjection, _hasTopPlate, _hasBtmPlate, _hasLhsProjection, _hasRhsProjection };

        }

        public override Section GetNewSection(FamilySymbol fs, Family fm)
        {
            // Turning a plate off clears its dimensions in the properties themselves, not only in
            // the new Section.
            if (!_hasTopPlate.BooleanValue)
            {
                _topProjection.DoubleValue = 0;
                _topThickness.DoubleValue = 0;
            }

            if (!_hasBtmPlate.BooleanValue)
            {
                _btmProjection.DoubleValue = 0;
                _btmThickness.DoubleValue = 0;
            }

            double val = 0;
            // Reverses the D4 decoding: right off with left on gives 1, right on with left off
            // gives 2, and any other combination gives 0.
            if (!_hasRhsProjection.BooleanValue && _hasLhsProjection.BooleanValue)
            {
                val = 1;
            }
            else if (_hasRhsProjection.BooleanValue && !_hasLhsProjection.BooleanValue)
            {
                val = 2;
            }

            // Height, width, thickness, side code and the four plate values are passed in the same
            // order in which SetFromSection reads D1 to D8.
            return new Section(0, Shape, fs.Name, "Steel", fm.Name, "", "CC", _height.DoubleValue, _width.DoubleValue, _thickness.DoubleValue,
                val, _topThickness.DoubleValue, _topProjection.DoubleValue, _btmThickness.DoubleValue, _btmProjection.DoubleValue, 0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Reads the symbol's dimensions and flags, then checks the section against them.
        /// </summary>
        public static bool IsMatch(Family family, FamilySymbol symbol, Section section)
        {
            //define a list to collate the input values
            Property _hasRhsProjection = new Property("Plate Right Projection", true);
            // These locals share the field names but belong to this static call. A parameter the
            // symbol lacks keeps its default here, which is sides on, plates off and dimensions at
            // 0.
            Property _hasLhsProjection = new Property("Plate Left Projection", true);
            Property _hasBtmPlate = new Property("Bottom Plate", false);
            Property _hasTopPlate = new Property("Top Plate", false);
            Property _topProjection = new Property("plt_top_proj", 0d);
            Property _btmProjection = new Property("plt_bot_proj", 0d);
            Property _topThickness = new Property("plt_top_t", 0d);
            Property _btmThickness = new Property("plt_bot_t", 0d);
            Property _thickness = new Property("Thickness", 0d);
            Property _height = new Property("Height", 0d);
            Property _width = new Property("Width", 0d);
            List<Property> props = new List<Property>() { _width, _height, _thickness, _topThickness, _btmThickness, _btmProjection, _topProjection, _hasTopPlate, _hasBtmPlate, _hasLhsProjection, _hasRhsProjection };

            //Read the symbol's dimensions
            foreach (var prop in props)
            {
                // Which TryGetValue is used depends on the out type: bool for flags and double for
                // dimensions.
                if (prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out bool flag))
                {
                    prop.BooleanValue = flag;
                }
                else if (!prop.IsBoolean && symbol.Parameters.TryGetValue(prop.Name, out double value))
                {
                    // Lengths are multiplied by the unit length ratio when read from the family;
                    // boolean flags are read as they are.
                    prop.DoubleValue = value * MSDataUnitSystem.Unit.LengthRatio;
                }
            }

            // Top and bottom plate variables are set to 0 when the plate is absent
            if (!_hasTopPlate.BooleanValue)
            {
                _topThickness.DoubleValue = 0;
                _topProjection.DoubleValue = 0;
            }

            if (!_hasBtmPlate.BooleanValue)
            {
                _btmThickness.DoubleValue = 0;
                _btmProjection.DoubleValue = 0;
            }

            // extract values from the section
            var sectionHeight = section.D1;

            var sectionWidth = section.D2;
            var sectionThickness = section.D3;

            var sectionPlateType = section.D4;
            var sectionPlateThickness_Top = section.D5;
            var sectionPlateProjection_Top = section.D6;
            var sectionPlateThickness_Btm = section.D7;
            var sectionPlateProjection_Btm = section.D8;
            // The side code is decoded with the same 0.01 bands as SetFromSection.
            bool hasLhs = Math.Abs(sectionPlateType - 2) > 0.01;
            bool hasRhs = Math.Abs(sectionPlateType - 1) > 0.01;

            //Then check against each of the other values. If everything matches then its a match
            if (!Match(sectionWidth, _width.DoubleValue))
            {
                return false;
            }


            if (!Match(sectionHeight, _height.DoubleValue))
            {
                return false;
            }

            if (!Match(sectionThickness, _thickness.DoubleValue))
            {
                return false;
            }

            // A section without a top plate matches only if D5 and D6 hold 0, because the symbol's
            // values were zeroed above.
            if (!Match(sectionPlateThickness_Top, _topThickness.DoubleValue))
            {
                return false;
            }


            if (!Match(sectionPlateThickness_Btm, _btmThickness.DoubleValue))
            {
                return false;
            }

            if (!Match(sectionPlateProjection_Top, _topProjection.DoubleValue))
            {
                return false;
            }

            if (!Match(sectionPlateProjection_Btm, _btmProjection.DoubleValue))
            {
                return false;
            }

            // Side flags are compared after all the dimensions, so a type with matching sizes but
            // projections on the wrong side is still rejected.
            if (hasLhs != _hasLhsProjection.BooleanValue)
            {
                return false;
            }

            if (hasRhs != _hasRhsProjection.BooleanValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses an absolute tolerance of 1e-7, so after unit conversion the values must agree
        /// almost exactly; for example, 0.2 and 0.2000002 do not match.
        /// </summary>
        private static bool Match(double a, double b)
        {
            return Math.Abs(a - b) < 0.0000001;
        }
    }
}
