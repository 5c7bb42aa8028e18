using System;
using System.Collections;
using System.Globalization;

namespace MelriLix
{
	public class MSDataBase
	{
        public static UnitConversionFactors unitConversion;
        public static string programDataDir;
		
        protected static MSUnit MSUnit;
        protected static MSUnit RmgUnit;

        protected static bool m_IsMSDisplayUnitChanged = false;       // flag to indicate MS Display Unit was changed
		
        public System.Collections.Hashtable OrigMSList
        {
            get { return m_OrigMSList; }
            set { m_OrigMSList = value; }
        }

        public System.Collections.ArrayList RevisedMSList
        {
            get { return m_RevisedMSList; }
            set { m_RevisedMSList = value; }
        }

        public System.Collections.Hashtable OrigMSDeepCopyList
        {
            get { return m_OrigDeepCopyList; }
        }

        protected System.Collections.Hashtable m_OrigMSList = new System.Collections.Hashtable();
        protected System.Collections.ArrayList m_RevisedMSList = new System.Collections.ArrayList();

        protected System.Collections.Hashtable m_OrigDeepCopyList = new  System.Collections.Hashtable();

        /// <summary>
        /// Scans for the line that starts with the command name, then parses each following
        /// non-blank, non-';' line until a line starting with '*'. Any exception (a bad number or
        /// too few fields) is written to the console and thrown on to the caller. The table is
        /// cleared first, so a repeated call does not mix files.
        /// </summary>
        public System.Collections.Hashtable ReadOriginalMSCmd(ref string[] strArr)
        {
            m_OrigMSList.Clear();

            bool bDataSection = false;

            try
            {
                for (int i = 0; i < strArr.Length; i++)
                {
                    string row = strArr[i];
                    if (row.Trim().Length == 0)
                    {
                        continue;
                    }

                    // A line starting with the command name marks the start of the section. It is
                    // tested before the '*' end test because the name itself begins with '*'.
                    if (row.Trim().StartsWith(m_cmdName))
                    {
                        bDataSection = true;
                    }

                    else if (bDataSection && row.Trim().Length != 0 && !row.Trim().StartsWith(";"))
                    {

                        // Any later line starting with '*' is the next command and ends the
                        // section. Lines before the section header are skipped, not parsed.
                        if (bDataSection && row.Trim().StartsWith("*")) // end of command
                        {
                            break;
                        }
                        else if (bDataSection)
                        {
                            // i is passed by ref so an override can consume more lines than one.
                            AddToOriginalList(row, ref m_OrigMSList, ref i, strArr);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

            return m_OrigMSList;
        }

        /// <summary>
        /// Same scan as ReadOriginalMSCmd, but the rows go into a list, so duplicate numbers are
        /// kept here and do not throw.
        /// </summary>
        public System.Collections.ArrayList ReadRevisedMSCmd(ref string[] strArr)
        {
            m_RevisedMSList.Clear();

            bool bDataSection = false;
            try
            {
                for (int i = 0; i < strArr.Length; i++)
                {
                    string row = strArr[i];
                    if (row.Trim().Length == 0)
                    {
                        continue;
                    }

                    if (row.Trim().StartsWith(m_cmdName))
                    {
                        bDataSection = true;
                    }
                    else  if (bDataSection && row.Trim().Length != 0 && !row.Trim().StartsWith(";"))
                    {
                        
                        if (bDataSection && row.Trim().StartsWith("*")) // end of command
                        {
                            break;
                        }
                        else if (bDataSection)
                        {
                            // Revised rows are appended in file order.
                            AddToRevisedArrayList(row, ref m_RevisedMSList, ref i, strArr);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
            return m_RevisedMSList;
        }
        /// <summary>
        /// Empty in the base class; subclasses set the header that opens their section. With "",
        /// every trimmed line would match the header test.
        /// </summary>
        protected string m_cmdName = "";

		public MSDataBase()
		{

        }

        /// <summary>
        /// Write one hash table item to OrigMSlist based on the input row
        /// </summary>
        /// <param name="row"> data for one item in command file </param>
        /// <param name="origiHashtable"> table that receives the item </param>
        /// <param name="i"> current line index </param>
        /// <param name="strArr"> command file lines </param>
		protected virtual bool AddToOriginalList(string row, ref System.Collections.Hashtable origiHashtable, ref int i, string[] strArr)
		{
            return true;
		}
        
        /// <summary>
        /// Write one ArrayList item to RevisedMSList based on the input row
        /// </summary>
        /// <param name="row"> data for one item in command file </param>
        /// <param name="revisedArraylist"> list that receives the item </param>
        /// <param name="i"> current line index </param>
        /// <param name="strArr"> command file lines </param>
        protected virtual bool AddToRevisedArrayList(string row, ref System.Collections.ArrayList revisedArraylist, ref int i, string[] strArr)
        {
            return true;
        }
		
        // To make a new object that has the original result before interactive editing
        protected virtual bool DeepCopy()
        {
            return true;
        }
	}

    public class DataThicknessList: MSDataBase
    {
        public DataThicknessList():base()
        {
            m_cmdName = "*THICKNESS";
        }

        /// <summary>
        /// Returns every entry of the original table as a Section flagged Delete (number, type, and
        /// inner and outer thickness as D1 and D2). The loop
        /// over the revised list is empty, so no original entry is removed by matching. htTemp
        /// refers to the same table as m_OrigMSList, not a copy.
        /// </summary>
        public ArrayList DiffOfOrigAndRevisedThicknessMS()
        {
            ArrayList alDeletedThicknessMS = new ArrayList();
            Hashtable htTemp = m_OrigMSList;

            for (int i = 0; i < RevisedMSList.Count; i++)
            {
            }

            if (htTemp.Count != 0)
            {
                foreach (System.Collections.DictionaryEntry entry in htTemp)
                {
                    // The values AddToOriginalList stores are Thickness.
                    Thickness thickness = (Thickness)entry.Value;
                    Section data = new Section { Id = thickness.iTHK, shape = thickness.sType, D1 = thickness.dTHIK_IN, D2 = thickness.dTHIK_OUT };
                    data.Flag = MemberStatus.Delete;
                    alDeletedThicknessMS.Add(data);
                }
            }
            return alDeletedThicknessMS;

        }

        /// <summary>
        /// Linear search by thickness number. The first match wins. When there is no match it
        /// returns a default Thickness with iTHK 0 and null strings, so a caller cannot tell a miss
        /// from an entry numbered 0.
        /// </summary>
        public Thickness RevisedMSListFromIPROP(int iPRO)
        {
            for (int i = 0; i < m_RevisedMSList.Count; i++)
            {
                Thickness temp = (Thickness)m_RevisedMSList[i];
                if (temp.iTHK == iPRO)
                {
                    return temp;
                }
            }
            return new Thickness();
        }


        /// <summary>
        /// Row format: number, type, YES/NO, inner thickness, outer thickness[, layer info, span
        /// direction]. The number and both thicknesses must parse, or an exception ends the whole
        /// read. Only the exact text "YES" gives true.
        /// </summary>
        protected override bool AddToOriginalList(string row, ref System.Collections.Hashtable origiHashtable, ref int i, string[] strArr)
        {
            string[] mpArr = row.Split(',');


            Thickness data;
            data.iTHK = int.Parse(mpArr[0].Trim());
            data.sType = mpArr[1].Trim();
            data.bSAME = mpArr[2].Trim() == "YES";

            data.dTHIK_IN = Double.Parse(mpArr[3].Trim(), CultureInfo.InvariantCulture);
            data.dTHIK_OUT = Double.Parse(mpArr[4].Trim(), CultureInfo.InvariantCulture);

            // Layer info and span direction are read only when both are present. A row with 6
            // fields drops the sixth.
            if (mpArr.Length >= 7)
            {
                data.LayerInfo = mpArr[5].Trim();
                data.SpanDir = Double.Parse(mpArr[6].Trim(), CultureInfo.InvariantCulture);
            }
            else
            {
                data.LayerInfo = string.Empty;
                data.SpanDir = 0.0;
            }
            // Hashtable.Add throws on a repeated thickness number, and ReadOriginalMSCmd stops
            // reading at that point.
            origiHashtable.Add(data.iTHK, data);
            return true;
        }


        /// <summary>
        /// Same row format as AddToOriginalList, but it appends to a list, so repeated numbers are
        /// allowed.
        /// </summary>
        protected override bool AddToRevisedArrayList(string row, ref System.Collections.ArrayList revisedArraylist, ref int i, string[] strArr)
        {
            string[] mpArr = row.Split(',');

            Thickness data;
            data.iTHK = int.Parse(mpArr[0].Trim());
            data.sType = mpArr[1].Trim();
            data.bSAME = mpArr[2].Trim() == "YES";

            data.dTHIK_IN = Double.Parse(mpArr[3].Trim(), CultureInfo.InvariantCulture);
            data.dTHIK_OUT = Double.Parse(mpArr[4].Trim(), CultureInfo.InvariantCulture);

            if (mpArr.Length >= 7)
            {
                data.LayerInfo = mpArr[5].Trim();
                data.SpanDir = Double.Parse(mpArr[6].Trim(), CultureInfo.InvariantCulture);
            }
            else
            {
                data.LayerInfo = string.Empty;
                data.SpanDir = 0.0;
            }

            revisedArraylist.Add(data);
            return true;
        }


    }
}
