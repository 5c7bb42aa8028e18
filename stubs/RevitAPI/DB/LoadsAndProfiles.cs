// Stand-in for the Revit API (members the .RMS export reads: layer structures, wall and
// floor profiles, arc points, loads, load cases and combinations, boundary conditions): Revit can't
// run here. Partial classes beside the stand-in's own.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class CompoundStructure
    {
        public int LayerCount => layers.Count;
        public double GetLayerWidth(int layerIdx) => layers[layerIdx].Width;
        public ElementId GetMaterialId(int layerIdx) => layers[layerIdx].MaterialId;
        public MaterialFunctionAssignment GetLayerFunction(int layerIdx) => layers[layerIdx].Function;
    }

    public partial class Wall
    {
        /// <summary>The elevation profile the wall was made from.</summary>
        public IList<Curve> GetProfile() => Profile.ToList();
    }

    public partial class Floor
    {
        /// <summary>The outer loop of the floor's boundary.</summary>
        public IList<Curve> GetBoundary() => Profile.Count == 0 ? new List<Curve>() : Profile[0].ToList();
    }

    public abstract partial class Curve
    {
        /// <summary>The point at the parameter (0 at end 0, 1 at end 1 when normalized).</summary>
        public XYZ Evaluate(double parameter, bool normalized)
        {
            XYZ a = points[0], b = points[1];
            if (!(this is Arc)) return a + (b - a) * parameter;
            // the circle through the ends and the point on the arc, in their plane
            XYZ c = points[2], u = b - a, v = c - a, n = Cross(u, v);
            XYZ centre = a + (Cross(v, n) * Dot(u, u) + Cross(n, u) * Dot(v, v)) / (2 * Dot(n, n));
            double r = (a - centre).GetLength();
            XYZ e1 = (a - centre) / r, e2 = Cross(n / n.GetLength(), e1);
            double angB = Angle(b - centre, e1, e2), angC = Angle(c - centre, e1, e2);
            // counter-clockwise about n when the point on the arc comes before end 1
            double sweep = angC <= angB ? angB : angB - 2 * Math.PI;
            double t = sweep * parameter;
            return centre + (e1 * Math.Cos(t) + e2 * Math.Sin(t)) * r;
        }

        private static XYZ Cross(XYZ p, XYZ q) => new XYZ(p.Y * q.Z - p.Z * q.Y, p.Z * q.X - p.X * q.Z, p.X * q.Y - p.Y * q.X);
        private static double Dot(XYZ p, XYZ q) => p.X * q.X + p.Y * q.Y + p.Z * q.Z;

        /// <summary>Angle of p in the plane of e1, e2, within [0, 2pi).</summary>
        private static double Angle(XYZ p, XYZ e1, XYZ e2)
        {
            double a = Math.Atan2(Dot(p, e2), Dot(p, e1));
            return a < 0 ? a + 2 * Math.PI : a;
        }
    }
}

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
