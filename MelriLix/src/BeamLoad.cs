/*
 * A value type holding one element load: a command string, a type, a direction, up to four D/P
 * pairs, a load case name and a group. Sorting compares only lcName.
 */
using System;

namespace MelriLix
{
	public struct BeamLoad : IComparable
	{
		public int iEl;
		public string cmd;
		public LoadType type;
		public string dir;
		public bool bProj;
		public double D1;
		public double D2;
		public double D3;
		public double D4;
		public double P1;
		public double P2;
		public double P3;
		public double P4;
		public string lcName;
		public string group;
		/// <summary>
		/// Arguments alternate in D, P pairs (D1, P1, D2, P2 and so on), while the fields are
		/// declared D1..D4 then P1..P4.
		/// </summary>
		public BeamLoad(int iEl,string cmd,LoadType type,string dir,  
			bool bProj, double D1, double P1,
			double D2, double P2,double D3,double P3,double D4,double P4,string lcName, string group)
		{
			this.iEl = iEl;
			this.cmd = cmd;
			this.type = type;
			this.dir = dir;
			this.bProj = bProj;
			this.D1 = D1;
			this.P1 =P1;
			this.D2 = D2;
			this.P2 = P2;
			this.D3 = D3;
			this.P3 = P3;
			this.D4 = D4;
			this.P4 = P4;
			this.lcName = lcName;
			this.group = group;
		}
		//Compare for sorting
		public int CompareTo(object obj) { 
			BeamLoad tmp = (BeamLoad) obj;
			// This is a culture-sensitive string comparison. Loads with the same lcName compare as
			// 0, so ArrayList.Sort may reorder them.
			return lcName.CompareTo(tmp.lcName);
		}

	}
}
