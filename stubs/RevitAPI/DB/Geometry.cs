// Stand-in for the Revit API (Autodesk.Revit.DB geometry and locations): Revit can't run here;
// only the members this project calls. Lengths are in feet, Revit's internal unit.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        /// <summary>
        /// Imitates Revit's points, curves and locations in feet. Rotating an element acts only on
        /// its stored location: a line or arc turns its defining points about a vertical line, and
        /// a point location also adds the angle to its Rotation.
        /// </summary>
        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double s) => new XYZ(a.X * s, a.Y * s, a.Z * s);
        public static XYZ operator /(XYZ a, double s) => new XYZ(a.X / s, a.Y / s, a.Z / s);
        public double DistanceTo(XYZ p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y) + (Z - p.Z) * (Z - p.Z));
        public override string ToString() => "(" + X + ", " + Y + ", " + Z + ")";

        /// <summary>This point turned by angle (radians, counter-clockwise seen from above) about the vertical line through centre.</summary>
        internal XYZ RotateAbout(XYZ centre, double angle)
        {
            double dx = X - centre.X, dy = Y - centre.Y, c = Math.Cos(angle), s = Math.Sin(angle);
            return new XYZ(centre.X + dx * c - dy * s, centre.Y + dx * s + dy * c, Z);
        }
    }

    public abstract partial class Curve
    {
        protected XYZ[] points;
        public XYZ GetEndPoint(int index) => points[index];
        internal abstract Curve Rotated(XYZ centre, double angle);
    }

    public partial class Line : Curve
    {
        /// <summary>A bounded line; ends closer than 1e-9 ft throw, as a line needs a length.</summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Revit rejects any line shorter than the application's short-curve tolerance, which
            // is far above 1e-9 ft, so this stub accepts lines that Revit would refuse.
            if (endpoint1.DistanceTo(endpoint2) < 1e-9)
                throw new ArgumentException("The end points are too close to make a line.");
            return new Line { points = new[] { endpoint1, endpoint2 } };
        }
        internal override Curve Rotated(XYZ centre, double angle) => new Line { points = Array.ConvertAll(points, p => p.RotateAbout(centre, angle)) };
    }

    public partial class Arc : Curve
    {
        /// <summary>The arc through three points: end0, end1 and one point between them on the arc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ u = end1 - end0, v = pointOnArc - end0;
            double cx = u.Y * v.Z - u.Z * v.Y, cy = u.Z * v.X - u.X * v.Z, cz = u.X * v.Y - u.Y * v.X;
            if (Math.Sqrt(cx * cx + cy * cy + cz * cz) < 1e-9)
                throw new ArgumentException("The three points lie on one line.");
            return new Arc { points = new[] { end0, end1, pointOnArc } };
        }
        internal override Curve Rotated(XYZ centre, double angle) => new Arc { points = Array.ConvertAll(points, p => p.RotateAbout(centre, angle)) };
    }

    public partial class CurveArray : IEnumerable<Curve>
    {
        private readonly List<Curve> items = new List<Curve>();
        public void Append(Curve curve) => items.Add(curve);
        public int Size => items.Count;
        public IEnumerator<Curve> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> items = new List<Curve>();
        public void Append(Curve curve) => items.Add(curve);
        public IEnumerator<Curve> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract partial class Location
    {
        internal Location Clone() => (Location)MemberwiseClone();
        internal abstract void Rotate(XYZ centre, double angle);
    }

    public partial class LocationCurve : Location
    {
        public Curve Curve { get; set; }
        internal LocationCurve(Curve curve) { Curve = curve; }
        internal override void Rotate(XYZ centre, double angle) => Curve = Curve.Rotated(centre, angle);
    }

    public partial class LocationPoint : Location
    {
        public XYZ Point { get; set; }
        /// <summary>Radians about the vertical axis.</summary>
        public double Rotation { get; internal set; }
        internal LocationPoint(XYZ point) { Point = point; }
        internal override void Rotate(XYZ centre, double angle)
        {
            Point = Point.RotateAbout(centre, angle);
            Rotation += angle;
        }
    }

    public static partial class ElementTransformUtils
    {
        /// <summary>Turns the element's location by angle (radians) about the axis, taken as vertical through its first end point.</summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            Element e = document.GetElement(elementId) ?? throw new ArgumentException("The element " + elementId + " is not in the document.");
            // Revit turns the element about the axis line as given, in any direction, whereas here
            // the axis's direction and second end point are ignored.
            e.location?.Rotate(axis.GetEndPoint(0), angle);
        }
    }

    public partial class Reference
    {
        public ElementId ElementId { get; }
        public Reference(Element element) { ElementId = element.Id; }
    }
}
