/*
 * Maps a composite section to the name of the family that models it, choosing by the start of the
 * section's shape code and by whether the member is framing or a column. An empty string means no
 * family. That covers shapes with no entry, and several shapes that have only a framing family.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelriLix
{
    internal class RenleDorFamily
    {
        /// <summary>
        /// Built on first use and shared by every call; each entry takes the framing flag and the
        /// section and returns a family name.
        /// </summary>
        static Dictionary<string, Func<bool, Section, string>> _familyNames;

        public static string GetFamilyName(bool framing, Section section)
        {
            if (_familyNames == null)
            {
                InitializeRenleDorFamilyNames();
            }

            // A shape is matched by prefix, so a code that merely starts with a key, such as IPLT
            // followed by more text, still maps. No key is a prefix of another, so at most one
            // entry applies.
            if (_familyNames.Any(x => section.shape.StartsWith(x.Key)))
            {
                return _familyNames.Where(x => section.shape.StartsWith(x.Key)).First().Value(framing, section);
            }

            return "";
        }

        private static void InitializeRenleDorFamilyNames()
        {
            //  The dictionary keys match the shape names used by RenleDor.
            //  Matching methods find the families (both User and RenleDor) for each supported section type
            _familyNames = new Dictionary<string, Func<bool, Section, string>>()
            {
                { "I+HS", GetSectionWithHollowSectionFamilyName },
                { "I+I", GetSectionWithMinorISectionFamilyName },
                { "I+[", GetSectionWithChannelOnFlange },
                { "HS+PLT", GetPlatedShsFamilyName },
                { "IPLT", GetPlatedFamilyName },
                { "HCH", GetHaunchFamilyName },
            };
        }

        private static string GetHaunchFamilyName(bool framing, Section section)
        {
            if (!framing)
            {
                return "";
            }

            if (!(section.D10 > 0.001)) //  if the haunch doesn't go all the way to top flange
            {
                return "I section with haunch";
            }

            // Any D10 above 0.001, for example 0.05, selects the independent haunch family.
            return "I section with independent haunch";
        }

        private static string GetPlatedShsFamilyName(bool framing, Section section)
        {
            // Both arguments are ignored, so framing and columns get the same family.
            return "SHS-Structural Hollow Section with Plates";
        }

        private static string GetPlatedFamilyName(bool framing, Section section)
        {
            if (!framing)
            {
                return "";
            }

            // A steel type containing UC anywhere selects the universal column family; any other
            // steel type gets the beam family.
            if (!section.MsSteelType.Contains("UC"))
            {
                return "UB-Universal Beams with Plates";
            }

            return "UC-Universal Columns with Plates";
        }

        private static string GetSectionWithMinorISectionFamilyName(bool framing, Section section)
        {
            if (framing)
            {
                if (!section.MsSteelType.Contains("UC"))
                {
                    return "UB-Universal Beams with Minor Axis I Section";
                }

                return "UC-Universal Columns with Minor Axis I Section";
            }

            //  NB: the steel family names are used with "-Column"
            //	on the end for columns.
            if (!section.MsSteelType.Contains("UC"))
            {
                return "UB-Universal Beams with Minor Axis I Section-Column";
            }

            return "UC-Universal Columns with Minor Axis I Section-Column";
        }

        private static string GetSectionWithChannelOnFlange(bool framing, Section section)
        {
            // For framing the beam family is returned even for UC steel types; columns get no
            // family.
            if (!framing)
            {
                return "";
            }

            return "UB-Universal Beams with Channel on flange";
        }

        private static string GetSectionWithHollowSectionFamilyName(bool framing, Section section)
        {
            if (framing)
            {
                if (!section.MsSteelType.Contains("UC"))
                {
                    return "UB-Universal Beams with Minor Axis Hollow Section";
                }

                return "UC-Universal Columns with Minor Axis Hollow Section";
            }

            //  NB: the steel family names are used with "-Column"
            //	on the end for columns.
            if (!section.MsSteelType.Contains("UC"))
            {
                return "UB-Universal Beams with Minor Axis Hollow Section-Column";
            }

            return "UC-Universal Columns with Minor Axis Hollow Section-Column";
        }
    }
}
