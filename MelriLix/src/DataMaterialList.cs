/*
 * Reads *MATERIAL-MS rows into MsMaterial records and compares the revised set against the
 * original. The diff returns revised materials flagged Edit or New, plus copies of originals
 * missing from the revised set flagged Delete.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MelriLix
{
    /// <summary>
    /// Holder Class for *MATERIAL-MS
    /// </summary>
    public class DataMaterialList : MsData<int, MsMaterial> 
    {
        public DataMaterialList() 
        {
            _commandName = "*MATERIAL-MS";
        }

        public ArrayList DiffOfOrigAndRevisedMaterialMS()
        {
            ArrayList changes = new ArrayList();
            // tempL is a copy of _original, so the removals below leave _original as read.
            Dictionary<int, MsMaterial> tempL = new Dictionary<int, MsMaterial>(_original);

            for (int i = 0; i < _revised.Count; i++)
            {
                // ElementAt walks the dictionary by position, so each iteration restarts
                // enumeration. The items are the revised entries themselves, and their Flag is set
                // in place.
                MsMaterial item = _revised.ElementAt(i).Value;
                if (tempL.Keys.Contains(item.iMAT))
                {
                    if (item.CompareTo(tempL[item.iMAT]) != 0)
                    {
                        item.Flag = MemberStatus.Edit;
                        changes.Add(item);
                    }
                    // Matched ids are removed so that only originals absent from the revised set
                    // remain for deletion. For example, original {1, 2} and revised {2 changed, 3}
                    // give 2 Edit, 3 New and 1 Delete.
                    tempL.Remove(item.iMAT);
                }
                else
                {
                    item.Flag = MemberStatus.New;
                    changes.Add(item);
                }
            }

            if (tempL.Count != 0)
            {
                foreach (KeyValuePair<int, MsMaterial> item in tempL)
                {
                    MsMaterial imat = new MsMaterial(item.Value);
                    imat.Flag = MemberStatus.Delete;
                    changes.Add(imat);
                }
            }

            return changes;
        }

        protected override Tuple<int, MsMaterial> GetItem(string row)
        {
            string[] columns = row.Split(',');
            MsMaterial item = new MsMaterial();
            item.iMAT = int.Parse(columns[0]);

            // A type string other than STEEL, CONC, SRC or USER leaves type at its default.
            if (columns[1].Trim() == "STEEL")
            {
                item.type = MaterialType.STEEL;
            }
            else if (columns[1].Trim() == "CONC")
            {
                item.type = MaterialType.CONC;
            }
            else if (columns[1].Trim() == "SRC")
            {
                item.type = MaterialType.SRC;
            }
            else if (columns[1].Trim() == "USER")
            {
                item.type = MaterialType.USER;
            }

            // The column order is id, type, name, fy, fc.
            item.fy = double.Parse(columns[3], CultureInfo.InvariantCulture);
            item.fc = double.Parse(columns[4], CultureInfo.InvariantCulture);
            item.mName = columns[2].Trim();

            return Tuple.Create(item.iMAT, item);
        }
    }

}
