/*
 * Holds one named value that is either a double or a boolean; only the boolean constructor sets
 * IsBoolean, which tells readers which value applies.
 */
namespace MelriLix
{
    internal class Property
    {
        public double DoubleValue { get; set; }

        public bool BooleanValue { get; set; }

        public bool IsBoolean { get; set; }

        public string Name { get; set; }

        public Property(string name, double value)
        {
            DoubleValue = value;
            Name = name;
        }

        public Property(string name, bool value)
        {
            BooleanValue = value;
            IsBoolean = true;
            Name = name;
        }
    }
}
