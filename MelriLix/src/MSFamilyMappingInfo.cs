/*
 * Describes how one steel section family maps onto a Revit family: its shape, standard code,
 * parameter-name map, file location and flags. setFullFamilyPath turns a stored path that may
 * contain tokens into a real directory. CheckShape and CheckSectionShapeVariations test a
 * FamilySymbol against the mapping and refine Shape and ParameterMap to the variant found. Because
 * this is a struct, changes to Shape, FamilyPath and HasSwappedLegs land only on the instance the
 * method runs on. ParameterMap, however, is a reference shared with every copy, so its key
 * removals show through all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.Revit.DB;


using TalvaTo;

namespace MelriLix
{
    public struct MSFamilyMappingInfo
    {
        /// <summary>
        /// Some values hold comma-separated parameter names or formula strings rather than a single
        /// name; the shape checks below read the comma-separated form.
        /// </summary>
        public Dictionary<String, String> ParameterMap;
        public SectionShape Shape;
        public bool IsFramingElement;
        public bool IsDefaultSection;
        public bool IsUsersDatabase;
        public bool HasSwappedLegs; // To mark the sections with swapped legs. Used only for Unequal Angle double sections.
        public String SectionType;
        public String FamilyName;
        public String FamilyPath;
        public int DefaultYear;

        #region Methods
        /// <summary>
        /// Delegates to SectionShapeHelper and copies its swapped-legs flag, parameters and shape
        /// back only when it reports a match; on no match this mapping is left unchanged.
        /// </summary>
        public bool CheckSectionShapeVariations(FamilySymbol section)
        {

            SectionShapeHelper worker = new SectionShapeHelper(ParameterMap, Shape);

            if (worker.CheckSectionShapeVariations(section))
            {
                HasSwappedLegs = worker.HasSwappedLegs;
                ParameterMap = worker.Parameters;
                Shape = worker.Shape;//This should be the last statement
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does nothing when FamilyPath is empty. Otherwise it substitutes the year token, resolves
        /// relative and user-defined forms, and then picks a directory through existence checks.
        /// The default library path is the last resort and is used without checking that it exists.
        /// </summary>
        public void setFullFamilyPath(String defaultLibraryPath, String userDefPath, String rvtYear, bool framing)
        {
            string newFamilyPath = "";
            if (!string.IsNullOrEmpty(FamilyPath))
            {
                string path = FamilyPath;
                // The path is upper-cased here, so the later "[UDP]" and "renledor" checks do not
                // depend on case.
                path = path.ToUpper().Replace("[RVTYR]", rvtYear);
                // When both paths name a known country and the two differ, the default library
                // path is switched to the package's country, becoming lower-case in the process.
                string countryInPackagePath = getCountryFromPath(path);
                string countryInDefaultPath = getCountryFromPath(defaultLibraryPath);
                if (countryInPackagePath != countryInDefaultPath && !string.IsNullOrEmpty(countryInDefaultPath) && !string.IsNullOrEmpty(countryInPackagePath))
                {
                    //replace the default library path with path from package. this is required because we are not using the same DSD file in all packages(AUS...)
                    defaultLibraryPath = defaultLibraryPath.ToLower().Replace(countryInDefaultPath, countryInPackagePath);
                }


                // A leading backslash marks a path relative to the default library.
                if (path.StartsWith("\\"))
                {
                    path = path.Substring(1);
                    // Ensures exactly one separator between the library path and the relative
                    // part.
                    if (!defaultLibraryPath.EndsWith("\\")) { defaultLibraryPath += "\\"; }

                    if (path.ToLower().Contains("renledor"))
                    {
                        string programDataLibraryPath = @"C:\ProgramData\RenleDor\RevitAddin\";
                        // Paths that mention the add-in's own folder ignore the rest of their text
                        // and point at a fixed ProgramData tree. That tree is built from the year
                        // and the framing flag and ends in Steel.
                        string framingColumn = framing ? @"\Structural Framing" : @"\Structural Columns";
                        newFamilyPath = programDataLibraryPath + rvtYear + framingColumn + @"\Steel";
                    }
                    else
                    {
                        string tmpPath = defaultLibraryPath.ToLower() + path.ToLower();
                        newFamilyPath = string.Join(@"\", tmpPath.Split('\\').Distinct());
                    }

                }
                else if (path.ToUpper().StartsWith("[UDP]"))
                {
                    // path is already upper-case, so only the token itself is replaced by
                    // userDefPath.
                    newFamilyPath = path.ToUpper().Replace("[UDP]", userDefPath);
                }
                else
                {
                    newFamilyPath = path;
                }

                // Falls back from the resolved path to the token-substituted path and then to the
                // default library path, so a missing directory is replaced rather than kept.
                if (Directory.Exists(newFamilyPath))
                {
                    FamilyPath = newFamilyPath;
                }
                else if (Directory.Exists(path))
                {
                    FamilyPath = path;
                }
                else
                {
                    FamilyPath = defaultLibraryPath;
                }
            }
        }

        /// <summary>
        /// Returns the first entry of GlobalData.KnownCountryPaths, lower-cased, that appears in
        /// the path followed by a backslash or at its end, ignoring case. List order decides when
        /// several entries match, and an empty string means none matched.
        /// </summary>
        private string getCountryFromPath(string path)
        {
            foreach (var item in GlobalData.KnownCountryPaths)
            {
                if (path.ToLower().Contains(item.ToLower() + @"\") || path.ToLower().EndsWith(item.ToLower()))
                {
                    return item.ToLower();
                }
            }
            return "";
        }

        #region Revit/RenleDor Section
        /// <summary>
        /// Checks the family symbol against the shape of this mapping and updates the shape and parameter map.
        /// </summary>
        /// <param name="fs"></param>
        /// <returns></returns>
        public bool CheckShape(FamilySymbol fs)
        {
            bool bSectionMatch = true;
            if (fs != null)
            {
                switch(Shape)
                {
                    case SectionShape.SteelEqAng:
                    case SectionShape.SteelEqAngLL: EqualAngleSection(fs, ref bSectionMatch); break;
                    case SectionShape.SteelUnEqAng: UnequalAngleSection(fs, ref bSectionMatch); break;
                    case SectionShape.SteelSHS: SquareSteelSection(fs, ref bSectionMatch); break;
                    case SectionShape.SteelChnl: SteelChannelSection(fs, ref bSectionMatch); break;
                    case SectionShape.SteelCellular: SteelCellularSection(fs, ref bSectionMatch); break;
                        
                }
            }
            else bSectionMatch = false;
            return bSectionMatch;
        }

        /// <summary>
        /// Treats the A value as a comma-separated list of parameter names whose double values must
        /// all lie within 0.001 of the first. For A = "b, d" with b 0.25 and d 0.2505, the
        /// difference of 0.0005 passes. Names that are absent or not stored as doubles are passed
        /// over, so if the first is absent the rest are compared with 0. Without a comma in A, the
        /// section does not match.
        /// </summary>
        private void EqualAngleSection(FamilySymbol fs, ref bool sectionMatch)
        {
            // Update spacing by parameter
            String sA = null, sSingleOrDouble = null;
            double d1 = 0;
            ParameterMap.TryGetValue("Single/Double", out sSingleOrDouble);
            ParameterMap.TryGetValue("A", out sA);
            if (!String.IsNullOrEmpty(sA) && sA.Contains(","))
            {
                // Removing white spaces since the comparison may fail on them
                sA = sA.Replace(" ", "");
                String[] sData = sA.Split(',');
                for (int i = 0; i < sData.Length; i++)
                {
                    foreach (Parameter para in fs.Parameters)
                    {
                        Definition d = para.Definition;
                        if (d.Name == sData[i])
                        {
                            if (para.StorageType == StorageType.Double)
                            {
                                double Value = para.AsDouble();
                                if (i == 0)
                                { d1 = Value; break; }
                                else if (Math.Abs(d1 - Value) > 0.001)
                                {
                                    sectionMatch = false;
                                    return;
                                }
                                break;
                            }
                            else
                                break;
                        }
                    }
                }
                // After a pass, a Double setting selects the back-to-back angle shape; any other
                // setting selects the single angle and drops the Spacing entry.
                if (!String.IsNullOrEmpty(sSingleOrDouble) && sSingleOrDouble.ToLower() == "double")
                    Shape = SectionShape.SteelEqAngLL;
                else
                {
                    Shape = SectionShape.SteelEqAng;
                    ParameterMap.Remove("Spacing");
                }
                ParameterMap.Remove("Single/Double");
            }
            else
                sectionMatch = false;
        }

        /// <summary>
        /// Runs the same agreement check on the comma-separated D names, but it can only clear the
        /// match. It changes neither Shape nor the map, and a D value without a comma leaves the
        /// match true.
        /// </summary>
        private void SquareSteelSection(FamilySymbol fs, ref bool sectionMatch)
        {
            if (fs != null)
            {
                String sD = null;
                double d1 = 0;
                ParameterMap.TryGetValue("D", out sD);
                // Update width and depth if they are same
                if (!String.IsNullOrEmpty(sD) && sD.Contains(","))
                {
                    // Removing white spaces since the comparison may fail on them
                    sD = sD.Replace(" ", "");
                    String[] sData = sD.Split(',');
                    for (int i = 0; i < sData.Length; i++)
                    {
                        foreach (Parameter para in fs.Parameters)
                        {
                            Definition d = para.Definition;
                            if (d.Name == sData[i])
                            {
                                if (para.StorageType == StorageType.Double)
                                {
                                    double Value = para.AsDouble();
                                    if (i == 0)
                                    { d1 = Value; break; }
                                    else if (Math.Abs(d1 - Value) > 0.001)
                                    {
                                        sectionMatch = false;
                                        return;
                                    }
                                    break;
                                }
                                else
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Never fails the match: a Double setting picks the back-to-back channel shape, otherwise
        /// Spacing is dropped, and Single/Double is removed in either case.
        /// </summary>
        private void SteelChannelSection(FamilySymbol fs, ref bool sectionMatch)
        {
            // Update spacing by parameter
            String sSingleOrDouble = null;
            ParameterMap.TryGetValue("Single/Double", out sSingleOrDouble);
            if (!String.IsNullOrEmpty(sSingleOrDouble) && sSingleOrDouble.ToLower() == "double")
                Shape = SectionShape.SteelChanBBDouble; // This will be the initial one. Actual Shape must be identified when sections are loaded
            else ParameterMap.Remove("Spacing");
            ParameterMap.Remove("Single/Double");
        }

        /// <summary>
        /// An End Hole Start value containing "non-equidistant", in any case, selects the
        /// start-distance cellular shape; otherwise S end is dropped. The End Hole Start key is
        /// always removed, and the match is never cleared.
        /// </summary>
        private void SteelCellularSection(FamilySymbol fs, ref bool sectionMatch)
        {
            // Update spacing by parameter
            String sEquiState = null;
            if (sEquiState == null) ParameterMap.TryGetValue("End Hole Start", out sEquiState);
            if (!String.IsNullOrEmpty(sEquiState) && sEquiState.ToLower().Contains("non-equidistant"))
                Shape = SectionShape.SteelCellularStartDist;
            else ParameterMap.Remove("S end");
            ParameterMap.Remove("End Hole Start");
        }

        /// <summary>
        /// Single angles only lose Spacing and pass. Double angles pass only when a Long/Short Leg
        /// option exists and the legs differ by at least 0.001. The option text is matched
        /// case-sensitively, and an unlisted option passes with Shape unchanged. For Both with A
        /// 0.3 and B 0.5, A is shorter, so the short-leg shape is chosen and HasSwappedLegs becomes
        /// true.
        /// </summary>
        private void UnequalAngleSection(FamilySymbol fs, ref bool sectionMatch)
        {
            String sLongOrShortLegInTheBack = null, sSingleOrDouble = null;
            ParameterMap.TryGetValue("Single/Double", out sSingleOrDouble);
            if (!String.IsNullOrEmpty(sSingleOrDouble) && sSingleOrDouble.ToLower() == "double")
            {
                ParameterMap.TryGetValue("Long/Short Leg", out sLongOrShortLegInTheBack);

                String sLA = null;
                String sLB = null;
                double dLegA = 0.0;
                double dLegB = 0.0;
                bool bLegsAreEqual = false;
                ParameterMap.TryGetValue("A", out sLA);
                ParameterMap.TryGetValue("B", out sLB);
                GetValuesOfLegs(fs,sLA, sLB, ref dLegA, ref dLegB);
                // If neither leg parameter is found, both stay 0, count as equal and fail the
                // match.
                bLegsAreEqual = Math.Abs(dLegA - dLegB) < 0.001;
                if (!String.IsNullOrEmpty(sLongOrShortLegInTheBack) && !bLegsAreEqual)
                {
                    switch (sLongOrShortLegInTheBack)
                    {
                        case "Both":
                            Shape = ((dLegA < dLegB) ? SetSLBB() : SetLLBB()); break;
                        case "Long Leg":
                            Shape = SectionShape.SteelUnEqAngLLBB;
                            break;
                        case "Short Leg":
                            Shape = SectionShape.SteelUnEqAngSLBB;
                            break;
                    }
                }
                else
                {
                    sectionMatch = false;// If no leg option is given or the section has legs of same length, set match to false to search for rest of the definitions
                    return;
                }
            }
            else
                ParameterMap.Remove("Spacing");
            ParameterMap.Remove("Long/Short Leg");
            ParameterMap.Remove("Single/Double");
        }

        /// <summary>
        /// Reads double-valued parameters named sLegA or sLegB. Later matches overwrite earlier
        /// ones, and a leg that is never matched keeps its incoming value. When both names are
        /// equal, only legA is set.
        /// </summary>
        private void GetValuesOfLegs(FamilySymbol fs, String sLegA, String sLegB, ref double legA, ref double legB)
        {
            foreach (Parameter para in fs.Parameters)
            {
                Definition d = para.Definition;
                if (para.StorageType == StorageType.Double)
                {
                    if (d.Name == sLegA)
                    {
                        legA = para.AsDouble();
                    }
                    else if (d.Name == sLegB)
                    {
                        legB = para.AsDouble();
                    }
                }
            }
        }

        /// <summary>
        /// Sets HasSwappedLegs as a side effect before returning the shape, so it must run on the
        /// instance whose flag should change.
        /// </summary>
        private SectionShape SetSLBB()
        {
            HasSwappedLegs = true;
            return SectionShape.SteelUnEqAngSLBB;
        }

        /// <summary>
        /// Clears HasSwappedLegs, so a mapping checked earlier with swapped legs does not keep the
        /// flag.
        /// </summary>
        private SectionShape SetLLBB()
        {
            HasSwappedLegs = false;
            return SectionShape.SteelUnEqAngLLBB;
        }
        #endregion Revit Section

        #endregion
    }
}
