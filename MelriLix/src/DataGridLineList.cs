/*
 * Turns each *GRIDLINE row into a GridLine entry and returns it with its trimmed name as the key.
 */
using System;
using System.Globalization;

namespace MelriLix
{
    /// <summary>
    /// Reads *GRIDLINE rows, keyed by the trimmed name. A duplicate name would clash on insertion.
    /// </summary>
    public class DataGridLineList : MsData<string, GridLine>
    {
        public DataGridLineList() 
        {
            _commandName = "*GRIDLINE";
        }

        protected override Tuple<string, GridLine> GetItem(string row)
        {
            string[] columns = row.Split(',');
            GridLine item = new GridLine();
            item.glName = columns[0].Trim();
            // Columns 1 to 4 fill X1, X2, Y1 and Y2 in that order, so both x values come before
            // both y values. Decimals are parsed with a point whatever the machine's culture.
            item.X1 = double.Parse(columns[1], CultureInfo.InvariantCulture);
            item.X2 = double.Parse(columns[2], CultureInfo.InvariantCulture);
            item.Y1 = double.Parse(columns[3], CultureInfo.InvariantCulture);
            item.Y2 = double.Parse(columns[4], CultureInfo.InvariantCulture);

            return Tuple.Create(item.glName, item);
        }

    }
}
