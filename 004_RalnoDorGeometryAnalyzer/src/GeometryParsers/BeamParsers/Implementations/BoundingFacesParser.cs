using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    /// <summary>
    /// Sorts the faces by the bounding plane they lie on; the start and end faces are taken by
    /// ExtractStartEndBoundingFaces, by default the faces on the Left and Right planes.
    /// </summary>
    public class BoundingFacesParser : IBoundingFacesParser
    {
        public Func<Plane, BoundingPlanes, List<FaceInfo>, List<FaceInfo>> ExtractStartEndBoundingFaces { get; set; } = (plane, bp, faces) => FacesOnPlane(plane, faces);

        public BoundingFaces Parse(PositionVectors pv, BoundingPlanes bp, List<FaceInfo> referenceData)
        {
            return new BoundingFaces()
            {
                LeftFaces = ExtractStartEndBoundingFaces(bp.Left, bp, referenceData),
                RightFaces = ExtractStartEndBoundingFaces(bp.Right, bp, referenceData),
                TopFaces = FacesOnPlane(bp.Top, referenceData),
                BottomFaces = FacesOnPlane(bp.Bottom, referenceData),
                FrontFaces = FacesOnPlane(bp.Front, referenceData),
                BackFaces = FacesOnPlane(bp.Back, referenceData)
            };
        }

        /// <summary>
        /// The faces on the plane, with BoundingPlanes.FaceIsOnSidePlane's tolerance.
        /// </summary>
        private static List<FaceInfo> FacesOnPlane(Plane plane, List<FaceInfo> faces)
        {
            return faces.FindAll(x => PlaneUtils.IsFaceOnPlane(x.F, plane, false, 0.001));
        }
    }
}
