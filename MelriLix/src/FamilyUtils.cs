/*
 * Interprets the mapping info's parameter map, where each key is a source parameter and each value
 * is one of three forms: a Revit parameter name, a comma-separated list of names, or a formula of
 * the form name = expression; followed by more text. GetRevitNameList collects the names, and
 * ParameterCountsMatch checks them against catalogue columns. GetRevitNameSectionValueMap pairs
 * each name with a value that it picks by position from the section's Parameters list. Formula
 * values are computed with NCalc from the section values of the keys named in the expression.
 */
using Autodesk.Revit.DB;
using NCalc;
using MelriLix;
using System;
using System.Collections.Generic;
using System.Linq;


namespace MelriLix
{
    class FamilyUtils
    {
        //Test the hash table list of parameters and return the Revit names
        public static List<string> GetRevitNameList(MSFamilyMappingInfo info)
        {
            var revitNames = new List<string>();
            if (info.ParameterMap == null)
            {
                return revitNames;
            }

            foreach (var parameterPair in info.ParameterMap)
            {
                if (IsValid(parameterPair.Key))
                {
                    var parameter = parameterPair.Value;

                    // The tests run in this order, so a formula that contains a comma is split as
                    // a name list instead of being evaluated.
                    if (HasSeveralNames(parameter))
                    {
                        GetNamesFromString(parameter, ref revitNames);
                    }
                    else if (HasFormula(parameter))
                    {
                        GetNameFromFormula(parameter, ref revitNames);
                    }
                    else if (IsNotNull(parameter))
                    {
                        revitNames.Add(parameter);
                    }
                }

            }

            return revitNames;
        }

        private static void GetNamesFromString(string parameter, ref List<string> parameters)
        {
            var names = parameter.Split(',');
            foreach (var name in names)
            {
                parameters.Add(name.Trim());
            }
        }

        private static void GetNameFromFormula(string parameter, ref List<string> parameters)
        {
            // For 'Depth = h + 2*t; ...', the text before the first ';' is 'Depth = h + 2*t' and
            // the name is 'Depth'.
            var formula = parameter.Substring(0, parameter.IndexOf(";"));
            var pName = formula.Substring(0, formula.IndexOf("=")).Trim();
            parameters.Add(pName);
        }

        /// <summary>
        /// Counts the names the mapping asks for and how many of them are catalogue column names.
        /// It returns true only when all of them are present, and also for a map with no usable
        /// entries, where both counts are 0.
        /// </summary>
        public static bool ParameterCountsMatch(MSFamilyMappingInfo info, Dictionary<string, int> columnTitleIndexMap)
        {
            int msCount = 0;
            int natCount = 0;
            foreach (var parameterPair in info.ParameterMap)
            {
                if (IsValid(parameterPair.Key) && IsNotNull(parameterPair.Value))
                {
                    var parameter = parameterPair.Value;
                    var parameterNames = new List<string>();

                    if (HasSeveralNames(parameter))
                    {
                        GetNamesFromString(parameter, ref parameterNames);
                    }
                    else if (HasFormula(parameter))
                    {
                        GetNameFromFormula(parameter, ref parameterNames);
                    }
                    else if (IsNotNull(parameter))
                    {
                        parameterNames.Add(parameter);
                    }

                    msCount += parameterNames.Count;
                    foreach(var pName in parameterNames)
                    {
                        // Lookup is by exact key in the column map, which holds the header text
                        // before the first '#'.
                        if (columnTitleIndexMap.ContainsKey(pName))
                        {
                            natCount++;
                        }
                    }

                }
                
            }
                return (natCount >= msCount);
        }

        //Test the hash table list of records and return the Revit name and section value
        public static Dictionary<string, double> GetRevitNameSectionValueMap(MSFamilyMappingInfo info, Section section)
        {
            var paramValue = new Dictionary<string, double>();

            if (info.ParameterMap == null)
            {
                return paramValue;
            }

            // counter advances only for keys that pass IsValid, so section.Parameters is indexed
            // by position among valid keys. For example, with keys A, 'Single/Double X' and B, key
            // B reads section.Parameters[1].
            var counter = -1;
            foreach (var parameterPair in info.ParameterMap)
            {
                // Any exception, such as a duplicate name on Add or an index beyond
                // section.Parameters, abandons only this entry; names already added for it stay in
                // the map.
                try
                {
                    if (!IsValid(parameterPair.Key))
                    {
                        continue;
                    }
                    counter++;

                    if (HasSeveralNames(parameterPair.Value))
                    {
                        PopulateWithRecords(parameterPair.Value, counter, section, ref paramValue);
                    }
                    else if (HasFormula(parameterPair.Value))
                    {
                        // A formula entry is computed from section values instead of being read
                        // directly at counter.
                        PopulateWithRecords(parameterPair.Value, info, section, ref paramValue);
                    }
                    else if (IsNotNull(parameterPair.Value))
                    {
                        paramValue.Add(parameterPair.Value, section.Parameters[counter]);
                    }
                }
                catch (Exception)
                {
                }
            }

            return paramValue;

        }

        /// <summary>
        /// Does the same pairing for a list of names, where entry i reads section.Parameters[i] and
        /// a comma list in one entry gives every name in it that same value.
        /// </summary>
        public static Dictionary<string, double> GetRevitNameSectionValueMap(List<string> revitNames, MSFamilyMappingInfo info, Section section)
        {
            var paramValue = new Dictionary<string, double>();
            // A failing name is skipped and the rest are still mapped.
            for (int i = 0; i < revitNames.Count; i++)
            {
                try
                {
                    var revitName = revitNames[i];
                    if (HasSeveralNames(revitName))
                    {
                        PopulateWithRecords(revitName, i, section, ref paramValue);
                    }
                    else if (HasFormula(revitName))
                    {
                        PopulateWithRecords(revitName, info, section, ref paramValue);
                    }
                    else if (IsNotNull(revitName))
                    {
                        paramValue.Add(revitName, section.Parameters[i]);
                    }
                }
                catch (Exception)
                {
                }
            }

            return paramValue;

        }

        private static void PopulateWithRecords(string parameter, int index, Section section, ref Dictionary<string, double> parameters)
        {
            var names = parameter.Split(',');
            foreach (var name in names)
            {
                // Every name in a comma list gets the same section value.
                parameters.Add(name.Trim(), section.Parameters[index]);
            }
        }

        private static void PopulateWithRecords(string parameter, MSFamilyMappingInfo info, Section section, ref Dictionary<string, double> parameters)
        {
            var formula = parameter.Substring(0, parameter.IndexOf(";"));
            var pName = formula.Substring(0, formula.IndexOf("=")).Trim();
            var formulaText = formula.Substring(formula.IndexOf("=") + 1).Trim();
            var expression = new Expression(formulaText);
            var formulaItems = GetFormulaItems(formulaText);
            var dictionaryItems = new Dictionary<string, double>();
            // A formula variable takes the section value at its key's position among all
            // ParameterMap entries, invalid keys included; items such as the literal 2 in 'h +
            // 2*t' match no key and stay as literals.
            for (int i = 0; i < info.ParameterMap.Count; i++)
            {
                for(int j = 0; j < formulaItems.Length; j++)
                {
                    if (info.ParameterMap.ElementAt(i).Key == formulaItems[j])
                    {
                        dictionaryItems.Add(formulaItems[j],section.Parameters[i]);
                        break;
                    }
                }
            }

            foreach(var formulaItem  in dictionaryItems)
            {
                expression.Parameters[formulaItem.Key] = formulaItem.Value;
            }

            // NCalc may return an integer or decimal, e.g. from "2+3".
            var result = Convert.ToDouble(expression.Evaluate());

            // The computed value is stored under the formula's left-hand name; for example, 'Depth
            // = h + 2*t' with h = 200 and t = 8 stores Depth = 216.
            parameters.Add(pName, result);
        }

        private static string[] GetFormulaItems(string formula)
        {
            // Operators and parentheses become '!' separators and spaces are removed, so 'h + 2*t'
            // splits into h, 2 and t; a leading '-' yields an empty first item.
            formula = formula.Replace("+", "!");
            formula = formula.Replace("-", "!");
            formula = formula.Replace("*", "!");
            formula = formula.Replace("/", "!");
            formula = formula.Replace("(", "!");
            formula = formula.Replace(")", "!");
            formula = formula.Replace(" ", "");

            return formula.Split('!');
        }

        //Returns false when the parameter is not to be considered
        public static bool IsValid(string parameter)
        {
            return !parameter.Contains("Long/Short Leg") && !parameter.Contains("Single/Double") && !parameter.Contains("Both") && !parameter.EqualsIgnoreCase("null");
        }

        /// <summary>
        /// Any comma makes a value a name list, whatever else it contains.
        /// </summary>
        public static bool HasSeveralNames(string parameter)
        {
            return parameter.Contains(",");
        }


        public static bool HasFormula(string parameter)
        {
            // Both signs are required; text with '=' but no ';' falls through and is treated as a
            // single name.
            return parameter.Contains("=") && parameter.Contains(";");
        }

        public static bool IsNotNull(string parameter)
        {
            // Blank, 'n/a' and 'null' all mark an entry that is skipped.
            return !parameter.EqualsIgnoreCase("n/a") && !parameter.EqualsIgnoreCase("null")
                && !string.IsNullOrWhiteSpace(parameter);
        }
    }
}
