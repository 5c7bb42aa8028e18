/*
 * Holds one material's properties together with a MemberStatus flag. The first constructor fills
 * the thermal and database fields and sets dataOption to 1 with every mechanical value at zero.
 * The second fills the mechanical values and strengths, sets dataOption to 2 and leaves the
 * thermal and name fields zero or empty. The copy constructor copies the property values, and
 * CompareTo orders records of one type, comparing yield strength only for steel.
 */
using System;

namespace MelriLix
{
    public struct MaterialRecord:System.IComparable
    {
        /// <summary>
        /// Tolerance for the yield-strength comparison in CompareTo: differences within 1e-10 count
        /// as equal.
        /// </summary>
        private const double PRECISION = 0.0000000001;

        public int iMAT;
        public MaterialType type;
        public string mName;
        public double spHeat;
        public double heatCo;
        public string Plast;
        public char tUnit;
        public bool bMass;
        public int dataOption; // 1,2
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

        public MaterialRecord(int iMAT, MaterialType type, string mName, double spHeat, double heatCo, bool bMass, string DB, string name)
        {
            this.iMAT = iMAT;
            this.type = type;
            this.mName = mName;
            this.spHeat = spHeat;
            this.heatCo = heatCo;
            this.bMass = bMass;
            this.DB = DB;
            this.name = name;

            //these values are not stored in here, but in Incomplete Macro File
            Plast = "";
            tUnit = 'C';
            dataOption = 1;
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
        public MaterialRecord(int iMAT, MaterialType type, string mName, bool bMass, double elast, double poisn, double thermal, double den, double fu, double fy, double fc)
        {
            this.iMAT = iMAT;
            this.type = type;
            this.mName = mName;
            this.elast = elast;
            this.poisn = poisn;
            this.thermal = thermal;
            this.den = den;
            this.spHeat = 0.0;
            this.heatCo = 0.0;
            this.bMass = bMass;
            this.DB = "";
            this.name = "";
            this.fu = fu;
            this.fy = fy;
            this.fc = fc;

            //these values are not stored in here, but in Incomplete Macro File
            Plast = "";
            tUnit = 'C';
            dataOption = 2;
            mass = 0.0;

            m_flag = MemberStatus.Original;
        }
        /// <summary>
        /// Copies the numeric and name fields but not Plast, tUnit, dataOption or m_flag, so a
        /// record built with dataOption 2 comes back with 1, and a Delete or any other flag resets
        /// to Original.
        /// </summary>
        public MaterialRecord(MaterialRecord mat)
        {
            iMAT = mat.iMAT;
            type = mat.type;
            mName = mat.mName;
            spHeat = mat.spHeat;
            heatCo = mat.heatCo;
            bMass = mat.bMass;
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
            //these values are not stored in here, but in Incomplete Macro File
            Plast = "";
            tUnit = 'C';
            dataOption = 1;

            m_flag = MemberStatus.Original;
        }

        public int CompareTo(object obj)
        {
            // Unboxing throws when obj is null or is not a MaterialRecord.
            MaterialRecord temp = (MaterialRecord)obj;

            // Returns 1 whenever the types differ, whichever record is passed in, so records of
            // different types are never reported as equal.
            if (this.type != temp.type)
            {
                return 1;
            }
            // Example for two steel records: fy 355 against 275 gives 1, 275 against 355 gives -1,
            // and 275 against 275.00000000005 gives 0. Records of any other matching type fall
            // through to 0.
            if (this.type == MaterialType.STEEL)
            {
                if ((this.fy - temp.fy) > PRECISION)
                {
                    return 1;
                }
                if ((this.fy - temp.fy) < -PRECISION)
                {
                    return -1;
                }
            }

            return 0;
        }

        public MemberStatus Flag
        {
            get { return m_flag; }
            set { m_flag = value; }
        }
    }
  
}
