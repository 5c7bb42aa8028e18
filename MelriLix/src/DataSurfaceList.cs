/*
 * Turns comma-separated surface thickness rows into MsSurface records keyed by surface id, and
 * finds revised records by id. GetItem handles one row at a time and hands the id and record back
 * as a pair to the MsData base.
 */
using System;
using System.Collections;
using System.Globalization;

namespace MelriLix
{
    public class DataSurfaceList : MsData<int, MsSurface>
    {
        public DataSurfaceList()
        {
            _commandName = "*THICKNESS";
        }

        public ArrayList DiffOfOrigAndRevisedThicknessMS()
        {
            ArrayList idAndDiffPairs = new ArrayList();

            if (_original.Count != 0)
            {
                foreach (var baseData in _original)
                {

                }
            }
            return idAndDiffPairs;
        }


        /// <summary>
        /// Linear search of the revised records by id; returns an empty surface when no record
        /// matches or the lookup throws.
        /// </summary>
        public MsSurface RevisedMSListFromIPROP(int surfaceId)
        {
            try
            {
                foreach (MsSurface t in _revised.Values)
                {
                    if (t.Id == surfaceId)
                    {
                        return t;
                    }
                }
                return default(MsSurface);
            }

            catch (Exception)
            {
                return default(MsSurface);
            }
        }

        protected override Tuple<int, MsSurface> GetItem(string row)
        {
            try
            {
                // Fields in order are id, type, a YES flag for equal in and out plane, inner
                // thickness, outer thickness, then an optional material name and span direction.
                // Numbers parse with the invariant culture, so a decimal point is expected.
                string[] array = row.Split(',');

                MsSurface surface = new MsSurface();
                surface.Id = int.Parse(array[0]);
                surface.Type = array[1].Trim();
                // The comparison is case sensitive after trimming, so "yes" gives false.
                surface.SameInOutPlane = array[2].Trim() == "YES";
                surface.ThicknessIn = Double.Parse(array[3], CultureInfo.InvariantCulture);
                surface.ThicknessOut = Double.Parse(array[4], CultureInfo.InvariantCulture);
                // Fewer than seven fields leave the material empty and the span at 0. For example,
                // "5, SHELL, YES, 0.2, 0.2" splits into five parts and gets those defaults.
                bool hasMaterialAndSpan = array.Length >= 7;
                surface.MaterialName = hasMaterialAndSpan ? array[5].Trim() : "";
                surface.SpanDirection = hasMaterialAndSpan ? Double.Parse(array[6], CultureInfo.InvariantCulture) : 0.0;

                return Tuple.Create(surface.Id, surface);
            }

            catch (Exception)
            {
                // A parse failure or too few fields gives id -1 with a blank surface instead of an
                // exception.
                return Tuple.Create(-1, new MsSurface());
            }
        }
    }
}
