/*
 * Picks a family type from the comma-separated catalogue that sits beside a family file, loads it
 * into the updater's document and activates it. TryGetCatalogueSymbol and
 * TryLoadSymbolFromCatalogueFile work the same way: they read the catalogue header to find the
 * dimension columns, build a name-to-value map from the mapping info and the section, and take the
 * first data row whose dimensions all agree within a tolerance. That row's first cell names the
 * type to load. The map is kept in _nameValueMap so SetDoubleSpacing can write the same values
 * onto the loaded type, which means it must run after a successful name lookup.
 * GetFirstValidSymbol does no matching and takes the first catalogue type that is in a structural
 * column or framing category.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MelriLix
{
    class CatalogueSymbolHelper
    {
        /// <summary>
        /// Supplies the document that catalogue types are loaded into.
        /// </summary>
        private AnalyticalModelUpdate _updater;
        private Section _section;
        /// <summary>
        /// Maps a Revit parameter name to a section value; TryGetCatalogueSymbolName fills it and
        /// SetDoubleSpacing reads it, and it stays null until a lookup gets far enough to build it.
        /// </summary>
        private Dictionary<string, double> _nameValueMap;
        private string _cataloguePath;

        public CatalogueSymbolHelper(AnalyticalModelUpdate updater, Section section)
        {
            _updater = updater;
            _section = section;
        }

        public FamilySymbol TryGetCatalogueSymbol(string familyPath, MSFamilyMappingInfo info, FamilySymbol symbol)
        {
            // The catalogue is found by swapping the family file's extension, so Beam.rfa gives
            // Beam.txt.
            _cataloguePath = Path.ChangeExtension(familyPath, ".txt");

            if (!File.Exists(_cataloguePath))
            {
                return symbol;
            }

            if (!File.Exists(familyPath))
            {
                return symbol;
            }

            var symbolName = "";
            // Each failure from here on hands the caller back the symbol it passed in, unchanged.
            if (!TryGetCatalogueSymbolName(info, _cataloguePath, out symbolName))
            {
                return symbol;
            }
            FamilySymbol updatedSymbol;
            if (!TryLoadFamilySymbol(familyPath, symbolName, out updatedSymbol))
            {
                return symbol;
            }

            if (info.ParameterMap != null)
            {
                // Runs only after a successful name lookup, which is what filled _nameValueMap.
                SetDoubleSpacing(info, ref updatedSymbol);
            }
            return updatedSymbol;
        }

        private void SetDoubleSpacing(MSFamilyMappingInfo info, ref FamilySymbol symbol)
        {
            // A mapping without a Spacing entry leaves the loaded type as the catalogue defines
            // it.
            if (!info.ParameterMap.ContainsKey("Spacing"))
            {
                return;
            }
            var count = -1;
            KeyValuePair<string, string> pair = new KeyValuePair<string, string>();
            foreach (var parameterPair in info.ParameterMap)
            {
                count++;
                if (parameterPair.Key.EqualsIgnoreCase("spacing"))
                {
                    pair = parameterPair;
                    break;
                }
            }
            // Each mapped section value is divided by the unit length ratio before it is set, the
            // reverse of the multiplication IsMatch applies when it reads values from a family.
            foreach (var pName in _nameValueMap)
            {
                symbol.Parameters.TrySetValue(pName.Key, pName.Value / MSDataUnitSystem.Unit.LengthRatio);
            }
        }


        public FamilySymbol TryLoadSymbolFromCatalogueFile(string familyPath, MSFamilyMappingInfo info, FamilySymbol symbol)
        {
            // Sections without a shape skip the catalogue and keep the given symbol.
            if (info.Shape == SectionShape.None)
            {
                return symbol;
            }

            var cataloguePath = Path.ChangeExtension(familyPath, ".txt");

            if (!File.Exists(cataloguePath))
            {
                return symbol;
            }

            if (!File.Exists(familyPath))
            {
                return symbol;
            }

            var symbolName = "";
            if (!TryGetCatalogueSymbolName(info, cataloguePath, out symbolName))
            {
                return symbol;
            }
            // The out argument replaces symbol with the load result, so the null check below
            // decides whether spacing values are applied, not the returned bool.
            TryLoadFamilySymbol(familyPath, symbolName, out symbol);
            if (symbol != null)
            {
                SetDoubleSpacing(info, ref symbol);
            }
            return symbol;

        }

        public FamilySymbol GetFirstValidSymbol(string familyPath)
        {
            // Returns null for a blank path, a missing family or catalogue, or a catalogue with no
            // lines.
            if (string.IsNullOrWhiteSpace(familyPath))
            {
                return null;
            }

            if (!File.Exists(familyPath))
            {
                return null;
            }

            FamilySymbol familySymbol = null;
            var catPath = Path.ChangeExtension(familyPath, ".txt");

            if (!File.Exists(catPath))
            {
                return familySymbol;
            }

            var records = File.ReadAllLines(catPath);

            if (records.Length == 0)
            {
                return familySymbol;
            }

            // Row 0 is the header, so the scan starts at 1; a catalogue that holds only a header
            // returns null.
            for (int i = 1; i < records.Length; i++)
            {
                var symbolName = records[i].Split(',')[0].Trim();

                if (!string.IsNullOrWhiteSpace(symbolName))
                {
                    // Each attempt loads that type into the document, even when its category then
                    // rejects it.
                    if (!TryLoadFamilySymbol(familyPath, symbolName, out familySymbol))
                    {
                        continue;
                    }

                    if (familySymbol == null)
                    {
                        continue;
                    }

                    if (familySymbol.Category == null)
                    {
                        continue;
                    }

                    if (familySymbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || familySymbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                    {
                        return familySymbol;
                    }
                }
            }

            // No row gave a column or framing type, so the result is whatever the last load
            // attempt left in familySymbol, which may be null.
            return familySymbol;
        }

        private bool TryLoadFamilySymbol(string familyPath, string symbolName, out FamilySymbol symbol)
        {
            var options = new FamilyOption();

            // When the load reports false, the symbol is returned without being activated.
            if (!_updater.Document.LoadFamilySymbol(familyPath, symbolName, options, out symbol))
            {
                return false;

            }
            if (!symbol.IsActive)
            {
                // Revit requires a type to be active before instances of it can be placed.
                symbol.Activate();
            }

            return true;
        }

        private bool TryGetCatalogueSymbolName(MSFamilyMappingInfo info, string cataloguePath, out string symbolName)
        {

            symbolName = "";
            if (info.ParameterMap == null)
            {
                return false;
            }

            var records = File.ReadAllLines(cataloguePath);

            if (records.Length == 0)
            {
                return false;
            }

            // Maps each dimension column's name to its position; for example, the header
            // Name,b##length##millimeters gives b at index 1.
            var columnTitleIndexMap = GetColumnTitleIndexMap(records[0]);

            _nameValueMap = FamilyUtils.GetRevitNameSectionValueMap(info, _section);

            // Gives up before scanning any rows unless every name the mapping asks for has a
            // column in the header.
            var matchesParameterCounts = FamilyUtils.ParameterCountsMatch(info, columnTitleIndexMap);

            if (!matchesParameterCounts)
            {
                return false;
            }

            for (int i = 1; i < records.Length; i++)
            {
                var strValues = records[i].Split(',');
                var numberMatchCounter = 0;
                var match = true;
              
                foreach (var pName in _nameValueMap)
                {
                    double aValue;
                    // A missing column, a short row or a cell that is not an invariant-culture
                    // number leaves the counter short, so the row fails the count check below.
                    if (columnTitleIndexMap.TryGetValue(pName.Key, out var index) && index < strValues.Length && double.TryParse(strValues[index], NumberStyles.Float, CultureInfo.InvariantCulture, out aValue))
                    {
                        numberMatchCounter++;

                        // The section value is scaled by 1000 before comparison, and the tolerance
                        // is that scaled value times 0.001, clamped to between 0.15 and 0.5. For
                        // example, a value of 0.2 scales to 200 with a tolerance of 0.2, so a cell
                        // of 200.15 matches. A value of 0.1 gives a tolerance of 0.15, and 1.0
                        // gives 0.5.
                        var tolerance = Math.Min(Math.Max(0.001* (pName.Value*1000), 0.15), 0.5);
                        var diff = aValue - pName.Value*1000;
                        if (Math.Abs(diff) > tolerance)
                        {
                            match = false;
                            break;
                        }
                    }
                }

                // The first row in file order wins if every mapped value was found and within
                // tolerance, and its first cell, untrimmed, becomes the type name; an empty map
                // lets the first data row match.
                if (match && numberMatchCounter >= _nameValueMap.Count)
                {

                    symbolName = strValues[0];
                    return true;
                }
            }
            return false;
        }

        private Dictionary<string, int> GetColumnTitleIndexMap(string header)
        {
            var map = new Dictionary<string, int>();
            var columnTitles = header.Split(',');
            for (int i = 0; i < columnTitles.Length; i++)
            {
                if (IsParameterColumn(columnTitles[i]))
                {
                    // The name is everything before the first '#', and a repeated name makes Add
                    // throw.
                    var name = columnTitles[i].Substring(0, columnTitles[i].IndexOf("#"));
                    map.Add(name, i);
                }
            }
            return map;
        }

        private bool IsParameterColumn(string columnTitle)
        {
            // The test is case-sensitive, so only these two spellings of the unit suffix mark a
            // dimension column.
            return columnTitle.Contains("##length##millimeters") || columnTitle.Contains("##SECTION_PROPERTY##MILLIMETERS");
        }

        private string[] GetFormulaItems(string formula)
        {
            // Turns every arithmetic operator and parenthesis into a separator and strips spaces,
            // so 'h + 2*t' splits into h, 2 and t.
            formula = formula.Replace("+", "!");
            formula = formula.Replace("-", "!");
            formula = formula.Replace("*", "!");
            formula = formula.Replace("/", "!");
            formula = formula.Replace("(", "!");
            formula = formula.Replace(")", "!");
            formula = formula.Replace(" ", "");

            return formula.Split('!');
        }
    }
}
