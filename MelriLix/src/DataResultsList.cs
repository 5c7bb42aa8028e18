/*
 * Parses one *RESULTS row of comma-separated analysis values into an AnalysisResults entry keyed
 * by its member number. Every decimal column uses the invariant culture, so values must use a
 * point as the decimal separator.
 */
using System;
using System.Globalization;

namespace MelriLix
{
    /// <summary>
    /// Reads *RESULTS rows keyed by member number. Each row needs 22 columns, and column 20 must be
    /// an integer.
    /// </summary>
    public class DataResultsList : MsData<int, AnalysisResults>
    {
        public DataResultsList()
        {
            _commandName = "*RESULTS";
        }

        protected override Tuple<int, AnalysisResults> GetItem(string row)
        {
            // Split keeps surrounding spaces. int.Parse and double.Parse accept them, so only the
            // stud type text needs an explicit Trim.
            string[] columns = row.Split(',');
            AnalysisResults item = new AnalysisResults();
            
            item.IMem = int.Parse(columns[0]);
            // Fields are filled strictly by column position, for example MxMaxInt from column 7,
            // so a column added in the file shifts every later field.
            item.Fvx1 = double.Parse(columns[1], CultureInfo.InvariantCulture);
            item.Fvx2 = double.Parse(columns[2], CultureInfo.InvariantCulture);
            item.Fvy1 = double.Parse(columns[3], CultureInfo.InvariantCulture);
            item.Fvy2 = double.Parse(columns[4], CultureInfo.InvariantCulture);
            item.MxMax1 = double.Parse(columns[5], CultureInfo.InvariantCulture);
            item.MxMax2 = double.Parse(columns[6], CultureInfo.InvariantCulture);
            item.MxMaxInt = double.Parse(columns[7], CultureInfo.InvariantCulture);
            item.MxMin1 = double.Parse(columns[8], CultureInfo.InvariantCulture);
            item.MxMin2 = double.Parse(columns[9], CultureInfo.InvariantCulture);
            item.MyMax1 = double.Parse(columns[10], CultureInfo.InvariantCulture);
            item.MyMax2 = double.Parse(columns[11], CultureInfo.InvariantCulture);
            item.MyMaxInt = double.Parse(columns[12], CultureInfo.InvariantCulture);
            item.MyMin1 = double.Parse(columns[13], CultureInfo.InvariantCulture);
            item.MyMin2 = double.Parse(columns[14], CultureInfo.InvariantCulture);
            item.AxialComp = double.Parse(columns[15], CultureInfo.InvariantCulture);
            item.AxialTen = double.Parse(columns[16], CultureInfo.InvariantCulture);
            item.TorqMax1 = double.Parse(columns[17], CultureInfo.InvariantCulture);
            item.TorqMax2 = double.Parse(columns[18], CultureInfo.InvariantCulture);
            item.CompTransvReinf = double.Parse(columns[19], CultureInfo.InvariantCulture);
            // The stud count is parsed as an integer, so a value written as "4.0" throws a
            // FormatException here.
            item.CompNoOfStuds = int.Parse(columns[20]);
            item.CompStudType = columns[21].Trim();

            // The member number is the key, so each member can carry one results row.
            return Tuple.Create(item.IMem, item);
        }

    }
}
