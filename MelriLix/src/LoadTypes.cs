/*
 * Buffers load records and writes each kind as a text command block to a StreamWriter. Each MSCmd
 * class keeps its records in an ArrayList filled by its add method. Its writeCmd override writes a
 * "*name  ; comment" header line, the description line and then one comma-separated line per
 * record, or writes nothing when the list is empty. Load magnitudes are multiplied by
 * RevitToMS.unitConversion.AreaLoadRatio only while writing, so the stored records keep their
 * unscaled values. Pressure records are also sorted and grouped by load case name under *USE-STLD
 * lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Globalization; // for culture information

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Analysis;

namespace MelriLix
{
    /// <summary>
    /// Pressure records are ordered only by lcName. CompareTo casts its argument to Pressure, so
    /// the ArrayList it is sorted in must hold nothing but Pressure values.
    /// </summary>
    public struct Pressure : IComparable
    {        
        public int iEl;
        public string cmd;
        public string eType;
        public string lType;
        public string dir;
        public int iEdge;
        public bool bProj;
        public double Vx;
        public double Vy;
        public double Vz;
        public double PU;
        public double P1;
        public double P2;
        public string lcName;
        public string group;

        /// <summary>
        /// Copies every field one by one; addPressure stores records through this constructor.
        /// </summary>
        public Pressure(Pressure pre)
        {
            iEl = pre.iEl;
            cmd = pre.cmd;
            eType = pre.eType;
            lType = pre.lType;
            dir = pre.dir;
            iEdge = pre.iEdge;
            bProj = pre.bProj;
            Vx = pre.Vx;
            Vy = pre.Vy;
            Vz = pre.Vz;
            PU = pre.PU;
            P1 = pre.P1;
            P2 = pre.P2;
            lcName = pre.lcName;
            group = pre.group;
        }

        /// <summary>
        /// Uses string.CompareTo, so the order follows the current culture's string comparison. A
        /// null lcName on this record throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            Pressure pre = (Pressure)obj;
            return this.lcName.CompareTo(pre.lcName);
        }
    }

    public class MSCmdPressure : MSCmdBase
    {
        /// <summary>
        /// Holds boxed Pressure values. writeCmd sorts this list in place, so record order changes
        /// after the first write.
        /// </summary>
        protected System.Collections.ArrayList m_cmdData; // Pressure

        public MSCmdPressure(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new System.Collections.ArrayList();
        }

        public void addPressure(Pressure pre)
        {
            m_cmdData.Add(new Pressure(pre));
        }

        private void convertRevitBeamLoadPressureToDisplayUnit(ref Pressure pre)
        {
            // Only the three load magnitudes are scaled by the area load ratio. Vx, Vy and Vz are
            // written unchanged.
            pre.P1 = pre.P1 * RevitToMS.unitConversion.AreaLoadRatio;
            pre.P2 = pre.P2 * RevitToMS.unitConversion.AreaLoadRatio;
            pre.PU = pre.PU * RevitToMS.unitConversion.AreaLoadRatio;
        }

        public override void writeCmd(StreamWriter sw)
        {
            if (m_cmdData.Count == 0)
                return;

            string lcname = "";

            // Sorting puts records with the same lcName next to each other, which lets the loop
            // below write one header per load case. ArrayList.Sort is not stable, so records
            // within one case may not keep the order they were added in.
            m_cmdData.Sort();

            foreach (Pressure pre in m_cmdData)
            {
                // lcname starts empty, so the first record always opens a block. Example with
                // cases DL, DL, LL: DL gets a blank line, *USE-STLD, the header and two data
                // lines. LL then gets a blank line, its own *USE-STLD and a repeated header.
                if (lcname == "" || lcname != pre.lcName)
                {
                    if (lcname != pre.lcName)
                        sw.WriteLine("");
                    sw.WriteLine("*USE-STLD,  {0}", pre.lcName);
                    sw.WriteLine("");
                    lcname = pre.lcName;
                    // The command header and description are repeated under every load case, not
                    // written once for the whole command.
                    sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
                    sw.WriteLine(m_cmdDesc);
                }
                // Assigning a struct makes a copy, so the scaling below changes only offsetpre.
                // The stored record is untouched, and repeated writeCmd calls produce the same
                // numbers.
                Pressure offsetpre = pre;
                convertRevitBeamLoadPressureToDisplayUnit(ref offsetpre);
                // Columns follow this argument order, so iEdge is written before dir. The numbers
                // are formatted with the current culture because no format provider is passed.
                sw.WriteLine("   {0},  {1},  {2},  {3},   {4},  {5},  {6},  {7},  {8},  {9}, {10}, {11}, {12}",
                             offsetpre.iEl,
                             offsetpre.cmd,
                             offsetpre.eType,
                             offsetpre.lType,
                             offsetpre.iEdge,
                             offsetpre.dir,
                             offsetpre.Vx, offsetpre.Vy, offsetpre.Vz,
                             offsetpre.PU, offsetpre.P1, offsetpre.P2,
                             offsetpre.group);
            }

            // A line holding a single space closes the command block.
            sw.WriteLine(" ");
        }
    }


    #region floor load type
    /// <summary>
    /// Describes a named floor load type that holds four parallel sets of load case name, magnitude
    /// and YES/NO flag.
    /// </summary>
    public struct FloadType
    {
        public string name;
        public string desc;
        public string lcName1;
        public string lcName2;
        public string lcName3;
        public string lcName4;
        public double fLoad1;
        public double fLoad2;
        public double fLoad3;
        public double fLoad4;
        public bool bSBU1;
        public bool bSBU2;
        public bool bSBU3;
        public bool bSBU4;

        public FloadType(string name, string desc, string lcName1, double fLoad1, bool bSBU1, string lcName2, double fLoad2, bool bSBU2, string lcName3, double fLoad3, bool bSBU3, string lcName4, double fLoad4, bool bSBU4)
        {
            this.name = name;
            this.desc = desc;
            this.lcName1 = lcName1;
            this.fLoad1 = fLoad1;
            this.bSBU1 = bSBU1;
            this.lcName2 = lcName2;
            this.fLoad2 = fLoad2;
            this.bSBU2 = bSBU2;
            this.lcName3 = lcName3;
            this.fLoad3 = fLoad3;
            this.bSBU3 = bSBU3;
            this.lcName4 = lcName4;
            this.fLoad4 = fLoad4;
            this.bSBU4 = bSBU4;
        }
    }
    public class MSCmdFloadType : MSCmdBase
    {
        protected System.Collections.ArrayList m_cmdData; // FloadType

        public MSCmdFloadType(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Builds a FloadType from the arguments and stores it without any checks.
        /// </summary>
        public void addFloadType(
            string name,
            string desc,
            string lcName1,
            double fLoad1,
            bool bSBU1,
            string lcName2,
            double fLoad2,
            bool bSBU2,
            string lcName3,
            double fLoad3,
            bool bSBU3,
            string lcName4,
            double fLoad4,
            bool bSBU4)
        {
            m_cmdData.Add(new FloadType(name, desc, lcName1, fLoad1, bSBU1, lcName2, fLoad2, bSBU2, lcName3, fLoad3, bSBU3, lcName4, fLoad4, bSBU4));
        }

        public override void writeCmd(StreamWriter sw)
        {
            if (m_cmdData.Count == 0)
                return;

            sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
            sw.WriteLine(m_cmdDesc);

            // Each type is written as two lines. The first holds the name and description. The
            // second holds the first load case with its magnitude scaled by AreaLoadRatio and its
            // flag as YES or NO.
            foreach (FloadType ft in m_cmdData)
            {
                sw.WriteLine("   {0},  {1}",
                             ft.name, ft.desc);

                sw.WriteLine("   {0},  {1},  {2}",
                             ft.lcName1, ft.fLoad1*RevitToMS.unitConversion.AreaLoadRatio, ft.bSBU1 ? "YES" : "NO");
            }

            sw.WriteLine(" ");
        }
    }
    #endregion

    /// <summary>
    /// LoadComb is a load combination whose case names, analysis names and factors are kept in
    /// parallel arrays.
    /// </summary>
    public struct LoadComb
    {
        public string sName;
        public LoadCombType lcType;
        public bool bActive;
        public bool bES;
        public int iType;
        public string sDesc;
        public string[] arsAnals;
        public string[] arsLCNames;
        public double[] ardFactors;
        public LoadComb(LoadComb lc)
        {
            sName = lc.sName;
            lcType = lc.lcType;
            bActive = lc.bActive;
            bES = lc.bES;
            iType = lc.iType;
            sDesc = lc.sDesc;
            // Only the array references are copied, so the new LoadComb shares its three arrays
            // with the source. Changing an element through one of them is visible through the
            // other.
            arsAnals = lc.arsAnals;
            arsLCNames = lc.arsLCNames;
            ardFactors = lc.ardFactors;
        }
    }
   
    public struct FloorLoad
    {        
        public string sLTName;
        public int iDist;
        public double angle;
        public int iSBeam;
        public double SBang;
        public double SBuw;
        public string dir;
        public bool bProj;
        public string desc;
        public string group;
        public int[] node;

        /// <summary>
        /// The node array is copied element by element. Later changes to the caller's array
        /// therefore do not reach the stored record. A null node throws at GetLength.
        /// </summary>
        public FloorLoad(string sLTName, int iDist, double angle, int iSBeam, double SBang, double SBuw, string dir, bool bProj, string desc, string group, ref int[] node)
        {
            this.sLTName = sLTName;
            this.iDist = iDist;
            this.angle = angle;
            this.iSBeam = iSBeam;
            this.SBang = SBang;
            this.SBuw = SBuw;
            this.dir = dir;
            this.bProj = bProj;
            this.desc = desc;
            this.group = group;
            this.node = new int[node.GetLength(0)];
            node.CopyTo(this.node, 0);
        }
    }

    public class MSCmdFloorLoad : MSCmdBase
    {
        protected System.Collections.ArrayList m_cmdData; // FloorLoad

        public MSCmdFloorLoad(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
        {
            m_cmdData = new System.Collections.ArrayList();
        }
        public void addFloorLoad(string sLTName, int iDist, double angle, int iSBeam, double SBang, double SBuw, string dir, bool bProj, string desc, string group, ref int[] node)
        {
            m_cmdData.Add(new FloorLoad(sLTName, iDist, angle, iSBeam, SBang, SBuw, dir, bProj, desc, group, ref node));
        }
        public override void writeCmd(StreamWriter sw)
        {
            if (m_cmdData.Count == 0)
                return;

            sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
            sw.WriteLine(m_cmdDesc);
            foreach (FloorLoad fl in m_cmdData)
            {
                // Write is used instead of WriteLine so the node ids can be appended to the same
                // line. The line holds the type name, iDist, dir, a YES/NO flag, desc and group.
                sw.Write("   {0},  {1},  {2},  {3},   {4},  {5}",
                             fl.sLTName, fl.iDist, fl.dir, fl.bProj ? "YES" : "NO", fl.desc, fl.group);
                // For nodes {3, 7, 9} this appends ", 3, 7, 9", and the line is then ended with a
                // trailing space.
                foreach (int node in fl.node)
                {
                    sw.Write(", {0}", node);
                }
                sw.WriteLine(" ");
            }
            // A line holding a single space closes the command block, as in the other writers.
            sw.WriteLine(" ");           
        }
    }     
}
