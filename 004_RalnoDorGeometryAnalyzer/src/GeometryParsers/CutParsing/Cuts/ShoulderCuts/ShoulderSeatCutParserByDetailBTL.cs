/*
 * Builds the same two cuts from a shoulder-lap detail as ShoulderSeatCutByDetailParser, but typed
 * PocketBTL and referenced to a corner instead of a centre. It applies the same filters and the
 * same plane and face lookups. For each cut, the insertion point is whichever of two corner points
 * comes first along the beam's Right normal. Both cuts share one angle, measured from the Right
 * normal to the detail length direction and folded into a signed range. As in the housing parser,
 * an exception returns the cuts added so far.
 */
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.ElementExtentions;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ShoulderCuts
{
    public class ShoulderSeatCutParserByDetailBTL : ICutParser
    {
        private DocumentContainer _docH;

        public ShoulderSeatCutParserByDetailBTL(DocumentContainer docH)
        {
            _docH = docH;
        }

        public List<ICut> Calculate(IParsedElement element, CutInfo cutInfo)
        {
            List<ICut> res = new List<ICut>();
            try
            {
                FamilyInstance fi = cutInfo?.CuttingElement as FamilyInstance;

                // Acceptance reuses the housing parser's shoulder check, so both parsers accept
                // the same details.
                if (cutInfo == null || cutInfo.CutFaces.IsNullOrEmptyIList() || cutInfo.Type != CutType.ShoulderLapByDetail || fi == null || !ShoulderSeatCutByDetailParser.IsShoulderLapElement(fi))
                {
                    return res;
                }

                // Zero CNC Width means no cut; otherwise it is the width of both cuts.
                double wide = (cutInfo?.CuttingElement).GetParameter_InstanceOrType("CNC Width").GetParameterValueAsDoubleNotNullable();

                if (wide.IsDoublesEqual(0))
                {
                    return res;
                }

                XYZ dP_lp = CutsByDetailsHelperUtils.GetLocationPointByConnector(fi);
                // The connector point must lie inside the beam within PlaneUtils.TRESHOLD; it also
                // picks the face for the first cut.
                if (dP_lp == null || !element.BP.IsPointInside(dP_lp, true, PlaneUtils.TRESHOLD))
                {
                    return res;
                }

                XYZ dP_lpd = CutsByDetailsHelperUtils.GetDetailLenghtDirection(fi);
                XYZ dP_lpLen = CutsByDetailsHelperUtils.GetDetailWidthDirection(fi);
                XYZ dP_lpNor = CutsByDetailsHelperUtils.GetDetailNormal(fi);

                // The side plane nearest the detail normal sets Position and the flanking side
                // planes.
                Plane criticalSidePlane = element.BP.FindSidePlaneBySmallestAngleToDir(dP_lpNor, element.BP.Right.Normal);

                if (criticalSidePlane == null)
                {
                    return res;
                }

                CutPosition criticalPlacePosition = element.BP.FindPositionByNormal(criticalSidePlane.Normal);

                if (criticalPlacePosition == CutPosition.None)
                {
                    return res;
                }
                Plane leftSidePlane = null;
                Plane rightSidePlane = null;
                element.BP.FindLeftRightSidePlanesForCutPossition(criticalSidePlane, ref leftSidePlane, ref rightSidePlane); //get planes for cut from

                if (leftSidePlane == null || rightSidePlane == null)
                {
                    return res;
                }

                // Only the first matching face in CutFaces is used for each role.
                var correctFace = cutInfo.CutFaces.Find(face => face.P.IsOnPlane(dP_lp));
                var criticalFace = cutInfo.CutFaces.Find(face => face.N.AreEqualInAnyDirection(element.BP.Right));

                if (correctFace == null || criticalFace == null)
                {
                    return res;
                }

                Curve connection = FaceInfo.GetConnectionEdge(correctFace, criticalFace).AsCurve();

                if (connection == null)
                {
                    return res;
                }

                // Here the edge end points are ordered along the left side plane normal, not the
                // detail width direction. Which end bounds the left edge plane therefore follows
                // the beam side, while the edge planes still take the width direction as normal.
                var endPts = new List<Curve>() { connection }.GetEndPoints().OrderPoints(leftSidePlane.Normal);

                Plane leftEdgePlane = PlaneUtils.NewPlane(dP_lpLen, endPts[0]);
                Plane rightEdgePlane = PlaneUtils.NewPlane(dP_lpLen, endPts[1]);

                var intersectionLine = criticalFace.P.Intersect(criticalSidePlane);

                if (intersectionLine == null)
                {
                    return res;
                }

                // Clipping the critical face and side plane intersection line by the edge planes
                // and projecting the hits onto the connector face gives the outer corners.
                var intPt1 = intersectionLine.Intersect(leftEdgePlane);
                var intPt2 = intersectionLine.Intersect(rightEdgePlane);

                var corner1 = correctFace.P.Project(intPt1);
                var corner2 = correctFace.P.Project(intPt2);

                var ptsInner = correctFace.P.Intersect(criticalSidePlane);

                if (ptsInner == null)
                {
                    return res;
                }

                // The inner corners come from the connector face plane meeting the side plane,
                // clipped the same way.
                var innerPt1 = ptsInner.Intersect(leftEdgePlane);
                var innerPt2 = ptsInner.Intersect(rightEdgePlane);

                var innerCorner1_orig = correctFace.P.Project(innerPt1);
                var innerCorner2_orig = correctFace.P.Project(innerPt2);

                // Of the outer and inner corner on the left edge plane, the one first along the
                // Right normal is the reference for insertion, depth and both distances.
                var minp = new List<XYZ>() { corner1, innerCorner1_orig }.OrderPoints(element.BP.Right.Normal).First();

                HousingCut hc_orig = new HousingCut(new CutInfo() { CutFaces = new List<FaceInfo>() { correctFace } });
                hc_orig.Type = CutType.PocketBTL;
                hc_orig.Position = criticalPlacePosition;
                hc_orig.CutPositionPlane = criticalSidePlane;
                hc_orig.LeftSidePlane = leftSidePlane;
                hc_orig.RightSidePlane = rightSidePlane;
                hc_orig.CenterFace = correctFace;
                hc_orig.CutLenght = corner1.DistanceTo(innerCorner1_orig);
                hc_orig.InsertionPoint = minp;
                hc_orig.DepthPoint = minp;
                hc_orig.CutWidth = wide;
                hc_orig.CutDepth = minp.DistanceTo(criticalSidePlane);
                hc_orig.DistanceFromStart1 = minp.DistanceTo(element.BP.StartPlaneForDistance);
                // Unlike the housing parser, the reference side distance is measured from this
                // corner, not from the connector point.
                hc_orig.DistanceFromReferenceSide = minp.DistanceTo(rightSidePlane);
                // The angle runs from the Right normal to the detail length direction about the
                // side normal. Above π/2 it is shifted by 2π, so 5π/3 (300 degrees) becomes -π/3
                // (-60 degrees).
                hc_orig.Angle = element.BP.Right.Normal.GetAngleOnPlane(dP_lpd, criticalSidePlane.Normal, lessZero: false, revert: true);
                if (hc_orig.Angle > Math.PI / 2)
                {
                    hc_orig.Angle -= 2 * Math.PI;
                }
                hc_orig.Bevel = 0;

                // The rotation is folded the same way, so a measured 3π/2 becomes -π/2.
                double rotAngle = dP_lpNor.GetAngleOnPlane(criticalSidePlane.Normal, rightSidePlane.Normal, lessZero: false, revert: true);
                if (rotAngle > Math.PI / 2) //for cases like -89.9.. degree
                {
                    rotAngle -= 2 * Math.PI;
                }
                hc_orig.RotationAngle = rotAngle;

                res.Add(hc_orig);

                // A plane through the middle of the shared edge, parallel to the critical side
                // plane, receives the projected outer corners for the second cut.
                Plane sidePlaneForConnection = PlaneUtils.NewPlane(criticalSidePlane.Normal, connection.MiddlePoint());
                // The unbound clone can meet edge planes beyond the edge's ends without changing
                // the original curve.
                Curve clonedConnection = connection.Clone();
                clonedConnection.MakeUnbound();

                var intPt3 = clonedConnection.Intersect(leftEdgePlane);
                var intPt4 = clonedConnection.Intersect(rightEdgePlane);

                // This is the edge's first end point, using the same left-normal ordering as
                // endPts.
                var crPt1 = new List<Curve>() { connection }.GetEndPoints().OrderPoints(leftSidePlane.Normal).First();

                var cPt1 = sidePlaneForConnection.Project(corner1);
                var cPt2 = sidePlaneForConnection.Project(corner2);

                // Of that end point and the projected left outer corner, the one first along the
                // Right normal anchors the second cut.
                var minP = new List<XYZ>() { crPt1, cPt1 }.OrderPoints(element.BP.Right.Normal).First();

                HousingCut hc = new HousingCut(new CutInfo() { CutFaces = new List<FaceInfo>() { criticalFace } });
                hc.Type = CutType.PocketBTL;
                hc.Position = criticalPlacePosition;
                hc.CutPositionPlane = criticalSidePlane;
                hc.LeftSidePlane = leftSidePlane;
                hc.RightSidePlane = rightSidePlane;
                hc.CenterFace = criticalFace;
                // Length runs from the edge end point to the projected outer corner.
                hc.CutLenght = crPt1.DistanceTo(cPt1);
                hc.InsertionPoint = minP;
                hc.DepthPoint = minP;
                hc.CutWidth = wide;
                hc.CutDepth = minP.DistanceTo(criticalSidePlane);
                hc.DistanceFromStart1 = minP.DistanceTo(element.BP.StartPlaneForDistance);
                hc.DistanceFromReferenceSide = minP.DistanceTo(rightSidePlane);
                // Both cuts share one angle; only the first carries a rotation.
                hc.Angle = hc_orig.Angle;
                hc.Bevel = 0;
                hc.RotationAngle = 0;

                res.Add(hc);
            }
            catch { }
            // Returns what was added before any exception, so a failure after the first Add leaves
            // one cut.
            return res;
        }
    }
}
