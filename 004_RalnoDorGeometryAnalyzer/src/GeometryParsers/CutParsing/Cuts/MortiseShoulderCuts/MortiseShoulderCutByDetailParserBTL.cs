/*
 * Turns a mortise-shoulder detail family instance on a beam into BTL pocket cuts, stored as
 * HousingCut records measured against the beam's side planes. Calculate and Calculate1 run the
 * same guard chain: a non-empty face list, the MortiseShoulder cut type, a FamilyInstance accepted
 * by IsMortiseShoulderElement, nonzero CNC length, width, depth and rotation, and a connector
 * point inside the beam. They then take the beam side plane nearest the detail normal as the
 * position plane, with its left and right neighbours. From the CNC length and width they pick one
 * outline corner at each end and build a main cut from them. Calculate then adds one cut for each
 * qualifying cutting face, while Calculate1 adds one cut placed from the tenon's back face. Each
 * call returns a new list, which is empty when a guard fails, and any exception is caught.
 */
using System;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;
using RalnoDor.Utilities;
using System.Linq;
using RalnoDor.ElementUtils;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseShoulderCuts;
using RalnoDor.Geometry;


namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseShoulderCuts
{
    /// <summary>
    /// Parser for one cut kind: both methods take a parsed beam and the cut info of a single
    /// cutting element and return zero or more PocketBTL cuts.
    /// </summary>
    public class MortiseShoulderCutByDetailParserBTL : ICutParser
    {
        private DocumentContainer _docH;
        /// <summary>
        /// Stores the container as given.
        /// </summary>
        public MortiseShoulderCutByDetailParserBTL(DocumentContainer docH)
        {
            _docH = docH;
        }
        /// <summary>
        /// Returns the main pocket cut first, followed by one extra cut for each cut face that
        /// passes the filter further down.
        /// </summary>
        public List<ICut> Calculate(IParsedElement element, CutInfo cutInfo)
        {
            List<ICut> cuts = new List<ICut>();
            try
            {


                // A null cut info or an empty face list returns the empty list. The faces are
                // needed later for the extra cuts.
                if (cutInfo != null && !CollectionUtils.IsNullOrEmptyIList(cutInfo.CutFaces))
                {
                    if (cutInfo.Type == CutType.MortiseShoulder)
                    {
                        // Only a FamilyInstance that IsMortiseShoulderElement accepts is parsed;
                        // any other cutting element yields an empty list.
                        FamilyInstance geometryElement = cutInfo?.CuttingElement as FamilyInstance;
                        if (geometryElement != null && MortiseShoulderCutByDetailParser.IsMortiseShoulderElement(geometryElement))
                        {
                            // The five CNC values are read by name from the instance or its type.
                            // CNC Angle is compared with π below, so it is taken as radians.
                            double cncAngle = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Angle").GetParameterValueAsDoubleNotNullable() ?? 0;
                            double cncLength = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Length").GetParameterValueAsDoubleNotNullable() ?? 0; //3 length = Длина распила
                            double cncWidth = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Width").GetParameterValueAsDoubleNotNullable() ?? 0;//4 thickness = Толщина распила
                            double cncDepth = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Depth").GetParameterValueAsDoubleNotNullable() ?? 0;
                            double cncRotation = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Rotation").GetParameterValueAsDoubleNotNullable() ?? 0; //7 slopeAngle = Угол шипа
                            // Length, width, depth and rotation must all be nonzero within
                            // DoubleUtilities tolerance, or no cut is produced. CNC Angle may be
                            // zero.
                            if (!DoubleUtilities.IsDoublesEqual(cncLength, 0) && !DoubleUtilities.IsDoublesEqual(cncWidth, 0) && !DoubleUtilities.IsDoublesEqual(cncDepth, 0) && !DoubleUtilities.IsDoublesEqual(cncRotation, 0))
                            {
                                double bevel = cncDepth * Math.Tan(Math.Abs(cncRotation));
                                // The pocket is anchored at the detail's connector location. That
                                // point must lie inside the beam within PlaneUtils.TRESHOLD,
                                // otherwise nothing is produced.
                                XYZ cutAxisPoint = geometryElement.GetLocationPointByConnector();
                                if (cutAxisPoint != null && element.BP.IsPointInside(cutAxisPoint, true, PlaneUtils.TRESHOLD))
                                {
                                    XYZ cutLengthDirection = geometryElement.GetDetailLenghtDirection();
                                    // When CNC Angle equals π the length direction is reversed,
                                    // which swaps the outline end that sits at +L/2. Any other
                                    // angle keeps the direction the detail reports.
                                    if (DoubleUtilities.IsDoublesEqual(cncAngle, Math.PI))
                                    {
                                        cutLengthDirection = cutLengthDirection.Negate();
                                    }
                                    XYZ cutWidthDirection = geometryElement.GetDetailWidthDirection();
                                    XYZ normal = geometryElement.GetDetailNormal();
                                    // The position plane is the beam side plane whose normal is
                                    // closest in angle to the detail normal, with the beam's Right
                                    // normal passed as reference. Depth, angle and rotation below
                                    // are all measured against it.
                                    Plane formingCoutPositionPlane = element.BP.FindSidePlaneBySmallestAngleToDir(normal, element.BP.Right.Normal);
                                    if (formingCoutPositionPlane != null)
                                    {
                                        // CutPosition.None means the plane maps to no beam side,
                                        // so the cut is abandoned.
                                        CutPosition cutPosition = element.BP.FindPositionByNormal(formingCoutPositionPlane.Normal);
                                        if (cutPosition != CutPosition.None)
                                        {
                                            Plane leftSidePlane = null;
                                            Plane rightSidePlane = null;
                                            // These are the two planes flanking the position
                                            // plane. The right one is the reference side for
                                            // DistanceFromReferenceSide, and the left normal
                                            // orders the corners and serves as the axis for the
                                            // rotation angle.
                                            element.BP.FindLeftRightSidePlanesForCutPossition(formingCoutPositionPlane, out leftSidePlane, out rightSidePlane);
                                            if (leftSidePlane != null && rightSidePlane != null)
                                            {
                                                // Example with length 100 and width 40: the two end
                                                // points lie 50 either side of the anchor along the
                                                // length direction. Each end then gets two
                                                // candidates 20 to either side along the width
                                                // direction.
                                                XYZ startPoint1 = cutAxisPoint + cutLengthDirection * (cncLength / 2);
                                                XYZ endPoint1 = cutAxisPoint + cutLengthDirection.Negate() * (cncLength / 2);
                                                XYZ startPoint2 = startPoint1 + cutWidthDirection.Negate() * (cncWidth / 2);
                                                XYZ endPoint2 = startPoint1 + cutWidthDirection * (cncWidth / 2);
                                                // Of the two width candidates at each end, the one
                                                // first after ordering along the left side normal is
                                                // kept. This puts both ends on the same width side
                                                // of the outline.
                                                List<XYZ> points = new List<XYZ>() { startPoint2, endPoint2 }.OrderPoints(leftSidePlane.Normal);
                                                XYZ startPoint3 = endPoint1 + cutWidthDirection.Negate() * (cncWidth / 2);
                                                XYZ endPoint3 = endPoint1 + cutWidthDirection * (cncWidth / 2);
                                                List<XYZ> points2 = new List<XYZ>() { startPoint3, endPoint3 }.OrderPoints(leftSidePlane.Normal);
                                                startPoint1 = points[0];
                                                endPoint1 = points2[0];
                                                // Ordering the two corners along the Right normal
                                                // decides which one becomes the insertion point,
                                                // whatever the sign of the length direction after
                                                // the CNC Angle flip.
                                                List<XYZ> orderedPoints = new List<XYZ>() { startPoint1, endPoint1 }.OrderPoints(element.BP.Right.Normal);
                                                startPoint1 = orderedPoints[0];
                                                endPoint1 = orderedPoints[1];
                                                // The main cut is emitted as PocketBTL, with the
                                                // chosen corner as both insertion and depth point.
                                                HousingCut cut = new HousingCut(cutInfo);
                                                cut.Type = CutType.PocketBTL;
                                                cut.Position = cutPosition;
                                                cut.CutPositionPlane = formingCoutPositionPlane;
                                                cut.LeftSidePlane = leftSidePlane;
                                                cut.RightSidePlane = rightSidePlane;
                                                // The length is the CNC parameter itself, while the
                                                // depth is measured from the corner to the position
                                                // plane rather than taken from CNC Depth.
                                                cut.CutLenght = cncLength;
                                                cut.InsertionPoint = startPoint1;
                                                cut.DepthPoint = startPoint1;
                                                cut.CutWidth = cncWidth;
                                                cut.CutDepth = startPoint1.DistanceTo(formingCoutPositionPlane);
                                                cut.DistanceFromStart1 = startPoint1.DistanceTo(element.BP.StartPlaneForDistance);
                                                cut.DistanceFromReferenceSide = startPoint1.DistanceTo(rightSidePlane);
                                                //Angle in beam coordinate system
                                                cut.Angle = element.BP.Right.Normal.GetAngleOnPlane(cutLengthDirection, formingCoutPositionPlane.Normal);
                                                // Values above π/2 are shifted down by 2π, so 3π/2
                                                // becomes -π/2, while π/2 and smaller values stay as
                                                // they are.
                                                if (cut.Angle > Math.PI / 2)
                                                {
                                                    cut.Angle = cut.Angle - Math.PI * 2;
                                                }
                                                // The main pocket carries no bevel, whatever CNC
                                                // Rotation is.
                                                cut.Bevel = 0;
                                                //Element angle in modal transform of the element
                                                double rotationAngle = AngleUtils.GetAngleOnPlane(element.BP.Right.Normal, startPoint1.GetVector(endPoint1), leftSidePlane.Normal, false, true);
                                                if (rotationAngle > Math.PI / 2)
                                                {
                                                    rotationAngle -= Math.PI * 2;
                                                }
                                                cut.RotationAngle = rotationAngle;
                                                // The main cut goes into the list before the face
                                                // loop, so it stays in the result even if the loop
                                                // throws.
                                                cuts.Add(cut);


                                                // Keeps faces whose plane does not pass through the
                                                // anchor within 0.0001 and is not perpendicular to
                                                // the position plane. Each kept face yields one
                                                // extra cut, and if none qualify the list holds only
                                                // the main cut.
                                                List<FaceInfo> lenthFaces = cutInfo.CutFaces.FindAll(fi => !fi.P.IsOnPlane(cutAxisPoint, 0.0001) && !CutParsingHelperUtils.CheckIfFaceIsPerpendicularToPositionPlane(fi, formingCoutPositionPlane));
                                                if (!CollectionUtils.IsNullOrEmptyIList(lenthFaces))
                                                {
                                                    FaceInfo normalFace = cutInfo.CutFaces.Find(fi => fi.P.IsOnPlane(cutAxisPoint, 0.0001));
                                                    Curve middleLine = startPoint1.NewLine(endPoint1, true);
                                                    // The edge line is made unbound so it meets a face
                                                    // plane even beyond the two corners.
                                                    middleLine.MakeUnbound();
                                                    foreach (FaceInfo lenthFace in lenthFaces)
                                                    {
                                                        // The edge line hits the face plane at the first
                                                        // point. A line from there, built with the face
                                                        // normal, then meets the position plane at the
                                                        // second point. After ordering along the Right
                                                        // normal, the first of the pair is the insertion
                                                        // point.
                                                        XYZ middleIntersectPointPrj = middleLine.Intersect(lenthFace.P, true);
                                                        XYZ middleIntersectPoint = CurveExtensions.Intersect(middleIntersectPointPrj.NewLine(lenthFace.P.Normal, false), formingCoutPositionPlane, true);
                                                        List<XYZ> middlePoints = new List<XYZ>() { middleIntersectPointPrj, middleIntersectPoint }.OrderPoints(element.BP.Right.Normal);
                                                        middleIntersectPointPrj = middlePoints[0];
                                                        middleIntersectPoint = middlePoints[1];

                                                        // The segment between the two points is lengthened,
                                                        // and its end not in front of the position plane is
                                                        // chosen: end 0, or end 1 when end 0 is in front.
                                                        Curve firstCornerLine = middleIntersectPointPrj.NewLine(middleIntersectPoint, true);
                                                        firstCornerLine = firstCornerLine.LenthenCurve();
                                                        XYZ endPoint = firstCornerLine.EndPoint(0);
                                                        if (endPoint.IsPointInFrontOfPlane(formingCoutPositionPlane, false))
                                                        {
                                                            endPoint = firstCornerLine.EndPoint(1);
                                                        }
                                                        // The chosen end is projected onto the position
                                                        // plane. The vector from its perpendicular foot on
                                                        // the now unbound line gives the in-plane direction
                                                        // used for this cut's rotation.
                                                        XYZ endPointProjected = endPoint.GetOnPlane(formingCoutPositionPlane);
                                                        firstCornerLine.MakeUnbound();
                                                        XYZ firstTranslationPrj = ProjectionUtils.GetPointProjectedPerpendicular(firstCornerLine, endPointProjected).GetVector(endPointProjected);


                                                        // The extra cut copies type, position, planes, width
                                                        // and angle from the main cut. Its length is the
                                                        // span between the two intersection points, and its
                                                        // depth and distances are measured from the
                                                        // face-side point.
                                                        HousingCut newCut2 = new HousingCut(cutInfo);
                                                        newCut2.Type = cut.Type;
                                                        newCut2.Position = cut.Position;
                                                        newCut2.CutPositionPlane = cut.CutPositionPlane;
                                                        newCut2.LeftSidePlane = cut.LeftSidePlane;
                                                        newCut2.RightSidePlane = cut.RightSidePlane;
                                                        newCut2.CutLenght = middleIntersectPointPrj.DistanceTo(middleIntersectPoint);
                                                        newCut2.InsertionPoint = middleIntersectPointPrj;
                                                        newCut2.DepthPoint = middleIntersectPointPrj;
                                                        newCut2.CutWidth = cut.CutWidth;
                                                        newCut2.CutDepth = middleIntersectPointPrj.DistanceTo(formingCoutPositionPlane);
                                                        newCut2.DistanceFromStart1 = middleIntersectPointPrj.DistanceTo(element.BP.StartPlaneForDistance);
                                                        newCut2.DistanceFromReferenceSide = middleIntersectPointPrj.DistanceTo(rightSidePlane);
                                                        //Angle in beam coordinate system
                                                        newCut2.Angle = cut.Angle;
                                                        
                                                        cut.Bevel = 0;
                                                        //Element angle in modal transform of the element
                                                        double rotationAngleNew2 = firstTranslationPrj.GetAngleOnPlane(formingCoutPositionPlane.Normal, rightSidePlane.Normal, false, true);
                                                        if (rotationAngleNew2 > Math.PI / 2)
                                                        {
                                                            rotationAngleNew2 -= Math.PI * 2;
                                                        }
                                                        newCut2.RotationAngle = rotationAngleNew2;
                                                        // Extra cuts are appended in the order the filtered
                                                        // faces appear in CutFaces.
                                                        cuts.Add(newCut2);
                                                    }
                                                }




                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Any exception is caught, so the list holds whatever cuts were added before the
            // failure.
            return cuts;
        }


        /// <summary>
        /// Same guards and main cut as Calculate, but the corners are ordered along the Right
        /// normal. It adds a single second cut derived from the tenon's back face instead of one
        /// per face.
        /// </summary>
        public List<ICut> Calculate1(IParsedElement element, CutInfo cutInfo)
        {
            List<ICut> cuts = new List<ICut>();
            try
            {
                if (cutInfo != null && !CollectionUtils.IsNullOrEmptyIList(cutInfo.CutFaces))
                {
                    if (cutInfo.Type == CutType.MortiseShoulder)
                    {
                        FamilyInstance geometryElement = cutInfo?.CuttingElement as FamilyInstance;
                        if (geometryElement != null && MortiseShoulderCutByDetailParser.IsMortiseShoulderElement(geometryElement))
                        {
                            double cncAngle = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Angle").GetParameterValueAsDoubleNotNullable() ?? 0;
                            double cncLength = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Length").GetParameterValueAsDoubleNotNullable() ?? 0;
                            double cncWidth = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Width").GetParameterValueAsDoubleNotNullable() ?? 0;
                            double cncDepth = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Depth").GetParameterValueAsDoubleNotNullable() ?? 0;
                            double cncRotation = cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Rotation").GetParameterValueAsDoubleNotNullable() ?? 0;
                            if (!DoubleUtilities.IsDoublesEqual(cncLength, 0) && !DoubleUtilities.IsDoublesEqual(cncWidth, 0) && !DoubleUtilities.IsDoublesEqual(cncDepth, 0) && !DoubleUtilities.IsDoublesEqual(cncRotation, 0))
                            {
                                // Bevel is depth × tan(|rotation|); with depth 40 and rotation π/4
                                // it is 40. It lengthens the reach toward the back face beyond
                                // half the CNC length.
                                double bevel = cncDepth * Math.Tan(Math.Abs(cncRotation));
                                XYZ cutAxisPoint = geometryElement.GetLocationPointByConnector();
                                if (cutAxisPoint != null && element.BP.IsPointInside(cutAxisPoint, true, PlaneUtils.TRESHOLD))
                                {
                                    XYZ cutLengthDirection = geometryElement.GetDetailLenghtDirection();
                                    if (DoubleUtilities.IsDoublesEqual(cncAngle, Math.PI))
                                    {
                                        cutLengthDirection = cutLengthDirection.Negate();
                                    }
                                    XYZ cutWidthDirection = geometryElement.GetDetailWidthDirection();
                                    XYZ normal = geometryElement.GetDetailNormal();
                                    Plane formingCoutPositionPlane = element.BP.FindSidePlaneBySmallestAngleToDir(normal, element.BP.Right.Normal);
                                    if (formingCoutPositionPlane != null)
                                    {
                                        CutPosition cutPosition = element.BP.FindPositionByNormal(formingCoutPositionPlane.Normal);
                                        if (cutPosition != CutPosition.None)
                                        {
                                            Plane leftSidePlane = null;
                                            Plane rightSidePlane = null;
                                            element.BP.FindLeftRightSidePlanesForCutPossition(formingCoutPositionPlane, out leftSidePlane, out rightSidePlane);
                                            if (leftSidePlane != null && rightSidePlane != null)
                                            {
                                                XYZ startPoint1 = cutAxisPoint + cutLengthDirection * (cncLength / 2);
                                                XYZ endPoint1 = cutAxisPoint + cutLengthDirection.Negate() * (cncLength / 2);
                                                XYZ startPoint2 = startPoint1 + cutWidthDirection.Negate() * (cncWidth / 2);
                                                XYZ endPoint2 = startPoint1 + cutWidthDirection * (cncWidth / 2);
                                                // Unlike Calculate, both width candidates at each
                                                // end are ordered along the Right normal, not the
                                                // left side normal.
                                                List<XYZ> points = new List<XYZ>() { startPoint2, endPoint2 }.OrderPoints(element.BP.Right.Normal);
                                                XYZ startPoint3 = endPoint1 + cutWidthDirection.Negate() * (cncWidth / 2);
                                                XYZ endPoint3 = endPoint1 + cutWidthDirection * (cncWidth / 2);
                                                List<XYZ> points2 = new List<XYZ>() { startPoint3, endPoint3 }.OrderPoints(element.BP.Right.Normal);
                                                startPoint1 = points[0];
                                                endPoint1 = points2[0];
                                                List<XYZ> orderedPoints = new List<XYZ>() { startPoint1, endPoint1 }.OrderPoints(element.BP.Right.Normal);
                                                // The ordered pair feeds the main cut, while
                                                // startPoint1 stays the kept corner at the +L/2 end,
                                                // which the second cut is built from.
                                                XYZ point1 = orderedPoints[0];
                                                XYZ point2 = orderedPoints[1];
                                                HousingCut cut = new HousingCut(cutInfo);
                                                cut.Type = CutType.PocketBTL;
                                                cut.Position = cutPosition;
                                                cut.CutPositionPlane = formingCoutPositionPlane;
                                                cut.LeftSidePlane = leftSidePlane;
                                                cut.RightSidePlane = rightSidePlane;
                                                cut.CutLenght = cncLength;
                                                cut.InsertionPoint = point1;
                                                cut.DepthPoint = point1;
                                                cut.CutWidth = cncWidth;
                                                cut.CutDepth = point1.DistanceTo(formingCoutPositionPlane);
                                                cut.DistanceFromStart1 = point1.DistanceTo(element.BP.StartPlaneForDistance);
                                                cut.DistanceFromReferenceSide = point1.DistanceTo(rightSidePlane);
                                                cut.Angle = element.BP.Right.Normal.GetAngleOnPlane(cutLengthDirection, formingCoutPositionPlane.Normal);
                                                if (cut.Angle > Math.PI / 2)
                                                {
                                                    cut.Angle = cut.Angle - Math.PI * 2;
                                                }
                                                cut.Bevel = 0;
                                                // Measures the angle from the Right normal to the
                                                // point1-to-point2 edge about the left side normal,
                                                // wrapped past π/2 like Angle.
                                                double rotationAngle = AngleUtils.GetAngleOnPlane(element.BP.Right.Normal, point1.GetVector(point2), leftSidePlane.Normal, false, true);
                                                if (rotationAngle > Math.PI / 2)
                                                {
                                                    rotationAngle -= Math.PI * 2;
                                                }
                                                cut.RotationAngle = rotationAngle;
                                                cuts.Add(cut);

                                                //Вектор из точки врезки в центр задней грани
                                                XYZ cncLenghtDir = cutLengthDirection;
                                                // Example with length 100, depth 40 and bevel 40:
                                                // the back-face point lies 90 from the anchor along
                                                // the length direction and 40 along the detail
                                                // normal.
                                                XYZ startPoint = cutAxisPoint + cncLenghtDir * (cncLength / 2 + bevel) + normal * cncDepth;
                                                XYZ vector = startPoint1.GetVector(startPoint);
                                                // Turns the corner-to-back-face vector a quarter
                                                // turn about the width direction.
                                                XYZ transformedVector = Transform.CreateRotation(cutWidthDirection, Math.PI / 2).OfVector(vector);

                                                //Проекция точки задней грани шипа на задней грани бруса
                                                Curve vectorCu = startPoint1.NewLine(transformedVector, false);
                                                // The line from the corner along the turned vector
                                                // meets the plane through the anchor normal to the
                                                // length direction. The vector from the corner to
                                                // that point is not normalized.
                                                XYZ surfPoint = PlaneUtils.NewPlane(cutLengthDirection, cutAxisPoint).Intersect(vectorCu, true);
                                                XYZ cncLengthVector = startPoint1.GetVector(surfPoint);

                                                // The vector is scaled by half the CNC length, so
                                                // point3 lies at the vector's length times L/2 from
                                                // the corner. For example, a vector of length 0.5
                                                // with length 100 puts it 25 away.
                                                XYZ point3 = startPoint1 + cncLengthVector * (cncLength / 2);
                                                // The second cut shares type, position, planes,
                                                // length, width and angle with the main cut. Only
                                                // the insertion point, the distances measured from
                                                // it and the rotation differ.
                                                HousingCut cut2 = new HousingCut(cutInfo);
                                                cut2.Type = CutType.PocketBTL;
                                                cut2.Position = cutPosition;
                                                cut2.CutPositionPlane = formingCoutPositionPlane;
                                                cut2.LeftSidePlane = leftSidePlane;
                                                cut2.RightSidePlane = rightSidePlane;
                                                cut2.CutLenght = cncLength;
                                                cut2.InsertionPoint = point3;
                                                cut2.DepthPoint = point3;
                                                cut2.CutWidth = cncWidth;
                                                cut2.CutDepth = point3.DistanceTo(formingCoutPositionPlane);
                                                cut2.DistanceFromStart1 = point3.DistanceTo(element.BP.StartPlaneForDistance);
                                                cut2.DistanceFromReferenceSide = point3.DistanceTo(rightSidePlane);
                                                cut2.Angle = cut.Angle;
                                                cut2.Bevel = 0;
                                                //Element angle in modal transform of the element 
                                                double rotationAngle2 = formingCoutPositionPlane.Normal.GetAngleOnPlane(vector, leftSidePlane.Normal, false, true, false);
                                                if (rotationAngle2 > Math.PI / 2)
                                                {
                                                    rotationAngle2 -= Math.PI * 2;
                                                }
                                                cut2.RotationAngle = rotationAngle2;






                                                // When every guard passes and nothing throws, the
                                                // list ends with exactly two cuts: the main one,
                                                // then this one.
                                                cuts.Add(cut2);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            // As in Calculate, a caught exception leaves only the cuts added before it.
            return cuts;
        }

    }
}
