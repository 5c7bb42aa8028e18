// Stand-in for the Revit API (Autodesk.Revit.Creation): Revit can't run here; only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        private readonly DB.Document doc;
        internal Document(DB.Document document) { doc = document; }

        /// <summary>A member along the curve; the type must be active.</summary>
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            Place(symbol, level, structuralType, new LocationCurve(curve));

        /// <summary>A member at the point; the type must be active.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            Place(symbol, level, structuralType, new LocationPoint(location));

        private FamilyInstance Place(FamilySymbol symbol, Level level, StructuralType structuralType, Location location)
        {
            if (!symbol.IsActive) throw new InvalidOperationException("The type \"" + symbol.Name + "\" is not active.");
            return new FamilyInstance(symbol, level, structuralType, location).AddTo<FamilyInstance>(doc, "");
        }

        /// <summary>A rectangular opening in the wall between two opposite corners.</summary>
        public Opening NewOpening(Wall wall, XYZ pntStart, XYZ pntEnd) =>
            new Opening { Host = wall, Boundary = new List<XYZ> { pntStart, pntEnd } }.AddTo<Opening>(doc, "");

        /// <summary>An opening in the floor bounded by the profile.</summary>
        public Opening NewOpening(Floor floor, CurveArray profile, bool perpendicularFace) =>
            new Opening { Host = floor, Boundary = profile.Select(c => c.GetEndPoint(0)).ToList() }.AddTo<Opening>(doc, "");
    }

    public partial class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
        public CurveArray NewCurveArray() => new CurveArray();
    }
}
