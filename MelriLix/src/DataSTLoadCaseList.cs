/*
 * Reads *STLDCASE rows into load cases keyed by name and compares the revised cases with the
 * original ones. The diff flags revised cases as Edit or New, removes each matched original, and
 * reports what is left as Delete copies. Because the removals act on _original itself, a second
 * call treats every previously matched case as New.
 */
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
        public ArrayList DiffOfOrigAndRevisedLoadCaseMS()
        {
            ArrayList changes = new ArrayList();
            // This is the same dictionary as _original, so the removals below empty _original.
            Dictionary<string, STLDCase> tempL = _original;

            for (int i = 0; i < _revised.Count; i++)
            {
                STLDCase loadCase = _revised.ElementAt(i).Value;

                // ToList takes a snapshot, so removing from tempL inside the loop below does not
                // disturb an enumeration in progress.
                List<KeyValuePair<string, STLDCase>> sameName = tempL.Where(x => x.Value.lcName == loadCase.lcName).ToList();

                if (sameName.Count > 0)
                {
                    foreach (var item in sameName)
                    {
                        // Compares against the name string rather than the STLDCase object.
                        if (loadCase.CompareTo(item.Value.lcName ) != 0)
                        {
                            loadCase.Flag = MemberStatus.Edit;
                            changes.Add(loadCase);
                        }

                    // Matched originals are removed whether or not they changed, so an unchanged
                    // case adds nothing to the result.
                    tempL.Remove(item.Key);
                    }
                
                }
               
                else
                {
                    loadCase.Flag = MemberStatus.New;
                    changes.Add(loadCase);
                }
            }

            if (tempL.Count != 0)
            {
                foreach (KeyValuePair<string, STLDCase> item in tempL)
                {
                    // Flagging a copy leaves the stored original object's flag unchanged.
                    STLDCase deleted = new STLDCase(item.Value);
                    deleted.Flag = MemberStatus.Delete;
                    changes.Add(deleted);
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
