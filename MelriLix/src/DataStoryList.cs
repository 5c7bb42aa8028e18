using Autodesk.Revit.DB;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MelriLix
{
    /// <summary>
    /// Keys are either Revit level ids or rounded elevations, depending on whether the row carried
    /// a Revit id.
    /// </summary>
    public class DataStoryList : MsData<int, Story>
    {
        /// <summary>
        /// Levels in Revit, indexed by their elevation in Revit units
        /// multiplied by 1000 and rounded.
        /// Stories without a Revit ID whose elevation is found here are not reported as new.
        /// </summary>
        public Dictionary<int, Level> ModelLevelsList = null;

        public DataStoryList() 
        {
            _commandName = "*STORY";            
        }

        public ArrayList DiffOfOrigAndRevisedLevelMS()
        {
            ArrayList changes = new ArrayList();
            Dictionary<int, Story> tempL = _original;

            // Must be set before the diff is called, because stories without an id look up levels
            // here.
            Dictionary<int, Level> tempML = ModelLevelsList;

            for (int i = 0; i < _revised.Count; i++)
            {                
                Story lvl = _revised.ElementAt(i).Value;                               

                // controls if is being add/modified from the UI, then ID is always 0.
                if (lvl.revitID != 0)
                {
                    if ( tempL.ContainsKey(lvl.revitID) )
                    {                        
                        if (lvl.CompareTo(tempL[lvl.revitID]) != 0)
                        {
                            lvl.Flag = MemberStatus.Edit;
                            // Converted to Revit units only when reported, so unreported stories
                            // keep their original units.
                            lvl.level = lvl.level / MSDataUnitSystem.Unit.LengthRatio;

                            changes.Add(lvl);
                        }
                        // Matched entries are removed from _original, because tempL refers to the
                        // same dictionary.
                        tempL.Remove(lvl.revitID);
                    }
                    else
                    {
                        lvl.Flag = MemberStatus.New;
                        lvl.level = lvl.level / MSDataUnitSystem.Unit.LengthRatio;
                        changes.Add(lvl);
                    }
                }
                else
                {
                    // we round because there could be cases where adding stories make these small deviations.
                    int etchedLevelInRevitUnits = (int)Math.Round((lvl.level / MSDataUnitSystem.Unit.LengthRatio) * 1000);
                    // Stories without an id are never reported as Edit. They are reported only as
                    // New, when no model level sits at their elevation.
                    if (!tempML.ContainsKey(etchedLevelInRevitUnits))
                    {
                        // it's being modified outside the UI
                        lvl.Flag = MemberStatus.New;
                        lvl.level = lvl.level / MSDataUnitSystem.Unit.LengthRatio;
                        changes.Add(lvl);
                    }
                }
            }

            // Unlike the other lists, leftover originals are not reported as deletions.
            return changes;
        }

        protected override Tuple<int, Story> GetItem(string row)
        {
            string[] columns = row.Split(',');
            Story item = new Story();

            item.sName = columns[0].Trim();
            item.level = double.Parse(columns[1], CultureInfo.InvariantCulture);            
            // Only "YES" in any case counts as true.
            item.bFLDIAP = columns[2].ToUpper().Trim() == "YES";
            // default, old Plain MS files will not have this item, we populate them after reading.
            item.revitID = 0;
            if (columns.Length > 3)
            {
                // new file, has revit ID.
                item.revitID = int.Parse(columns[3]);
            }

            // if revitID is not present in the row, i.e. 0,
            // then index by rounded elevation in thousandths of MS units so that 
            // early dictionary usages match.
            if (item.revitID == 0)
            {
                // Rounds to thousandths of file units. For example, 12.0004 becomes key 12000. Two
                // stories at the same elevation would collide on insertion.
                int etchedElevationInMSUnits = (int)Math.Round(item.level * 1000);
                return Tuple.Create(etchedElevationInMSUnits, item);
            }

            // if revit ID is available, index by it to support multiple levels
            // having the same exact elevation.
            return Tuple.Create(item.revitID, item);
        }

        /// <summary>
        /// Replaces the base insert so that the key rule in GetItem also applies to original rows.
        /// </summary>
        protected override void AddToOriginal(string row, ref int i, string[] strArr)
        {
            Tuple<int, Story> item = GetItem(row);
            Story value = item.Item2;

            // see GetItem() comment on use of the rounded elevation if it exists,
            // otherwise use the new revit id.
            if (value.revitID == 0)
            {
                // this is how it was added previously before the new field revitID was added
                int key = (int)Math.Round(value.level * 1000);
                _original.Add(key, value);
            }
            else
            {
                // this is new
                _original.Add(value.revitID, value);
            }
           
        }
    }
}
