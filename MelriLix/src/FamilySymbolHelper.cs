/*
 * Finds or creates the Revit family type for one analytical section by trying lookups in a fixed
 * order. The order runs from resizing a type the caller already has, through types already in the
 * document and catalogue types, to loading a family file. The section, mapping candidates,
 * material and framing flag are fixed at construction. The caller's dictionary of known types is
 * both searched and grown with each type returned. When a found type's dimensions don't fit, it is
 * copied under the section name and its dimension parameters are rewritten through the parameter
 * map, with composite shapes handed to their own section classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix
{
    internal class FamilySymbolHelper
    {
        /// <summary>
        /// Candidate family mappings for the section; each lookup step filters or walks these.
        /// </summary>
        private List<MSFamilyMappingInfo> _matches;
        private StructuralMaterialType _material;
        private AnalyticalModelUpdate _updater;
        private SharedFunctionClass _functions;
        private Section _section;
        private bool _isFraming;

        public FamilySymbolHelper(AnalyticalModelUpdate updater, Section section, List<MSFamilyMappingInfo> matches, SharedFunctionClass functions, bool isFraming, StructuralMaterialType material)
        {
            _isFraming = isFraming;
            _functions = functions;
            _material = material;
            _updater = updater;
            _section = section;
            _matches = matches;
        }

        /// <summary>
        /// Leaves every field unset, so GetSymbolFromSection and the lookups it calls need an
        /// instance built with the other constructor.
        /// </summary>
        public FamilySymbolHelper()
        {

        }

        /// <summary>
        ///  The order is this:
        ///  1) Duplicate the existing symbol from its catalogue
        ///  2) Check users database for existing matching shapes
        ///  3) Check users database for default Autodesk sections
        ///  4) Check RenleDor database for existing matching shapes
        ///  5) Check RenleDor database for default sections
        ///  6) Check RenleDor database for parametric shapes
        ///  7) Get a new symbol from the catalogue
        /// </summary>
        public FamilySymbol GetSymbolFromSection(ref Dictionary<ElementId, FamilySymbol> existingSections,
                                                        FamilySymbol existingSection = null)
        {
            FamilySymbol symbol;

            // 1) Duplicate the existing symbol from its catalogue
            if (TryDuplicateExistingSymbol(existingSection, out symbol))
            {
                // Each successful step records the type in the caller's dictionary, keyed by
                // element id, so later calls can find it in steps 2, 4 and 6; an id already
                // present is not added again.
                if (!existingSections.ContainsKey(symbol.Id))
                {
                    existingSections.Add(symbol.Id, symbol);
                }

                return symbol;
            }

            // 2) Check users database for matching families
            var userMatches = _matches.Where(x => x.IsUsersDatabase).ToList();
            if (TryGetSymbolFromSections(userMatches, existingSections, out symbol))
            {
                if (!existingSections.ContainsKey(symbol.Id))
                {
                    existingSections.Add(symbol.Id, symbol);
                }

                return symbol;
            }

            // 3) Check users database for default Autodesk sections
            var userDefaultMatches = userMatches.Where(x => x.IsDefaultSection).ToList();
            if (TryGetSymbolFromDefaultSections(userDefaultMatches, out symbol))
            {
                if (!existingSections.ContainsKey(symbol.Id))
                {
                    existingSections.Add(symbol.Id, symbol);
                }

                return symbol;
            }


            // 4) Check RenleDor database for matching families
            var defaultMatches = _matches.Where(x => !x.IsUsersDatabase).ToList();
            // The remaining candidates come from the program's own database and are searched the
            // same way as the user's were in step 2.
            if (TryGetSymbolFromSections(defaultMatches, existingSections, out symbol))
            {
                if (!existingSections.ContainsKey(symbol.Id))
                {
                    existingSections.Add(symbol.Id, symbol);
                }

                return symbol;
            }

            // 5) Check RenleDor database defaults
            var renledorDefaultMatches = defaultMatches.Where(x => x.IsDefaultSection).ToList();
            if (TryGetSymbolFromDefaultSections(renledorDefaultMatches, out symbol))
            {
                if (!existingSections.ContainsKey(symbol.Id))
                {
                    existingSections.Add(symbol.Id, symbol);
                }

                return symbol;
            }

            // 6) Check RenleDor database for RenleDor families
            if (TryGetSymbolFromRenleDorSections(defaultMatches, existingSections, out symbol))
            {
                if (!existingSections.ContainsKey(symbol.Id))
                {
                    existingSections.Add(symbol.Id, symbol);
                }

                return symbol;
            }

            // 7) Get new catalogue data
            if (TryGetNewSymbolFromCatalogue(out symbol))
            {
                if (!existingSections.ContainsKey(symbol.Id))
                {
                    existingSections.Add(symbol.Id, symbol);
                }

                return symbol;
            }

            // Reached only when every step failed, so the result here is null.
            return symbol;
        }

        /// <summary>
        /// Catalogue types are tried across all candidates first. Only if none yields one is the
        /// first candidate with a usable type returned, loading its family from disk if needed.
        /// </summary>
        private bool TryGetNewSymbolFromCatalogue(out FamilySymbol duplicate)
        {
            var csh = new CatalogueSymbolHelper(_updater, _section);

            duplicate = null;
            foreach (var info in _matches)
            {
                var fullPath = Path.Combine(info.FamilyPath, info.FamilyName) + ".rfa";
                duplicate = csh.TryGetCatalogueSymbol(fullPath, info, duplicate);
                if (duplicate != null)
                {
                    break;
                }
            }

            if (duplicate == null)
            {
                foreach (var info in _matches)
                {
                    var fullPath = Path.Combine(info.FamilyPath, info.FamilyName) + ".rfa";
                    // duplicate is null on every call from this loop, since any non-null result
                    // returns at once.
                    duplicate = GetFirstValidSymbol(csh, fullPath, info, duplicate);
                    if (duplicate != null)
                    {
                        return true;
                    }
                }
            }

            return duplicate != null;
        }

        private FamilySymbol GetFirstValidSymbol(CatalogueSymbolHelper csh, string familyPath, MSFamilyMappingInfo info, FamilySymbol symbol)
        {
            // A type already available from the catalogue helper comes first; the passed-in symbol
            // is discarded.
            symbol = csh.GetFirstValidSymbol(familyPath);
            Family family;
            // A family is loaded only when no usable type is already available and the file exists
            // on disk.
            // A family already in the document does not load again; its types are used instead.
            if (symbol == null && File.Exists(familyPath) && (_updater.Document.LoadFamily(familyPath, out family) || TryGetLoadedFamily(familyPath, out family)))
            {
                // The first type whose category is structural columns or structural framing is
                // taken. Types of other categories are skipped, and symbol stays null if none
                // qualifies.
                foreach (ElementId id in family.GetFamilySymbolIds())
                {
                    var element = _updater.Document.GetElement(id);

                    var candidate = element as FamilySymbol;
                    if (candidate != null && candidate.Category != null)
                    {
                        if (candidate.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns ||
                            candidate.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                        {
                            symbol = candidate;
                            break;
                        }
                    }
                }
            }

            // The type is copied and resized only when it exposes every mapped parameter as a
            // double; otherwise it is returned as found, unresized.
            if (CheckParametersMatch(info, symbol))
            {
                SetSymbolParameterValues(_section, info, ref symbol);
            }

            return symbol;
        }

        private bool TryGetLoadedFamily(string familyPath, out Family family)
        {
            using (var collector = new FilteredElementCollector(_updater.Document))
            {
                // Matches a document family whose name equals the file name without extension,
                // ignoring case; a path ending in Beam.rfa matches a family named beam.
                family = collector.OfClass(typeof(Family)).Cast<Family>()
                    .FirstOrDefault(x => x.Name.EqualsIgnoreCase(Path.GetFileNameWithoutExtension(familyPath)));
            }
            return family != null;
        }

        private bool CheckParametersMatch(MSFamilyMappingInfo info, FamilySymbol symbol)
        {
            if (symbol == null)
            {
                return false;
            }

            // An empty name list passes, since the loop finds nothing to reject.
            var names = FamilyUtils.GetRevitNameList(info);
            foreach (var name in names)
            {
                bool hasRecords = symbol.Parameters.HasMatchingRecord(name, StorageType.Double);
                if (!hasRecords)
                {
                    return false;
                }
            }

            return true;
        }

        private bool TryDuplicateExistingSymbol(FamilySymbol existing, out FamilySymbol duplicate)
        {
            duplicate = null;
            if (existing == null)
            {
                return false;
            }

            return TryGetSymbolFromCatalogue(existing, out duplicate);
        }

        private bool TryGetSymbolFromCatalogue(FamilySymbol existing, out FamilySymbol duplicate)
        {
            duplicate = null;
            // The existing type's own mapping decides which family file it belongs to; a shape of
            // None means it is not mapped and the step fails.
            MSFamilyMappingInfo catalogueInfo = _functions.GetFamilyMappingInfo(existing, _isFraming, _material, false, _section.MsSteelType);
            if (catalogueInfo.Shape == SectionShape.None)
            {
                return false;
            }

            var csh = new CatalogueSymbolHelper(_updater, _section);
            foreach (var info in _matches)
            {
                string currentPath = Path.Combine(info.FamilyPath, info.FamilyName) + ".rfa";
                string existingPath = Path.Combine(catalogueInfo.FamilyPath, catalogueInfo.FamilyName) + ".rfa";

                // Only a candidate pointing at the same .rfa file as the existing type counts,
                // compared ignoring case. It also needs a .txt catalogue with the same name beside
                // it, so UB.rfa needs UB.txt.
                if (existingPath.EqualsIgnoreCase(currentPath))
                {
                    var existingCataloguePath = Path.ChangeExtension(existingPath, ".txt");
                    if (File.Exists(existingCataloguePath))
                    {
                        duplicate = csh.TryGetCatalogueSymbol(currentPath, catalogueInfo, duplicate);
                        if (duplicate == null)
                        {
                            // Without a catalogue type the existing type is duplicated and
                            // resized.
                            duplicate = existing;
                            SetSymbolParameterValues(_section, catalogueInfo, ref duplicate);
                        }

                        if (duplicate != null)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool TryGetSymbolFromSections(List<MSFamilyMappingInfo> infos, Dictionary<ElementId, FamilySymbol> existingSections, out FamilySymbol duplicate)
        {
            duplicate = null;
            // bestMatch and duplicate are set together, to the last existing type whose family is
            // mapped and has every mapped parameter. They are used after the loop only if no exact
            // match returned early.
            var bestMatch = default(MSFamilyMappingInfo);
            foreach (var existingSection in existingSections.Values)
            {
                if (existingSection != null)
                {
                    var matches = infos.Where(x => x.FamilyName.EqualsIgnoreCase(existingSection.Family.Name)).ToList();
                    foreach (var info in matches)
                    {
                        if (info.Shape == SectionShape.None)
                        {
                            continue;
                        }

                        var parameterNames = GetRevitParameterNames(info);
                        if (ParametersMatch(existingSection, parameterNames))
                        {
                            bestMatch = info;
                            // For angles mapped with swapped legs, D1 and D2 are exchanged in a
                            // copy of the section, so _section keeps its legs for every later
                            // comparison, step and call.
                            var section = _section;
                            if (info.Shape == SectionShape.SteelUnEqAngSLBB && info.HasSwappedLegs)
                            {
                                SwapSectionLegs(ref section);
                            }

                            //  Values cannot just be changed - the section family is used to detailing and
                            //  the section area is reported from there. Look for a section with
                            //  the same dimensions that we can later modify
                            duplicate = existingSection;
                            // An exact match of shape and dimension values returns the existing
                            // type itself, unchanged.
                            if (ShapeAndParametersMatch(section, info, existingSection))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // A type with the right parameters but different dimensions is resized: a catalogue
            // type is preferred, otherwise the type is copied and its values rewritten.
            if (bestMatch.Shape != SectionShape.None && duplicate != null)
            {
                //  We can't just change the parameters because we may need to change
                //  a linked value such as the depth
                // check for custom catalogue family first
                if (bestMatch.Shape == SectionShape.SteelUnEqAngSLBB && bestMatch.HasSwappedLegs)
                {
                    // Unlike the copy made inside the loop, this replaces the _section field. The
                    // catalogue lookup, the resizing and any later use of this helper therefore
                    // see the swapped legs.
                    SwapSectionLegs(ref _section);
                }
                duplicate = CheckForCatalogueSymbol(bestMatch, duplicate);
                return true;
            }

            return false;
        }

        private bool TryGetSymbolFromRenleDorSections(List<MSFamilyMappingInfo> infos, Dictionary<ElementId, FamilySymbol> existingSections, out FamilySymbol duplicate)
        {
            duplicate = null;
            foreach (var existingSection in existingSections.Values)
            {
                if (existingSection != null)
                {
                    var matches = infos.Where(x => x.FamilyName.EqualsIgnoreCase(existingSection.Family.Name)).ToList();
                    foreach (var info in matches)
                    {
                        if (info.Shape == SectionShape.None)
                        {
                            continue;
                        }

                        var parameterNames = GetRevitParameterNames(info);
                        if (ParametersMatch(existingSection, parameterNames))
                        {
                            bool match = false;
                            // Only the six composite shape codes have a match test; for any other
                            // shape match stays false and the search goes on.
                            if (_section.shape == "IPLT")
                            {
                                match = PlatedSection.IsMatch(existingSection.Family, existingSection, _section);
                            }
                            else if (_section.shape == "HCH")
                            {
                                match = HaunchSection.IsMatch(existingSection.Family, existingSection, _section);
                            }
                            else if (_section.shape == "I+[")
                            {
                                match = IChanSection.IsMatch(existingSection.Family, existingSection, _section);
                            }
                            else if (_section.shape == "I+I")
                            {
                                match = DoubleISection.IsMatch(existingSection.Family, existingSection, _section);
                            }
                            else if (_section.shape == "I+HS")
                            {
                                match = IHollowSection.IsMatch(existingSection.Family, existingSection, _section);
                            }
                            else if (_section.shape == "HS+PLT")
                            {
                                match = ShsWithPlatesSection.IsMatch(existingSection.Family, existingSection, _section);
                            }

                            // A matching existing type is returned as is, with no copy or
                            // resizing.
                            if (match)
                            {
                                duplicate = existingSection;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Prefers a catalogue type from the mapped family file; failing that, it copies the given
        /// type and writes the section's values into the copy.
        /// </summary>
        private FamilySymbol CheckForCatalogueSymbol(MSFamilyMappingInfo info, FamilySymbol symbol)
        {
            var familyPath = Path.Combine(info.FamilyPath, info.FamilyName) + ".rfa";
            var csh = new CatalogueSymbolHelper(_updater, _section);

            FamilySymbol catalogueSymbol = null;
            catalogueSymbol = csh.TryGetCatalogueSymbol(familyPath, info, catalogueSymbol);
            if (catalogueSymbol != null)
            {
                return catalogueSymbol;
            }

            SetSymbolParameterValues(_section, info, ref symbol);
            return symbol;
        }

        private bool TryGetSymbolFromDefaultSections(List<MSFamilyMappingInfo> matches, out FamilySymbol duplicate)
        {
            duplicate = null;
            int currentYear;
            if (!int.TryParse(ApplicationData.RevitYear, out currentYear))
            {
                return false;
            }

            var csh = new CatalogueSymbolHelper(_updater, _section);
            // Years run from the running Revit year down to 2014, newest first: with 2016 the
            // years tried are 2016, 2015 and 2014. A year string that does not parse as an integer
            // skips this step entirely.
            for (int year = currentYear; year > 2013; --year)
            {
                var infos = matches.Where(x => x.DefaultYear == year).ToList();
                foreach (var info in infos)
                {
                    // Candidates without a family path cannot name a file and are skipped.
                    if (string.IsNullOrWhiteSpace(info.FamilyPath))
                    {
                        continue;
                    }

                    string familyPath = Path.Combine(info.FamilyPath, info.FamilyName) + ".rfa";
                    duplicate = csh.TryGetCatalogueSymbol(familyPath, info, duplicate);
                    if (duplicate != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the type under the given name, and on any exception appends a counter and
        /// retries, up to 20 attempts. The suffixes accumulate, so UB 305 becomes UB 305 #1, then
        /// UB 305 #1 #2. If every attempt fails the result is null.
        /// </summary>
        private FamilySymbol DuplicateSymbol(string symbolName, FamilySymbol symbol)
        {
            FamilySymbol duplicate = null;
            var success = false;
            var attempts = 0;
            do
            {
                try
                {
                    duplicate = symbol.Duplicate(symbolName) as FamilySymbol;
                    success = true;
                }
                catch
                {
                    // assume that the name already exists
                    attempts++;
                    symbolName += string.Format(" #{0}", attempts);
                }
            }
            while (!success && attempts < 20);

            return duplicate;
        }

        /// <summary>
        /// Overrides the mapped value for a few derived dimensions; other names pass through
        /// unchanged. With D3 = 5 a steelSHS gets Inner Fillet 5 and Outer Fillet 10, and a
        /// steelASB with D1 = 300 gets ye 150. With D5 = 10 an I-section r2 is 6 and a channel r2
        /// is 5; a D5 of zero or less keeps the mapped r2.
        /// </summary>
        private double GetSymbolParameterValue(string name, double value, Section section)
        {
            if (section.shape == "steelSHS" && name == "Inner Fillet")
            {
                value = section.D3;
            }

            if (section.shape == "steelSHS" && name == "Outer Fillet")
            {
                value = 2.0 * section.D3;
            }

            if (section.shape == "steelASB" && name == "ye")
            {
                value = section.D1 / 2.0;
            }

            if (section.shape == "steelISection" && name == "r2" && section.D5 > 0)
            {
                value = section.D5 * 0.6;
            }

            if (section.shape == "steelChnl" && name == "r2" && section.D5 > 0)
            {
                value = section.D5 * 0.5;
            }

            return value;
        }

        /// <summary>
        /// Replaces the section passed in with a copy whose two leg dimensions are swapped.
        /// </summary>
        private void SwapSectionLegs(ref Section section)
        {
            section = new Section(section);
            var temp = section.D1;
            section.D1 = section.D2;
            section.D2 = temp;
        }

        /// <summary>
        /// Checks only that each name exists as a double parameter, not its value; an empty list
        /// passes.
        /// </summary>
        private bool ParametersMatch(FamilySymbol symbol, List<string> parameterNames)
        {
            foreach (var name in parameterNames)
            {
                bool hasRecords = symbol.Parameters.HasMatchingRecord(name, StorageType.Double);
                if (!hasRecords)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects the Revit parameter names a family must expose for a mapping. Entries with
        /// invalid keys are skipped, comma-separated values give each trimmed name, formula values
        /// give only the name being assigned, and any other non-null value is used as is.
        /// </summary>
        private List<string> GetRevitParameterNames(MSFamilyMappingInfo info)
        {
            var result = new List<string>();
            foreach (var item in info.ParameterMap)
            {
                if (!FamilyUtils.IsValid(item.Key))
                {
                    continue;
                }

                if (FamilyUtils.HasSeveralNames(item.Value))
                {
                    PopulateWithRecords(item.Value, ref result);
                    continue;
                }

                if (FamilyUtils.HasFormula(item.Value))
                {
                    PopulateWithRecords(item.Value, info, ref result);
                    continue;
                }

                if (FamilyUtils.IsNotNull(item.Value))
                {
                    result.Add(item.Value);
                }
            }

            return result;
        }

        private void PopulateWithRecords(string parameter, ref List<string> parameters)
        {
            var splitString = parameter.Split(',');
            foreach (var item in splitString)
            {
                parameters.Add(item.Trim());
            }
        }

        private void PopulateWithRecords(string parameter, MSFamilyMappingInfo info, ref List<string> parameters)
        {
            // Takes the text before the first semicolon, then the name before its equals sign, so
            // Depth = d * 2; yields Depth. A value without a semicolon, or without an equals sign
            // before it, makes Substring throw.
            var item = parameter.Substring(0, parameter.IndexOf(";"));
            var name = item.Substring(0, item.IndexOf("=")).Trim();
            parameters.Add(name);
        }

        /// <summary>
        /// Shapes match ignoring case, or when both names contain chan, or both contain chnl; only
        /// then are the dimension values compared.
        /// </summary>
        private bool ShapeAndParametersMatch(Section section, MSFamilyMappingInfo info, FamilySymbol symbol)
        {
            string sectionShape = section.shape.ToLower();
            string infoShape = info.Shape.ToString().ToLower();
            if (sectionShape == infoShape)
            {
                return ParameterValuesMatch(section, info, symbol);
            }

            // now check for chan in case there are variable
            // path names e.g. MSChan, MSChannel, MSChan_UA, etc.
            if (sectionShape.Contains("chan") && infoShape.Contains("chan"))
            {
                return ParameterValuesMatch(section, info, symbol);
            }

            return sectionShape.Contains("chnl") && infoShape.Contains("chnl") ? ParameterValuesMatch(section, info, symbol) : false;
        }

        private bool ParameterValuesMatch(Section section, MSFamilyMappingInfo info, FamilySymbol symbol)
        {
            var parameterValues = FamilyUtils.GetRevitNameSectionValueMap(info, section);
            // Every Revit name produced for the section must appear among the mapping's parameter
            // values; otherwise the type is rejected before any value is read.
            if (!parameterValues.All(x => info.ParameterMap.ContainsValue(x.Key)))
            {
                return false;
            }

            //  Check that the existing section already has all the right parameters to avoid an Access Violation
            foreach (var item in parameterValues)
            {
                if (!symbol.Parameters.TryGetValue(item.Key, out double parameterValue))
                {
                    return false;
                }
                else
                {
                    // The stored value is scaled by the length ratio into section units before
                    // comparing.
                    parameterValue *= MSDataUnitSystem.Unit.LengthRatio;
                    // The tolerance is a thousandth of the section value, kept between 0.00015 and
                    // 0.0005: a value of 0.1 gives 0.00015, 0.3 gives 0.0003, and 1.0 gives
                    // 0.0005.
                    var tolerance = Math.Min(Math.Max(0.001 * item.Value, 0.00015), 0.0005);
                    var diff = parameterValue - item.Value;
                    if (Math.Abs(diff) > tolerance)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void SetSymbolParameterValues(Section section, MSFamilyMappingInfo info, ref FamilySymbol symbol)
        {
            // The copy is named after the section, with (haunched) added for HCH shapes so
            // haunched types get their own names.
            string typeName = section.name + (section.shape == "HCH" ? " (haunched)" : "");
            symbol = DuplicateSymbol(typeName, symbol);
            if (section.shape.EqualsIgnoreCase(info.Shape.ToString()))
            {
                //  Just needs the parameters changed.
                SetStandardSymbolParameterValues(section, info, ref symbol);
                return;
            }

            //  Change the shape as well as the other parameters.
            var sections = new Dictionary<string, RenleDorSection>()
            {
                { "HCH", new HaunchSection(section) },
                { "IPLT", new PlatedSection(section) },
                { "I+[", new IChanSection(section)},
                { "I+I", new DoubleISection(section)},
                { "I+HS", new IHollowSection(section) },
                { "HS+PLT", new ShsWithPlatesSection(section) }
            };

            RenleDorSection renledorSection;
            if (sections.TryGetValue(section.shape, out renledorSection))
            {
                symbol = renledorSection.SetFamilySymbolProperties(symbol);
            }
        }

        private void SetStandardSymbolParameterValues(Section section, MSFamilyMappingInfo info, ref FamilySymbol symbol)
        {
            // Every mapped name is written, plus the derived fillet or ye names for SHS and ASB
            // shapes so GetSymbolParameterValue can supply them.
            var revitNames = info.ParameterMap.Values.ToList();
            if (info.Shape.ToString().EqualsIgnoreCase("steelshs"))
            {
                revitNames.Add("Inner Fillet");
                revitNames.Add("Outer Fillet");
            }

            if (info.Shape.ToString().EqualsIgnoreCase("steelasb"))
            {
                revitNames.Add("ye");
            }

            var map = FamilyUtils.GetRevitNameSectionValueMap(revitNames, info, section);
            foreach (var item in map)
            {
                var value = GetSymbolParameterValue(item.Key, item.Value, section);
                try
                {
                    // Values are divided by the length ratio, the inverse of the scaling in
                    // ParameterValuesMatch. A parameter that throws on set is skipped, and the
                    // rest are still written.
                    symbol.Parameters.TrySetValue(item.Key, value / MSDataUnitSystem.Unit.LengthRatio);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
