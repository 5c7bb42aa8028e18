/*
 * Finds or creates a Revit family type for an imported section. It tries, in turn: a
 * caller-supplied type; types already in the model whose family name, parameters and dimensions
 * fit; a named row in a family's catalogue text file; and a fresh family load whose first
 * structural type is duplicated and given the section's dimensions. GetRevitSymbolFromSection
 * drives this search and falls back to a warning-named copy of the updater's default beam or
 * column. The helpers share one convention: the position of an entry in a mapping's ParameterMap
 * picks the section dimension D1 to D12 for the Revit parameters named in its value. Values go
 * from section units to Revit units by dividing by MSDataUnitSystem.Unit.LengthRatio, and back by
 * multiplying.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NCalc;
using System.Windows.Forms;

namespace MelriLix
{
    using Autodesk.Revit.DB.Structure;

    /// <summary>
    /// Marked obsolete, so any reference to the class raises a compiler warning; the updater and
    /// the shared helper are its only state.
    /// </summary>
    [Obsolete]
    class _obsOldAddSymbolCode
    {
        /// <summary>
        /// Source of the Revit document that families and types are loaded into, and of the default
        /// beam and column types copied when no match exists.
        /// </summary>
        AnalyticalModelUpdate updater;
        /// <summary>
        /// Supplies GetFamilyMappingInfo, which derives a mapping (shape, family path and parameter
        /// map) for a symbol already in the model.
        /// </summary>
        SharedFunctionClass func;
        public _obsOldAddSymbolCode(AnalyticalModelUpdate updater, SharedFunctionClass func)
        {
            this.updater = updater;
            this.func = func;

        }

        /// <summary>
        /// Returns a family type for newSect, trying stages in a fixed order and returning at the
        /// first that yields a type. The stages are: the caller's curMatchFs family, user-database
        /// mappings against model types, a stored fallback candidate, dated user defaults, other
        /// mappings against model types, the fallback again, dated non-user defaults chosen by
        /// latest year, and each mapping in list order. m_ModelSectionsList is both the pool of
        /// model types searched and, on most paths, where the result is recorded.
        /// </summary>
        public FamilySymbol GetRevitSymbolFromSection(Section newSect,
                                               ref Dictionary<ElementId, FamilySymbol> m_ModelSectionsList,
                                               string type,
                                               List<MSFamilyMappingInfo> newFmiList,
                                               int iNewFamMap,
                                               FamilySymbol curMatchFs,
                                               StructuralMaterialType curmat)
        {
            FamilySymbol dupFamSymbol = null;
            FamilySymbol fs = curMatchFs; 
            // matchfs and matchfamMap hold a fallback template. A candidate is taken only while
            // matchfamMap's shape is Custom, so once a non-Custom mapping is stored, later
            // candidates cannot replace it.
            MSFamilyMappingInfo famMap = new MSFamilyMappingInfo();
            MSFamilyMappingInfo matchfamMap = new MSFamilyMappingInfo();
            FamilySymbol matchfs = null;
            // Only the exact, case-sensitive value "beambrace" counts as a beam; any other value
            // is passed on as not a beam and reaches the column branch of WarningSymbol.
            bool isBeam = type == "beambrace";
            // Stage one: when the caller names a type, its own mapping is derived, and the type is
            // reused as a template if some candidate mapping points at the same family file.
            if (fs != null)
            {

                famMap = func.GetFamilyMappingInfo(fs, isBeam, curmat, false, newSect.MsSteelType);
                // A Custom mapping has no dimension positions to match against, so this stage is
                // skipped for it.
                if (fs != null && famMap.Shape != SectionShape.Custom)
                {
                    foreach (var f in newFmiList)
                    {
                        // Both paths are built the same way and compared with plain string
                        // equality, so a difference only in letter case or separators counts as a
                        // different family.
                        string fUsedfam = Path.Combine(famMap.FamilyPath, famMap.FamilyName) + ".rfa";
                        string fNewFam = Path.Combine(f.FamilyPath, f.FamilyName) + ".rfa";
                        if (fNewFam == fUsedfam)
                        {

                            // The catalogue is the .txt file with the same name beside the .rfa.
                            string fCatalogFilePath = Path.ChangeExtension(fUsedfam, ".txt");
                            bool fhasCatalogFile = File.Exists(fCatalogFilePath);
                            // For swapped-leg unequal angles this is a copy with D1 and D2
                            // exchanged; newSect itself is left untouched.
                            Section legSect = checkUnequalAngle(famMap, newSect);
                            bool boolp;
                            // A matching catalogue row wins; the out flag is not consulted at this
                            // stage.
                            dupFamSymbol = loadSymbolFromCatalogueFile(fhasCatalogFile, famMap, legSect, fCatalogFilePath, fUsedfam, dupFamSymbol, out boolp);
                            if (dupFamSymbol == null)
                            {
                                // Otherwise the caller's type is duplicated under the section name
                                // and given the section's dimensions; this still yields null when
                                // the section shape fits none of DuplicateSectSetParams' branches.
                                dupFamSymbol = DuplicateSectSetParams(legSect, fs, famMap); 
                            }
                            if (dupFamSymbol != null)
                            {
                                // Recording the id lets later sections find this type in the model
                                // pool.
                                assignSymbolToID(dupFamSymbol, ref m_ModelSectionsList); 
                                return dupFamSymbol;
                            }



                        }
                    }
                }
            }
            // Candidates from the user database are tried against the model first; the others
            // follow in the second scan.
            List<MSFamilyMappingInfo> usersFamilyMaps = new List<MSFamilyMappingInfo>();
            List<MSFamilyMappingInfo> nonUsersFamilyMaps = new List<MSFamilyMappingInfo>();

            foreach (var fmm in newFmiList)
            {
                if (fmm.IsUsersDatabase)
                {
                    usersFamilyMaps.Add(fmm);
                }
                else
                {
                    nonUsersFamilyMaps.Add(fmm);
                }
            }
            //queries the "user defined" database which contains previously used families
            if (usersFamilyMaps.Count > 0)
            {
                // Every model type is tried against every user mapping, so the enumeration order
                // of m_ModelSectionsList decides which matching type wins.
                foreach (var item in m_ModelSectionsList)
                {
                    // fs is reused as the loop variable, so curMatchFs is no longer held in it
                    // from here on.
                    fs = item.Value;
                    for (int i = 0; i < usersFamilyMaps.Count; i++)
                    {
                        //first check whether the family name matches
                        string famName1 = usersFamilyMaps[i].FamilyName.ToLower();
                        string FamName2 = fs.Family.Name.ToLower();
                        // Names are compared after lowering and normalizing both sides, e.g.
                        // "W-Wide Flange-Column" becomes "wwideflange".
                        FamName2 = formatFamilyName(FamName2);
                        famName1 = formatFamilyName(famName1);
                        if (FamName2 == famName1)
                        {
                            //check that the parameters in the family map to parameters in the family file
                            bool isMatch = checkParametersMatch(usersFamilyMaps[i], fs);
                            if (isMatch)
                            {
                                // The family name argument is empty, so Concrete sections map to
                                // plain Concrete here, never PrecastConcrete.
                                StructuralMaterialType mat1 = DetermineMaterialType(newSect, "");
                                MSFamilyMappingInfo userFamMap1 =
                                        func.GetFamilyMappingInfo(fs, isBeam, mat1, false, newSect.MsSteelType);
                                if (userFamMap1.Shape != SectionShape.Custom && matchfamMap.Shape == SectionShape.Custom)
                                {
                                    matchfs = fs;
                                    matchfamMap = userFamMap1;
                                }
                                // A type whose shape and stored dimensions both agree with the
                                // section is reused as it is, with no duplication.
                                if (userFamMap1.Shape != SectionShape.Custom && sectionsShapesMatch(newSect, userFamMap1, fs))
                                {
                                    assignSymbolToID(fs, ref m_ModelSectionsList); 
                                    return fs;
                                }

                            }
                        }
                    }
                }
                // No exact type was found, so the stored candidate serves as a template: a
                // catalogue row first, else a duplicate carrying the section's dimensions.
                if (matchfs != null && matchfamMap.Shape != SectionShape.Custom)
                {
                    string fUsedfam = Path.Combine(matchfamMap.FamilyPath, matchfamMap.FamilyName) + ".rfa";
                    string fCatalogFilePath = Path.ChangeExtension(fUsedfam, ".txt");
                    bool fhasCatalogFile = File.Exists(fCatalogFilePath);
                    Section legSect = checkUnequalAngle(matchfamMap, newSect);
                    bool boolp;
                    dupFamSymbol = loadSymbolFromCatalogueFile(fhasCatalogFile, matchfamMap, legSect, fCatalogFilePath, fUsedfam, dupFamSymbol, out boolp);
                    if (dupFamSymbol == null)
                    {
                        dupFamSymbol = DuplicateSectSetParams(legSect, matchfs, matchfamMap);
                    }
                    if (dupFamSymbol != null)
                    {
                        assignSymbolToID(dupFamSymbol, ref m_ModelSectionsList); 
                        return dupFamSymbol;
                    }


                }

                // A RevitYear that does not parse leaves revitYear at 0, and the loop below runs
                // no times; "2020" gives years 2020 down to 2014.
                int revitYear;
                int.TryParse(ApplicationData.RevitYear, out revitYear);

                for (int year = revitYear; year > 2013; year--)
                {
                    for (int iUserFamMap = 0; iUserFamMap < usersFamilyMaps.Count; iUserFamMap++)
                    {
                        // Only user default sections for the year being tried, with a family
                        // folder set, are loaded, so newer years are tried before older ones.
                        if (usersFamilyMaps[iUserFamMap].IsDefaultSection == true &&
                            usersFamilyMaps[iUserFamMap].DefaultYear == year &&
                            !string.IsNullOrEmpty(usersFamilyMaps[iUserFamMap].FamilyPath))
                        {
                            // Loads a catalogue type or a fresh type from the family file, leaving
                            // null in dupFamSymbol when neither fits.
                            loadSymbolCatalogueOrNew(newSect, usersFamilyMaps, iUserFamMap, ref dupFamSymbol);
                            if (dupFamSymbol != null)
                            {
                                assignSymbolToID(dupFamSymbol, ref m_ModelSectionsList); 
                                return dupFamSymbol;
                            }
                        }

                    }
                }

            }
            // Second scan, the same as the user one but over the other mappings; it also accepts
            // composite shapes that the generic dimension check rejects.
            if (nonUsersFamilyMaps.Count > 0)
            {
                foreach (var item in m_ModelSectionsList)
                {
                    fs = item.Value;
                    for (int i = 0; i < nonUsersFamilyMaps.Count; i++)
                    {
                        //first check whether the family name matches using the info about the family
                        string fFamName = nonUsersFamilyMaps[i].FamilyName.ToLower();
                        string FamName2 = fs.Family.Name.ToLower();
                        FamName2 = formatFamilyName(FamName2);
                        fFamName = formatFamilyName(fFamName);
                        if (FamName2 == fFamName)
                        {
                            //check every parameter is there and has Double storage type.
                            bool isMatch = checkParametersMatch(nonUsersFamilyMaps[i], fs);
                            if (isMatch)
                            {
                                //if names match is not enough, we need to check the section has the same shape
                                StructuralMaterialType mat1 = DetermineMaterialType(newSect, "");
                                MSFamilyMappingInfo userFamMap1 =
                                        func.GetFamilyMappingInfo(fs, isBeam, mat1, false, newSect.MsSteelType);
                                if (userFamMap1.Shape != SectionShape.Custom && matchfamMap.Shape == SectionShape.Custom)
                                {
                                    matchfs = fs;
                                    matchfamMap = userFamMap1;
                                }
                                // found takes the generic shape-and-dimension result first and the
                                // composite-shape test only when that fails.
                                bool found = false;
                                if (userFamMap1.Shape != SectionShape.Custom && sectionsShapesMatch(newSect, userFamMap1, fs))
                                {
                                    found = true;
                                }

                                if (!found)
                                {
                                    // Composite shapes are matched by their own classes; any other
                                    // shape string leaves found false.
                                    switch (newSect.shape)
                                    {
                                        case "IPLT":
                                            found = PlatedSection.IsMatch(fs.Family, fs, newSect);
                                            break;
                                        case "HCH":
                                            found = HaunchSection.IsMatch(fs.Family, fs, newSect);
                                            break;
                                        case "I+[":
                                            found = IChanSection.IsMatch(fs.Family, fs, newSect);
                                            break;
                                        case "I+I":
                                            found = DoubleISection.IsMatch(fs.Family, fs, newSect);
                                            break;
                                        case "I+HS":
                                            found = IHollowSection.IsMatch(fs.Family, fs, newSect);
                                            break;
                                    }
                                }

                                // Generic and composite matches are both reused as they are, with
                                // no duplication.
                                if (found)
                                {
                                    assignSymbolToID(fs, ref m_ModelSectionsList);
                                    return fs;
                                }
                            }
                        }
                    }
                }
            }

            // Last stage, over all candidate mappings; when the list is empty it is skipped
            // entirely, leaving only the warning type.
            if (newFmiList.Count > 0) 
            {
                // The stored fallback candidate, which may come from either scan, is tried again
                // as a template.
                if (matchfs != null && matchfamMap.Shape != SectionShape.Custom)
                {
                    string fUsedfam = Path.Combine(matchfamMap.FamilyPath, matchfamMap.FamilyName) + ".rfa";
                    string fCatalogFilePath = Path.ChangeExtension(fUsedfam, ".txt");
                    bool fhasCatalogFile = File.Exists(fCatalogFilePath);
                    Section legSect = checkUnequalAngle(matchfamMap, newSect);
                    bool boolp;
                    dupFamSymbol = loadSymbolFromCatalogueFile(fhasCatalogFile, matchfamMap, legSect, fCatalogFilePath, fUsedfam, dupFamSymbol, out boolp);
                    if (dupFamSymbol == null)
                    {
                        dupFamSymbol = DuplicateSectSetParams(legSect, matchfs, matchfamMap);
                    }
                    if (dupFamSymbol != null)
                    {
                        assignSymbolToID(dupFamSymbol, ref m_ModelSectionsList); 
                        return dupFamSymbol;
                    }
                }
                // match collects, for each dated default, a type that loaded without an exact
                // catalogue row, paired with its mapping.
                List<Tuple<FamilySymbol, MSFamilyMappingInfo>> match = new List<Tuple<FamilySymbol, MSFamilyMappingInfo>>();
                int revitYear;
                int.TryParse(ApplicationData.RevitYear, out revitYear);

                for (int year = revitYear; year > 2013; year--)
                {
                    for (int iFamMap = 0; iFamMap < newFmiList.Count; iFamMap++)
                    {
                        // Only non-user default mappings with a folder and the year being tried
                        // are checked here.
                        if (newFmiList[iFamMap].IsDefaultSection == true && !newFmiList[iFamMap].IsUsersDatabase &&
                            newFmiList[iFamMap].DefaultYear == year &&
                            !string.IsNullOrEmpty(newFmiList[iFamMap].FamilyPath))
                        {
                            // True only when a catalogue row matched and the loaded type has all
                            // mapped parameters; otherwise dupFamSymbol may still hold a usable
                            // type, or null.
                            bool matchfound = CheckIfFamilyIsAnExactMatch(newSect, newFmiList[iFamMap], ref dupFamSymbol);
                            if (matchfound)
                            {
                                assignSymbolToID(dupFamSymbol, ref m_ModelSectionsList); 
                                return dupFamSymbol;
                            }

                            // Each call overwrites dupFamSymbol, so only this mapping's result is
                            // stored.
                            if (dupFamSymbol != null)
                            {
                                match.Add(Tuple.Create(dupFamSymbol, newFmiList[iFamMap]));
                            }


                        }
                    }
                }

                // Picks the pair with the highest DefaultYear, e.g. 2022 over 2019; because the
                // test is strictly greater, among equal years the first one added is kept.
                Tuple<FamilySymbol, MSFamilyMappingInfo> latest = null;  int maxYear = -1;
                for (int i = 0; i < match.Count; ++i)
                {
                    if (match[i].Item2.DefaultYear > maxYear)
                    {
                        maxYear = match[i].Item2.DefaultYear;
                        latest = Tuple.Create(match[i].Item1, match[i].Item2);
                    }
                }
                if (latest != null)
                {
                    dupFamSymbol = latest.Item1;
                    MSFamilyMappingInfo fam = latest.Item2;
                    // The chosen type becomes a template for the section; this path returns
                    // without recording the result in m_ModelSectionsList or running the
                    // activation step below.
                    dupFamSymbol = DuplicateSectSetParams(checkUnequalAngle(fam, newSect), dupFamSymbol, fam);
                    if (dupFamSymbol != null)
                        return dupFamSymbol;
                }
                else
                {
                    // With no dated candidate at all, every mapping is tried in list order, user
                    // and non-user alike, and the first that yields a type wins.
                    for (int iFamMap = 0; iFamMap < newFmiList.Count; iFamMap++)
                    {
                        loadSymbolCatalogueOrNew(newSect, newFmiList, iFamMap, ref dupFamSymbol);
                        if (dupFamSymbol != null)
                        {
                            assignSymbolToID(dupFamSymbol, ref m_ModelSectionsList); 
                            return dupFamSymbol;
                        }
                    }
                }
            }
            // Nothing fitted, so a warning copy of a default type stands in.
            if (dupFamSymbol == null)
            {
                dupFamSymbol = WarningSymbol(newSect, type);
            }
            // Revit requires a type to be active before instances of it can be placed.
            if (!dupFamSymbol.IsActive)
            {
                dupFamSymbol.Activate();
            }
            return dupFamSymbol;
        }


        /// <summary>
        /// Dictionary.Add throws on a key already present, and the empty catch turns that into a
        /// no-op, so an existing entry for the id is kept.
        /// </summary>
        private void assignSymbolToID(FamilySymbol dupFamSymbol, ref Dictionary<ElementId, FamilySymbol> m_ModelSectionsList)
        {
            //assign new type ID in table--used if different sections can have the same name
            try
            {
                m_ModelSectionsList.Add(dupFamSymbol.Id, dupFamSymbol);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Normalizes an already lowered family name: spaces are removed; when the name ends with
        /// "-column", every occurrence of "-column" is removed; then every hyphen is removed, e.g.
        /// "hss-column" gives "hss". It is case-sensitive, so callers lower the name first.
        /// </summary>
        string formatFamilyName(string familyName)
        {
            familyName = familyName.Replace(" ", "");
            if (familyName.EndsWith("-column"))
            {
                familyName = familyName.Replace("-column", "");
            }
            familyName = familyName.Replace("-", "");
            return familyName;
        }
        Section checkUnequalAngle(MSFamilyMappingInfo familyMap, Section section)
        {
            // The mapping marks families whose legs are defined the other way round, so the first
            // two dimensions are swapped before matching or setting values, in a copy, so the
            // caller's object stays as it is.
            if (familyMap.Shape == SectionShape.SteelUnEqAngSLBB && familyMap.HasSwappedLegs)
            {
                //swap d1 and d2
                section = new Section(section);
                double d1 = section.D1;
                section.D1 = section.D2;
                section.D2 = d1;
            }
            return section;
        }

        /// <summary>
        /// Returns the catalogue row's type when the catalogue exists, the mapping is not Custom
        /// and a row matches; otherwise it returns dupFamSym as passed. parametersMatch stays true
        /// when the catalogue is not read. It becomes false when the catalogue has no data rows or
        /// its columns do not cover the mapped parameters, and callers then skip loading a new
        /// type.
        /// </summary>
        FamilySymbol loadSymbolFromCatalogueFile(bool hasCatalogueFile,
                                                 MSFamilyMappingInfo familyMap, Section section,
                                                 string catalogueFilePath, string revitFamilyFilePath,
                                                 FamilySymbol dupFamSym, out bool parametersMatch)
        {
            parametersMatch = true;
            string symbolName;
            if (hasCatalogueFile && familyMap.Shape != SectionShape.Custom)
            {
                if (catalogueSymbolNamesMatch(section, catalogueFilePath, familyMap, out symbolName, out parametersMatch))
                {
                    // LoadSymbol clears its out value first, so a failed load replaces dupFamSym
                    // with null even if a type was passed in.
                    LoadSymbol(revitFamilyFilePath, symbolName, out dupFamSym);
                    // Only spacing-keyed entries are written on a catalogue type; its other values
                    // stay as loaded.
                    if (dupFamSym != null)
                        SetDoubleSpacing(dupFamSym, section, familyMap);
                }
            }
            return dupFamSym;
        }

        /// <summary>
        /// Looks for the first data row of a comma-separated catalogue whose dimension columns
        /// agree with the section. Each header cell names its column as the text before "#", and
        /// only cells carrying a length or section-property millimetre tag are used.
        /// catalogueParametersMatch reports whether the columns cover the mapped parameters;
        /// symbolName receives the first cell of the matching row.
        /// </summary>
        bool catalogueSymbolNamesMatch(Section newSect, string catalogueFile, MSFamilyMappingInfo famMap, out string symbolName, out bool catalogueParametersMatch)
        {
            string[] data = File.ReadAllLines(catalogueFile);
            catalogueParametersMatch = false;
            symbolName = string.Empty;
            if (data.Length > 1)
            {
                double[] dimensions = {newSect.D1, newSect.D2, newSect.D3,
                                       newSect.D4, newSect.D5, newSect.D6,
                                       newSect.D7, newSect.D8, newSect.D9,
                                       newSect.D10, newSect.D11, newSect.D12};

                // A column name repeated in the header makes Dictionary.Add throw, and this method
                // does not catch it.
                Dictionary<string, int> columns = new Dictionary<string, int>();
                string[] header = data[0].Split(',');
                for (int i = 0; i < header.Length; i++)
                {
                    if (header[i].Contains("##length##millimeters") || header[i].Contains("##SECTION_PROPERTY##MILLIMETERS"))
                    {
                        // e.g. "d##length##millimeters" gives column "d" at its header index.
                        string columnName = header[i].Substring(0, header[i].IndexOf("#"));
                        columns.Add(columnName, i);
                    }
                }

                // j follows the dimension position and, as in the row scan below, advances only
                // for non-script entries.
                int j = -1;
                int n = 0; //Dimension entries compared
                int c = 0; //Match counter
                //Check for relevant section name. Exclude script fields.
                foreach (var map in famMap.ParameterMap)
                {
                    // Script fields such as leg or single/double choices are not dimensions, so
                    // they take no part in catalogue matching and do not advance j; a "null"
                    // entry keeps its dimension slot.
                    bool isScriptField = map.Key.Contains("Long/Short Leg") || map.Key.Contains("Single/Double");
                    if (!isScriptField)
                        j++;
                    if (!isScriptField && map.Value != "null")
                    {
                        n++;
                        // An entry with several comma-separated names adds one count per name
                        // found, so c counts names while n counts entries.
                        Dictionary<string, double> parameters = getParametersAndValues(map.Value, dimensions, j, famMap);
                        foreach (KeyValuePair<string, double> kvp in parameters)
                        {
                            if (columns.ContainsKey(kvp.Key))
                                c++;
                        }
                    }
                }

                //If the number of relevant columns does not match, no symbols will match. Break function
                if (c < n)
                    return false;

                //Confirm all parameters match with catalogue
                catalogueParametersMatch = true;
                // Rows are tried top to bottom, and the first fully matching one is returned.
                for (int i = 1; i < data.Length; i++)
                {
                    string[] line = data[i].Split(',');
                    bool matched = true;
                    j = -1;
                    // c is reused to count the cells actually compared in this row.
                    c = 0;
                    //Check for relevant section name. Exclude script fields.
                    foreach (var map in famMap.ParameterMap)
                    {
                        bool isScriptField = map.Key.Contains("Long/Short Leg") || map.Key.Contains("Single/Double");
                        if (!isScriptField)
                            j++;
                        if (!isScriptField && map.Value != "null")
                        {
                            Dictionary<string, double> parameters = getParametersAndValues(map.Value, dimensions, j, famMap);
                            foreach (KeyValuePair<string, double> kvp in parameters)
                            {
                                double value;
                                // Cells that are missing or not numeric are skipped rather than
                                // failing the row. A row therefore matches only when every
                                // compared cell is within tolerance and at least n cells were
                                // compared.
                                if (columns.ContainsKey(kvp.Key) && columns[kvp.Key] < line.Length && double.TryParse(line[columns[kvp.Key]], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                                {
                                    c++;
                                    // Section values are multiplied by 1000 before being compared
                                    // with millimetre cells, so they are taken as metres. The
                                    // tolerance is 0.1% of the millimetre value clamped to
                                    // 0.15–0.5 mm: 0.2 m gives 200 mm and 0.2 mm, 0.1 m gives 0.15
                                    // mm, 0.6 m gives 0.5 mm.
                                    double limit = Math.Min(Math.Max(0.001 * (kvp.Value * 1000), 0.15), 0.5);
                                    double delta = value - kvp.Value * 1000;
                                    if (Math.Abs(delta) > limit)
                                    {
                                        matched = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!matched)
                            break;
                    }
                    if (matched && c < n)
                        matched = false;

                    if (matched)
                    {
                        // The first cell holds the type name that LoadSymbol asks the family for.
                        symbolName = line[0];
                        return true;
                    }
                }
            }
            return false;
        }

        FamilySymbol DuplicateSectSetParams(Section newSect, FamilySymbol famSymbol, MSFamilyMappingInfo famMap)
        {
            string symbName = newSect.name;
            FamilySymbol dupFamSymbol = null;
            if (newSect.shape.ToLower() == famMap.Shape.ToString().ToLower())
            {
                dupFamSymbol = DuplicateSymbolCheckNames(symbName, famSymbol);
                SetSectParameters(newSect, dupFamSymbol, famMap);
            }
            else if (newSect.shape == "HCH")
            {
                //family has "(haunched)" suffix
                symbName += " (haunched)";
                dupFamSymbol = DuplicateSymbolCheckNames(symbName, famSymbol);
                dupFamSymbol = SetHaunchSectParameter(newSect, dupFamSymbol);
            }
            else if (newSect.shape == "IPLT")
            {
                dupFamSymbol = DuplicateSymbolCheckNames(symbName, famSymbol);
                dupFamSymbol = SetIPLTSectParameter(newSect, dupFamSymbol);
            }
            else if (newSect.shape == "I+[")
            {
                dupFamSymbol = DuplicateSymbolCheckNames(symbName, famSymbol);
                dupFamSymbol = SetIChanSectParameter(newSect, dupFamSymbol);
            }
            else if (newSect.shape.StartsWith("I+I"))
            {
                dupFamSymbol = DuplicateSymbolCheckNames(symbName, famSymbol);
                dupFamSymbol = SetIplusISectParameter(newSect, dupFamSymbol);
            }
            else if (newSect.shape.StartsWith("I+HS"))
            {
                dupFamSymbol = DuplicateSymbolCheckNames(symbName, famSymbol);
                dupFamSymbol = SetIplusHollowSectParameter(newSect, dupFamSymbol);
            }
            return dupFamSymbol;
        }

        /// <summary>
        /// True when every Revit parameter the mapping names, apart from the choice words single,
        /// double, both and n/a, exists on the type with Double storage. Custom mappings always
        /// pass, and a null type always fails. A name that is not found, or is found with another
        /// storage type, leaves matchCount short of totalCount.
        /// </summary>
        bool checkParametersMatch(MSFamilyMappingInfo newFamilyMap, FamilySymbol dupFamSym)
        {
            if (newFamilyMap.Shape == SectionShape.Custom)
                return true;
            //generate a list of all the revit parameters that need to be checked
            List<string> NewSectlist = getRevitParamList(newFamilyMap);
            int matchCount = 0;
            int totalCount = 0;
            if (dupFamSym != null)
            {
                //go through revit parameter and check all exist and are the same storage type
                foreach (var revitParameter in NewSectlist)
                {
                    string[] words = { "single", "double", "both", "n/a" };
                    if (!string.IsNullOrEmpty(revitParameter) &
                        !words.Contains(revitParameter.ToLower()))
                    {
                        totalCount++;

                        foreach (Parameter p in dupFamSym.Parameters)
                        {
                            Definition def = p.Definition;
                            if (revitParameter == def.Name)
                            {

                                if (p.StorageType == StorageType.Double)
                                {
                                    matchCount++;
                                }
                                else
                                {
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }

                if (matchCount == totalCount)
                {
                    return true;
                }
            }
            return false;
        }

        List<string> getRevitParamList(MSFamilyMappingInfo famMap)
        {
            List<string> Revitlist = new List<string>();
            foreach (var item in famMap.ParameterMap)
            { 
                // multiple things need mapping to the same revit parameter
               // (a) we always have 6 section custom parameters in family even if defined differently eg "##SECTION_PROPERTY##MILLIMETERS 3.5" 
               // (b) family mappings may have multiple mappings of section parameter to the same family parameter 
               // (c) sometimes we have parameters defined in different ways "Length=(D1+D2)*1.4142/2; Span" 
                // etc ...)
                List<string> r = getRevitparameters(item.Value, famMap);
                foreach (string s in r)
                {
                     Revitlist.Add(s); 
                
                }

            }
            return Revitlist;
        }

        /// <summary>
        /// Splits one mapping value into Revit parameter names: "a, b" gives "a" and "b",
        /// "Depth=D1*2; Span" gives "Depth", "null" gives none, and anything else is kept whole.
        /// Commas are tested first, so a formula containing a comma is split as a list.
        /// </summary>
        List<string> getRevitparameters(string sParam, MSFamilyMappingInfo famMap)
        {
            List<string> revlist = new List<string>();
            if (sParam.Contains(","))
            {
                string[] splitrevParam = sParam.Split(',');
                foreach (var revP in splitrevParam)
                {
                    revlist.Add(revP.Trim());
                }
            }
            else if (sParam.Contains("=") && sParam.Contains(";"))
            {
                int endOfExpression = sParam.IndexOf(";");
                string expression = sParam.Substring(0, endOfExpression).Trim();
                string parameterName = expression.Substring(0, expression.IndexOf("=")).Trim();
                revlist.Add(parameterName);


            }
            else if (sParam != "null")
            {
                revlist.Add(sParam);
            }

            return revlist;
        }

        /// <summary>
        /// Maps the section's material text, compared exactly, to a Revit material type. Concrete
        /// becomes PrecastConcrete only when familyname starts with one of two precast prefixes;
        /// any unrecognised text becomes Steel.
        /// </summary>
        StructuralMaterialType DetermineMaterialType(Section newSect, string familyname = "")
        {
            StructuralMaterialType mat1;
            switch (newSect.material)
            {
                case "Steel": mat1 = StructuralMaterialType.Steel; break;
                case "Concrete":
                    if (familyname.ToLower().StartsWith("precast") || familyname.ToLower().StartsWith("预制混凝土"))
                        mat1 = StructuralMaterialType.PrecastConcrete;
                    else mat1 = StructuralMaterialType.Concrete;
                    break;
                case "Timber": mat1 = StructuralMaterialType.Wood; break;
                default: mat1 = StructuralMaterialType.Steel; break;
            }
            return mat1;
        }

        /// <summary>
        /// Compares the section's shape string with the mapping shape's enum name ignoring case,
        /// treating two names that both contain "chan", or both contain "chnl", as the same; only
        /// then are dimensions compared.
        /// </summary>
        bool sectionsShapesMatch(Section section, MSFamilyMappingInfo familyMap, FamilySymbol familySymbol)
        {
            string sectionShape = section.shape.ToLower();
            string familyMapShape = familyMap.Shape.ToString().ToLower();

            if (sectionShape == familyMapShape)
            {
                if (IsMatchSection(familySymbol, section, familyMap))
                {
                    return true;
                }

            }
            else if ((sectionShape.Contains("chan") && familyMapShape.Contains("chan")) || (sectionShape.Contains("chnl") &&
                                                         familyMapShape.Contains("chnl")))

            {
                if (IsMatchSection(familySymbol, section, familyMap))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares each mapped value with the type's matching Double parameter, converted to
        /// section units, and returns false at the first value out of tolerance. The tolerance is
        /// 0.1% of the value clamped to 0.00015–0.0005, e.g. 0.3 gives 0.0003.
        /// </summary>
        bool CheckValuesMatch(FamilySymbol fs, Section NewSect, MSFamilyMappingInfo famMap)
        {
            double[] dimensions = { NewSect.D1, NewSect.D2, NewSect.D3,
                                     NewSect.D4, NewSect.D5, NewSect.D6,
                                     NewSect.D7, NewSect.D8, NewSect.D9,
                                     NewSect.D10, NewSect.D11, NewSect.D12};

            // D1 and D2 are swapped whenever the mapping has swapped legs, whatever its shape,
            // whereas checkUnequalAngle also requires the unequal-angle shape.
            if (famMap.HasSwappedLegs)
            {
                dimensions[0] = NewSect.D2;
                dimensions[1] = NewSect.D1;
            }
            // Total counts the parameter names the map entries give, none for a "null" entry and
            // one for each of several names. A match is reported only when exactly that many
            // parameters were found on the symbol.
            int j = -1; int i = 0; int Total = 0;
            foreach (var item in famMap.ParameterMap)
            {
                // j advances on every entry, script fields included, unlike in catalogue matching.
                j++;
                Dictionary<string, double> parameters = getParametersAndValues(item.Value, dimensions, j, famMap);
                Total += parameters.Count;
                foreach (KeyValuePair<string, double> kvp in parameters)
                {
                    foreach (Parameter p in fs.Parameters)
                    {
                        Definition def = p.Definition;
                        if (kvp.Key == def.Name)
                        {
                            // A found parameter with another storage type still counts as found,
                            // with no value comparison.
                            if (p.StorageType == StorageType.Double)
                            {
                                // AsDouble gives Revit internal units; multiplying by LengthRatio
                                // brings the value to section units, the inverse of the division
                                // used when writing.
                                double sf = p.AsDouble() * MSDataUnitSystem.Unit.LengthRatio;
                                double threshold = Math.Min(Math.Max(0.001 * kvp.Value, 0.00015), 0.0005);
                                double deltaD = sf - kvp.Value;
                                if (Math.Abs(deltaD) > threshold)
                                {
                                    return false;
                                }
                            }
                            i++;
                            break;

                        }
                    }
                }
            }
            if (i == Total)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delegates directly to CheckValuesMatch.
        /// </summary>
        bool IsMatchSection(FamilySymbol fs, Section NewSect, MSFamilyMappingInfo famMap)
        {
            return CheckValuesMatch(fs, NewSect, famMap);
        }

        /// <summary>
        /// Turns one mapping value into name-value pairs: each comma-separated name gets dimension
        /// i, a "name=formula; ..." value gets its NCalc result, a single name gets dimension i,
        /// and "null" gives nothing. Any exception, such as i beyond the twelve dimensions or a
        /// name repeated in a list, is swallowed, and the pairs collected so far are returned.
        /// </summary>
        Dictionary<string, double> getParametersAndValues(string parameter, double[] pValues, int i, MSFamilyMappingInfo famMap)
        {
            Dictionary<string, double> vals = new Dictionary<string, double>();
            try
            {
                if (parameter.Contains(","))
                {
                    string[] parameters = parameter.Split(',');
                    foreach (var param in parameters)
                    {
                        vals.Add(param.Trim(), pValues[i]);
                    }

                }
                else if (parameter.Contains("=") && parameter.Contains(";"))
                {
                    vals = GetParameterValueUsingNCalc(parameter, famMap, pValues);

                }
                else if (parameter != "null")
                {
                    vals.Add(parameter, pValues[i]);
                }
            }
            catch (System.Exception e)
            {
                string exception = e.Message;
            }

            return vals;
        }
        /// <summary>
        /// Evaluates the formula between "=" and ";" with NCalc and returns it under the name
        /// before "=". Operators, parentheses and spaces become separators, and each ParameterMap
        /// key equal to a resulting token gets the dimension at that key's position. E.g. with keys
        /// D1 and D2 first, D1 0.1 and D2 0.2, "L=(D1+D2)*2; x" gives L 0.6.
        /// </summary>
        Dictionary<string, double> GetParameterValueUsingNCalc(string parameter, MSFamilyMappingInfo famMap, double[] pValues)
        {
            int endOfExpression = parameter.IndexOf(";");
            string expression = parameter.Substring(0, endOfExpression).Trim();
            string parameterName = expression.Substring(0, expression.IndexOf("=")).Trim();
            expression = expression.Substring(expression.IndexOf("=") + 1).Trim();//D1+(D3*tan(radians("D4"))/2
            string expressionOriginal = expression;
            expression = expression.Replace("+", "!");
            expression = expression.Replace("-", "!");
            expression = expression.Replace("*", "!");
            expression = expression.Replace("/", "!");
            expression = expression.Replace("(", "!");
            expression = expression.Replace(")", "!");
            expression = expression.Replace(" ", "");
            string[] ExpressionParameters = expression.Split('!');
            Dictionary<string, double> exParameters = new Dictionary<string, double>();
            int j = -1;
            foreach (var item in famMap.ParameterMap)
            {
                j++;
                for (int i = 0; i < ExpressionParameters.Length; i++)
                {
                    if (item.Key == ExpressionParameters[i])
                    {
                        exParameters.Add(ExpressionParameters[i], pValues[j]);
                        break;
                    }
                }
            }
            Expression e = new Expression(expressionOriginal);
            foreach (var exp in exParameters)
            {
                e.Parameters[exp.Key] = exp.Value;
            }
            double value = 0;
            try
            {
                // Any evaluation failure, including a result that is not a boxed double, leaves
                // the value at 0.
                value = (double)e.Evaluate();
            }
            catch
            {                
            }

            Dictionary<string, double> vals = new Dictionary<string, double>();
            vals.Add(parameterName, value);
            return vals;

        }

        /// <summary>
        /// Resolves a type from mapping iNewFamMap into dupFamSymbol. It gives null when the
        /// mapping has no folder, else a catalogue row's type. Failing that, when the catalogue is
        /// absent or its columns cover the map, the family's first structural type is duplicated
        /// with the section's dimensions if its parameters fit. If the catalogue's columns fall
        /// short, dupFamSymbol stays as passed and nothing is loaded.
        /// </summary>
        void loadSymbolCatalogueOrNew(Section newSect,
                                      List<MSFamilyMappingInfo> newFmiList,
                                      int iNewFamMap,
                                      ref FamilySymbol dupFamSymbol)
        {
            MSFamilyMappingInfo famMap = newFmiList[iNewFamMap];
            if (string.IsNullOrEmpty(famMap.FamilyPath))
            {
                dupFamSymbol = null;
                return;
            }
            string fUsedfam = Path.Combine(famMap.FamilyPath, famMap.FamilyName) + ".rfa";
            string catalogFilePath = Path.ChangeExtension(fUsedfam, ".txt");
            bool hasCatalogFile = File.Exists(catalogFilePath);
            // Reassigning the parameter changes only the local copy; the caller's section keeps
            // its legs.
            newSect = checkUnequalAngle(famMap, newSect);
            bool parametersMatch;

            dupFamSymbol = loadSymbolFromCatalogueFile(hasCatalogFile, famMap, newSect,
                catalogFilePath, fUsedfam, dupFamSymbol, out parametersMatch);

            if (dupFamSymbol == null && parametersMatch)
            {
                // The family's first structural column or framing type serves as the template for
                // duplication.
                dupFamSymbol = LoadNewSymbol(fUsedfam);

                bool isMatch = checkParametersMatch(famMap, dupFamSymbol);
                if (isMatch)
                {
                    dupFamSymbol = DuplicateSectSetParams(newSect, dupFamSymbol, famMap);
                }
                else
                {
                    dupFamSymbol = null;
                }
            }
        }
        /// <summary>
        /// Returns null for an empty path or a file that does not exist; an exception while loading
        /// is shown in a message box and also gives null.
        /// </summary>
        FamilySymbol LoadNewSymbol(string rfaPath)
        {
            try
            {
                if (rfaPath != string.Empty)
                {
                    if (File.Exists(rfaPath))
                    {
                        return LoadFirstSymbolFromFamily(rfaPath);
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MelriLixText.OpenLogFileError, MessageBoxButtons.OK);
            }
            return null;
        }

        /// <summary>
        /// Finds a structural column or framing type for a family file. Catalogue row names are
        /// loaded one by one until a type lands in either category; failing that, the whole family
        /// is loaded or, if LoadFamily returns false, found in the document by name. Rejected
        /// catalogue types stay loaded in the document. If no type fits, the last one examined is
        /// returned, which may be of another category, or null.
        /// </summary>
        FamilySymbol LoadFirstSymbolFromFamily(string rfapath)
        {
            FamilySymbol famSym = null;
            string csvPath = Path.Combine(Path.GetDirectoryName(rfapath), Path.GetFileNameWithoutExtension(rfapath) + ".txt");
            if (File.Exists(csvPath))
            {
                StreamReader sr = new StreamReader(csvPath);
                string DataString = sr.ReadToEnd();
                sr.Close();
                // Lines are split on Environment.NewLine, so a file whose line endings differ from
                // the platform's yields one element, and the catalogue pass is skipped.
                string[] data = Regex.Split(DataString, Environment.NewLine);
                if (data.Length > 1)
                {
                    string[] items;
                    string searchTerm = ",";
                    for (int i = 1; i < data.Length; i++)
                    {
                        items = data[i].Split(searchTerm.ToCharArray());
                        string symName = items[0];
                        if (symName != null && symName.Trim() != string.Empty)
                        {
                            bool loaded = LoadSymbol(rfapath, symName, out famSym);
                            if (loaded && famSym != null && famSym.Category != null)
                            {
                                string CategoryName = famSym.Category.Name;
                                if (famSym.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || famSym.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                                    return famSym;
                            }
                        }
                    }
                }
            }


            Family fam;
            bool loadedFamily = updater.Document.LoadFamily(rfapath, out fam);
            // A family already in the document does not load again; its types are used instead.
            if (!loadedFamily)
            {
                // The family is matched on the file name without extension, ignoring case.
                fam = new FilteredElementCollector(updater.Document).OfClass(typeof(Family)).Cast<Family>()
                    .FirstOrDefault(f => f.Name.ToLower() == Path.GetFileNameWithoutExtension(rfapath).ToLower());
                loadedFamily = fam != null;
            }
            if (loadedFamily)
            {
                foreach (var famtypeId in fam.GetFamilySymbolIds())
                {
                    object symbolObj = updater.Document.GetElement(famtypeId);
                    famSym = symbolObj as FamilySymbol;
                    if (famSym != null && famSym.Category != null)
                    {
                        string CategoryName = famSym.Category.Name;
                        if (famSym.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns || famSym.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming)
                            return famSym;
                    }
                }
            }
            else
            {
                // Shown only when the family neither loads nor already exists under that name.
                MessageBox.Show("The following Revit Family failed to load.\n\n" + rfapath + "\n\nPlease attempt to manually load this family before importing.");
            }
            return famSym;
        }

        /// <summary>
        /// Returns true only when a catalogue row's type loaded and has all mapped parameters as
        /// Double. Without a matching row but with covering columns, the family's first structural
        /// type becomes duplicateSymbol if its parameters fit, and false is returned so the caller
        /// can keep it as a candidate. A row's type whose parameters fail stays in duplicateSymbol
        /// while false is returned; columns that fall short give null.
        /// </summary>
        bool CheckIfFamilyIsAnExactMatch(Section newSection, MSFamilyMappingInfo fmi,
                                              ref FamilySymbol duplicateSymbol)
        {
            string fUsedfam = Path.Combine(fmi.FamilyPath, fmi.FamilyName + ".rfa");
            string catalogFilePath = Path.ChangeExtension(fUsedfam, ".txt");
            bool hasCatalogFile = File.Exists(catalogFilePath);
            newSection = checkUnequalAngle(fmi, newSection);
            bool parametersMatch;


            duplicateSymbol = loadSymbolFromCatalogueFile(hasCatalogFile, fmi, newSection,
                catalogFilePath, fUsedfam, null, out parametersMatch);

            if (duplicateSymbol == null && parametersMatch)
            {
                duplicateSymbol = LoadNewSymbol(fUsedfam);

                bool isMatch = checkParametersMatch(fmi, duplicateSymbol);
                if (!isMatch)
                {
                    duplicateSymbol = null;
                }
                return false;
            }
            else if (duplicateSymbol != null && parametersMatch)
                return checkParametersMatch(fmi, duplicateSymbol);
            else
                duplicateSymbol = null; //null found match
            return false;
        }
        /// <summary>
        /// Loads one named type from a family file into the document, passing FamilyOption as the
        /// load options, and activates it. Newsymbol is set to null before any attempt, and a
        /// missing file returns false without calling Revit.
        /// </summary>
        bool LoadSymbol(string rfaPath1, string NewSect_name, out FamilySymbol Newsymbol)
        {
            FamilyOption familyOption = new FamilyOption();
            Newsymbol = null;
            if (!File.Exists(rfaPath1))
            {
                return false;
            }

            if (updater.Document.LoadFamilySymbol(rfaPath1, NewSect_name, familyOption, out Newsymbol))
            {
                if (!Newsymbol.IsActive)
                {
                    Newsymbol.Activate();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Writes only ParameterMap entries keyed "spacing", in any case. The key itself, not the
        /// value, is passed as the parameter text, so the Revit parameter named like the key gets
        /// the dimension at that entry's position. E.g. key "Spacing" sixth in the map sets
        /// "Spacing" to D6 divided by LengthRatio.
        /// </summary>
        void SetDoubleSpacing(FamilySymbol familySymbol, Section newSect, MSFamilyMappingInfo familyMap)
        {
            double[] dimensions = { newSect.D1, newSect.D2, newSect.D3,
                                     newSect.D4, newSect.D5, newSect.D6,
                                     newSect.D7, newSect.D8, newSect.D9,
                                     newSect.D10, newSect.D11, newSect.D12};

            int j = -1;
            foreach (var item in familyMap.ParameterMap)
            {
                j++;
                if (item.Key.ToLower() == "spacing")
                {
                    Dictionary<string, double> parameters = getParametersAndValues(item.Key, dimensions, j, familyMap);
                    foreach (KeyValuePair<string, double> kvp in parameters)
                    {
                        foreach (Parameter p in familySymbol.Parameters)
                        {

                            Definition def = p.Definition;
                            if (kvp.Key == def.Name)
                            {
                                if (p.StorageType == StorageType.Double)
                                {
                                    p.Set(kvp.Value / MSDataUnitSystem.Unit.LengthRatio);
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tries Duplicate under symbolName and, after each failure, appends " #n" to the name just
        /// tried, so names grow as "W10", "W10 #1", "W10 #1 #2". After 20 failed attempts it
        /// returns null.
        /// </summary>
        FamilySymbol DuplicateSymbolCheckNames(string symbolName, FamilySymbol familySymbol)
        {
            FamilySymbol dupFamSymbol = null;
            bool isDuplicated = false;
            int counter = 0;
            do
            {
                try
                {
                    dupFamSymbol = (FamilySymbol)familySymbol.Duplicate(symbolName);
                    isDuplicated = true;
                }
                catch
                {
                    counter++;
                    symbolName = symbolName + " #" + counter.ToString();
                    Console.Write(symbolName);
                }
            }
            while (!isDuplicated && counter < 20);
            return dupFamSymbol;
        }

        /// <summary>
        /// Collects every mapping value in map order, so each value's position picks its dimension
        /// in SetSectionParameters. For the two shapes checked by name, extra Revit names are
        /// appended after the map entries. Their values are replaced in CheckExtraRevitParameters,
        /// but their positions must still fall within the twelve dimensions, or
        /// getParametersAndValues returns nothing for them.
        /// </summary>
        void SetSectParameters(Section newSect, FamilySymbol dupFamSymbol, MSFamilyMappingInfo famMap)
        {
            List<string> famParam = new List<string>();
            foreach (var item in famMap.ParameterMap)
            {
                famParam.Add(item.Value);
            }
            if (famMap.Shape.ToString().ToLower() == "steelshs")
            {
                famParam.Add("Inner Fillet");
                famParam.Add("Outer Fillet");
            }
            if (famMap.Shape.ToString().ToLower() == "steelasb")
            {
                famParam.Add("ye");
            }

            SetSectionParameters(famParam, dupFamSymbol, newSect, famMap);
        }

        /// <summary>
        /// Writes each named Double parameter from the dimension at the name's list position,
        /// dividing by LengthRatio to reach Revit units, after CheckExtraRevitParameters may
        /// replace the value. A parameter that refuses the value is logged to the console and
        /// skipped; non-Double parameters are left alone.
        /// </summary>
        void SetSectionParameters(List<string> sParams, FamilySymbol dupFamSymbol, Section newSect, MSFamilyMappingInfo famMap)
        {
            double[] dimensions = { newSect.D1, newSect.D2, newSect.D3, newSect.D4,
                                    newSect.D5, newSect.D6, newSect.D7, newSect.D8,
                                    newSect.D9, newSect.D10, newSect.D11, newSect.D12};

            for (int i = 0; i < sParams.Count; i++)
            {
                Dictionary<string, double> parameters = getParametersAndValues(sParams[i], dimensions, i, famMap);
                foreach (KeyValuePair<string, double> kvp in parameters)
                {
                    foreach (Parameter p in dupFamSymbol.Parameters)
                    {
                        Definition def = p.Definition;
                        if (kvp.Key == def.Name)
                        {
                            if (p.StorageType == StorageType.Double)
                            {
                                try
                                {
                                    double x = CheckExtraRevitParameters(kvp.Key, newSect, kvp.Value);
                                    p.Set(x / MSDataUnitSystem.Unit.LengthRatio);
                                    break;
                                }
                                catch
                                {
                                    Console.Write("Can't write to " + def.Name);
                                }
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }



                    }
                }
                //thickness is not defines so d5 is also used (drawing_curve_thickness)
                if ((newSect.shape == "steelISection" || newSect.shape == "steelChnl"))
                {
                    if ((newSect.D5 > 0))
                    {
                        double r2_factor = 0.5; //channel
                        if (newSect.shape == "steelISection")
                        {
                            r2_factor = 0.6;
                        }
                        foreach (Parameter p in dupFamSymbol.Parameters)
                        {
                            Definition def = p.Definition;
                            if ("r2" == def.Name)
                            {

                                if (p.StorageType == StorageType.Double)
                                {
                                    p.Set(newSect.D5 * r2_factor / MSDataUnitSystem.Unit.LengthRatio);
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }

                        }
                    }
                }

            }
        }
        /// <summary>
        /// Replaces the value for three fixed names, chosen by exact shape string: steelSHS sets
        /// Inner Fillet to D3 and Outer Fillet to twice D3, e.g. D3 0.005 gives 0.005 and 0.01;
        /// steelASB sets ye to half of D1. Any other name or shape keeps the value. The shape test
        /// is case-sensitive, unlike the lowered test in SetSectParameters that appends these
        /// names.
        /// </summary>
        double CheckExtraRevitParameters(string paramName, Section newSect, double value)
        {
            {
                if (newSect.shape.ToString() == "steelSHS")
                {
                    if (paramName == "Inner Fillet")
                    {
                        value = newSect.D3;
                    }
                    if (paramName == "Outer Fillet")
                    {
                        value = 2 * newSect.D3;
                    }
                }
                if (newSect.shape.ToString() == "steelASB")
                {
                    if (paramName == "ye")
                    {
                        value = newSect.D1 / 2;
                    }
                }
                return value;
            }
        }


        /// <summary>
        /// Each of these five helpers wraps the section in its composite-shape class and returns
        /// whatever that class's SetFamilySymbolProperties returns, which DuplicateSectSetParams
        /// passes on as its result.
        /// </summary>
        FamilySymbol SetHaunchSectParameter(Section newSection, FamilySymbol familySymbol)
        {
            HaunchSection hSection = new HaunchSection(newSection);
            return hSection.SetFamilySymbolProperties(familySymbol);
        }
        FamilySymbol SetIPLTSectParameter(Section newSection, FamilySymbol familySymbol)
        {
            PlatedSection platedSection = new PlatedSection(newSection);
            return platedSection.SetFamilySymbolProperties(familySymbol);
        }
        FamilySymbol SetIChanSectParameter(Section newSection, FamilySymbol familySymbol)
        {
            IChanSection iphSection = new IChanSection(newSection);
            return iphSection.SetFamilySymbolProperties(familySymbol);
        }
        FamilySymbol SetIplusISectParameter(Section newSection, FamilySymbol familySymbol)
        {
            DoubleISection section = new DoubleISection(newSection);
            return section.SetFamilySymbolProperties(familySymbol);
        }
        FamilySymbol SetIplusHollowSectParameter(Section newSection, FamilySymbol familySymbol)
        {
            IHollowSection section = new IHollowSection(newSection);
            return section.SetFamilySymbolProperties(familySymbol);
        }

        /// <summary>
        /// Duplicates the default beam type for "beambrace" and the default column type otherwise,
        /// under "Warning! &lt;section name&gt;- not found". If Duplicate throws, for instance
        /// because an earlier warning already took that name, the default type itself is returned
        /// unchanged.
        /// </summary>
        FamilySymbol WarningSymbol(Section newSect, string type)
        {
            string name = "";
            name = "Warning! " + newSect.name + "- not found";
            FamilySymbol dupFamSymbol = null;
            if (type == "beambrace")
            {
                try
                {
                    dupFamSymbol = (FamilySymbol)updater.DefaultBeam.Duplicate(name);
                }
                catch (Exception)
                {
                    dupFamSymbol = updater.DefaultBeam;
                }
            }
            else
            {
                try
                {
                    dupFamSymbol = (FamilySymbol)updater.DefaultColumn.Duplicate(name);
                }
                catch (Exception)
                {
                    dupFamSymbol = updater.DefaultColumn;
                }
            }
            return dupFamSymbol;
        }
    }
}
