/*
 * Reads *CONSTRAINT rows into Constraint records keyed by their number. The columns are number, x,
 * y, z, constraint code and group, and the last two are trimmed.
 */
using System;
using System.Globalization;

namespace MelriLix
{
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

            // int.Parse and double.Parse throw on blank or malformed fields; decimals have a point.
            constraint.iNo = int.Parse(columns[0]);
            constraint.x = double.Parse(columns[1], CultureInfo.InvariantCulture);
            constraint.y = double.Parse(columns[2], CultureInfo.InvariantCulture);
            constraint.z = double.Parse(columns[3], CultureInfo.InvariantCulture);
            // A row with fewer than six columns throws IndexOutOfRangeException here or above.
            constraint.constraint = columns[4].Trim();
            constraint.group = columns[5].Trim();

            return Tuple.Create(constraint.iNo, constraint);
        }

    }
}
