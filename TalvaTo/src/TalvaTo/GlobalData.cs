using System.Collections.Generic;
using System.Windows.Forms;

namespace TalvaTo
{
    /// <summary>
    /// Encapsulates globally accessible data.
    /// </summary>
    public class GlobalData
    {
        /// <summary>
        /// A list of all known paths for countries with a leading \ at the start.
        /// </summary>
        /// <remarks>
        /// A list of all known paths for countries.
        /// </remarks>
        private static List<string> _knownCountryPaths;
        public static List<string> KnownCountryPaths
        {
            get
            {
                // Created on first read and cached, so every caller gets the same list instance;
                // the check is not locked, so two threads reading it first at once can each build
                // a list.
                if ( _knownCountryPaths == null )
                {
                    _knownCountryPaths = new List<string>()
                    {
                        @"\Belgium",
                        @"\China",
                        @"\Europe",
                        @"\Hong_Kong",
                        @"\South Africa",
                        @"\UK",
                        @"\English",
                        @"\US Metric",
                    };
                }
                // The returned list is mutable, so a caller's Add or Remove changes it for
                // everyone.
                return _knownCountryPaths;
            }
        }
    }
}
