using System;

namespace MelriLix
{
    /// <summary>
    /// Reads *CONSTRAINT rows. Each row needs at least six comma-separated columns and is keyed by
    /// iNo.
    /// </summary>
    public class DataConstraintList : MsData<int, Constraint>
    {
        public DataConstraintList() 
        {
            _commandName = "*CONSTRAINT";
        }

        protected override Tuple<int, Constraint> GetItem(string row)
        {
            string[] columns = row.Split(',');
            Constraint constraint = new Constraint();

            // int.Parse and double.Parse throw on blank or malformed fields, and the current
            // culture decides the decimal separator.
            constraint.iNo = int.Parse(columns[0]);
            constraint.x = double.Parse(columns[1]);
            constraint.y = double.Parse(columns[2]);
            constraint.z = double.Parse(columns[3]);
            constraint.constraint = columns[4].Trim();
            constraint.group = columns[5].Trim();

            return Tuple.Create(constraint.iNo, constraint);
        }

    }
}
