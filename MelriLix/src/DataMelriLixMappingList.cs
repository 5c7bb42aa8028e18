/*
 * Reads *REVITMGTMAP rows into MelriLixElementMap records. Each holds a Revit element id, an MS
 * number and a trimmed MS type, and is keyed by the Revit id's integer value.
 */
using System;
using System.Collections.Generic;

namespace MelriLix
{
    public class DataMelriLixMappingList : MsData<int, MelriLixElementMap>
    {
        /// <summary>
        /// Returns the original dictionary itself, so changes made through this property change the
        /// stored data.
        /// </summary>
        public Dictionary<int, MelriLixElementMap> MelriLixMappingList => _original;

        public DataMelriLixMappingList() 
        {
            _commandName = "*REVITMGTMAP";
        }

        protected override Tuple<int, MelriLixElementMap> GetItem(string row)
        {
            string[] columns = row.Split(',');
            MelriLixElementMap item = new MelriLixElementMap();
            int idElementID = int.Parse(columns[0]);
            item.m_idRevitElementID = new Autodesk.Revit.DB.ElementId(idElementID);
            item.m_iMSNumber = int.Parse(columns[1].Trim());
            item.m_sMSType = columns[2].Trim();

            return Tuple.Create(item.m_idRevitElementID.IntegerValue, item);
        }
    }
}
