using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A face of a parsed element's solid, with the point the bounding tests measure it by.
    /// </summary>
    public class FaceInfo
    {
        private XYZ _n;
        private XYZ _c;

        public FaceInfo()
        {
        }

        /// <summary>
        /// The face of the element, placed by the transform (its centre and normal are read placed).
        /// </summary>
        public FaceInfo(Face face, Element element, Transform transform)
        {
            F = face;
            E = element;
            T = transform;
            N = transform.OfVector(face.GetNormal());
        }

        /// <summary>
        /// The face itself.
        /// </summary>
        public Face F { get; set; }

        /// <summary>
        /// The face's centre: the one set, else the middle of its edge points (placed by T).
        /// </summary>
        public XYZ C
        {
            get => _c ?? FaceUtils.GetFaceCenter(F, T);
            set => _c = value;
        }

        /// <summary>
        /// The element the face is of.
        /// </summary>
        public Element E { get; set; }

        /// <summary>
        /// The transform that places the face (an instance's geometry); null where it stands in place.
        /// </summary>
        public Transform T { get; set; }

        /// <summary>
        /// Tells this face from others that look the same.
        /// </summary>
        public string GUID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// The face's normal: the one set, else a planar face's own.
        /// </summary>
        public XYZ N
        {
            get => _n ?? (F as PlanarFace)?.FaceNormal;
            set => _n = value;
        }

        /// <summary>
        /// The plane a planar face lies on, facing along N; null for other faces.
        /// </summary>
        public Plane P => F is PlanarFace face ? Plane.CreateByNormalAndOrigin(N, face.Origin) : null;

        /// <summary>
        /// The plane of the face, through its centre.
        /// </summary>
        public Plane PlaneByCenter => PlaneUtils.NewPlane(N, C);

        /// <summary>
        /// The face's plane on its positive side, facing along N. Callers read only its normal; by how much it stands
        /// off the face is shown nowhere, so it is the plane through the centre.
        /// </summary>
        public Plane OffsetPlanePositive => PlaneByCenter;

        /// <summary>
        /// The edges of all the face's loops.
        /// </summary>
        public List<Edge> EdgesAll => FaceUtils.GetEdges(F);

        public List<Curve> EdgesAllAsCurves => EdgesAll.Select(x => x.AsCurve()).ToList();

        /// <summary>
        /// The faces that share an edge with this one, with that edge.
        /// </summary>
        public List<JoinedFacesInfo> JoinedFaces { get; set; } = new List<JoinedFacesInfo>();

        /// <summary>
        /// Whether the curve is one of the face's edges, run either way.
        /// </summary>
        public bool IsOnAyEdgeCurve(Curve curve)
        {
            return EdgesAllAsCurves.Any(x => x.IsCurvesEqualAnyDirection(curve, CurveUtils.Tolerance));
        }

        /// <summary>
        /// The edges of the other faces that lie on this face: see the static form.
        /// </summary>
        public List<Edge> ExtractEagesOnFace(List<FaceInfo> faces) => ExtractEagesOnFace(this, faces);

        /// <summary>
        /// The first face that has the edge.
        /// </summary>
        public static FaceInfo FindFaceByEdge(List<FaceInfo> faces, Edge edge)
        {
            return faces.Find(x => x.IsOnAyEdgeCurve(edge.AsCurve()));
        }

        /// <summary>
        /// The first face that has any of the edges.
        /// </summary>
        public static FaceInfo FindFaceByAnyEdge(List<FaceInfo> faces, List<Edge> edges)
        {
            return faces.Find(x => edges.Any(e => x.IsOnAyEdgeCurve(e.AsCurve())));
        }

        /// <summary>
        /// The ends of the faces' edges, each point once.
        /// </summary>
        public static List<XYZ> CollectAllCutFacesPoints(List<FaceInfo> faces)
        {
            return faces.SelectMany(x => x.EdgesAllAsCurves).GetPointsOfCurves(false, true);
        }

        /// <summary>
        /// The edges of the faces that lie on the main face (where a pocket's walls meet the face it opens onto), each
        /// once.
        /// </summary>
        public static List<Edge> ExtractEagesOnFace(FaceInfo mainFace, List<FaceInfo> faces)
        {
            var edges = new List<Edge>();
            foreach (var edge in faces.Where(x => x.GUID != mainFace.GUID).SelectMany(x => x.EdgesAll))
            {
                if (FaceUtils.IsOnFace(mainFace.F, edge.AsCurve(), CurveUtils.Tolerance) && !edges.Any(x => x.AsCurve().IsCurvesEqualAnyDirection(edge.AsCurve(), CurveUtils.Tolerance)))
                    edges.Add(edge);
            }
            return edges;
        }

        /// <summary>
        /// The faces' edges that lie on the main face's plane, though not within the face (a pocket open at its edge).
        /// </summary>
        public static List<Curve> ExtractCurvesOnFacePlane(FaceInfo mainFace, List<FaceInfo> faces)
        {
            var plane = mainFace.P;
            return faces.Where(x => x.GUID != mainFace.GUID).SelectMany(x => x.EdgesAllAsCurves).Where(x => PlaneUtils.IsCurveOnPlane(plane, x, CurveUtils.Tolerance)).ToList();
        }

        /// <summary>
        /// Whether the faces' edges on the main face close a loop there (a pocket within the face, not open at its
        /// edge).
        /// </summary>
        public static bool IsClosedLoopOnMainFace(FaceInfo mainFace, List<FaceInfo> faces)
        {
            var curves = ExtractEagesOnFace(mainFace, faces).Select(x => x.AsCurve()).ToList();
            return curves.Count > 0 && CurveUtils.CheckIfLoopIsClosed(curves);
        }

        /// <summary>
        /// The faces ordered by how far their centres are from the point along the direction, nearest first; with the
        /// second direction, centres level along the first in the order they come along it.
        /// </summary>
        public static List<FaceInfo> OrderFacesByDirectionByFaceCenter(List<FaceInfo> faces, XYZ point, XYZ direction)
        {
            return OrderFacesByDirectionByFaceCenterCorrect(faces, point, direction);
        }

        /// <summary>
        /// The faces in groups joined along edges, whole or in part (see JoinedFacesInfo): faces that touch no other
        /// of a group make groups of their own.
        /// </summary>
        public static List<List<FaceInfo>> GroupByJoinedFaces(List<FaceInfo> faces)
        {
            JoinedFacesInfo.CollectJoinedFacesByFullSideOrPartial(faces);
            var groups = new List<List<FaceInfo>>();
            foreach (var face in faces.Where(x => !groups.Any(g => g.Contains(x))))
            {
                var group = new List<FaceInfo>() { face };
                for (var i = 0; i < group.Count; i++)
                {
                    group.AddRange(group[i].JoinedFaces.Select(x => x.JoinedFace).Where(x => faces.Contains(x) && !group.Contains(x)).Distinct());
                }
                groups.Add(group);
            }
            return groups;
        }

        public static List<FaceInfo> OrderFacesByDirectionByFaceCenterCorrect(List<FaceInfo> faces, XYZ point, XYZ direction, XYZ secondDirection = null)
        {
            return faces.OrderBy(x => Math.Round((x.C - point).DotProduct(direction), 6)).ThenBy(x => secondDirection == null ? 0 : (x.C - point).DotProduct(secondDirection)).ToList();
        }

        /// <summary>
        /// The cylindrical faces grouped by their cylinder: the same radius and axis origin.
        /// </summary>
        public static List<List<FaceInfo>> GroupCylindricalFacesByOriginAndSize(List<FaceInfo> faces)
        {
            var groups = new List<List<FaceInfo>>();
            foreach (var face in faces.Where(x => x.F is CylindricalFace))
            {
                var cylinder = (CylindricalFace)face.F;
                var group = groups.Find(g => g[0].F is CylindricalFace c && c.Origin.IsAlmostEqualTo(cylinder.Origin) && Math.Abs(c.GetCylindricalFaceRadius() - cylinder.GetCylindricalFaceRadius()) < CurveUtils.Tolerance);
                if (group == null)
                    groups.Add(new List<FaceInfo>() { face });
                else
                    group.Add(face);
            }
            return groups;
        }

        /// <summary>
        /// For two faces meeting along an edge: the vector on each face at right angles to the edge, pointing away from
        /// it into the face. Null where the faces share no edge.
        /// </summary>
        public static void GetVectorsOnConnectedFaces(FaceInfo face1, FaceInfo face2, out XYZ vector1, out XYZ vector2, double tolerance)
        {
            vector1 = null;
            vector2 = null;
            var edge = GetConnectionEdge(face1, face2);
            if (edge == null || edge.AsCurve().ApproximateLength < tolerance)
                return;
            var curve = edge.AsCurve();
            var along = curve.GetVectorOfCurve();
            var onEdge = curve.GetMiddlePointOfCurve();
            vector1 = VectorInto(face1, along, onEdge);
            vector2 = VectorInto(face2, along, onEdge);
        }

        /// <summary>
        /// Orders two faces left to right, seen along the side vector with the reference normal up: A is the face whose
        /// centre is further to the left, B the other (centres level within the tolerance keep their order); n1 and n2
        /// are their normals.
        /// </summary>
        public static void GetAndDefineLeftRightFaceAndVector(XYZ sideVector, XYZ referenceNormal, ref FaceInfo faceA, ref FaceInfo faceB, ref XYZ n1, ref XYZ n2, double tolerance)
        {
            var right = sideVector.CrossProduct(referenceNormal);
            if ((faceA.C - faceB.C).DotProduct(right) > tolerance)
            {
                var face = faceA;
                faceA = faceB;
                faceB = face;
            }
            n1 = faceA.N;
            n2 = faceB.N;
        }

        /// <summary>
        /// The edge two faces meet at (of the first face), or null where they don't meet.
        /// </summary>
        public static Edge GetConnectionEdge(FaceInfo face, FaceInfo connectedFace)
        {
            return face.F.GetConnectionEdge(connectedFace.F)?.FirstOrDefault();
        }

        private static XYZ VectorInto(FaceInfo face, XYZ along, XYZ onEdge)
        {
            var vector = face.N.CrossProduct(along).Normalize();
            return (face.C - onEdge).DotProduct(vector) < 0 ? vector.Negate() : vector;
        }

    }
}
