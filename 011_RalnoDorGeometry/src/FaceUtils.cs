using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Normals, centres, edges and points of faces, and the faces of elements.
    /// </summary>
    public static class FaceUtils
    {
        public static XYZ GetNormal(Face face)
        {
            return face.ComputeNormal(UV.Zero);
        }

        /// <summary>
        /// The mean of the face's corners, moved by the transform where one is given.
        /// </summary>
        public static XYZ GetFaceCenter(Face face, Transform transform = null)
        {
            var center = GetPointsOfFaceEadges(face).GetMeanPoint();
            return transform == null ? center : transform.OfPoint(center);
        }

        /// <summary>
        /// A planar face's origin, else the point at UV zero, in the face's own coordinates.
        /// </summary>
        public static XYZ GetNotTransformedOrigin(this Face face)
        {
            return face is PlanarFace planarFace ? planarFace.Origin : face.Evaluate(UV.Zero);
        }

        /// <summary>
        /// The radius of a cylindrical face: see FaceExtensions.CylindricalFaceRadius.
        /// </summary>
        public static double GetCylindricalFaceRadius(this CylindricalFace face) => face.CylindricalFaceRadius();

        /// <summary>
        /// Whether the curve lies on the face: the points it is drawn with are, within the treshold.
        /// </summary>
        public static bool IsOnFace(Face face, Curve curve, double treshold)
        {
            return CurveUtils.GetCurvePoints(curve, true, false).All(x => PointUtils.IsPointOnFaceByPointDoubleCompare(face, x, treshold));
        }

        /// <summary>
        /// The ends of the face's edges, each point once.
        /// </summary>
        public static List<XYZ> GetPointsOfFaceEadges(Face face)
        {
            return CurveUtils.GetPointsOfCurves(face.GetEdgesAsCurves(), false, true);
        }

        /// <summary>
        /// Faces are equal when each lies on the other.
        /// </summary>
        public static bool IsFacesEqual(this Face face1, Face face2)
        {
            return IsOnFaceByPointDoubleCompare(face1, face2, CurveUtils.Tolerance) && IsOnFaceByPointDoubleCompare(face2, face1, CurveUtils.Tolerance);
        }

        /// <summary>
        /// A point of the face: the first end of its edges.
        /// </summary>
        public static XYZ GetAnyPointOnFace(Face face)
        {
            return GetPointsOfFaceEadges(face).FirstOrDefault();
        }

        /// <summary>
        /// The face a reference points to, with its element; the face is null where the reference is to none.
        /// </summary>
        public static FaceAndTransfom GetFaceFromReference(Reference reference, Document document)
        {
            var face = reference.GetFaceFromReference(document);
            return face == null ? null : new FaceAndTransfom() { Face = face, Element = document.GetElement(reference) };
        }

        public static List<Edge> GetEdges(Face face)
        {
            return face.EdgeLoops.Cast<EdgeArray>().SelectMany(x => x.Cast<Edge>()).ToList();
        }

        /// <summary>
        /// Whether every end of the face's edges lies on the main face.
        /// </summary>
        public static bool IsOnFaceByPointDoubleCompare(this Face mainFace, Face face, double treshold = CurveUtils.Tolerance)
        {
            return GetPointsOfFaceEadges(face).All(x => PointUtils.IsPointOnFaceByPointDoubleCompare(mainFace, x, treshold));
        }

        /// <summary>
        /// The faces of the solids of the element's geometry; with skipEmptySolids, solids without faces are passed
        /// over.
        /// </summary>
        public static IList<FaceAndTransfom> GetFacesAll(Element element, Options options, bool skipEmptySolids)
        {
            var geometry = element.get_Geometry(options);
            if (geometry == null)
                return new List<FaceAndTransfom>();

            return geometry.OfType<Solid>()
                .Where(x => !skipEmptySolids || x.Faces.Size > 0)
                .SelectMany(SolidUtilities.GetSolidFaces)
                .Select(x => new FaceAndTransfom() { Face = x, Element = element })
                .ToList();
        }

        /// <summary>
        /// The faces of the solids of the element's geometry as its family makes them, with the transform that places
        /// them (the instance's, or the identity where the element's geometry holds its solids itself).
        /// </summary>
        public static List<Face> GetFacesAll(this Element element, out Transform transform, bool includeNonVisibleObjects = false, bool computeReferences = false)
        {
            transform = Transform.Identity;
            var geometry = element.get_Geometry(new Options() { IncludeNonVisibleObjects = includeNonVisibleObjects, ComputeReferences = computeReferences });
            var instance = geometry?.OfType<GeometryInstance>().FirstOrDefault();
            if (instance != null)
            {
                transform = instance.Transform;
                geometry = instance.GetSymbolGeometry();
            }
            return geometry?.OfType<Solid>().SelectMany(SolidUtilities.GetSolidFaces).ToList() ?? new List<Face>();
        }

        /// <summary>
        /// The edges of all loops of the faces.
        /// </summary>
        public static List<Edge> GetEdges(this List<Face> faces)
        {
            return faces.SelectMany(GetEdges).ToList();
        }

        public static List<Curve> GetEdgesAsCurves(Face face)
        {
            return GetEdges(face).GetEdgesAsCurves();
        }
    }
}
