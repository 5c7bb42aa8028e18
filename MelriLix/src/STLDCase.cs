/*
 * A value type for one load case: name, type, description and a status flag. It sorts by lcName,
 * and the copy constructor resets the flag to Original.
 */
using System;

namespace MelriLix {
	public struct STLDCase : IComparable{
		public string lcName;
		public LoadCaseType lcType; 
		public string desc;
		public MemberStatus m_flag;
		public STLDCase(string lcName, LoadCaseType lcType, string desc){
			this.lcName = lcName;
			this.lcType = lcType;
			this.desc = desc;
			m_flag = MemberStatus.Original;
		}
		//Compare for sorting
		public int CompareTo(object obj) { 
			STLDCase tmp = (STLDCase) obj;
			// Culture-sensitive; a null lcName on this instance throws.
			return lcName.CompareTo(tmp.lcName);
		}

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

		public STLDCase(STLDCase obj)
		{
			lcName = obj.lcName;
			lcType = obj.lcType;
			desc = obj.desc;
			m_flag = MemberStatus.Original;
		}

	}

}
