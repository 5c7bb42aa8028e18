// Stand-in for the Revit API (a column switched to a slanted, end-point column): Revit can't run here.
// A partial class beside the stand-in's own FamilyInstance.
namespace Autodesk.Revit.DB
{
    public partial class FamilyInstance
    {
        /// <summary>
        /// Where the instance stands. A point-placed column whose SLANTED_COLUMN_TYPE_PARAM is set to
        /// end-point becomes curve-driven: a line from its point up to its top level.
        /// </summary>
        public new Location Location
        {
            get
            {
                Parameter mode = get_Parameter(BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM);
                if (location is LocationPoint p && mode != null && mode.AsInteger() == (int)SlantedOrVerticalColumnType.CT_EndPoint)
                {
                    var top = Document.GetElement(get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId()) as Level;
                    double z = top != null && top.Elevation > p.Point.Z ? top.Elevation : p.Point.Z + 1;
                    location = new LocationCurve(Line.CreateBound(p.Point, new XYZ(p.Point.X, p.Point.Y, z)));
                }
                return location;
            }
        }
    }
}
