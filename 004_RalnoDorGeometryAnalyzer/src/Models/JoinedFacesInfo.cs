using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A face joined to another along an edge: the joined face and the edge they share.
    /// </summary>
    public class JoinedFacesInfo
    {
        public FaceInfo JoinedFace { get; set; }

        public Edge JointEdge { get; set; }

        /// <summary>
        /// Joins the faces that have an edge in common, the same either way: each face gets the other with its own
        /// edge (a face already joined to the other is left as it is).
        /// </summary>
        public static void CollectJoinedFaces(List<FaceInfo> faces)
        {
            Collect(faces, (edge, other) => edge.IsCurvesEqualAnyDirection(other));
        }

        /// <summary>
        /// As CollectJoinedFaces, where also an edge lying on an edge of the other face, or that edge on it, joins them.
        /// </summary>
        public static void CollectJoinedFacesByFullSideOrPartial(List<FaceInfo> faces)
        {
            Collect(faces, (edge, other) => edge.IsCurvesEqualAnyDirection(other) || edge.IsOnCurve(other, CurveUtils.Tolerance) || other.IsOnCurve(edge, CurveUtils.Tolerance));
        }

        private static void Collect(List<FaceInfo> faces, Func<Curve, Curve, bool> isJoint)
        {
            foreach (var face in faces)
            {
                foreach (var other in faces.Where(x => x != face && !face.JoinedFaces.Any(j => j.JoinedFace == x)))
                {
                    var edge = face.EdgesAll.FirstOrDefault(e => other.EdgesAllAsCurves.Any(c => isJoint(e.AsCurve(), c)));
                    if (edge != null)
                        face.JoinedFaces.Add(new JoinedFacesInfo() { JoinedFace = other, JointEdge = edge });
                }
            }
        }
    }
}
