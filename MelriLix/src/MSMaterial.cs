/*
 * A value type describing one material, with two ways to build it. The first fills spHeat, heatCo,
 * DB and name, sets dataOption 1 and zeros the numeric properties. The second fills the elastic
 * and strength values, sets dataOption 2 and leaves DB and name empty. Sorting orders first by
 * type; for STEEL it then orders by fy within a tolerance, and all other same-type pairs compare
 * equal.
 */
using System;

namespace MelriLix {
	public struct  MsMaterial : IComparable
	{

		/// <summary>
		/// Two fy values closer than this compare as equal.
		/// </summary>
		const double PRECISION = 1E-10;
		public int iMAT;
		public MaterialType type;
		public string mName;
		public double spHeat;
		public double heatCo;
		public string Plast;
		public char tUnit;
		public bool bMass;
		public int dataOption;
		public string DB;
		public string name;
		public double elast;
		public double poisn;
		public double thermal;
		public double den;
		public double mass;
		public double fu;
		public double fy;
		public double fc;
		public MemberStatus m_flag;
		public MsMaterial(int iMAT, MaterialType type, string mName, double spHeat, double heatCo, bool bMass,string DB, string name) 
		{
			this.iMAT = iMAT;
			this.type = type;
			this.mName = mName;
			this.spHeat = spHeat;
			this.heatCo = heatCo;
			Plast = "";
			tUnit = 'C';
			this.bMass = bMass;
			dataOption = 1;
			this.DB = DB;
			this.name = name;
			elast = 0.0;
			poisn = 0.0;
			thermal = 0.0;
			den = 0.0;
			mass = 0.0;
			fu = 0.0;
			fy = 0.0;
			fc = 0.0;
			m_flag = MemberStatus.Original;
		}
		public MsMaterial(int iMAT, MaterialType type, string mName, bool bMass,
			double elast, double poisn, double thermal, double den, 
			double fu, double fy, double fc)
		{
			this.iMAT = iMAT;
			this.type = type;
			this.mName = mName;
			this.elast = elast;
			this.poisn = poisn;
			this.thermal = thermal;
			this.den = den;
			spHeat = 0.0;
			heatCo = 0.0;
			this.bMass = bMass;
			DB = "";
			name = "";
			this.fu = fu;
			this.fy = fy;
			this.fc = fc;
			Plast = "";
			tUnit = 'C';
			dataOption = 2;
			mass = 0.0;
			m_flag = MemberStatus.Original;
		}
		/// <summary>
		/// Copies the stored values, but always resets Plast, tUnit, dataOption (to 1) and m_flag
		/// (to Original). A copy of a dataOption 2 material therefore reports 1.
		/// </summary>
		public MsMaterial(MsMaterial mat) 
		{

			iMAT = mat.iMAT;
			type = mat.type;
			mName = mat.mName;
			spHeat = mat.spHeat;
			heatCo = mat.heatCo;
			Plast = "";
			tUnit = 'C';
			bMass = mat.bMass;
			dataOption = 1;
			DB = mat.DB;
			name = mat.name;
			elast = mat.elast;
			poisn = mat.poisn;
			thermal = mat.thermal;
			den = mat.den;
			mass = mat.mass;
			fu = mat.fu;
			fy = mat.fy;
			fc = mat.fc;
			m_flag = MemberStatus.Original;
		}
		//Compare for sorting
		public int CompareTo(object obj)
		{ 
			var tmp = (MsMaterial) obj;
			// Different types are ordered by type, e.g. STEEL before CONC.
			if (type != tmp.type)
				return type < tmp.type ? -1 : 1;
			// Example: STEEL with fy 250 against STEEL with fy 355 gives 250 - 355 < -1E-10, so
			// the result is -1.
			if (type == MaterialType.STEEL)
			{
				if (fy - tmp.fy > PRECISION)
					return 1;
				else if (fy - tmp.fy < -PRECISION)
					return -1;
			}
			// Reached for equal types other than STEEL, or for steels whose fy values differ by no
			// more than PRECISION.
			return 0; 
		}
		/// <summary>
		/// Since this is a struct, setting Flag on a copy (for example, an element unboxed from a
		/// list) leaves the stored original unchanged.
		/// </summary>
		public MemberStatus Flag
		{
			get
			{
				return m_flag;
			}
			set
			{
				m_flag = value;
			}
		}

	}
}
