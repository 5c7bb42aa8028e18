/*
 * Finds or creates Revit levels for a member's bottom and top points and records each point's
 * offset from its level. TryGetLevels resets the shared fields. SetLevelData then either snaps
 * both points to the nearest levels already in the updater's LevelMap, or looks up levels whose
 * key matches each point's rounded elevation. FinalizeLevelData fills any gap by creating levels,
 * and these are added to LevelMap so later calls reuse them. Each call overwrites the per-call
 * fields.
 */
using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace MelriLix
{
    internal class LevelHelper
    {
        protected AnalyticalModelUpdate _updater;
        protected LevelData _level;
        protected XYZ _pointTop, _pointBtm;

        public LevelHelper(AnalyticalModelUpdate updater)
        {
            _updater = updater;
        }

        /// <summary>
        /// The fields are set before SetLevelData because every later step reads them, and data is
        /// the same object held in _level.
        /// </summary>
        public virtual bool TryGetLevels(XYZ top, XYZ btm, out LevelData data)
        {
            _level = new LevelData();
            _pointTop = top;
            _pointBtm = btm;

            SetLevelData();

            data = _level;
            return data.IsSet();
        }

        /// <summary>
        /// An empty map falls back to exact-key lookup even when CreateNewLevels is false.
        /// </summary>
        bool Updating()
        {
            return !_updater.CreateNewLevels && _updater.LevelMap.Count > 0;
        }

        protected void SetLevelData()
        {
            if (Updating())
                UpdateRevitLevelsAtPoints();
            else
                CreateRevitLevelsAtPoints();

            FinalizeLevelData();
        }

        /// <summary>
        /// minZ carries the best distance across calls, so it must start at double.MaxValue; with
        /// the strict comparison a tie keeps the earlier level.
        /// </summary>
        protected void SetMinLevelBtm(Level current, ref double minZ)
        {
            var delta = Math.Abs(current.ProjectElevation - _pointBtm.Z);
            if (delta < minZ)
            {
                _level.Btm = current;
                minZ = delta;
            }
        }
        protected void SetMinLevelTop(Level current, ref double minZ)
        {
            var delta = Math.Abs(current.ProjectElevation - _pointTop.Z);
            if (delta < minZ)
            {
                _level.Top = current;
                minZ = delta;
            }
        }

        protected Level CreateLevel(double elevation)
        {
            // Keys are elevations in thousandths, rounded: 3.2504 gives 3250, so nearby elevations
            // share one level.
            int key = (int)Math.Round(elevation * 1000);

            Level level;
            if (_updater.LevelMap.TryGetValue(key, out level))
                return level;

            level = Level.Create(_updater.Document, elevation);

            // make sure level name is unique
            var name = $"Level {_updater.LevelMap.Count() + 1}";
            bool unique = false;
            int nameMod = (int)'`';
            do {
                // If the name is taken, a separator and a character are appended to the current
                // name and the character advances before the next check.
                bool contained = _updater.LevelMap.Any(x => x.Value.Name == name);
                if (contained)
                {
                    name += $" - {(char)nameMod}";
                    nameMod++;
                }
                else
                    unique = true;
            } while (unique == false);

            level.Name = name;

            _updater.LevelMap.Add(key, level);

            return level;
        }

        protected virtual void UpdateRevitLevelsAtPoints()
        {
            double minZBtm = double.MaxValue;
            double minZTop = double.MaxValue;

            // Each level is tested against both points independently, so top and bottom can
            // resolve to the same level.
            foreach (var current in _updater.LevelMap)
            {
                SetMinLevelBtm(current.Value, ref minZBtm);
                SetMinLevelTop(current.Value, ref minZTop);
            }
        }

        protected virtual void CreateRevitLevelsAtPoints()
        {
            // Only exact key matches are found; a missing key leaves the field null for
            // FinalizeLevelData to fill.
            int keyBtm = (int)Math.Round(_pointBtm.Z * 1000);
            int keyTop = (int)Math.Round(_pointTop.Z * 1000);
            Level lvlBtm;
            _updater.LevelMap.TryGetValue(keyBtm, out lvlBtm);
            Level lvlTop;
            _updater.LevelMap.TryGetValue(keyTop, out lvlTop);

            _level.Top = lvlTop;
            _level.Btm = lvlBtm;
        }

        protected virtual void FinalizeLevelData()
        {
            // GetBaseLevel runs first and reads the top level found so far; if the bottom level is
            // not below it, both fields end up holding the top level.
            _level.Btm = GetBaseLevel();
            _level.Top = GetTopLevel();

            _level.StartPoint = _pointBtm;
            _level.EndPoint = _pointTop;


            // Set Z offsets.
            if (_level.Btm == null)
                _level.BtmOffset = 0;
            else
                _level.BtmOffset = _pointBtm.Z - _level.Btm.ProjectElevation;

            if (_level.Top == null)
                _level.TopOffset = 0.0;
            else
                _level.TopOffset = _pointTop.Z - _level.Top.ProjectElevation;
        }

        protected virtual Level GetBaseLevel()
        {
            Level baseLvl;
            if (_level.Btm != null)
            {
                if (_level.Top == null || _level.Btm.ProjectElevation < _level.Top.ProjectElevation)
                    baseLvl = _level.Btm;
                else
                    baseLvl = _level.Top;
            }
            else
            {
                // When no bottom level was found, one is created at the lower of the two points,
                // or reused if that key already exists.
                var z = Math.Min(_pointBtm.Z, _pointTop.Z);
                baseLvl = CreateLevel(z);
            }

            return baseLvl;
        }

        protected Level GetTopLevel()
        {
            if (_level.Top != null)
                return _level.Top;

            return CreateLevel(_pointTop.Z);
        }
    }
}
