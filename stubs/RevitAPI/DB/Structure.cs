// Stand-in for the Revit API (Autodesk.Revit.DB.Structure, and the structural asset types of Autodesk.Revit.DB): Revit can't run here; only the members this project calls.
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

    public enum StructuralType { NonStructural, Beam, Brace, Column }

    /// <summary>Passes family instances placed with the given structural type.</summary>
    public partial class ElementStructuralTypeFilter : ElementFilter
    {
        private readonly StructuralType type;
        public ElementStructuralTypeFilter(StructuralType structuralType) { type = structuralType; }
        internal override bool Passes(Element e) => e is FamilyInstance i && i.StructuralType == type;
    }
}

namespace Autodesk.Revit.DB
{
    public enum SlantedOrVerticalColumnType { CT_Vertical, CT_EndPoint }

    public enum StructuralAssetClass { Metal = 1 }

    public enum StructuralBehavior { Isotropic }

    /// <summary>Structural material values, in Revit's internal units.</summary>
    public partial class StructuralAsset
    {
        private double thermalExpansion, shearModulus, youngModulus, poissonRatio;
        public string Name { get; }
        public StructuralAssetClass StructuralAssetClass { get; }
        public StructuralBehavior Behavior { get; set; }
        public double Density { get; set; }
        public string SubClass { get; set; }
        public double MinimumTensileStrength { get; set; }
        public double MinimumYieldStress { get; set; }
        public StructuralAsset(string name, StructuralAssetClass assetClass) { Name = name; StructuralAssetClass = assetClass; }
        public void SetThermalExpansionCoefficient(double value) => thermalExpansion = value;
        public void SetShearModulus(double value) => shearModulus = value;
        public void SetYoungModulus(double value) => youngModulus = value;
        public void SetPoissonRatio(double value) => poissonRatio = value;
    }
}
