// Stand-in for the Revit API (Autodesk.Revit.DB.Structure): Revit can't run here; only the members this project calls.
namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralMaterialType
    {
        Undefined,
        Steel,
        Concrete,
        PrecastConcrete,
        Wood,
        Other,
        Aluminum,
        Generic,
    }
}
