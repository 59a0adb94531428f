using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A cut along a profile: the contour the tool follows, the planes its coordinates are measured from and the side
    /// the tool stands on.
    /// </summary>
    public class ProfileContourCut : CutBase
    {
        /// <summary>
        /// Whether the cut runs through the element, from its side to the opposite one.
        /// </summary>
        public bool GoesThrough { get; set; }

        public double CutDepth { get; set; }

        public double DistanceFromReferenceSide { get; set; }

        /// <summary>
        /// The contour, curve after curve from the end nearest the start.
        /// </summary>
        public List<Curve> ProfileCurves { get; set; }

        public Plane XDistancePlane { get; set; }
        public Plane YDistancePlane { get; set; }
        public Plane ZDistancePlane { get; set; }

        public VectorDirection ToolSideOrientation { get; set; }

        /// <summary>
        /// The planes the contour is measured in: the element's ends and top, the side plane and the position planes.
        /// </summary>
        public BoundingPlanes BP { get; set; }
    }
}
