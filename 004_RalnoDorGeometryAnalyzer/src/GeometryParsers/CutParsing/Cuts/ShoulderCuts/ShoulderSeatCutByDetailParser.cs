/*
 * Turns a shoulder-lap detail family instance into two housing cuts on a parsed beam. The first
 * cut lies on the face that contains the detail's connector point, and the second on the adjoining
 * face whose normal is parallel to the beam's Right side. Calculate first filters the CutInfo and
 * the detail, then finds the critical side plane, its left and right neighbours and the edge
 * shared by the two faces. It builds each cut's corners by intersecting face planes with edge
 * planes placed at that edge's end points. A failed lookup returns an empty list, and an exception
 * returns whatever cuts were already added.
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

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ShoulderCuts
{
    public class ShoulderSeatCutByDetailParser : ICutParser
    {
        /// <summary>
        /// Returns zero, one or two cuts. The list is created before the try, so the catch-all
        /// still returns cuts added before a failure; if building the second cut throws, only the
        /// face cut comes back.
        /// </summary>
        public List<ICut> Calculate(IParsedElement element, CutInfo cutInfo)
        {
            List<ICut> res = new List<ICut>();
            try
            {
                FamilyInstance fi = cutInfo?.CuttingElement as FamilyInstance;

                // All conditions must hold, and the detail must report the command name shoulder,
                // which IsShoulderLapElement compares case-insensitively.
                if (cutInfo == null || cutInfo.CutFaces.IsNullOrEmptyIList() || cutInfo.Type != CutType.ShoulderLapByDetail || fi == null || !IsShoulderLapElement(fi))
                {
                    return res;
                }

                // CNC Width, read from the instance or its type, becomes CutWidth of both cuts; a
                // zero width yields no cut at all.
                double wide = (cutInfo?.CuttingElement).GetParameter_InstanceOrType("CNC Width").GetParameterValueAsDoubleNotNullable();

                if (wide.IsDoublesEqual(0))
                {
                    return res;
                }

                XYZ dP_lp = CutsByDetailsHelperUtils.GetLocationPointByConnector(fi);
                // The connector point must lie inside the beam body within PlaneUtils.TRESHOLD; it
                // later selects the face cut and sets DistanceFromReferenceSide.
                if(dP_lp == null || !element.BP.IsPointInside(dP_lp, true, PlaneUtils.TRESHOLD))
                {
                    return res;
                }

                XYZ dP_lpd = CutsByDetailsHelperUtils.GetDetailLenghtDirection(fi);
                XYZ dP_lpLen = CutsByDetailsHelperUtils.GetDetailWidthDirection(fi);
                XYZ dP_lpNor = CutsByDetailsHelperUtils.GetDetailNormal(fi);

                // The beam side plane closest in angle to the detail normal is the side the cuts
                // open from; its normal also decides Position and the two flanking side planes.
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

                // Find returns the first match, so if several faces contain the connector point or
                // are parallel to Right, only the earliest in CutFaces is used.
                var correctFace = cutInfo.CutFaces.Find(face => face.P.IsOnPlane(dP_lp));
                var criticalFace = cutInfo.CutFaces.Find(face => face.N.AreEqualInAnyDirection(element.BP.Right));

                if (correctFace == null || criticalFace == null)
                {
                    return res;
                }

                // Both cuts are measured from the ends of this edge shared by the two faces.
                Curve connection = FaceInfo.GetConnectionEdge(correctFace, criticalFace).AsCurve();

                if (connection == null)
                {
                    return res;
                }

                // Ordering the end points along the detail width direction makes endPts[0] bound
                // the left edge plane and endPts[1] the right; both planes take the width
                // direction as normal.
                var endPts = new List<Curve>() { connection }.GetEndPoints().OrderPoints(dP_lpLen);

                Plane leftEdgePlane = PlaneUtils.NewPlane(dP_lpLen, endPts[0]);
                Plane rightEdgePlane = PlaneUtils.NewPlane(dP_lpLen, endPts[1]);

                var intersectionLine = criticalFace.P.Intersect(criticalSidePlane);

                if (intersectionLine == null)
                {
                    return res;
                }

                // The line where the critical face meets the critical side plane, clipped by the
                // edge planes and projected onto the connector face, gives the outer corners.
                var intPt1 = intersectionLine.Intersect(leftEdgePlane);
                var intPt2 = intersectionLine.Intersect(rightEdgePlane);

                var corner1 = correctFace.P.Project(intPt1);
                var corner2 = correctFace.P.Project(intPt2);

                // The connector face meeting the side plane gives the inner corners the same way.
                var ptsInner = correctFace.P.Intersect(criticalSidePlane);

                if (ptsInner == null)
                {
                    return res;
                }

                var innerPt1 = ptsInner.Intersect(leftEdgePlane);
                var innerPt2 = ptsInner.Intersect(rightEdgePlane);

                var innerCorner1_orig = correctFace.P.Project(innerPt1);
                var innerCorner2_orig = correctFace.P.Project(innerPt2);

                // The average of the four corners is both insertion and depth point, and its
                // distance to the side plane is the cut depth.
                var midp = new List<XYZ>() { corner1, corner2, innerCorner1_orig, innerCorner2_orig }.GetMiddlePoint();

                HousingCut hc_orig = new HousingCut(new CutInfo() { CutFaces = new List<FaceInfo>() { correctFace } });
                hc_orig.Type = CutType.Housing;
                hc_orig.Position = criticalPlacePosition;
                hc_orig.CutPositionPlane = criticalSidePlane;
                hc_orig.LeftSidePlane = leftSidePlane;
                hc_orig.RightSidePlane = rightSidePlane;
                hc_orig.CenterFace = correctFace;
                // Length is taken on the left edge plane only, between its outer and inner corner.
                hc_orig.CutLenght = corner1.DistanceTo(innerCorner1_orig);
                hc_orig.InsertionPoint = midp;
                hc_orig.DepthPoint = midp;
                hc_orig.CutWidth = wide;
                hc_orig.CutDepth = midp.DistanceTo(criticalSidePlane);
                hc_orig.DistanceFromStart1 = midp.DistanceTo(element.BP.StartPlaneForDistance);
                hc_orig.DistanceFromReferenceSide = dP_lp.DistanceTo(rightSidePlane);
                hc_orig.Angle = dP_lpd.GetAngleOnPlane(leftSidePlane.Normal, criticalSidePlane.Normal, lessZero: false, revert: true);
                hc_orig.Bevel = 0;

                double rotAngle = dP_lpNor.GetAngleOnPlane(criticalSidePlane.Normal, rightSidePlane.Normal, lessZero: false, revert: true);
                // Angles above a quarter turn are shifted by a full turn, so a measured 3π/2
                // becomes -π/2 (-90 degrees); exactly π/2 is kept.
                if (rotAngle > Math.PI / 2) //for cases like -89.9.. degree
                {
                    rotAngle -= 2 * Math.PI;
                }
                hc_orig.RotationAngle = rotAngle;

                res.Add(hc_orig);

                // For the second cut, a plane through the middle of the shared edge, parallel to
                // the critical side plane, receives the outer corners.
                Plane sidePlaneForConnection = PlaneUtils.NewPlane(criticalSidePlane.Normal, connection.MiddlePoint());
                // The clone is made unbound so it meets edge planes lying beyond the edge's ends,
                // while the original curve stays bounded.
                Curve clonedConnection = connection.Clone();
                clonedConnection.MakeUnbound();

                var intPt3 = clonedConnection.Intersect(leftEdgePlane);
                var intPt4 = clonedConnection.Intersect(rightEdgePlane);

                var cPt1 = sidePlaneForConnection.Project(corner1);
                var cPt2 = sidePlaneForConnection.Project(corner2);

                // The edge-plane hits on the edge line and the projected outer corners are
                // averaged into the second cut's insertion point.
                var midP = new List<XYZ>() { intPt3, intPt4, cPt1, cPt2 }.GetMiddlePoint();

                HousingCut hc = new HousingCut(new CutInfo() { CutFaces = new List<FaceInfo>() { criticalFace } });
                hc.Type = CutType.Housing;
                hc.Position = criticalPlacePosition;
                hc.CutPositionPlane = criticalSidePlane;
                hc.LeftSidePlane = leftSidePlane;
                hc.RightSidePlane = rightSidePlane;
                hc.CenterFace = criticalFace;
                hc.CutLenght = intPt3.DistanceTo(cPt1);
                hc.InsertionPoint = midP;
                hc.DepthPoint = midP;
                hc.CutWidth = wide;
                hc.CutDepth = midP.DistanceTo(criticalSidePlane);
                hc.DistanceFromStart1 = midP.DistanceTo(element.BP.StartPlaneForDistance);
                hc.DistanceFromReferenceSide = dP_lp.DistanceTo(rightSidePlane);
                hc.Angle = dP_lpd.GetAngleOnPlane(leftSidePlane.Normal, criticalSidePlane.Normal, lessZero: false, revert: true);
                hc.Bevel = 0;
                // This cut shares the first cut's Angle but gets no rotation.
                hc.RotationAngle = 0;

                res.Add(hc);
            }
            catch { }
            return res;
        }

        public static bool IsShoulderLapElement(Element e)
        {
            try
            {
                if (e != null)
                {
                    // A null name makes ToLower throw, which the catch turns into false, as a null
                    // element also gives.
                    string dName = CutsByDetailsHelperUtils.GetDetailCommandName(e, true);
                    return dName.ToLower() == "shoulder";
                }
            }
            catch { }
            return false;
        }
    }
}
