/*
 * Wall-specific LevelHelper that only forwards its updater to the base constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace MelriLix 
{
    class WallLevelHelper : LevelHelper
    {
        public WallLevelHelper(AnalyticalModelUpdate updater) : base(updater) 
        { 
            
        }
    }
}
