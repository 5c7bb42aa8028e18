using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace MelriLix
{
    public class DataSTLoadCaseList : MsData<string, STLDCase>
    {
        public DataSTLoadCaseList() 
        {
            _commandName = "*STLDCASE";           
        }

        /// <summary>
        /// Matches load cases by lcName. Every original entry with the same name is compared and
        /// then removed.
        /// </summary>
        public ArrayList DiffOfOrigAndRevisedLevelMS()
        {
            ArrayList changes = new ArrayList();
            // This is the same dictionary as _original, so the removals below empty _original.
            Dictionary<string, STLDCase> tempL = _original;

            for (int i = 0; i < _revised.Count; i++)
            {
                STLDCase lvl = _revised.ElementAt(i).Value;

                List<KeyValuePair<string, STLDCase>> tempLev = tempL.Where(x => x.Value.lcName == lvl.lcName).ToList();

                if (tempLev.Count > 0)
                {
                    foreach (var item in tempLev)
                    {
                        // Compares against the name string rather than the STLDCase object.
                        if (lvl.CompareTo(item.Value.lcName ) != 0)
                        {
                            lvl.Flag = MemberStatus.Edit;
                            changes.Add(lvl);
                        }

                    tempL.Remove(item.Key);
                    }
                
                }
               
                else
                {
                    lvl.Flag = MemberStatus.New;
                    changes.Add(lvl);
                }
            }

            if (tempL.Count != 0)
            {
                foreach (KeyValuePair<string, STLDCase> item in tempL)
                {
                    STLDCase iLvl = new STLDCase(item.Value);
                    iLvl.Flag = MemberStatus.Delete;
                    changes.Add(iLvl);
                }
            }

            return changes;
        }

        protected override Tuple<string, STLDCase> GetItem(string row)
        {
            string[] columns = row.Split(',');
            STLDCase item = new STLDCase();

            item.lcName = columns[0].Trim();
            // Column 1 is skipped.
            item.desc = columns[2].Trim();            
                       
            return Tuple.Create(item.lcName, item);
        }
        
    }
}
