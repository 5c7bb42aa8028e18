/*
 * Reads *FRAME-RLS rows into FrameRls records keyed by element number, keeping the trimmed release
 * flags for the i and j ends from columns 1 and 2.
 */
using System;

namespace MelriLix
{
    public class DataEndReleaseList : MsData<int, FrameRls>
    {
        public DataEndReleaseList() 
        {
            _commandName = "*FRAME-RLS";
        }

        protected override Tuple<int, FrameRls> GetItem(string row)
        {
            string[] columns = row.Split(',');
            FrameRls item = new FrameRls();

            item.iEl = int.Parse(columns[0]);
            item.flag_i = columns[1].Trim();
            item.flag_j = columns[2].Trim();

            return Tuple.Create(item.iEl, item);
        }
        
    }
}
