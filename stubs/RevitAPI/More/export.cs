// Stand-in for the Revit API (Autodesk.Revit.DB.Structure loads, load cases and combinations, boundary
// conditions, which the .RMS export reads): Revit can't run here. Added by the export helper beside
// the stand-in's own classes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public enum LoadNatureCategory { Dead, Live, RoofLive, Wind, Seismic, Snow, Temperature, Accidental, Other }

    public partial class LoadCase : Element
    {
        public LoadNatureCategory NatureCategory { get; set; }

        public static LoadCase Create(Document document, string name, LoadNatureCategory nature)
        {
            return new LoadCase { NatureCategory = nature }.AddTo<LoadCase>(document, name);
        }
    }

    public partial class LoadComponent
    {
        public ElementId LoadCaseOrCombinationId { get; set; }
        public double Factor { get; set; }
        public LoadComponent(ElementId loadCaseOrCombinationId, double factor) { LoadCaseOrCombinationId = loadCaseOrCombinationId; Factor = factor; }
    }

    public partial class LoadCombination : Element
    {
        private List<LoadComponent> components = new List<LoadComponent>();
        public static LoadCombination Create(Document document, string name) => new LoadCombination().AddTo<LoadCombination>(document, name);
        public IList<LoadComponent> GetComponents() => components.ToList();
        public void SetComponents(IList<LoadComponent> components) => this.components = components.ToList();
    }

    /// <summary>A load of a load case, hosted by an element or free (host InvalidElementId).</summary>
    public abstract partial class LoadBase : Element
    {
        public ElementId LoadCaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId HostElementId { get; internal set; } = ElementId.InvalidElementId;
    }

    public partial class PointLoad : LoadBase
    {
        public XYZ Point { get; set; }
        public XYZ ForceVector { get; set; }
        public XYZ MomentVector { get; set; }

        public static PointLoad Create(Document document, XYZ point, XYZ forceVector, XYZ momentVector, ElementId loadCaseId) =>
            new PointLoad { Point = point, ForceVector = forceVector, MomentVector = momentVector, LoadCaseId = loadCaseId }.AddTo<PointLoad>(document, "");
    }

    /// <summary>Force per length at the start and end of its host member.</summary>
    public partial class LineLoad : LoadBase
    {
        public XYZ ForceVector1 { get; set; }
        public XYZ ForceVector2 { get; set; }

        public static LineLoad Create(Document document, ElementId hostElemId, XYZ forceVector1, XYZ forceVector2, ElementId loadCaseId) =>
            new LineLoad { HostElementId = hostElemId, ForceVector1 = forceVector1, ForceVector2 = forceVector2, LoadCaseId = loadCaseId }.AddTo<LineLoad>(document, "");
    }

    /// <summary>Force per area over its host surface.</summary>
    public partial class AreaLoad : LoadBase
    {
        public XYZ ForceVector1 { get; set; }

        public static AreaLoad Create(Document document, ElementId hostElemId, XYZ forceVector1, ElementId loadCaseId) =>
            new AreaLoad { HostElementId = hostElemId, ForceVector1 = forceVector1, LoadCaseId = loadCaseId }.AddTo<AreaLoad>(document, "");
    }

    /// <summary>
    /// A support at points of its host. Integer parameters give its kind ("Boundary Condition": 0
    /// point, 1 line, 2 area), its "State" (0 fixed, 1 pinned, 2 roller, 3 user) and, for a user
    /// state, each degree of freedom ("X Translation" .. "Z Rotation": 0 fixed, 1 released, 2
    /// spring) with its "... Spring Modulus" value.
    /// </summary>
    public partial class BoundaryConditions : Element
    {
        private static readonly string[] Dofs = { "X Translation", "Y Translation", "Z Translation", "X Rotation", "Y Rotation", "Z Rotation" };
        private List<XYZ> points;
        public ElementId HostElementId { get; private set; }
        public IList<XYZ> GetPoints() => points.ToList();

        public static BoundaryConditions Create(Document document, ElementId hostElemId, IList<XYZ> points, int kind)
        {
            var bc = new BoundaryConditions { HostElementId = hostElemId, points = points.ToList() };
            bc.parameters.Add(new Parameter("Boundary Condition", StorageType.Integer, kind));
            bc.parameters.Add(new Parameter("State", StorageType.Integer, 0));
            foreach (string dof in Dofs)
            {
                bc.parameters.Add(new Parameter(dof, StorageType.Integer, 0));
                bc.parameters.Add(new Parameter(dof + " Spring Modulus", StorageType.Double, 0.0));
            }
            return bc.AddTo<BoundaryConditions>(document, "");
        }
    }
}
