namespace MelriLix
{
    class BoolProperty : Property
    {
        public BoolProperty(string name, bool value)
            : base(name, value)
        {
            this.Name = name;
            this.BooleanValue = value;
        }

        /// <summary>
        /// Revit stores yes/no parameters as integers. Any non-zero value reads as true. Parameters
        /// of other storage types leave BooleanValue unchanged.
        /// </summary>
        public void ApplyValue(Autodesk.Revit.DB.Parameter parameter)
        {
            // knowing the type of parameter via StorageType enumeration
            if (parameter.StorageType == Autodesk.Revit.DB.StorageType.Integer) // Note that the boolean has the integer parameter as well.
            {
                this.BooleanValue = System.Convert.ToBoolean(parameter.AsInteger());
            }
        }

        /// <summary>
        /// Converts value to 1 or 0 for an integer parameter. Parameters of other storage types get
        /// 0, the same as false.
        /// </summary>
        public int ParameterValue(Autodesk.Revit.DB.Parameter parameter, bool value)
        {

            // knowing the type of parameter via StorageType enumeration
            if (parameter.StorageType == Autodesk.Revit.DB.StorageType.Integer) // Note that the boolean has the integer parameter as well.
            {
                return System.Convert.ToInt32(value);
            }

            return 0;
        }
    }
}
