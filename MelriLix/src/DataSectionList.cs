using System;
using System.Globalization;

namespace MelriLix
{
    /// <summary>
    /// Reads *SECTION rows: "iSEC, SHAPE, NAME, MATERIAL, FAMILY, D1, ..., D12[, STEELTYPE]",
    /// keyed by iSEC.
    /// </summary>
    public class DataSectionList : MsData<int, Section>
    {
        public DataSectionList()
        {
            _commandName = "*SECTION";
        }

        /// <summary>
        /// The revised section with this number. A number the file does not hold gives a blank
        /// section with that number, so callers fall back to a default type.
        /// </summary>
        public Section RevisedMSListFromISEC(int sectionId)
        {
            Section section;
            if (_revised.TryGetValue(sectionId, out section))
            {
                return section;
            }
            return new Section { Id = sectionId };
        }

        protected override Tuple<int, Section> GetItem(string row)
        {
            string[] columns = row.Split(',');
            double[] d = new double[12];
            for (int i = 0; i < d.Length; i++)
            {
                d[i] = double.Parse(columns[5 + i], CultureInfo.InvariantCulture);
            }
            string steelType = columns.Length > 17 ? columns[17].Trim() : "";

            Section item = new Section(int.Parse(columns[0]), columns[1].Trim(), columns[2].Trim(), columns[3].Trim(),
                columns[4].Trim(), steelType, "CC", d[0], d[1], d[2], d[3], d[4], d[5], d[6], d[7], d[8], d[9], d[10], d[11], 0);
            return Tuple.Create(item.Id, item);
        }
    }
}
