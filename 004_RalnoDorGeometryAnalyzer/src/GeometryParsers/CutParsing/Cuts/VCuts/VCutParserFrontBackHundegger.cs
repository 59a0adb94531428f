/*
 * Recognises a V cut formed by two planar faces meeting along a straight edge and records it as a
 * V-cut operation measured from the nearer beam end. Calculate projects the shared edge onto the
 * beam's Left plane and requires it to run parallel to a side-plane normal, which fixes the side
 * the edge crosses. The nearer of the Left and Right planes along the location direction picks the
 * end. The crossed side gives a reference side and a side1 plane, and the edge's crossing points
 * with side1 and its opposite plane yield the distances, angles and bevels. IsPossibleVCutOnEnd
 * runs the same edge checks on raw faces and tests the angle between the two face vectors. Failed
 * checks and exceptions give an empty list or false.
 */
using RalnoDor.Geometry;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using System.Linq;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.VCuts
{
    public class VCutParserFrontBackHundegger : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                // Exactly two planar faces are accepted, and their shared edge must be a line.
                if (cut.CutFaces.All(f => f.F is PlanarFace) && cut.CutFaces.Count == 2)
                {
                    FaceInfo fiA = cut.CutFaces[0];
                    FaceInfo fiB = cut.CutFaces[1];
                    Edge edge = FaceInfo.GetConnectionEdge(fiA, fiB);

                    if (edge != null && edge.AsCurve() is Line line)
                    {
                        Curve curve = ProjectionUtils.CurveProjectionOnPlane(edge.AsCurve(), beamM.BP.Left);
                        // The projected edge direction must equal a side-plane normal in either
                        // sense, so that, seen on the Left plane, the ridge runs straight across
                        // between two opposite sides.
                        if (curve != null && beamM.BP.SidePlanes.Any(x => VectorUtils.IsVectorsEqualAnySide(x.Normal, VectorUtils.GetVectorOfCurve(curve))))
                        {
                            XYZ side1opVector = VectorUtils.GetVectorOfCurve(curve);
                            CutPosition position = CutPosition.None;
                            // position is the side whose normal matches the edge direction; if it
                            // is None, the parse stops.
                            Plane planeSide1op = beamM.BP.FindPlaneByNormal(side1opVector, out position);


                            if (planeSide1op != null && position != CutPosition.None)
                            {
                                XYZ lineDirection = beamM.LoctionLineDirection();
                                // Rays a million units long run from the first face's centre in
                                // both senses of the beam direction; whichever ray meets the Left
                                // plane gives pointStart, and likewise for Right.
                                Line lineP = LineUtils.NewLine(fiA.C, fiA.C + (lineDirection * 1000000), true);
                                Line lineN = LineUtils.NewLine(fiA.C, fiA.C + (lineDirection.Negate() * 1000000), true);

                                XYZ pointStartP = IntersectionUtils.CurvePlaneIntersection(lineP, beamM.BP.Left);
                                XYZ pointStartN = IntersectionUtils.CurvePlaneIntersection(lineN, beamM.BP.Left);

                                XYZ pointStart = pointStartP != null ? pointStartP : pointStartN;

                                XYZ pointEndP = IntersectionUtils.CurvePlaneIntersection(lineP, beamM.BP.Right);
                                XYZ pointEndN = IntersectionUtils.CurvePlaneIntersection(lineN, beamM.BP.Right);

                                XYZ pointEnd = pointEndP != null ? pointEndP : pointEndN;

                                if (pointStart != null && pointEnd != null)
                                {
                                    // The cut is attributed to the nearer end; for example, a face
                                    // centre 0.3 from Left and 4.7 from Right gives Left, and the
                                    // orientation becomes Right.
                                    CutPosition cutEndPatch = pointStart.DistanceTo(fiA.C) < pointEnd.DistanceTo(fiA.C) ? CutPosition.Left : CutPosition.Right;
                                    Plane planeEndPatch = beamM.BP.GetBoundingPlaneByPosition(cutEndPatch);

                                    // FenceOpSide and FenceSide map to reference side FenceSide
                                    // with side1 FenceSide; every other side maps to TableSide
                                    // with side1 TopSide.
                                    CutPosition referenceSide1 = position == CutPosition.FenceOpSide || (CutPosition.FenceSide == position) ? CutPosition.FenceSide : CutPosition.TableSide;
                                    CutPosition side1 = referenceSide1 == CutPosition.TableSide ? CutPosition.TopSide : CutPosition.FenceSide;

                                    Plane referenceSide1Plane = beamM.BP.GetBoundingPlaneByPosition(referenceSide1);
                                    Plane referenceSide1PlaneOp = beamM.BP.FindPlaneByNormal(referenceSide1Plane.Normal.Negate());
                                    Plane Side1Plane = beamM.BP.GetBoundingPlaneByPosition(side1);
                                    Plane Side1PlaneOp = beamM.BP.FindPlaneByNormal(Side1Plane.Normal.Negate());

                                    if (referenceSide1Plane != null && Side1Plane != null)
                                    {
                                        // cut.CutFaces is reordered in place along the reference
                                        // side normal, starting from the beam start, so the first
                                        // face becomes the reference face and the second the side1
                                        // face.
                                        cut.CutFaces = FaceInfo.OrderFacesByDirectionByFaceCenterCorrect(cut.CutFaces, beamM.Start_P_by_Solids(), referenceSide1Plane.Normal);
                                        FaceInfo fiReference = cut.CutFaces[0];
                                        FaceInfo fiSide1 = cut.CutFaces[1];
                                        XYZ normalFrontSect = null;
                                        XYZ normalBackSect = null;
                                        // Fills the front and back section normals of the two
                                        // connected faces, using the document's short-curve
                                        // tolerance.
                                        FaceInfo.GetVectorsOnConnectedFaces(fiReference, fiSide1, out normalFrontSect, out normalBackSect, beamM.E.Document.Application.ShortCurveTolerance);

                                        VCutOperation rc = new VCutOperation(cut);
                                        rc.Orientation = cutEndPatch == CutPosition.Left ? VectorDirection.Right : VectorDirection.Left;
                                        rc.ReferenceSide1 = referenceSide1;

                                        // cutCenter is where the ridge meets the side1 plane; it
                                        // gives the distance from start and, through its
                                        // projection, the distance to the reference side plane.
                                        XYZ cutCenter = IntersectionUtils.CurvePlaneIntersection(edge.AsCurve(), Side1Plane, true);
                                        if (cutCenter != null)
                                        {
                                            rc.DistanceFromStart1 = cutCenter.DistanceFromStart(beamM.BP.StartPlaneForDistance);
                                            rc.CutCenterDistanceFromRightSide = cutCenter.DistanceTo(ProjectionUtils.PointProjectionOnPlane(referenceSide1Plane, cutCenter));

                                            Line cutLine = LineUtils.LengthenLineToPoint(edge.AsCurve() as Line, cutCenter);
                                            if (cutLine != null)
                                            {
                                                // direction points along the ridge, away from
                                                // cutCenter.
                                                XYZ direction = cutLine.GetVectorFromPoint(cutCenter, true);

                                                if (direction != null)
                                                {
                                                    // Both angles get the same value. The Left end
                                                    // measures from the inward end normal around the
                                                    // reference normal, while the Right end reverses
                                                    // every vector and the axis to mirror that
                                                    // measurement.
                                                    if (cutEndPatch == CutPosition.Left)
                                                    {
                                                        rc.Angle1 = planeEndPatch.Normal.Negate().AngleOnPlaneTo(direction, referenceSide1Plane.Normal);
                                                        rc.Angle2 = planeEndPatch.Normal.Negate().AngleOnPlaneTo(direction, referenceSide1Plane.Normal);
                                                    }
                                                    else
                                                    {
                                                        rc.Angle1 = planeEndPatch.Normal.AngleOnPlaneTo(direction.Negate(), referenceSide1Plane.Normal.Negate());
                                                        rc.Angle2 = planeEndPatch.Normal.AngleOnPlaneTo(direction.Negate(), referenceSide1Plane.Normal.Negate());
                                                    }

                                                    // The ridge is intersected again at the plane
                                                    // opposite side1, and its direction from there is
                                                    // reversed to serve as the axis for the bevels.
                                                    XYZ cutCenter2 = IntersectionUtils.CurvePlaneIntersection(edge.AsCurve(), Side1PlaneOp, true);
                                                    XYZ direction2 = LineUtils.LengthenLineToPoint(edge.AsCurve() as Line, cutCenter2).GetVectorFromPoint(cutCenter2, true).Negate();
                                                    PlaneUtils.NewPlane(direction2, cutCenter2);

                                                    if (cutEndPatch == CutPosition.Left)
                                                    {
                                                        // Bevel1 runs from the front section normal to the
                                                        // end normal, and Bevel2 from the end normal to the
                                                        // back section normal, both around direction2; the
                                                        // Right branch negates all three vectors.
                                                        rc.Bevel1 = normalFrontSect.AngleOnPlaneTo(planeEndPatch.Normal, direction2);
                                                        rc.Bevel2 = planeEndPatch.Normal.AngleOnPlaneTo(normalBackSect, direction2);
                                                    }
                                                    else
                                                    {
                                                        rc.Bevel1 = normalFrontSect.Negate().AngleOnPlaneTo(planeEndPatch.Normal.Negate(), direction2.Negate());
                                                        rc.Bevel2 = planeEndPatch.Normal.Negate().AngleOnPlaneTo(normalBackSect.Negate(), direction2.Negate());
                                                    }

                                                    rc.Type = CutType.VCut;

                                                    return new List<ICut>() { rc };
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
            return new List<ICut>();
        }
        /// <summary>
        /// Static pre-check that two faces form a V cut across the given side. It repeats
        /// Calculate's edge and side-plane tests, then orders the faces and their vectors relative
        /// to the crossed side plane and the plane at position.
        /// </summary>
        public static bool IsPossibleVCutOnEnd(BoundingPlanes bp, List<FaceInfo> cutFaces, CutPosition position)
        {
            try
            {
                if (cutFaces.All(f => f.F is PlanarFace) && cutFaces.Count == 2)
                {
                    FaceInfo fiA = cutFaces[0];
                    FaceInfo fiB = cutFaces[1];
                    Edge edge = FaceInfo.GetConnectionEdge(fiA, fiB);

                    if (edge != null && edge.AsCurve() is Line line)
                    {
                        Curve curve = ProjectionUtils.CurveProjectionOnPlane(edge.AsCurve(), bp.Left);
                        if (curve != null && bp.SidePlanes.Any(x => VectorUtils.IsVectorsEqualAnySide(x.Normal, VectorUtils.GetVectorOfCurve(curve))))
                        {
                            XYZ side1opVector = VectorUtils.GetVectorOfCurve(curve);
                            CutPosition Fenceposition = CutPosition.None;
                            Plane planeSide1op = bp.FindPlaneByNormal(side1opVector, out Fenceposition);
                            Plane side1 = bp.GetBoundingPlaneByPosition(position);

                            if (planeSide1op != null && Fenceposition != CutPosition.None)
                            {
                                FaceInfo fiSideA = fiA;
                                FaceInfo fiSideB = fiB;

                                XYZ n1 = null;
                                XYZ n2 = null;
                                FaceInfo.GetAndDefineLeftRightFaceAndVector(planeSide1op.Normal, side1.Normal, ref fiSideA, ref fiSideB, ref n1, ref n2, 0.0025602645572916664);

                                // Returns true when the angle from n1 to n2 about the crossed side
                                // plane's normal is under π, meaning the two vectors turn less
                                // than half a circle in that sense.
                                return n1.AngleOnPlaneTo(n2, planeSide1op.Normal) < Math.PI;
                            }

                        }
                    }
                }
            }
            catch
            {


            }
            return false;
        }
    }
}
