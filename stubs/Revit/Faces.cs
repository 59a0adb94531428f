// Stand-in of the Revit API (Autodesk.Revit.DB geometry objects): faces, edges, solids and an element's geometry. Planar
// faces compute for real; work that needs the host's geometry kernel (face intersections, solid creation) throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
        private readonly Curve _curve;

        /// <summary>
        /// Host side: an edge along the curve.
        /// </summary>
        public Edge(Curve curve)
        {
            _curve = curve;
        }

        public Curve AsCurve() => _curve.Clone();
    }

    public class EdgeArray : IEnumerable
    {
        internal EdgeArray(IEnumerable<Edge> edges)
        {
            Edges = edges.ToList();
        }

        internal List<Edge> Edges { get; }

        public int Size => Edges.Count;

        public IEnumerator GetEnumerator() => Edges.GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable
    {
        internal EdgeArrayArray(IEnumerable<EdgeArray> loops)
        {
            Loops = loops.ToList();
        }

        internal List<EdgeArray> Loops { get; }

        public int Size => Loops.Count;

        public IEnumerator GetEnumerator() => Loops.GetEnumerator();
    }

    public enum FaceIntersectionFaceResult
    {
        NonIntersecting = 0,
        Intersecting = 1
    }

    public abstract class Face : GeometryObject
    {
        /// <summary>
        /// Its edge loops: the first is the outer one.
        /// </summary>
        public abstract EdgeArrayArray EdgeLoops { get; }

        public abstract XYZ Evaluate(UV params_);

        public abstract XYZ ComputeNormal(UV point);

        /// <summary>
        /// The closest point of the face, or null where the point does not project onto the face.
        /// </summary>
        public abstract IntersectionResult Project(XYZ point);

        public IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            return EdgeLoops.Loops.Select(x => CurveLoop.Create(x.Edges.Select(e => e.AsCurve()).ToList())).ToList();
        }

        /// <summary>
        /// Where a line meets a planar face: Overlap with the point, or Disjoint. Other faces and curves need the host's
        /// geometry kernel.
        /// </summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            if (!(this is PlanarFace face) || !(curve is Line line))
                throw new NotSupportedException("Intersecting this face and curve needs the host's geometry kernel.");

            var along = line.Direction.DotProduct(face.FaceNormal);
            if (Math.Abs(along) < 1e-9)
                return SetComparisonResult.Disjoint;
            var point = line.Origin + line.Direction * ((face.Origin - line.Origin).DotProduct(face.FaceNormal) / along);
            if (line.Distance(point) > 1e-9 || Project(point) == null)
                return SetComparisonResult.Disjoint;
            results.Append(new IntersectionResult() { XYZPoint = point });
            return SetComparisonResult.Overlap;
        }

        public FaceIntersectionFaceResult Intersect(Face face, out Curve result)
        {
            throw new NotSupportedException("Intersecting two faces needs the host's geometry kernel.");
        }
    }

    /// <summary>
    /// A flat face bounded by closed loops of curves.
    /// </summary>
    public class PlanarFace : Face
    {
        private readonly EdgeArrayArray _edgeLoops;

        /// <summary>
        /// Host side: the face inside the outer loop and outside the others. Its normal is the one about which the
        /// outer loop turns counterclockwise; its origin is the loop's first point, XVector the direction of its first
        /// curve.
        /// </summary>
        public PlanarFace(CurveLoop outerLoop, params CurveLoop[] innerLoops)
        {
            var points = Points(outerLoop);
            var area = XYZ.Zero;
            for (var i = 0; i < points.Count; i++)
            {
                area += points[i].CrossProduct(points[(i + 1) % points.Count]);
            }
            FaceNormal = area.Normalize();
            Origin = points[0];
            XVector = (points[1] - points[0]).Normalize();
            YVector = FaceNormal.CrossProduct(XVector);
            _edgeLoops = new EdgeArrayArray(new[] { outerLoop }.Concat(innerLoops).Select(x => new EdgeArray(x.Select(c => new Edge(c)))));
        }

        public XYZ FaceNormal { get; }
        public XYZ Origin { get; }
        public XYZ XVector { get; }
        public XYZ YVector { get; }

        public override EdgeArrayArray EdgeLoops => _edgeLoops;

        public override XYZ Evaluate(UV params_) => Origin + XVector * params_.U + YVector * params_.V;

        public override XYZ ComputeNormal(UV point) => FaceNormal;

        public override IntersectionResult Project(XYZ point)
        {
            var distance = (point - Origin).DotProduct(FaceNormal);
            var onPlane = point - FaceNormal * distance;
            var uv = new UV((onPlane - Origin).DotProduct(XVector), (onPlane - Origin).DotProduct(YVector));
            var loops = GetEdgesAsCurveLoops();
            if (!IsInside(loops[0], uv) || loops.Skip(1).Any(x => IsInside(x, uv)))
                return null;
            return new IntersectionResult() { XYZPoint = onPlane, Distance = Math.Abs(distance), UVPoint = uv };
        }

        private static List<XYZ> Points(CurveLoop loop)
        {
            return loop.SelectMany(x => x.Tessellate().Take(x.Tessellate().Count - 1)).ToList();
        }

        /// <summary>
        /// Inside or on the boundary of the loop, in the face's UV coordinates.
        /// </summary>
        private bool IsInside(CurveLoop loop, UV uv)
        {
            var point = Evaluate(uv);
            if (loop.Any(x => x.Distance(point) < 1e-9))
                return true;
            var polygon = Points(loop).Select(p => new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector))).ToList();
            var inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                if ((polygon[i].V > uv.V) != (polygon[j].V > uv.V)
                    && uv.U < (polygon[j].U - polygon[i].U) * (uv.V - polygon[i].V) / (polygon[j].V - polygon[i].V) + polygon[i].U)
                    inside = !inside;
            }
            return inside;
        }
    }

    /// <summary>
    /// A face on a cylinder about the axis; its bounds are not held, so it stands for the whole cylinder.
    /// </summary>
    public class CylindricalFace : Face
    {
        private readonly XYZ[] _radius;

        /// <summary>
        /// Host side: the cylinder through origin about axis, with radius the length of radiusVector.
        /// </summary>
        public CylindricalFace(XYZ origin, XYZ axis, XYZ radiusVector)
        {
            Origin = origin;
            Axis = axis.Normalize();
            _radius = new[] { radiusVector, Axis.CrossProduct(radiusVector) };
        }

        public XYZ Origin { get; }

        public XYZ Axis { get; }

        public XYZ get_Radius(int index) => _radius[index];

        public override EdgeArrayArray EdgeLoops => new EdgeArrayArray(new EdgeArray[0]);

        public override XYZ Evaluate(UV params_) => Origin + _radius[0] * Math.Cos(params_.U) + _radius[1] * Math.Sin(params_.U) + Axis * params_.V;

        public override XYZ ComputeNormal(UV point) => (_radius[0] * Math.Cos(point.U) + _radius[1] * Math.Sin(point.U)).Normalize();

        public override IntersectionResult Project(XYZ point)
        {
            var height = (point - Origin).DotProduct(Axis);
            var radial = point - Origin - Axis * height;
            var uv = new UV(_radius[0].AngleOnPlaneTo(radial, Axis), height);
            var onFace = Evaluate(uv);
            return new IntersectionResult() { XYZPoint = onFace, Distance = onFace.DistanceTo(point), UVPoint = uv };
        }
    }

    public class FaceArray : IEnumerable
    {
        internal FaceArray(IEnumerable<Face> faces)
        {
            Faces = faces.ToList();
        }

        internal List<Face> Faces { get; }

        public int Size => Faces.Count;

        public IEnumerator GetEnumerator() => Faces.GetEnumerator();
    }

    public class Solid : GeometryObject
    {
        /// <summary>
        /// Host side: a solid bounded by the faces.
        /// </summary>
        public Solid(IEnumerable<Face> faces)
        {
            Faces = new FaceArray(faces);
        }

        public FaceArray Faces { get; }
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            throw new NotSupportedException("Creating a solid needs the host's geometry kernel.");
        }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects;

        /// <summary>
        /// Host side: the geometry of an element.
        /// </summary>
        public GeometryElement(IEnumerable<GeometryObject> objects)
        {
            _objects = objects.ToList();
        }

        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum ViewDetailLevel
    {
        Undefined = 0,
        Coarse = 1,
        Medium = 2,
        Fine = 3
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }

        public ViewDetailLevel DetailLevel { get; set; }

        public View View { get; set; }
    }

    /// <summary>
    /// A reference to an element, or to a geometry object of it.
    /// </summary>
    public class Reference
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public Reference(Element element, GeometryObject geometryObject = null)
        {
            ElementId = element.Id;
            GeometryObject = geometryObject;
        }

        public ElementId ElementId { get; }

        internal GeometryObject GeometryObject { get; }
    }
}
