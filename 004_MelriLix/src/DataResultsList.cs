using System;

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
            string[] columns = row.Split(',');
            AnalysisResults item = new AnalysisResults();
            
            item.IMem = int.Parse(columns[0]);
            item.Fvx1 = double.Parse(columns[1]);
            item.Fvx2 = double.Parse(columns[2]);
            item.Fvy1 = double.Parse(columns[3]);
            item.Fvy2 = double.Parse(columns[4]);
            item.MxMax1 = double.Parse(columns[5]);
            item.MxMax2 = double.Parse(columns[6]);
            item.MxMaxInt = double.Parse(columns[7]);
            item.MxMin1 = double.Parse(columns[8]);
            item.MxMin2 = double.Parse(columns[9]);
            item.MyMax1 = double.Parse(columns[10]);
            item.MyMax2 = double.Parse(columns[11]);
            item.MyMaxInt = double.Parse(columns[12]);
            item.MyMin1 = double.Parse(columns[13]);
            item.MyMin2 = double.Parse(columns[14]);
            item.AxialComp = double.Parse(columns[15]);
            item.AxialTen = double.Parse(columns[16]);
            item.TorqMax1 = double.Parse(columns[17]);
            item.TorqMax2 = double.Parse(columns[18]);
            item.CompTransvReinf = double.Parse(columns[19]);
            item.CompNoOfStuds = int.Parse(columns[20]);
            item.CompStudType = columns[21].Trim();

            return Tuple.Create(item.IMem, item);
        }

    }
}
