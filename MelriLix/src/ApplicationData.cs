using Autodesk.Revit.UI;
using System;
using System.Windows.Forms;

namespace MelriLix
{
    /// <summary>
    /// Contains properties that are static for the session/AppDomain.
    /// Checks if values already exist in the structure before calling on a resource.
    /// In other words, it is lazy. Once a property is evaluated, it will not be changed.
    /// </summary>
    class ApplicationData
    {
        /// <summary>
        /// Each cached value stays unset until its property is first read, and is then kept for the
        /// rest of the AppDomain.
        /// </summary>
        static string _userDefinedLibraryPath;
        static string _libraryRootPath;
        static string _revitYear;
        static UIApplication _revit;

        /// <summary>
        /// Must run before RevitYear or MetricLibraryRootPath is read, because both dereference
        /// _revit.
        /// </summary>
        public static void Initialize(UIApplication revit)
        {
            _revit = revit;
        }

        /// <summary>
        /// Gets the path to a directory set in the registry.
        /// </summary>
        public static string UserDefinedLibraryPath
        {
            get
            {
                // A blank result is not cached, so an empty registry value is read again on every
                // access.
                if (string.IsNullOrWhiteSpace(_userDefinedLibraryPath))
                {
                    _userDefinedLibraryPath = GetUserDefinedLibraryPath();
                }
                return _userDefinedLibraryPath;
            }
        }

        /// <summary>
        /// Path to the master metric library. This isn't the metric folder:
        /// it's one directory level up.
        /// </summary>
        public static string MetricLibraryRootPath
        {
            get
            {
                // When the lookup fails, the value stays null, so the message box can appear again
                // on each later read.
                if (string.IsNullOrWhiteSpace(_libraryRootPath))
                {
                    _libraryRootPath = GetLibraryRootPath();
                }
                return _libraryRootPath;
            }
        }

        /// <summary>
        /// Display name for revit version year. Revit returns the string in format [year].[version number].0.[build number]
        /// </summary>
        public static string RevitYear
        {
            get
            {
                // Keeps only the first four characters, so a version string such as "2021.1.0.123"
                // gives "2021". Strings shorter than four characters throw.
                if (string.IsNullOrWhiteSpace(_revitYear))
                {
                    _revitYear = _revit.Application.VersionNumber.ToString().Substring(0,4);
                }
                return _revitYear;
            }
        }

        static string GetUserDefinedLibraryPath()
        {
            // CreateSubKey opens the key, or creates it if it is absent, so this read never finds
            // the key missing.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\RenleDor\RevitAddin"))
            {
                // Returns "" when "RootRFAPath" is not set.
                return key.GetValue("RootRFAPath", "").ToString();
            }
        }

        
        static string GetLibraryRootPath()
        {
            var links = _revit.Application.GetLibraryPaths();

            string value;
            // The key must match the Places entry name exactly.
            bool success = links.TryGetValue("Metric Library", out value);

            if(!success)
            {
                DisplayLibraryRootPathNotFoundMessage();
            }
            
            // Null when the entry is missing. Callers receive null after the message is shown.
            return value;
        }


        static void DisplayLibraryRootPathNotFoundMessage()
        {
            MessageBox.Show(
                "RenleDor was unable to find a record for \"Metric Library\". " +
                "Please check your path settings under File > Options > File Locations > Places.");
        }
    }

}
