using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace MelriLix
{
    /// <summary>
    /// A temporary class for storing intermediate data.
    /// </summary>
    class RvData
    {
        // Column Definitions
        public Dictionary<int, FamilySymbol> ColumnMap
        { get; set; }

        // Beam Definitions
        public Dictionary<int, FamilySymbol> BeamMap
        { get; set; }

        // Materials Definitions
        public Dictionary<int, Material> MaterialMap
        { get; set; }

        // Floor Types Definitions
        public Dictionary<int, Autodesk.Revit.DB.FloorType> FloorTypeMap
        { get; set; }

        // Wall Types Definitions
        public Dictionary<int, Autodesk.Revit.DB.WallType> WallTypeMap
        { get; set; }

        /// <summary>
        /// All five maps start empty rather than null, so callers can add entries straight away.
        /// The int keys are whatever the caller chooses.
        /// </summary>
        public RvData()
        {
            ColumnMap = new Dictionary<int, FamilySymbol>();
            FloorTypeMap = new Dictionary<int, Autodesk.Revit.DB.FloorType>();
            MaterialMap = new Dictionary<int, Material>();
            WallTypeMap = new Dictionary<int, Autodesk.Revit.DB.WallType>();
            BeamMap = new Dictionary<int, FamilySymbol>();
        }
    }
}
