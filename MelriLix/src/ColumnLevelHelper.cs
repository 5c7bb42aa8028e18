/*
 * Works out the bottom and top Revit levels and their offsets for a vertical column from its two
 * end points, and stores them in a LevelData. TryGetLevels resets the per-call fields and then
 * runs the base SetLevelData. The overrides here read those fields and match levels through the
 * updater's LevelMap, whose keys are elevations times 1000, rounded to an integer.
 * FinalizeLevelData puts the two levels in elevation order, fills in a missing base level, and
 * sets each offset to the point's height above its level.
 */
using Autodesk.Revit.DB;
using System;

namespace MelriLix
{
    internal class ColumnLevelHelper : LevelHelper
    {
        private bool _noOffset;

        public ColumnLevelHelper(AnalyticalModelUpdate updater) : base(updater)
        {
        }

        public override bool TryGetLevels(XYZ top, XYZ btm, out LevelData data)
        {
            // Every field is reset here because one helper instance serves many columns; otherwise
            // a leftover _noOffset or level would carry over into the next column.
            _level = new LevelData();
            _noOffset = false;
            _pointTop = top;
            _pointBtm = btm;
            SetLevelData();
            data = _level;
            return data.IsSet();
        }

        protected override void UpdateRevitLevelsAtPoints()
        {
            base.UpdateRevitLevelsAtPoints();
            AdjustLevelsForColumn();
        }

        protected override void CreateRevitLevelsAtPoints()
        {
            // Keys use the same scale as LevelMap: Z = 3.0004 gives 3000.4, which rounds to 3000.
            int btmElev = (int)Math.Round(_pointBtm.Z * 1000);
            int topElev = (int)Math.Round(_pointTop.Z * 1000);
            
            if (btmElev == topElev)
            {
                // The points sit on the levels themselves, so FinalizeLevelData writes zero
                // offsets.
                _noOffset = true;
                double btmOffset = btmElev - _pointBtm.Z * 1000;
                double topOffset = topElev - _pointTop.Z * 1000;
                
                // Example: bottom Z 3.0002 and top Z 2.9998 both key to 3000, giving offsets -0.2
                // and 0.2. The bottom offset is smaller, so the top key moves, and because the
                // bottom is not below the top it moves down to 2999.
                if (btmOffset < topOffset)
                {
                    topElev += _pointBtm.Z < _pointTop.Z ? 1 : -1; 
                }
                else
                {
                    btmElev += _pointBtm.Z < _pointTop.Z ? -1 : 1;
                }
            }
            // A key with no entry leaves that level null; GetBaseLevel in FinalizeLevelData
            // creates a base level when Btm is still null.
            _updater.LevelMap.TryGetValue(btmElev, out Level btm);
            _updater.LevelMap.TryGetValue(topElev, out Level top);
            // Btm receives the level found at the bottom key and Top the one found at the top key.
            _level.Top = top;
            _level.Btm = btm;
        }

        protected override void FinalizeLevelData()
        {
            // The swap runs first so that GetBaseLevel and GetTopLevel see the levels in ascending
            // order.
            CheckBtmAndTopElevationOrder();
            _level.Btm = GetBaseLevel();
            _level.Top = GetTopLevel();

            if (_level.Btm == null)
            {
                _level.BtmOffset = 0;
            }
            else 
            { 
                // Example: a bottom point at Z 3.25 on a level at 3.0 gives an offset of 0.25.
                _level.BtmOffset = _noOffset ? 0 : _pointBtm.Z - _level.Btm.ProjectElevation;
            }
            if (_level.Top == null)
            {
                _level.TopOffset = 0;
            }
            else 
            {
                _level.TopOffset = _noOffset ? 0 : _pointTop.Z - _level.Top.ProjectElevation;
            }
            // The bottom point becomes StartPoint; the placement helper inserts the column there
            // and rotates it about the StartPoint-to-EndPoint axis.
            _level.StartPoint = _pointBtm;
            _level.EndPoint = _pointTop;
        }

        /// <summary>
        /// When bottom and top share an elevation (within 0.0001), only map levels below the top
        /// are offered to SetMinLevelBtm; otherwise every map level goes to SetMinLevelTop. min
        /// starts at double.MaxValue and is passed by ref, so the calls share one running value
        /// through the loop.
        /// </summary>
        private void AdjustLevelsForColumn()
        {
            double min = double.MaxValue;
            if (Math.Abs(_level.Btm.ProjectElevation - _level.Top.ProjectElevation) < 0.0001)
            {
                foreach (var kv in _updater.LevelMap)
                {
                    if (kv.Value.ProjectElevation < _level.Top.ProjectElevation)
                    {
                        SetMinLevelBtm(kv.Value, ref min);
                    }
                }
            }
            else
            {
                foreach (var kv in _updater.LevelMap)
                {
                    SetMinLevelTop(kv.Value, ref min);
                }
            }
        }

        protected override Level GetBaseLevel()
        {
            if (_level.Btm != null)
            {
                return _level.Btm;
            }
            return CreateLevel(_pointBtm.Z);
        }

        private void CheckBtmAndTopElevationOrder()
        {
            if (_level.Btm == null || _level.Top == null)
            { 
                return;
            }
            // Levels are looked up again by their rounded keys, so both must be in LevelMap under
            // those keys, or the indexer throws KeyNotFoundException.
            if (_level.Btm.ProjectElevation > _level.Top.ProjectElevation)
            {
                int btm = (int)Math.Round(_level.Btm.ProjectElevation * 1000);
                int top = (int)Math.Round(_level.Top.ProjectElevation * 1000);
                _level.Btm = _updater.LevelMap[top];
                _level.Top = _updater.LevelMap[btm];
            }
        }
    }
}
