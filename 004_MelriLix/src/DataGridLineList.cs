using System;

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
            item.X1 = double.Parse(columns[1]);
            item.X2 = double.Parse(columns[2]);
            item.Y1 = double.Parse(columns[3]);
            item.Y2 = double.Parse(columns[4]);

            return Tuple.Create(item.glName, item);
        }

    }
}
