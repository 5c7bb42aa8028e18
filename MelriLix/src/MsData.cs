/*
 * Reads keyed sections out of an array of text lines into dictionaries. A section starts at a line
 * beginning with the subclass's command name, such as *UNIT, and runs until the next line
 * beginning with an asterisk. Blank lines and lines starting with a semicolon are skipped, and
 * each remaining line becomes a key and value through the subclass's GetItem. PopulateOriginal and
 * PopulateRevised fill two separate dictionaries from the same format. The unit subclass keeps the
 * last parsed units in static fields and compares them, so its original data must be loaded before
 * its revised data.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MelriLix
{
    public abstract class MsData<TKey,TValue>
    {
        #region Fields
        protected Dictionary<TKey, TValue> _originalCopy = new Dictionary<TKey, TValue>();
        protected Dictionary<TKey, TValue> _original = new Dictionary<TKey, TValue>();
        protected Dictionary<TKey, TValue> _revised = new Dictionary<TKey, TValue>();
        protected string _commandName = "";
        /// <summary>
        /// Static per closed generic type, so every MSDataUnitSystem instance shares these two
        /// values: the original unit goes in the first and the revised unit in the second.
        /// </summary>
        protected static MSUnit _rmgUnit;
        protected static MSUnit _msUnit;
        protected bool _msDisplayUnitChanged = false;
        #endregion Fields

        #region Properties

        public static string ProgramDataDirectory { get; set; }

        public Dictionary<TKey, TValue> Original
        {
            get { return _original; }
            set { _original = value; }
        }

        public Dictionary<TKey, TValue> Revised
        {
            get { return _revised; }
            set { _revised = value; }
        }

        public Dictionary<TKey, TValue> OriginalCopy
        {
            get { return _originalCopy; }
        }
        #endregion Properties

        #region Delegates
        /// <summary>
        /// Receives the loop index by reference so a handler could consume extra lines; the
        /// handlers here use only the current row.
        /// </summary>
        private delegate void AddToList(string row, ref int i, string[] data);
        #endregion Delegates

        #region Protected Methods

        protected abstract Tuple<TKey, TValue> GetItem(String row);
        #endregion

        #region Methods
        /// <summary>
        /// Clears the target first, so repopulating replaces entries rather than merging them. The
        /// start check runs before the end check, so the header line, which itself begins with an
        /// asterisk, opens the section instead of closing it. Reading stops at the first later
        /// asterisk line that is not another header.
        /// </summary>
        private void Populate(ref string[] data, ref Dictionary<TKey, TValue> list, AddToList AddToList)
        {
            bool sectionFound = false;
            list.Clear();
            for (int i = 0; i < data.Length; i++)
            {
                String item = data[i];
                if (string.IsNullOrWhiteSpace(item)) continue;
                if (IsStartOfSection(item, ref sectionFound)) { continue; }
                if (SkipThisItem(item, sectionFound)) { continue; }
                if (IsEndOfSection(item, sectionFound)) { break; }
                //populate list here
                if (sectionFound) AddToList(item, ref  i, data);
            }
        }

        private bool IsStartOfSection(string item, ref bool sectionFound)
        {
            if (item.Trim().StartsWith(_commandName))
            {
                sectionFound = true;
                return true;
            }
            return false;
        }

        private bool IsEndOfSection(string item, bool sectionFound)
        {
            if (item.Trim().StartsWith("*") && sectionFound)
                return true;
            return false;
        }

        private bool SkipThisItem(string item, bool sectionFound)
        {
            if (item.Trim().StartsWith(";") || !sectionFound)
                return true;
            return false;
        }

        public void PopulateOriginal(ref string[] data)
        {
            Populate(ref data, ref _original, AddToOriginal);
        }

        public void PopulateRevised(ref string[] data)
        {
            Populate(ref data, ref _revised, AddToRevised);
        }

        protected virtual void AddToOriginal(string row, ref int i, string[] data)
        {
            var item = GetItem(row);
            // Dictionary.Add throws on a duplicate key here and ends the population, whereas
            // AddToRevised logs the duplicate and goes on.
            _original.Add(item.Item1, item.Item2);
        }

        protected virtual void AddToRevised(string row, ref int i, string[] data)
        {
            var item = GetItem(row);
            try
            {
                _revised.Add(item.Item1, item.Item2);
            }
            catch (ArgumentException ex )
            {
                Log.Error(ex);
            }
        }

        protected virtual bool DeepCopy()
        {
            return true;
        }

        
        #endregion
    }

    public struct MSUnit
    {
        public string ForceUnit;
        public string LengthUnit;
        public MSUnit(string force, string length)
        {
            ForceUnit = force;
            LengthUnit = length;
        }
    }

    public class MSDataUnitSystem : MsData<string, MSUnit>
    {
        

        #region Constructor
        public MSDataUnitSystem()
        {
            _commandName = "*UNIT";
        }
        #endregion Constructor

        public static UnitConversionFactors Unit
        {
            get;
            private set;
        }


        /// <summary>
        /// Splits "kN, m" into force kN and length m, keyed by the force unit; a row with fewer
        /// than two fields throws.
        /// </summary>
        protected override Tuple<string, MSUnit> GetItem(String row)
        {
            var data = row.Split(',');
            MSUnit unit = new MSUnit();
            unit.ForceUnit = data[0].Trim();
            unit.LengthUnit = data[1].Trim();
            return Tuple.Create(unit.ForceUnit, unit);
        }

        /// <summary>
        /// Unlike the base version, a duplicate key throws here. Each revised row recomputes Unit
        /// and the changed flag, so the last row wins.
        /// </summary>
        protected override void AddToRevised(string row, ref int i, string[] data)
        {
            var item = GetItem(row);
            _msUnit = item.Item2;
            _revised.Add(item.Item1, item.Item2);
            _msDisplayUnitChanged = getDisplayUnitConversion();
        }

        protected override void AddToOriginal(string row, ref int i, string[] data)
        {
            var item = GetItem(row);
            _rmgUnit = item.Item2;
            _original.Add(item.Item1, item.Item2);
        }

        /// <summary>
        /// Compares against the unit from the original data. If no original row has been read, that
        /// unit's strings are null, so any revised unit counts as changed.
        /// </summary>
        private  bool getDisplayUnitConversion()
        {
            Unit = new UnitConversionFactors(_msUnit.LengthUnit, _msUnit.ForceUnit);
            return _msUnit.ForceUnit != _rmgUnit.ForceUnit || _rmgUnit.LengthUnit != _msUnit.LengthUnit;
        }
    }

    public class MSDataRevNo : MsData<int, int>
    {
        public MSDataRevNo()
        {
            _commandName = "*MSREVNO";
        }

        /// <summary>
        /// Uses the first field as both key and value, so "12, x" stores 12 against 12; a
        /// non-numeric field throws FormatException.
        /// </summary>
        protected override Tuple<int, int> GetItem(String row)
        {
            String[] data = row.Split(',');
            int number = Int32.Parse(data[0]);
            return Tuple.Create(number, number);
        }
    }
}
