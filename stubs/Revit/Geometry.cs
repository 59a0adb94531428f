// Stand-in of the Revit API (Autodesk.Revit.DB geometry values): points, vectors, transforms, planes and curves, computed
// for real. Lengths are in feet, angles in radians, as in the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() : this(0, 0, 0)
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public static XYZ operator *(double d, XYZ a) => a * d;
        public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);

        public double GetLength() => Math.Sqrt(DotProduct(this));

        public double DistanceTo(XYZ source) => (this - source).GetLength();

        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) => new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);

        /// <summary>
        /// The zero vector stays zero.
        /// </summary>
        public XYZ Normalize()
        {
            var length = GetLength();
            return length < 1e-15 ? Zero : this / length;
        }

        public bool IsZeroLength() => GetLength() < 1e-9;

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);

        public bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        /// <summary>
        /// The angle between the vectors, from 0 to π.
        /// </summary>
        public double AngleTo(XYZ source)
        {
            return Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));
        }

        /// <summary>
        /// The angle from this vector to the other, both projected to the plane of the normal, turning
        /// counterclockwise about the normal: from 0 to 2π.
        /// </summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var n = normal.Normalize();
            var a = this - n * DotProduct(n);
            var b = right - n * right.DotProduct(n);
            var angle = Math.Atan2(a.CrossProduct(b).DotProduct(n), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
        }
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public static UV Zero => new UV(0, 0);

        public double U { get; }
        public double V { get; }
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; }
        public UV Max { get; }
    }

    /// <summary>
    /// An affine map: a point p goes to Origin + BasisX * p.X + BasisY * p.Y + BasisZ * p.Z.
    /// </summary>
    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform()
        {
        }

        public static Transform Identity => new Transform() { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public static Transform CreateTranslation(XYZ vector)
        {
            var transform = Identity;
            transform.Origin = vector;
            return transform;
        }

        /// <summary>
        /// Turns counterclockwise about the axis through the point (right-hand rule).
        /// </summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var k = axis.Normalize();
            XYZ Rotate(XYZ v) => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var transform = new Transform() { BasisX = Rotate(XYZ.BasisX), BasisY = Rotate(XYZ.BasisY), BasisZ = Rotate(XYZ.BasisZ), Origin = XYZ.Zero };
            transform.Origin = origin - transform.OfVector(origin);
            return transform;
        }

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

        /// <summary>
        /// The map back; throws where the bases are not independent.
        /// </summary>
        public Transform Inverse
        {
            get
            {
                var determinant = BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
                if (Math.Abs(determinant) < 1e-12)
                    throw new InvalidOperationException("The transform cannot be inverted.");
                var rowX = BasisY.CrossProduct(BasisZ) / determinant;
                var rowY = BasisZ.CrossProduct(BasisX) / determinant;
                var rowZ = BasisX.CrossProduct(BasisY) / determinant;
                var inverse = new Transform() { BasisX = new XYZ(rowX.X, rowY.X, rowZ.X), BasisY = new XYZ(rowX.Y, rowY.Y, rowZ.Y), BasisZ = new XYZ(rowX.Z, rowY.Z, rowZ.Z), Origin = XYZ.Zero };
                inverse.Origin = inverse.OfVector(Origin).Negate();
                return inverse;
            }
        }

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;

        /// <summary>
        /// This transform applied after the other one.
        /// </summary>
        public Transform Multiply(Transform right)
        {
            return new Transform() { Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ) };
        }
    }

    public class Plane
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec)
        {
            Origin = origin;
            XVec = xVec.Normalize();
            YVec = yVec.Normalize();
            Normal = XVec.CrossProduct(YVec).Normalize();
        }

        public XYZ Origin { get; }
        public XYZ Normal { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        /// <summary>
        /// XVec is the axis least aligned with the normal, made perpendicular to it.
        /// </summary>
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            var n = normal.Normalize();
            if (n.IsZeroLength())
                throw new ArgumentException("The normal has no length.");
            var axis = new[] { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ }.OrderBy(x => Math.Abs(x.DotProduct(n))).First();
            var xVec = (axis - n * axis.DotProduct(n)).Normalize();
            return new Plane(origin, xVec, n.CrossProduct(xVec));
        }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            return new Plane(origin, basisX, basisY);
        }
    }

    public enum SetComparisonResult
    {
        Disjoint = 2,
        Overlap = 8,
        Subset = 16
    }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; set; }

        public double Parameter { get; set; }

        public double Distance { get; set; }

        public UV UVPoint { get; set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> _results = new List<IntersectionResult>();

        public IntersectionResult get_Item(int index) => _results[index];

        public void Append(IntersectionResult item) => _results.Add(item);

        public IEnumerator GetEnumerator() => _results.GetEnumerator();
    }

    public abstract class GeometryObject
    {
    }

    /// <summary>
    /// A point of an element's geometry; named by the files, none of its members is used.
    /// </summary>
    public class Point : GeometryObject
    {
    }

    /// <summary>
    /// A curve on the parameter range [start, end]; an unbound curve has no ends.
    /// </summary>
    public abstract class Curve : GeometryObject
    {
        /// <summary>
        /// The shortest curve the host creates.
        /// </summary>
        internal const double ShortCurveTolerance = 0.00256;

        protected double StartParameter;
        protected double EndParameter;

        public bool IsBound { get; protected set; } = true;

        /// <summary>
        /// The curve's reference, where it is an element's geometry.
        /// </summary>
        public Reference Reference { get; internal set; }

        public double ApproximateLength => Length;

        /// <summary>
        /// The bound curve run the other way: a line, or an arc through the same middle point.
        /// </summary>
        public Curve CreateReversed()
        {
            return this is Line ? (Curve)Line.CreateBound(GetEndPoint(1), GetEndPoint(0)) : Arc.Create(GetEndPoint(1), GetEndPoint(0), Evaluate(0.5, true));
        }

        public double Length => IsBound ? Math.Abs(EndParameter - StartParameter) * ParameterLength : double.PositiveInfinity;

        /// <summary>
        /// Length of the curve per unit of its raw parameter.
        /// </summary>
        protected abstract double ParameterLength { get; }

        /// <summary>
        /// The point at a raw parameter.
        /// </summary>
        protected abstract XYZ PointAt(double parameter);

        /// <summary>
        /// The unit tangent at a raw parameter.
        /// </summary>
        protected abstract XYZ TangentAt(double parameter);

        public double GetEndParameter(int index)
        {
            CheckBound();
            return index == 0 ? StartParameter : EndParameter;
        }

        public XYZ GetEndPoint(int index)
        {
            CheckBound();
            return PointAt(index == 0 ? StartParameter : EndParameter);
        }

        public XYZ Evaluate(double parameter, bool normalized)
        {
            return PointAt(normalized ? StartParameter + parameter * (EndParameter - StartParameter) : parameter);
        }

        /// <summary>
        /// Origin is the point, BasisX the first derivative by the raw parameter.
        /// </summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            var raw = normalized ? StartParameter + parameter * (EndParameter - StartParameter) : parameter;
            var transform = Transform.Identity;
            transform.Origin = PointAt(raw);
            transform.BasisX = TangentAt(raw) * ParameterLength;
            return transform;
        }

        public Curve Clone() => (Curve)MemberwiseClone();

        public virtual void MakeUnbound()
        {
            IsBound = false;
        }

        /// <summary>
        /// The points the curve is drawn with, from end 0 to end 1.
        /// </summary>
        public virtual IList<XYZ> Tessellate()
        {
            return new List<XYZ>() { GetEndPoint(0), GetEndPoint(1) };
        }

        /// <summary>
        /// The closest point of the curve; a bound curve ends at its ends.
        /// </summary>
        public IntersectionResult Project(XYZ point)
        {
            var parameter = ClosestParameter(point);
            if (IsBound)
                parameter = Math.Max(Math.Min(parameter, Math.Max(StartParameter, EndParameter)), Math.Min(StartParameter, EndParameter));
            var closest = PointAt(parameter);
            return new IntersectionResult() { XYZPoint = closest, Parameter = parameter, Distance = closest.DistanceTo(point) };
        }

        public double Distance(XYZ point) => Project(point).Distance;

        protected abstract double ClosestParameter(XYZ point);

        public abstract Curve CreateTransformed(Transform transform);

        /// <summary>
        /// Where two lines cross: Overlap with the point (within their ends where bound), or Disjoint. Other curves need
        /// the host's geometry kernel.
        /// </summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            if (!(this is Line line) || !(curve is Line other))
                throw new NotSupportedException("Intersecting curves other than lines needs the host's geometry kernel.");

            var cross = line.Direction.CrossProduct(other.Direction);
            if (cross.IsZeroLength())
                return SetComparisonResult.Disjoint;
            var t = (other.Origin - line.Origin).CrossProduct(other.Direction).DotProduct(cross) / cross.DotProduct(cross);
            var point = line.Origin + line.Direction * t;
            if (Distance(point) > 1e-9 || other.Distance(point) > 1e-9)
                return SetComparisonResult.Disjoint;
            resultArray.Append(new IntersectionResult() { XYZPoint = point, Parameter = t });
            return SetComparisonResult.Overlap;
        }

        /// <summary>
        /// How two lines meet: Subset where this one lies on the other, Overlap where they cross or touch (or, on one
        /// line, share a stretch), Disjoint where they don't meet. Other curves need the host's geometry kernel.
        /// </summary>
        public SetComparisonResult Intersect(Curve curve)
        {
            if (!(this is Line line) || !(curve is Line other))
                throw new NotSupportedException("Intersecting curves other than lines needs the host's geometry kernel.");
            if (!line.Direction.CrossProduct(other.Direction).IsZeroLength())
                return Intersect(curve, out _);
            Func<Curve, Curve, bool> endsOn = (c, on) => c.IsBound && on.Distance(c.GetEndPoint(0)) < 1e-9 && on.Distance(c.GetEndPoint(1)) < 1e-9;
            if (endsOn(this, other))
                return SetComparisonResult.Subset;
            var touch = (IsBound && (other.Distance(GetEndPoint(0)) < 1e-9 || other.Distance(GetEndPoint(1)) < 1e-9))
                || (other.IsBound && (Distance(other.GetEndPoint(0)) < 1e-9 || Distance(other.GetEndPoint(1)) < 1e-9));
            return touch ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        private void CheckBound()
        {
            if (!IsBound)
                throw new InvalidOperationException("The curve is unbound.");
        }
    }

    /// <summary>
    /// The raw parameter is the distance from Origin along Direction.
    /// </summary>
    public class Line : Curve
    {
        private Line(XYZ origin, XYZ direction)
        {
            Origin = origin;
            Direction = direction.Normalize();
        }

        public XYZ Origin { get; }

        public XYZ Direction { get; }

        protected override double ParameterLength => 1;

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            var length = endpoint1.DistanceTo(endpoint2);
            if (length < ShortCurveTolerance)
                throw new ArgumentException("The curve is too short.");
            return new Line(endpoint1, endpoint2 - endpoint1) { StartParameter = 0, EndParameter = length };
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            return new Line(origin, direction) { IsBound = false };
        }

        protected override XYZ PointAt(double parameter) => Origin + Direction * parameter;

        protected override XYZ TangentAt(double parameter) => Direction;

        protected override double ClosestParameter(XYZ point) => (point - Origin).DotProduct(Direction);

        public override Curve CreateTransformed(Transform transform)
        {
            return new Line(transform.OfPoint(Origin), transform.OfVector(Direction)) { StartParameter = StartParameter, EndParameter = EndParameter, IsBound = IsBound };
        }
    }

    /// <summary>
    /// The raw parameter is the angle from XDirection, counterclockwise about Normal.
    /// </summary>
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double startAngle, double endAngle)
        {
            Center = center;
            Radius = radius;
            XDirection = xDirection.Normalize();
            YDirection = yDirection.Normalize();
            StartParameter = startAngle;
            EndParameter = endAngle;
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        public XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();

        protected override double ParameterLength => Radius;

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            return new Arc(plane.Origin, radius, plane.XVec, plane.YVec, startAngle, endAngle);
        }

        /// <summary>
        /// The arc from end0 to end1 through pointOnArc.
        /// </summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            var a = end0 - pointOnArc;
            var b = end1 - pointOnArc;
            var n = a.CrossProduct(b);
            if (n.IsZeroLength())
                throw new ArgumentException("The points are on one line.");
            var center = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(n) / (2 * n.DotProduct(n));
            var xDirection = (end0 - center).Normalize();
            var normal = (end0 - pointOnArc).CrossProduct(end1 - pointOnArc).Negate().Normalize();
            var arc = new Arc(center, center.DistanceTo(end0), xDirection, normal.CrossProduct(xDirection), 0, 0);
            arc.EndParameter = xDirection.AngleOnPlaneTo(end1 - center, normal);
            return arc;
        }

        protected override XYZ PointAt(double parameter) => Center + (XDirection * Math.Cos(parameter) + YDirection * Math.Sin(parameter)) * Radius;

        protected override XYZ TangentAt(double parameter) => XDirection * -Math.Sin(parameter) + YDirection * Math.Cos(parameter);

        protected override double ClosestParameter(XYZ point)
        {
            var parameter = XDirection.AngleOnPlaneTo(point - Center, Normal);
            if (!IsBound || (parameter >= StartParameter && parameter <= EndParameter))
                return parameter;

            // Off the arc: the angle is taken beside the nearer end, where the bound clamps it.
            var beyondEnd = (parameter - EndParameter + 2 * Math.PI) % (2 * Math.PI);
            var beforeStart = (StartParameter - parameter + 2 * Math.PI) % (2 * Math.PI);
            return beyondEnd < beforeStart ? EndParameter + beyondEnd : StartParameter - beforeStart;
        }

        public override void MakeUnbound()
        {
            base.MakeUnbound();
            StartParameter = 0;
            EndParameter = 2 * Math.PI;
        }

        public override IList<XYZ> Tessellate()
        {
            var count = Math.Max(2, (int)Math.Ceiling(Math.Abs(EndParameter - StartParameter) / (Math.PI / 24)) + 1);
            return Enumerable.Range(0, count).Select(i => Evaluate((double)i / (count - 1), true)).ToList();
        }

        public override Curve CreateTransformed(Transform transform)
        {
            return new Arc(transform.OfPoint(Center), Radius, transform.OfVector(XDirection), transform.OfVector(YDirection), StartParameter, EndParameter) { IsBound = IsBound };
        }
    }

    public partial class CurveArray : IEnumerable
    {
        private readonly List<Curve> _curves = new List<Curve>();

        public int Size => _curves.Count;

        public void Append(Curve curve) => _curves.Add(curve);

        public Curve get_Item(int index) => _curves[index];

        public IEnumerator GetEnumerator() => _curves.GetEnumerator();
    }

    /// <summary>
    /// Curves joined end to end.
    /// </summary>
    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves;

        private CurveLoop(IEnumerable<Curve> curves)
        {
            _curves = curves.ToList();
        }

        /// <summary>
        /// Throws when a curve does not start where the one before it ends.
        /// </summary>
        public static CurveLoop Create(IList<Curve> curves)
        {
            for (var i = 1; i < curves.Count; i++)
            {
                if (!curves[i - 1].GetEndPoint(1).IsAlmostEqualTo(curves[i].GetEndPoint(0), 1e-6))
                    throw new ArgumentException("The curves are not contiguous.");
            }
            return new CurveLoop(curves);
        }

        public bool IsOpen()
        {
            return _curves.Count == 0 || !_curves.Last().GetEndPoint(1).IsAlmostEqualTo(_curves[0].GetEndPoint(0), 1e-6);
        }

        /// <summary>
        /// Whether the closed loop turns counterclockwise about the normal (its area vector points along it).
        /// </summary>
        public bool IsCounterclockwise(XYZ normal)
        {
            if (IsOpen())
                throw new InvalidOperationException("The loop is open.");
            return AreaVector(Points()).DotProduct(normal) > 0;
        }

        /// <summary>
        /// The points the loop is drawn with, each once.
        /// </summary>
        internal List<XYZ> Points() => _curves.SelectMany(x => x.Tessellate().Take(x.Tessellate().Count - 1)).ToList();

        /// <summary>
        /// Twice the area vector of the closed polygon through the points: it points along the normal about which they
        /// turn counterclockwise.
        /// </summary>
        internal static XYZ AreaVector(IList<XYZ> points)
        {
            var area = XYZ.Zero;
            for (var i = 0; i < points.Count; i++)
            {
                area += points[i].CrossProduct(points[(i + 1) % points.Count]);
            }
            return area;
        }

        /// <summary>
        /// Whether the point, given in a plane's coordinates, is inside the loop mapped to that plane (by ray casting).
        /// </summary>
        internal bool Encloses(UV point, Func<XYZ, UV> toPlane)
        {
            var polygon = Points().Select(toPlane).ToList();
            var inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                if ((polygon[i].V > point.V) != (polygon[j].V > point.V)
                    && point.U < (polygon[j].U - polygon[i].U) * (point.V - polygon[i].V) / (polygon[j].V - polygon[i].V) + polygon[i].U)
                    inside = !inside;
            }
            return inside;
        }

        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
