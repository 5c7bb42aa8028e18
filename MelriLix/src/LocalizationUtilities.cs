/*
 * Holds display strings and steel family mapping tables that the add-in shares as static fields.
 * initializeRevitString reads the UI culture and picks a language resource library next to the
 * running executable. It then replaces the English defaults for category and load-nature names
 * with strings loaded from that library through Win32 LoadLibrary and LoadString, keeping each
 * default whenever a lookup fails. The library handle is cached in a static field after the first
 * load, so the resource file name must be chosen before any string is fetched. setMSFamilyMapInfo
 * separately fills the ssSteelDouble list with the built-in double steel section mappings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

using TalvaTo;

namespace MelriLix
{
    public class LocalizationUtilities
    {
        #region Declarations
        /// <summary>
        /// Returns the module handle used by LoadString, or IntPtr.Zero when the library cannot be
        /// loaded; SetLastError lets the cause be read afterwards through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", SetLastError = true)]
        private static extern IntPtr LoadLibrary(string libPath);

        /// <summary>
        /// Copies the string resource with the given id into the buffer, truncating to size minus
        /// one characters, and returns the number of characters copied, or zero when the module has
        /// no such string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern int LoadString(IntPtr module, int resourceId,
        System.Text.StringBuilder strResource, int size);

        /// <summary>
        /// String-table ids looked up in the language library; the English text beside each is the
        /// default kept in the matching cs field when the lookup fails.
        /// </summary>
        private const int IDS_LOAD_NATURE_SNOW = 42602;  //"Snow"
        private const int IDS_LOAD_NATURE_DEAD = 42599;  //"Dead"
        private const int IDS_LOAD_NATURE_LIVE = 42600;  //"Live"
        private const int IDS_LOAD_NATURE_SEISMIC = 42606;  //"Seismic"
        private const int IDS_LOAD_NATURE_TEMP = 42605;  //"Temperature"
        private const int IDS_LOAD_NATURE_WIND = 42601;  //"Wind"
        private const int IDS_LOAD_NATURE_ROOF_LIVE = 42603; //"Roof Live"
        private const int IDS_LOAD_NATURE_ACCIDENTAL = 42604;    //"Accidental"
        private const int IDS_STRUCTURAL_FRAMING = 10830; //"Structural Framing"
        private const int IDS_STRUCTURAL_COLUMNS = 39970; //"Structural Columns"
        
        #endregion Declarations

        #region Variables
        /// <summary>
        /// English defaults that initializeRevitString overwrites in place with localized text;
        /// code that reads these before that call, or after a failed lookup, sees the English
        /// value.
        /// </summary>
        public static String csAccidental = "Accidental";
        public static String csDead = "Dead";
        public static String csLive = "Live";
        public static String csRoofLive = "Roof Live";
        public static String csSeismic = "Seismic";
        public static String csSnow = "Snow";
        public static String csTemperature = "Temperature";
        public static String csWind = "Wind";
        public static String csStructuralFraming = "Structural Framing";
        public static String csStructuralColumns = "Structural Columns";        
        // It was found that these parameters are not locale specific(always stored in MS English name)
        // Even if the locale is chinese the parameters will have english names
        public static String bFamilyParameter = "b";
        public static String hFamilyParameter = "h";
        public static String h1FamilyParameter = "h1";
        public static String seatFamilyParameter = "Seat";
        public static String widthFamilyParameter = "Width";
        public static String depthFamilyParameter = "Depth";
        public static String dFamilyParameter = "d";
        public static String stemWidthFamilyParameter = "Stem Width";
        public static String slabDepthFamilyParameter = "Slab Depth";
        /// <summary>
        /// File name of the language library, resolved against the directory of the running
        /// executable by getResourcePath; initializeRevitString swaps it for a culture-specific
        /// name before the first load.
        /// </summary>
        private static String csRevitResourcePath = "RevitENU.dll";
        #endregion Variables

        #region Variables for Predefined Values
        /// <summary>
        /// Holds several alternative names for one predefined family, written in different scripts
        /// and followed by a UserDefined entry.
        /// </summary>
        public static String[] csPrecastInvertedTee = { "Precast - Inverted Tee", "프리캐스트-반전된 T", "プレキャスト - 逆T字型", "Prefabbricato - Raccordo a T invertita", "UserDefined" };
        public static String[] ssHaunch = { "I section with independent haunch" };
        public static String[] ssHaunch1 = { "I section with haunch" };
        public static String[] ssIplusIsect = { "UB-Universal Beams with Minor Axis I Section", "UC-Universal Columns with Minor Axis I Section", "UB-Universal Beams with Minor Axis I Section-Column", "UC-Universal Columns with Minor Axis I Section-Column" };
        public static String[] ssIplusHollowsect = { "UB-Universal Beams with Minor Axis Hollow Section", "UC-Universal Columns with Minor Axis Hollow Section", "UB-Universal Beams with Minor Axis Hollow Section-Column", "UC-Universal Columns with Minor Axis Hollow Section-Column" };
        public static String[] ssIplusPlates = { "UB-Universal Beams with Plates", "UC-Universal Columns with Plates" };
        public static String[] ssHollowSectionPlusPlates = { "SHS-Structural Hollow Section with Plates" };
        public static String[] ssIplusChan = { "UB-Universal Beams with Channel on flange", "UC-Universal Columns with Channel on flange" };
        /// <summary>
        /// Null until setMSFamilyMapInfo runs; each call replaces it with a new list.
        /// </summary>
        public static List<MSFamilyMappingInfo> ssSteelDouble;
        #endregion Variables for Predefined Values

        #region Methods
        #region setBuiltinSteelFamilyMapInfo
        /// <summary>
        /// Builds 19 entries: 5 double I-sections, 4 back-to-back and 4 toe-to-toe double channels,
        /// 4 double hollow sections and 2 double tees. Each block pairs its name array with a
        /// standard-code array by index, so the two arrays must keep the same length and order.
        /// Always returns true.
        /// </summary>
        public static bool setMSFamilyMapInfo()
        {

            #region set the FamilyTypes for Double UB-Universal Beams, Double UC-Universal Columns, Double RSJ-Rolled Steel Joists, Double UB-Universal Beams-Column and Double UC-Universal Columns-Column
            String[] AllSectionTypes = { "Double UB-Universal Beams", "Double UC-Universal Columns", "Double RSJ-Rolled Steel Joists", "Double UB-Universal Beams-Column", "Double UC-Universal Columns-Column" };
            String[] AllSectionTypesStandard = { "UB", "UC", "RSJ", "UB", "UC" };
            // A fresh list on each call, so entries from an earlier call are discarded rather than
            // duplicated.
            ssSteelDouble = new List<MSFamilyMappingInfo>();

            foreach (var ss in AllSectionTypes.Select((Value, Index) => new { Value, Index }))
            {
                MSFamilyMappingInfo sm = new MSFamilyMappingInfo();
                sm.FamilyName = ss.Value;
                sm.FamilyPath = "";
                sm.Shape = SectionShape.SteelIDouble;

                sm.SectionType = AllSectionTypesStandard[ss.Index];
                sm.ParameterMap = new Dictionary<string, string>();
                // Each entry gets its own dictionary, so later removals or rewrites on one
                // mapping's ParameterMap do not reach the others.
                sm.ParameterMap.Add("D", "d");
                sm.ParameterMap.Add("B", "bf");
                sm.ParameterMap.Add("tw", "tw");
                sm.ParameterMap.Add("T", "tf");
                // The value here is a formula string rather than a plain parameter name.
                sm.ParameterMap.Add("r1", "k=r1+T; r1=k-tf");
                sm.ParameterMap.Add("[Spacing]", "Space");
                // Only names ending in "-Column" become column mappings: "Double UB-Universal
                // Beams-Column" gives false and "Double UB-Universal Beams" gives true.
                sm.IsFramingElement = !sm.FamilyName.EndsWith("-Column");
                ssSteelDouble.Add(sm);
            }
            #endregion
            #region set the FamilyTypes for Double C-Channels, Double PFC, Double C-Channels-Column and Double PFC-Column
            String[] AllSectionTypes1 = { "Double C-Channels ][", "Double PFC ][", "Double C-Channels ][-Column", "Double PFC ][-Column" };
            String[] AllSectionTypesStandard1 = { "Chan", "PFC", "Chan", "PFC" };

            foreach (var ss in AllSectionTypes1.Select((Value, Index) => new { Value, Index }))
            {
                MSFamilyMappingInfo sm = new MSFamilyMappingInfo();
                sm.FamilyName = ss.Value;
                sm.FamilyPath = "";
                sm.Shape = SectionShape.SteelChanBBDouble;
                sm.SectionType = AllSectionTypesStandard1[ss.Index];
                sm.ParameterMap = new Dictionary<string, string>();
                sm.ParameterMap.Add("D", "d");
                sm.ParameterMap.Add("B", "bf");
                sm.ParameterMap.Add("tw", "tw");
                sm.ParameterMap.Add("T", "tf");
                // Only the PFC variants get an r1 entry; plain C-channel mappings have no r1 key.
                if (ss.Value.Contains("PFC"))
                {
                    sm.ParameterMap.Add("r1", "k=T+r1; r1=k-tf");
                }
                sm.ParameterMap.Add("[Spacing]", "Space");
                sm.IsFramingElement = !sm.FamilyName.EndsWith("-Column");
                ssSteelDouble.Add(sm);
            }
            String[] AllSectionTypes2 = { "Double C-Channels [ ]", "Double PFC [ ]", "Double C-Channels [ ]-Column", "Double PFC [ ]-Column" };
            foreach (var ss in AllSectionTypes2.Select((Value, Index) => new { Value, Index }))
            {
                MSFamilyMappingInfo sm = new MSFamilyMappingInfo();
                sm.FamilyName = ss.Value;
                sm.FamilyPath = "";
                sm.Shape = SectionShape.SteelChanTTDouble;
                // Reuses the channel standard codes by index, which lines up because this name
                // array lists the same four sections in the same order.
                sm.SectionType = AllSectionTypesStandard1[ss.Index];
                sm.ParameterMap = new Dictionary<string, string>();
                sm.ParameterMap.Add("D", "d");
                sm.ParameterMap.Add("B", "bf");
                sm.ParameterMap.Add("tw", "tw");
                sm.ParameterMap.Add("T", "tf");
                if (ss.Value.Contains("PFC"))
                {
                    sm.ParameterMap.Add("r1", "k=T+r1; r1=k-tf");
                }
                sm.ParameterMap.Add("[Spacing]", "Space");
                sm.IsFramingElement = !sm.FamilyName.EndsWith("-Column");
                ssSteelDouble.Add(sm);
            }
            #endregion
            #region set the FamilyTypes for Double Rectangular Hollow Sections, Double Square Hollow Sections, Double Rectangular Hollow Sections-Column and Double Square Hollow Sections-Column
            String[] AllSectionTypes3 = { "Double Rectangular Hollow Sections", "Double Square Hollow Sections", "Double Rectangular Hollow Sections-Column", "Double Square Hollow Sections-Column" };
            String[] AllSectionTypesStandard3 = { "RHS", "SHS", "RHS", "SHS" };

            foreach (var ss in AllSectionTypes3.Select((Value, Index) => new { Value, Index }))
            {
                MSFamilyMappingInfo sm = new MSFamilyMappingInfo();
                sm.FamilyName = ss.Value;
                sm.FamilyPath = "";
                sm.Shape = SectionShape.SteelSHSDouble;
                sm.SectionType = AllSectionTypesStandard3[ss.Index];
                sm.ParameterMap = new Dictionary<string, string>();
                // Hollow sections map depth and width to Ht and b and use one wall thickness t,
                // with no flange or root entries.
                sm.ParameterMap.Add("D", "Ht");
                sm.ParameterMap.Add("B", "b");
                sm.ParameterMap.Add("t", "t");
                sm.ParameterMap.Add("[Spacing]", "Space");
                sm.IsFramingElement = !sm.FamilyName.EndsWith("-Column");
                ssSteelDouble.Add(sm);
            }
            #endregion
            #region set the FamilyTypes for Double T-Tees from Universal Beams and Double T-Tees from Universal Columns
            String[] AllSectionTypes4 = { "Double T-Tees from Universal Beams", "Double T-Tees from Universal Columns" };
            String[] AllSectionTypesStandard4 = { "UBT", "UCT" };

            foreach (var ss in AllSectionTypes4.Select((Value, Index) => new { Value, Index }))
            {
                MSFamilyMappingInfo sm = new MSFamilyMappingInfo();
                sm.FamilyName = ss.Value;
                sm.FamilyPath = "";
                sm.Shape = SectionShape.SteelTeeDouble;

                sm.SectionType = AllSectionTypesStandard4[ss.Index];
                sm.ParameterMap = new Dictionary<string, string>();
                sm.ParameterMap.Add("D", "d");
                sm.ParameterMap.Add("B", "bf");
                sm.ParameterMap.Add("tw", "tw");
                sm.ParameterMap.Add("T", "tf");
                sm.ParameterMap.Add("r1", "k=T+r1; r1=k-tf");
                sm.ParameterMap.Add("[Spacing]", "Space");
                // None of the tee names end in "-Column", so both tee entries are framing
                // mappings.
                sm.IsFramingElement = !sm.FamilyName.EndsWith("-Column");

                ssSteelDouble.Add(sm);
            }
            #endregion
            return true;
        }
        #endregion setBuiltinSteelFamilyMapInfo

        #region setUICulturePerRegistrySetting
        public static bool setUICulturePerRegistrySetting()
        {
            return false;
        }
        #endregion
        
        #region initializeRevitString
        // this must be the first method to be called in the startup
        public static void initializeRevitString()
        {
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
            // Other Chinese tags such as zh-TW have language code "zh", match no case and keep the
            // English library.
            switch (ui.IetfLanguageTag == "zh-CN" ? ui.IetfLanguageTag : ui.TwoLetterISOLanguageName)
            {
                // Chinese is matched by the full tag, the other languages by the language code, so
                // a tag such as "ko-KR" picks the Korean library.
                case "zh-CN":
                    csRevitResourcePath = "RevitCHS.dll";
                    break;
                case "ko":
                    csRevitResourcePath = "RevitKOR.dll";
                    break;
                case "ja":
                    csRevitResourcePath = "RevitJPN.dll";
                    break;
                case "it":
                    csRevitResourcePath = "RevitITA.dll";
                    break;
                case "fr":
                    csRevitResourcePath = "RevitFRA.dll";
                    break;
                default:
                    break;
            }
            // A missing resource or a failed load returns null, which keeps the English default.
            csStructuralColumns = getStringFromRevitResource(IDS_STRUCTURAL_COLUMNS) ?? csStructuralColumns;
            csStructuralFraming = getStringFromRevitResource(IDS_STRUCTURAL_FRAMING) ?? csStructuralFraming;

            csAccidental = getStringFromRevitResource(IDS_LOAD_NATURE_ACCIDENTAL) ?? csAccidental;
            csDead = getStringFromRevitResource(IDS_LOAD_NATURE_DEAD) ?? csDead;
            csLive = getStringFromRevitResource(IDS_LOAD_NATURE_LIVE) ?? csLive;
            csRoofLive = getStringFromRevitResource(IDS_LOAD_NATURE_ROOF_LIVE) ?? csRoofLive;
            csSeismic = getStringFromRevitResource(IDS_LOAD_NATURE_SEISMIC) ?? csSeismic;
            csSnow = getStringFromRevitResource(IDS_LOAD_NATURE_SNOW) ?? csSnow;
            csTemperature = getStringFromRevitResource(IDS_LOAD_NATURE_TEMP) ?? csTemperature;
            csWind = getStringFromRevitResource(IDS_LOAD_NATURE_WIND) ?? csWind;
            
        }
        #endregion
        
        #region getResourcePath
         
        /// <summary>
        /// Takes the directory of the main module of the current process, keeping its trailing
        /// backslash through position + 1, and appends csRevitResourcePath. For C:\App\host.exe the
        /// result is C:\App\ followed by the library name. When the path has no backslash, position
        /// is -1 and only the bare file name is returned.
        /// </summary>
        private static  String getResourcePath()
        {
            Process currentProcess = Process.GetCurrentProcess();
            String sRevitPath = currentProcess.MainModule.FileName; // this may not always be the Revit install path

            int position = sRevitPath.LastIndexOf('\\');
            String sRevitResource = sRevitPath.Substring(0, position + 1);
            sRevitResource += csRevitResourcePath;

            return sRevitResource;
        }
        #endregion
        
        #region getStringFromRevitResource
        
        /// <summary>
        /// Loads the library on first use and caches its handle in m_moduleRes, so later calls
        /// reuse it even if csRevitResourcePath changes afterwards. A zero handle from a failed
        /// load is tried again on the next call. Returns the resource text, or null when LoadString
        /// copies nothing or any exception is thrown, which the callers turn into their English
        /// default.
        /// </summary>
        private static String getStringFromRevitResource(int resId)
        {
            try
            {
                if (m_moduleRes == IntPtr.Zero)
                {
                    String pathOfResources = getResourcePath();
                    m_moduleRes = LoadLibrary(pathOfResources);
                }

                // The buffer holds 256 characters, so longer resources come back cut short.
                StringBuilder str = new StringBuilder(256);
                if (LoadString(m_moduleRes, resId, str, str.Capacity) > 0)
                    return str.ToString();
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion
        
        /// <summary>
        /// Library handle shared by all lookups; zero means nothing is loaded yet or the last load
        /// failed.
        /// </summary>
        private static  IntPtr m_moduleRes = IntPtr.Zero;
        #endregion Methods
    }
}
