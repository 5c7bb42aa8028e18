using Autodesk.Revit.DB;

namespace MelriLix
{
    /// <summary>
    /// Class for establishing the correct level data for a beam.
    /// </summary>
    internal class BeamLevelHelper : LevelHelper
    {
        public BeamLevelHelper(AnalyticalModelUpdate updater) : base(updater)
        {
        }
    }
}
