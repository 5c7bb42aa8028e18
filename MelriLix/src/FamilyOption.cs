using Autodesk.Revit.DB;

namespace MelriLix
{
    /// <summary>
    /// Answers a family load that finds the family already in the model: load it again and take
    /// the parameter values from the file.
    /// </summary>
    class FamilyOption : IFamilyLoadOptions
    {
        public bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
        {
            overwriteParameterValues = true;
            return true;
        }
    }
}
