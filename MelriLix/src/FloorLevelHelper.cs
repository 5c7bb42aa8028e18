/*
 * Adds nothing to LevelHelper; floors use its level lookup unchanged.
 */
using Autodesk.Revit.DB;


namespace MelriLix
{
    internal class FloorLevelHelper : LevelHelper
    {
        public FloorLevelHelper(AnalyticalModelUpdate updater) : base(updater)
        {
        }
    }
}
