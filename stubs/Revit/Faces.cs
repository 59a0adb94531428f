// Stand-in of the Revit API (Autodesk.Revit.DB geometry objects): faces, edges, solids, meshes, instances and an
// element's geometry. Planar faces and the solids they bound compute for real; work that needs the host's geometry kernel
// (face intersections, solid creation, curved solids' volumes) throws.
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

        public double ApproximateLength => _curve.ApproximateLength;
    }

    public class EdgeArray : IEnumerable
    {
        internal EdgeArray(IEnumerable<Edge> edges)
        {
            Edges = edges.ToList();
        }

        internal List<Edge> Edges { get; }

        public IEnumerator GetEnumerator() => Edges.GetEnumerator();
    }

    public partial class EdgeArrayArray : IEnumerable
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

        public virtual double Area => throw new NotSupportedException("The area of a curved face needs the host's geometry kernel.");

        /// <summary>
        /// Set where the face is handed to an element.
        /// </summary>
        public Reference Reference { get; internal set; }

        public abstract XYZ ComputeNormal(UV point);

        /// <summary>
        /// The closest point of the face, or null where the point does not project onto the face.
        /// </summary>
        public abstract IntersectionResult Project(XYZ point);

        /// <summary>
        /// The bounds in UV of the face's edges; a face with no edges is unbounded here.
        /// </summary>
        public BoundingBoxUV GetBoundingBox()
        {
            var uvs = EdgeLoops.Loops.SelectMany(l => l.Edges.SelectMany(e => e.AsCurve().Tessellate())).Select(x => Project(x).UVPoint).ToList();
            if (uvs.Count == 0)
                throw new NotSupportedException("The bounds of a face with no edges need the host's geometry kernel.");
            return new BoundingBoxUV(uvs.Min(x => x.U), uvs.Min(x => x.V), uvs.Max(x => x.U), uvs.Max(x => x.V));
        }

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
        /// Host side: the face inside the outer loop and outside the others, with all their edges. Its normal is the one
        /// about which the outer loop turns counterclockwise; its origin is the loop's first point, XVector the direction
        /// of its first curve.
        /// </summary>
        public PlanarFace(CurveLoop outerLoop, params CurveLoop[] innerLoops)
        {
            var points = outerLoop.Points();
            FaceNormal = CurveLoop.AreaVector(points).Normalize();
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

        /// <summary>
        /// The outer loop's area less the inner loops'.
        /// </summary>
        public override double Area
        {
            get
            {
                var loops = GetEdgesAsCurveLoops().Select(x => Math.Abs(CurveLoop.AreaVector(x.Points()).DotProduct(FaceNormal)) / 2).ToList();
                return loops[0] - loops.Skip(1).Sum();
            }
        }

        public override IntersectionResult Project(XYZ point)
        {
            var distance = (point - Origin).DotProduct(FaceNormal);
            var onPlane = point - FaceNormal * distance;
            var uv = ToUV(onPlane);
            var loops = GetEdgesAsCurveLoops();
            if (!IsInside(loops[0], uv) || loops.Skip(1).Any(x => !IsOnEdge(x, onPlane) && x.Encloses(uv, ToUV)))
                return null;
            return new IntersectionResult() { XYZPoint = onPlane, Distance = Math.Abs(distance), UVPoint = uv };
        }

        private UV ToUV(XYZ point) => new UV((point - Origin).DotProduct(XVector), (point - Origin).DotProduct(YVector));

        /// <summary>
        /// Inside or on the boundary of the loop, in the face's UV coordinates.
        /// </summary>
        private bool IsInside(CurveLoop loop, UV uv) => IsOnEdge(loop, Evaluate(uv)) || loop.Encloses(uv, ToUV);

        private static bool IsOnEdge(CurveLoop loop, XYZ point) => loop.Any(x => x.Distance(point) < 1e-9);
    }

    /// <summary>
    /// A face on a cylinder about the axis; its bounds are not held, so it stands for the whole cylinder.
    /// </summary>
    public class CylindricalFace : Face
    {
        private readonly XYZ[] _radius;

        private readonly EdgeArrayArray _edgeLoops;

        /// <summary>
        /// Host side: the cylinder through origin about axis, with radius the length of radiusVector, bounded by the
        /// edge loops given (none: the whole cylinder).
        /// </summary>
        public CylindricalFace(XYZ origin, XYZ axis, XYZ radiusVector, params CurveLoop[] edgeLoops)
        {
            Origin = origin;
            Axis = axis.Normalize();
            _radius = new[] { radiusVector, Axis.CrossProduct(radiusVector) };
            _edgeLoops = new EdgeArrayArray(edgeLoops.Select(x => new EdgeArray(x.Select(c => new Edge(c)))));
        }

        public XYZ Origin { get; }

        public XYZ Axis { get; }

        public XYZ get_Radius(int index) => _radius[index];

        /// <summary>
        /// A full turn round the axis (direction 0); 0 along it, which does not repeat.
        /// </summary>
        public double get_Period(int direction) => direction == 0 ? 2 * Math.PI : 0;

        public override EdgeArrayArray EdgeLoops => _edgeLoops;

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

    /// <summary>
    /// A face of a curved surface with no closed form here; it stands for faces the host reads from free-form geometry.
    /// </summary>
    public class HermiteFace : Face
    {
        public override EdgeArrayArray EdgeLoops => new EdgeArrayArray(new EdgeArray[0]);

        public override XYZ Evaluate(UV params_) => throw new NotSupportedException("Evaluating a free-form face needs the host's geometry kernel.");

        public override XYZ ComputeNormal(UV point) => throw new NotSupportedException("Evaluating a free-form face needs the host's geometry kernel.");

        public override IntersectionResult Project(XYZ point) => throw new NotSupportedException("Projecting onto a free-form face needs the host's geometry kernel.");
    }

    public class FaceArray : IEnumerable
    {
        public FaceArray()
        {
            Faces = new List<Face>();
        }

        internal FaceArray(IEnumerable<Face> faces)
        {
            Faces = faces.ToList();
        }

        internal List<Face> Faces { get; }

        public int Size => Faces.Count;

        public void Append(Face face) => Faces.Add(face);

        public FaceArrayIterator ForwardIterator() => new FaceArrayIterator(Faces);

        public IEnumerator GetEnumerator() => Faces.GetEnumerator();
    }

    public class FaceArrayIterator
    {
        private readonly List<Face> _faces;
        private int _index = -1;

        internal FaceArrayIterator(List<Face> faces)
        {
            _faces = faces;
        }

        public object Current => _faces[_index];

        public bool MoveNext() => ++_index < _faces.Count;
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

        /// <summary>
        /// Computed from planar faces bounding the solid, their normals pointing out; curved faces need the host's
        /// geometry kernel.
        /// </summary>
        public double Volume
        {
            get
            {
                if (Faces.Faces.Any(x => !(x is PlanarFace)))
                    throw new NotSupportedException("The volume of a solid with curved faces needs the host's geometry kernel.");
                return Faces.Faces.Cast<PlanarFace>().Sum(x => x.Origin.DotProduct(x.FaceNormal) * x.Area) / 3;
            }
        }
    }

    public class Mesh : GeometryObject
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public Mesh(IEnumerable<XYZ> vertices)
        {
            Vertices = vertices.ToList();
        }

        public IList<XYZ> Vertices { get; }
    }

    /// <summary>
    /// A family's geometry placed by a transform.
    /// </summary>
    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement _symbolGeometry;

        /// <summary>
        /// Host side.
        /// </summary>
        public GeometryInstance(ElementType symbol, GeometryElement symbolGeometry, Transform transform)
        {
            Symbol = symbol;
            _symbolGeometry = symbolGeometry;
            Transform = transform;
        }

        public ElementType Symbol { get; }

        public Transform Transform { get; }

        public GeometryElement GetSymbolGeometry() => _symbolGeometry;
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            throw new NotSupportedException("Creating a solid needs the host's geometry kernel.");
        }

        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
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

        /// <summary>
        /// The solids of the geometry and of its instances, each with the transform that places it (null at the top).
        /// </summary>
        internal static IEnumerable<Tuple<Transform, Solid>> Solids(GeometryElement geometry, Transform transform)
        {
            foreach (var item in geometry ?? Enumerable.Empty<GeometryObject>())
            {
                if (item is Solid solid)
                    yield return Tuple.Create(transform, solid);
                else if (item is GeometryInstance instance)
                {
                    foreach (var inner in Solids(instance.GetSymbolGeometry(), transform == null ? instance.Transform : transform.Multiply(instance.Transform)))
                        yield return inner;
                }
            }
        }

        /// <summary>
        /// The points of the geometry's edges, curves and meshes, placed by their instances' transforms.
        /// </summary>
        internal static IEnumerable<XYZ> Points(GeometryElement geometry)
        {
            return Points(geometry, Transform.Identity);
        }

        private static IEnumerable<XYZ> Points(GeometryElement geometry, Transform transform)
        {
            foreach (var item in geometry ?? Enumerable.Empty<GeometryObject>())
            {
                var points = item is Solid solid ? solid.Faces.Faces.SelectMany(f => f.EdgeLoops.Loops.SelectMany(l => l.Edges.SelectMany(e => e.AsCurve().Tessellate())))
                    : item is Curve curve ? curve.Tessellate()
                    : item is Mesh mesh ? mesh.Vertices
                    : item is GeometryInstance instance ? Points(instance.GetSymbolGeometry(), transform.Multiply(instance.Transform))
                    : Enumerable.Empty<XYZ>();
                foreach (var point in points)
                    yield return item is GeometryInstance ? point : transform.OfPoint(point);
            }
        }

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

        public bool IncludeNonVisibleObjects { get; set; }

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
            Document = element.Document;
            GeometryObject = geometryObject;
        }

        public ElementId ElementId { get; }

        /// <summary>
        /// Host side: the element of the linked document, where the reference points into a link.
        /// </summary>
        public ElementId LinkedElementId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Host side: the point picked on the element.
        /// </summary>
        public XYZ GlobalPoint { get; set; }

        internal GeometryObject GeometryObject { get; }

        internal Document Document { get; }

        internal int Index { get; set; } = -1;

        /// <summary>
        /// The element's unique id, with the index of the geometry object where the reference is to one.
        /// </summary>
        public string ConvertToStableRepresentation(Document document)
        {
            var element = document.GetElement(ElementId) ?? throw new Exceptions.ArgumentException("The reference is not to an element of the document.");
            return Index < 0 ? element.UniqueId : element.UniqueId + ":" + Index;
        }
    }
}
