using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace MelriLix
{
    /// <summary>
    /// Reads a surface's flat coordinate list as X,Y,Z triples and, when the Z values differ, sets
    /// Arrow and Angle for the slope; for a level surface IsSloped, Angle and Arrow stay at their
    /// defaults.
    /// </summary>
    class SlopedSurfaceHelper
    {
        // coordinates
        private List<double> _coordinates;
        public bool IsSloped { get; set; }
        public double Angle { get; set; }
        public Line Arrow { get; set; }

        /// <summary>
        /// Coordinates are divided by the length ratio before any test, so the 0.001 tolerance in
        /// SameValue applies to the converted values.
        /// </summary>
        public SlopedSurfaceHelper(MsElement element)
        {
            SetCoordinates(element.Coordinates.ToList());
            SetUp();
        }

        private void SetUp()
        {
            MsPoint minimumPoint, maximumPoint;
            // Arrow and Angle are set only when the lowest and highest Z differ by at least 0.001.
            if (HasSlope(out minimumPoint, out maximumPoint))
            {
                SetPoints(minimumPoint, maximumPoint);
                IsSloped = Arrow != null;
            }
        }

        /// <summary>
        /// The out points are the lowest and highest Z points; SetPoints recomputes its own pair,
        /// so the highest point is used only for this check.
        /// </summary>
        private bool HasSlope(out MsPoint minimumPoint, out MsPoint maximumPoint)
        {
            // check if there's a slope in the coordinates
            minimumPoint = GetMinimumPoint();
            maximumPoint = GetMaximumPoint();
            // If the list holds fewer than two triples, both points stay default and compare
            // equal, so the surface reads as flat.
            return !SameValue(minimumPoint.Z, maximumPoint.Z);
        }

        private void SetPoints(MsPoint minimumPoint, MsPoint maximumPoint)
        {
            // The point with the maximum area of the triangle created based on the plane and the maximum coordinate points
            // are determined to draw the arrow.
            minimumPoint = GetMinimumPoint();
            // The second point is the one farthest from the lowest point in plan, not the highest
            // point, so the arrow follows the widest plan extent.
            maximumPoint = GetPointForMaxLengthInXY(minimumPoint);
            var maximumPointForArea = GetPointForMaximumArea(minimumPoint, maximumPoint);

            // vectors between the corner points, vector1, vector2 ready for normal calculation
            var vectors = GetTrianglePoints(minimumPoint, maximumPoint, maximumPointForArea);

            // ny = vector1.z * vector2.x - vector1.x * vector2.z
            // nx = vector1.y * vector2.z - vector1.z * vector2.y
            // nz = vector1.x * vector2.y - vector1.y * vector2.x
            var normalP = GetNormalPoint(vectors[0], vectors[1], vectors[2]);

            // normalize the calculated normal
            normalP = ModifyNormalPoint(normalP);
            // Arrow and Angle are set only if the normal has a horizontal part larger than 0.001
            // in length.
            GetSlopeAndDirection(minimumPoint, maximumPoint, maximumPointForArea, normalP);
        }

        private MsPoint GetMinimumPoint()
        {
            // Get the 3D point of minimum z coordinates             
            double min = double.MaxValue;
            var minimumP = new MsPoint();
            // Every triple is looked at, the last one too.
            for (int i = 0; i <= _coordinates.Count - 3; i = i + 3)
            {
                MsPoint p = new MsPoint
                {
                    X = _coordinates[i],
                    Y = _coordinates[i + 1],
                    Z = _coordinates[i + 2],
                };

                // Strict less-than keeps the first of several equal lowest points.
                if (p.Z < min)
                {
                    min = p.Z;
                    minimumP = p;
                }
            }

            return minimumP;
        }

        private MsPoint GetMaximumPoint()
        {
            // Get the 3D point of maximum z coordinates
            double max = double.MinValue;
            var maximumP = new MsPoint();
            for (int i = 0; i <= _coordinates.Count - 3; i = i + 3)
            {
                MsPoint p = new MsPoint
                {
                    X = _coordinates[i],
                    Y = _coordinates[i + 1],
                    Z = _coordinates[i + 2],
                };

                if (p.Z > max)
                {
                    max = p.Z;
                    maximumP = p;
                }
            }

            return maximumP;
        }

        private MsPoint GetPointForMaxLengthInXY(MsPoint min)
        {
            // Get the 3D point that creates the longest length from all points, points
            double maxLengthXY = double.MinValue;
            var maximumP = new MsPoint();
            // Every triple is read here, so Count must be a multiple of 3 or the index runs past
            // the end.
            for (int i = 0; i < _coordinates.Count; i = i + 3)
            {
                MsPoint p = new MsPoint
                {
                    X = _coordinates[i],
                    Y = _coordinates[i + 1],
                    Z = _coordinates[i + 2],
                };

                double lengthXY = GetXyLengthBetweenPoints(min, p);

                // Strict greater-than keeps the first point at the largest plan distance; the
                // lowest point itself gives 0.
                if (lengthXY > maxLengthXY)
                {
                    maxLengthXY = lengthXY;
                    maximumP = p;
                }
            }

            return maximumP;
        }

        private double GetXyLengthBetweenPoints(MsPoint a, MsPoint b)
        {
            double[] differences = GetDifferences(a, b);
            var dx = differences[0];
            var dy = differences[1];
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Heron's formula on plan distances only; with sides 3, 4 and 5, s = 6 and area =
        /// sqrt(6*3*2*1) = 6.
        /// </summary>
        private MsPoint GetPointForMaximumArea(MsPoint p1, MsPoint p2)
        {
            // Get a point that creates the maximum area of the triangle with 2 points, minimum, maximum
            double maxArea = double.MinValue;
            var maximumA = new MsPoint();

            for (int i = 0; i < _coordinates.Count - 3; i = i + 3)
            {
                MsPoint p = new MsPoint
                {
                    X = _coordinates[i],
                    Y = _coordinates[i + 1],
                    Z = _coordinates[i + 2],
                };

                // Points within 0.001 of either end on all three axes are skipped so they cannot
                // form a zero-area triangle.
                if (!SamePoint(p1, p) && !SamePoint(p2, p))
                {
                    var base0 = GetXyLengthBetweenPoints(p1, p2);
                    var base1 = GetXyLengthBetweenPoints(p1, p);
                    var base2 = GetXyLengthBetweenPoints(p2, p);
                    var sum = 0.5 * (base1 + base2 + base0);

                    // S = sqr(p * (p-a) * (p-b) * (p-c)), p = (a + b + c) / 2
                    var area = Math.Sqrt(sum * (sum - base1) * (sum - base2) * (sum - base0));

                    if (area > maxArea)
                    {
                        maxArea = area;
                        maximumA = p;
                    }
                }
            }

            return maximumA;
        }

        /// <summary>
        /// Returns b-a, c-b and c-a; only the first two are used for the normal.
        /// </summary>
        private MsPoint[] GetTrianglePoints(MsPoint a, MsPoint b, MsPoint c)
        {
            MsPoint pa = GetPointFromDifferences(b, a);
            MsPoint pb = GetPointFromDifferences(c, b);
            MsPoint pc = GetPointFromDifferences(c, a);

            return new MsPoint[] { pa, pb, pc };
        }

        private void GetSlopeAndDirection(MsPoint a, MsPoint b, MsPoint c, MsPoint n)
        {
            // Plan length of the normal; near zero means the plane is close to level and no arrow
            // is drawn.
            double len = Math.Sqrt((n.X * n.X) + (n.Y * n.Y));
            if (len > 0.001)
            {
                var maxX = new[] { a.X, b.X, c.X }.Max();
                var maxY = new[] { a.Y, b.Y, c.Y }.Max();
                var max = Math.Max(maxX, maxY);
                var lengthXY = GetXyLengthBetweenPoints(a, b);
                var arrowX = n.X / (lengthXY / max);
                var arrowY = n.Y / (lengthXY / max);

                XYZ startPoint = new XYZ(a.X, a.Y, a.Z);
                XYZ endPoint = new XYZ(a.X - arrowX, a.Y - arrowY, a.Z);
                Arrow = Line.CreateBound(startPoint, endPoint);
                // Angle is the ratio of the normal's plan length to its Z part, the tangent of the
                // tilt; a normal with Z of 0 gives an infinite or NaN value.
                Angle = len / n.Z;
            }
        }
        private MsPoint ModifyNormalPoint(MsPoint p)
        {
            // This is the squared length, never negative, so only a zero vector is left unscaled.
            double length = (p.X * p.X) + (p.Y * p.Y) + (p.Z * p.Z);
            if (length > 0)
            {
                length = Math.Sqrt(length);
                p.X /= length;
                p.Y /= length;
                p.Z /= length;
            }

            // A downward normal is turned up, so the arrow points uphill whatever the vertex order.
            if (p.Z < 0)
            {
                p.X *= -1;
                p.Y *= -1;
                p.Z *= -1;
            }

            return p;
        }

        private MsPoint GetNormalPoint(MsPoint a, MsPoint b, MsPoint c)
        {
            // ny = v0.z * v1.x - v0.x * v1.z
            // nx = v0.y * v1.z - v0.z * v1.y
            // nz = v0.x * v1.y - v0.y * v1.x
            double nx = (a.Y * b.Z) - (a.Z * b.Y);
            double ny = (a.Z * b.X) - (a.X * b.Z);
            double nz = (a.X * b.Y) - (a.Y * b.X);
            return new MsPoint(nx, ny, nz);
        }

        private MsPoint GetPointFromDifferences(MsPoint a, MsPoint b)
        {
            var differences = GetDifferences(a, b);            
            int dx = 0, dy = 1, dz = 2;
            return new MsPoint(differences[dx], differences[dy], differences[dz]);
        }

        private double[] GetDifferences(MsPoint a, MsPoint b)
        {
            var dx = a.X - b.X;
            var dy = a.Y - b.Y;
            var dz = a.Z - b.Z;
            return new double[] { dx, dy, dz };
        }

        private bool SamePoint(MsPoint a, MsPoint b)
        {
            var isSameX = SameValue(a.X, b.X);
            var isSameY = SameValue(a.Y, b.Y);
            var isSameZ = SameValue(a.Z, b.Z);
            return isSameX && isSameY && isSameZ;
        }

        private void SetCoordinates(List<double> coordinates)
        {
            _coordinates = new List<double>();
            foreach (var i in coordinates)
            {
                // LengthRatio is read once per value; changing the unit later does not rescale
                // stored coordinates.
                _coordinates.Add(i / MSDataUnitSystem.Unit.LengthRatio);
            }
        }

        private bool SameValue(double a, double b)
        {
            return Math.Abs(a - b) < 0.001;
        }

    }
}
