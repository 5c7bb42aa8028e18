// Stand-in for the Revit API (Autodesk.Revit.DB.Analysis): Revit can't run here. Two files import the
// namespace but call nothing in it; this marker only makes the namespace exist.
namespace Autodesk.Revit.DB.Analysis
{
    internal static class NamespaceMarker
    {
    }
}
