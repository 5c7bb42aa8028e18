namespace MelriLix
{
    /// <summary>
    /// One *SECTION record: number, shape, name, material, family name and the dimensions D1..D12
    /// in the file's length unit. Parameters lists D1..D12 in order, the order the family mapping
    /// assigns them to family parameters.
    /// </summary>
    public class Section
    {
        public int Id;
        public string shape = "";
        public string name = "";
        public string material = "";
        public string familyName = "";
        public string MsSteelType = "";
        public string offset = "";
        public double D1, D2, D3, D4, D5, D6, D7, D8, D9, D10, D11, D12, D13;
        public MemberStatus Flag = MemberStatus.Original;

        public double[] Parameters
        {
            get { return new[] { D1, D2, D3, D4, D5, D6, D7, D8, D9, D10, D11, D12 }; }
        }

        public Section() { }

        public Section(int id, string shape, string name, string material, string familyName, string msSteelType, string offset,
            double d1, double d2, double d3, double d4, double d5, double d6, double d7, double d8, double d9, double d10,
            double d11, double d12, double d13)
        {
            Id = id; this.shape = shape; this.name = name; this.material = material; this.familyName = familyName;
            MsSteelType = msSteelType; this.offset = offset;
            D1 = d1; D2 = d2; D3 = d3; D4 = d4; D5 = d5; D6 = d6; D7 = d7; D8 = d8; D9 = d9; D10 = d10; D11 = d11; D12 = d12; D13 = d13;
        }

        /// <summary>
        /// A copy that starts as Original, as the other records' copies do.
        /// </summary>
        public Section(Section s)
            : this(s.Id, s.shape, s.name, s.material, s.familyName, s.MsSteelType, s.offset, s.D1, s.D2, s.D3, s.D4, s.D5,
                  s.D6, s.D7, s.D8, s.D9, s.D10, s.D11, s.D12, s.D13)
        {
        }
    }
}
