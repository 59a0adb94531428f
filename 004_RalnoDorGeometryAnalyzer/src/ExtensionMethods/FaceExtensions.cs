/*
 * Builds a rectangular planar face that bounds a given planar face within its own plane, with
 * edges along the plane's X and Y vectors. The face's edge points set four limiting planes, their
 * corner intersections form a loop, and the loop is extruded so that one cap face can be picked
 * out.
 */
using RalnoDor.Geometry.Extensions;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.ExtensionMethods
{
    public static class FaceExtensions
    {
        public static Autodesk.Revit.DB.PlanarFace GetBoundingPlanarFaceByFacePlaneVectors(this Autodesk.Revit.DB.PlanarFace face, Autodesk.Revit.DB.Document doc = null)
        {
            PlanarFace createdFace = null;
            try
            {



                var facePlane = face.GetPlane();
                if (facePlane != null && facePlane.XVec != null && facePlane.YVec != null)
                {


                    // The extreme edge points along XVec, then along YVec, fix the planes that
                    // bound the face on each side.
                    var facePoints = face.GetPointsOfFaceEadges();

                    if (!CollectionUtils.IsNullOrEmptyIList(facePoints))
                    {

                        var sortedPoints = facePoints.SortPointsInDirection(facePlane.XVec);



                        var originLeftPlane = facePlane.XVec.NewPlane(sortedPoints.First());
                        var originRightPlane = facePlane.XVec.NewPlane(sortedPoints.Last());

                        sortedPoints = sortedPoints.SortPointsInDirection(facePlane.YVec);


                        var originTopPlane = facePlane.YVec.NewPlane(sortedPoints.First());
                        var originBottonPlane = facePlane.YVec.NewPlane(sortedPoints.Last());


                        var boundingPlanes = new BoundingPlanes(originLeftPlane, originRightPlane, originBottonPlane, originTopPlane, null, null);


                        // Four corners are expected, and they are joined in order into a closed
                        // loop.
                        var cornerPoints = boundingPlanes.GetCornerPointsOfPlanesIntersectingPlane(facePlane);
                        if (!CollectionUtils.IsNullOrEmptyIList(cornerPoints))
                        {
                            var cl = CurveLoop.Create(new List<Curve>() { cornerPoints[0].NewLine(cornerPoints[1]) ,
                                    cornerPoints[1].NewLine(cornerPoints[2]), 
                                    cornerPoints[2].NewLine(cornerPoints[3]),
                                    cornerPoints[3].NewLine(cornerPoints[0])});

                            if (cl != null)
                            {

                                // Extruding one unit along the normal turns the loop into a solid
                                // whose caps are faces parallel to the original plane.
                                var solidFaces = SolidUtilities.GetSolidFaces(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { cl }, facePlane.Normal, 1));

                                if (solidFaces != null)
                                {
                                    // Both caps match the normal in either direction; the one
                                    // containing the middle of the corner points is the cap lying
                                    // in the original plane.
                                    var planarsByNormals = solidFaces.FindAll(x => ((x is PlanarFace) && x.GetNormal().AreEqualInAnyDirection(facePlane.Normal)));

                                    if (planarsByNormals != null)
                                    {
                                        createdFace = planarsByNormals.Find(f => cornerPoints.GetMiddlePoint().IsOnFace(f)) as PlanarFace;

                                        return createdFace;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }

            // Reached with null whenever a check fails or an exception is thrown.
            return createdFace;
        }
    }
}
