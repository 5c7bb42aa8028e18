/*
 * A curved-beam level helper that inherits all of its behaviour from LevelHelper.
 */
namespace MelriLix
{
    class CurvedBeamLevelHelper : LevelHelper
    {
        public CurvedBeamLevelHelper(AnalyticalModelUpdate updater) : base(updater)
        {
        }
    }
}
