/*
 * Base for section kinds that move dimension values between a Revit family symbol and a Section
 * object through a list of named properties that each subclass supplies. Reading from a symbol
 * first fills defaults, then copies each property's boolean or double value and scales lengths by
 * the active unit ratio. The subclass then builds the Section. Writing does the reverse, dividing
 * by the same ratio.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

using TalvaTo;

namespace MelriLix
{
    abstract class RenleDorSection
    {
        #region Fields
        protected List<Property> _properties;
        protected Section _section;
        #endregion Fields

        #region Properties
        public abstract string FamilyName { get; }
        public abstract string Shape { get; }
        #endregion Properties

        #region Constructors
        public RenleDorSection() { }
        public RenleDorSection(Section newSection)
        {
            _section = newSection;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// SetDefaultValues must create _properties, which stays null until a subclass assigns it.
        /// Doubles are multiplied by LengthRatio here and divided by it in
        /// SetFamilySymbolProperties, so a value round-trips: 0.3 with ratio 1000 becomes 300 and
        /// is written back as 0.3. MSDataUnitSystem.Unit has to be set by reading revised unit data
        /// first.
        /// </summary>
        public Section SetAndGetNewSection(FamilySymbol fs, Family fm)
        {
            SetDefaultValues();
            foreach (Property p in _properties)
            {
                if (p.IsBoolean)
                {
                    bool Value;
                    fs.Parameters.TryGetValue(p.Name, out Value);
                    p.BooleanValue = Value;
                }
                else
                {
                    double Value;
                    fs.Parameters.TryGetValue(p.Name, out Value);
                    p.DoubleValue = Value * MSDataUnitSystem.Unit.LengthRatio;
                }
            }
            return GetNewSection(fs, fm);
        }

        /// <summary>
        /// SetFromSection must first copy the current Section into _properties; the symbol passed
        /// in is changed in place and returned.
        /// </summary>
        public FamilySymbol SetFamilySymbolProperties(FamilySymbol symbol)
        {
            SetFromSection();
            foreach (Property p in _properties)
            {
                if (p.IsBoolean)
                    symbol.Parameters.TrySetValue(p.Name, p.BooleanValue);
                else//it should be double
                    symbol.Parameters.TrySetValue(p.Name, p.DoubleValue / MSDataUnitSystem.Unit.LengthRatio);
            }
            return symbol;
        }

        public abstract Section GetNewSection(FamilySymbol symbol, Family family);
        public abstract void SetDefaultValues();
        public abstract void SetFromSection();
        #endregion Methods
    }
}
