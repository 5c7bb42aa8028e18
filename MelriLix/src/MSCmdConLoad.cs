/*
 * Collects point loads and writes them as text. addConLoad appends each load to a list. writeCmd
 * sorts that list by load case name and then walks it once. Each time the case changes it writes a
 * *USE-STLD line, the command name and comment, and the description. Under that header go one line
 * per load, with forces and moments scaled into display units.
 */
using System;
using System.IO;

namespace MelriLix {

	/// <summary>
	/// Sorting orders by lcName with the culture-sensitive string comparison; a null lcName throws
	/// when it is the compared instance.
	/// </summary>
	public struct ConLoad : System.IComparable{
		public int iNo;
		public double Fx;
		public double Fy;
		public double Fz;
		public double Mx;
		public double My;
		public double Mz;
		public string lcName;
		public ConLoad(int iNo, double Fx, double Fy, double Fz,
			double Mx, double My, double Mz, string lcName){
			this.iNo = iNo;
			this.Fx = Fx;
			this.Fy = Fy;
			this.Fz = Fz;
			this.Mx = Mx;
			this.My = My;
			this.Mz = Mz;
			this.lcName = lcName;
		}
		//Compare for sorting
		public int CompareTo(object obj) { 
			ConLoad tmp = (ConLoad) obj;
			return lcName.CompareTo(tmp.lcName);
		}


	}
	public class MSCmdConLoad : MSCmdBase
	{
		/// <summary>
		/// Holds boxed ConLoad values. Sort() depends on ConLoad implementing IComparable.
		/// </summary>
		protected System.Collections.ArrayList m_cmdData;
		public MSCmdConLoad(string cmdName, string cmdComment, string cmdDesc) : base(cmdName, cmdComment, cmdDesc)
		{
			m_cmdData = new System.Collections.ArrayList();
		}
		public void addConLoad(int iNo, double Fx, double Fy, double Fz,
			double Mx, double My, double Mz, string lcName)
		{
			m_cmdData.Add(new ConLoad(iNo, Fx, Fy, Fz, Mx, My, Mz, lcName));
		}

		/// <summary>
		/// The load is passed by ref so the scaling lands on the caller's copy. Forces Fx..Fz use
		/// PointLoadRatio and moments Mx..Mz use PointLoadMomentRatio.
		/// </summary>
		private void convertRevitPointLoadLineToDisplayUnit(ref ConLoad pLoad)
		{
			pLoad.Fx *= RevitToMS.unitConversion.PointLoadRatio;
			pLoad.Fy *= RevitToMS.unitConversion.PointLoadRatio;
			pLoad.Fz *= RevitToMS.unitConversion.PointLoadRatio;
			pLoad.Mx *= RevitToMS.unitConversion.PointLoadMomentRatio;
			pLoad.My *= RevitToMS.unitConversion.PointLoadMomentRatio;
			pLoad.Mz *= RevitToMS.unitConversion.PointLoadMomentRatio;
		}
		public override void writeCmd(StreamWriter sw)
		{
			// With no loads, nothing is written at all, not even the trailing blank line.
			if (m_cmdData.Count == 0)
				return;
			string preLC = "";
			// Sorting puts equal lcName values next to each other. For example, loads in cases B,
			// A, A become A, A, B and produce two header blocks, not three. The sort reorders the
			// stored list in place.
			m_cmdData.Sort();
			System.Collections.IEnumerator e = m_cmdData.GetEnumerator();
			while (e.MoveNext())
			{
				ConLoad pt = (ConLoad) e.Current;
				// A header block is written only when this load's case differs from the previous
				// one, so each case gets one header.
				if (preLC == "" || preLC != pt.lcName)
				{
					if (preLC != pt.lcName)
						sw.WriteLine("");
					sw.WriteLine("*USE-STLD,  {0}", pt.lcName);
					sw.WriteLine("");
					preLC = pt.lcName;
					sw.WriteLine("*{0}  ; {1}", m_cmdName, m_cmdComment);
					sw.WriteLine(m_cmdDesc);

				}
				// pt is an unboxed copy, so the stored load stays in its original units. Calling
				// writeCmd a second time does not scale the values twice.
				convertRevitPointLoadLineToDisplayUnit(ref pt);
				// Writes the node number, then the six converted components, separated by commas.
				sw.WriteLine("   {0},  {1},  {2},  {3},   {4},  {5},  {6} ", pt.iNo, pt.Fx, pt.Fy, pt.Fz, 
					pt.Mx, pt.My, pt.Mz);
			}
			sw.WriteLine(" ");


		}
	}
}
