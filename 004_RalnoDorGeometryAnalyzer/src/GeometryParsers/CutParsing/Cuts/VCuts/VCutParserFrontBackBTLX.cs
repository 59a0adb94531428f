/*
 * Turns a V-shaped cut made of two planar faces on a beam into one VCutOperation with a reference
 * side, a start distance, angles and bevels, or returns an empty list when the cut does not fit.
 * Calculate first requires the two faces to share a straight edge whose projection onto the beam's
 * left plane runs along a side-plane normal. It then decides whether the first face's center lies
 * nearer the left or the right bounding plane. The faces are reordered in place in cut.CutFaces,
 * so callers see the new order afterwards. Any exception is swallowed and also yields an empty
 * list.
 */
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.VCuts
{
    public class VCutParserFrontBackBTLX : ICutParser
    {
        /// <summary>
        /// Returns a one-element list on success; every failed check falls through to the empty
        /// list at the end rather than throwing.
        /// </summary>
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                // There must be exactly two faces and both must be planar, because the edge,
                // ordering and bevel steps read only CutFaces[0] and [1].
                if (cut.CutFaces.All(f => f.F is PlanarFace) && cut.CutFaces.Count == 2)
                {
                    var planarFace1 = cut.CutFaces[0];
                    var planarFace2 = cut.CutFaces[1];

                    // The shared edge is the bottom of the V; a null or curved edge means the
                    // faces do not meet in a line, and the cut is rejected.
                    var line = FaceInfo.GetConnectionEdge(planarFace1, planarFace2);
                    if (line != null && line.AsCurve() is Line)
                    {
                        // Projecting onto the left plane drops the edge's component across the
                        // beam, so the check below tests whether the edge, seen from the side,
                        // runs along a side-plane normal in either sense.
                        var projected = ProjectionUtils.CurveProjectionOnPlane(line.AsCurve(), beamM.BP.Left);

                        if (projected != null && beamM.BP.SidePlanes.Any(x =>x.Normal.IsVectorsEqualAnySide(projected.GetVectorOfCurve())))
                        {
                            var vector = projected.GetVectorOfCurve();
                            var pos = CutPosition.None;

                            #region Refplane

                            #region Reference Plane

                            // FindPlaneByNormal reports through pos which bounding side faces
                            // along the edge direction; None means no side matched and the cut is
                            // rejected.
                            var referencePlane = beamM.BP.FindPlaneByNormal(vector, ref pos);
                            if (referencePlane != null && pos != CutPosition.None)
                            {
                                #region ComputeLocalLocation

                                var locationDirection = beamM.LoctionLineDirection();
                                // Two long opposite rays from the first face's center along the
                                // location direction; ?? takes the forward ray's hit on each plane
                                // and falls back to the reverse ray's hit.
                                var edge = LineUtils.NewLine(planarFace1.C, planarFace1.C + locationDirection * 1000000, true);
                                var edge2 = LineUtils.NewLine(planarFace1.C, planarFace1.C + locationDirection.Negate() * 1000000, true);

                                var locationOnLeftSide = edge.CurvePlaneIntersection(beamM.BP.Left, false);
                                var locationOnLeftSideRev = edge2.CurvePlaneIntersection(beamM.BP.Left, false);
                                var locationOnLeftSideFinal = locationOnLeftSide ?? locationOnLeftSideRev;

                                var locationOnRightSide = edge.CurvePlaneIntersection(beamM.BP.Right, false);
                                var locationOnRightSideRev = edge2.CurvePlaneIntersection(beamM.BP.Right, false);
                                var locationOnRightSideFinal = locationOnRightSide ?? locationOnRightSideRev;

                                if (locationOnLeftSideFinal != null && locationOnRightSideFinal != null)
                                {
                                    //Location of the cut's beam instance
                                    var locationSide = locationOnLeftSideFinal.DistanceTo(planarFace1.C) < locationOnRightSideFinal.DistanceTo(planarFace1.C) ? CutPosition.Left : CutPosition.Right;

                                    // locationPlane is the nearer of left and right; its inward
                                    // normal is the zero direction for both angles and a reference
                                    // for the bevels.
                                    var locationPlane = beamM.BP.GetBoundingPlaneByPosition(locationSide);

                                    //Cut position is opposite of the orientation of the face
                                    var oppCutFaceSide = pos == CutPosition.FenceOpSide || pos == CutPosition.FenceSide ? CutPosition.FenceOpSide : CutPosition.TopSide;

                                    //Left side of the cross face is the right side with respecto to top.
                                    var crossFaceLeftCutposition = oppCutFaceSide == CutPosition.TableSide ? CutPosition.TableSide : CutPosition.FenceOpSide;

                                    // crossFaceLeftPlane comes from oppCutFaceSide, which is
                                    // FenceOpSide when pos is either fence side and TopSide
                                    // otherwise; each *OP plane is the side found by negating that
                                    // plane's normal.
                                    var crossFaceLeftPlane = beamM.BP.GetBoundingPlaneByPosition(oppCutFaceSide);
                                    var crossFaceLeftPlaneOP = beamM.BP.FindPlaneByNormal(crossFaceLeftPlane.Normal.Negate(), false);

                                    var crossFaceRightPlane = beamM.BP.GetBoundingPlaneByPosition(crossFaceLeftCutposition);
                                    var crossFaceRightPlaneOP = beamM.BP.FindPlaneByNormal(crossFaceRightPlane.Normal.Negate(), false);

                                    #endregion ComputeLocalLocation

                                    // Sorting the faces from the solids' start point along
                                    // crossFaceLeftPlane's normal fixes which face is first. That
                                    // order decides which face vector feeds Bevel1 and which feeds
                                    // Bevel2, and the sorted list replaces cut.CutFaces.
                                    if (crossFaceLeftPlane != null && crossFaceRightPlane != null)
                                    {
                                        //Main Face will be a cross face
                                        cut.CutFaces = FaceInfo.OrderFacesByDirectionByFaceCenterCorrect
                                            (cut.CutFaces,
                                            beamM.Start_P_by_Solids(),
                                            crossFaceLeftPlane.Normal);

                                        var face1 = cut.CutFaces[0];
                                        var face2 = cut.CutFaces[1];

                                        // Fills one vector on each connected face through out
                                        // parameters, using the element document's short curve
                                        // tolerance; the two vectors feed Bevel1 and Bevel2.
                                        FaceInfo.GetVectorsOnConnectedFaces(face1, face2,
                                            out XYZ plane1Vector_End_On_SecondPlane,
                                            out XYZ secondPlane_Start_Of_Cut_Joint_Plane1,
                                            beamM.E.Document.Application.ShortCurveTolerance);

                                        var res = new VCutOperation(cut);

                                        #region VCutOrientation

                                        // Orientation mirrors the side the cut lies nearer to: a
                                        // cut nearer Left gets VectorDirection.Right, and a cut
                                        // nearer Right gets Left.
                                        res.Orientation = (locationSide == CutPosition.Left ? VectorDirection.Right : VectorDirection.Left);

                                        #endregion VCutOrientation

                                        #region Reference Point

                                        // Only ReferenceSide1 is assigned here; ReferenceSide2,
                                        // DistanceFromStart2 and the cross measures are not set by
                                        // this parser.
                                        res.ReferenceSide1 = crossFaceLeftCutposition;

                                        #endregion Reference Point

                                        #region DistanceFromCut -1

                                        //===================================================================
                                        // DistanceFromStart

                                        var intsPoint = line.AsCurve().CurvePlaneIntersection(crossFaceRightPlane, true);

                                        // Without a point where the edge meets crossFaceRightPlane
                                        // no start distance can be measured, so the cut is
                                        // dropped.
                                        if (intsPoint != null)
                                        {
                                            // The start distance is measured from that
                                            // intersection point to the beam's start reference
                                            // plane.
                                            res.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(intsPoint, beamM.BP.StartPlaneForDistance);

                                            // The perpendicular distance from the point to
                                            // crossFaceLeftPlane, taken as the distance to the
                                            // point's projection onto that plane.
                                            res.CutCenterDistanceFromRightSide = intsPoint.DistanceTo(ProjectionUtils.PointProjectionOnPlane(crossFaceLeftPlane, intsPoint));
                                            #region Cut rotation angle and bevel angle
                                            // Extending the edge to the intersection point anchors
                                            // the line there, so the vector taken from it runs
                                            // along the cut starting at the cross face.
                                            var lenghtenedLine = (line.AsCurve() as Line).LengthenLineToPoint(intsPoint);

                                            if (lenghtenedLine != null)
                                            {
                                                var cutLineVector = lenghtenedLine.GetVectorFromPoint(intsPoint, true);

                                                if (cutLineVector != null)
                                                {
                                                    // Angles are measured on the plane with
                                                    // crossFaceLeftPlane's normal, turning from the
                                                    // inward normal of locationPlane to the cut-line
                                                    // vector.
                                                    var angle1 = locationPlane.Normal.Negate().AngleOnPlaneTo(cutLineVector, crossFaceLeftPlane.Normal);
                                                    var angle2 = locationPlane.Normal.Negate().AngleOnPlaneTo(cutLineVector, crossFaceLeftPlane.Normal);

                                                    // The edge's hit on the opposite cross plane, and
                                                    // the reversed cut vector from there, give the
                                                    // normal on which both bevels are measured.
                                                    var CrossFaceOPPlane = line.AsCurve().CurvePlaneIntersection(crossFaceRightPlaneOP, true);
                                                    var crossFaceLeftPlaneOPCorrect = (line.AsCurve() as Line).LengthenLineToPoint(CrossFaceOPPlane).GetVectorFromPoint(CrossFaceOPPlane, true).Negate();
                                                    var crossFaceLeftPlaneOPCorrectPlane = PlaneUtils.NewPlane(crossFaceLeftPlaneOPCorrect, CrossFaceOPPlane);

                                                    // Bevel1 turns from the first face's vector to
                                                    // locationPlane's normal, and Bevel2 turns from that
                                                    // normal to the second face's vector.
                                                    var Bevel1 = plane1Vector_End_On_SecondPlane.AngleOnPlaneTo(locationPlane.Normal, crossFaceLeftPlaneOPCorrect);
                                                    var Bevel2 = locationPlane.Normal.AngleOnPlaneTo(secondPlane_Start_Of_Cut_Joint_Plane1, crossFaceLeftPlaneOPCorrect);

                                                    res.Angle1 = angle1;
                                                    res.Angle2 = angle2;
                                                    res.Bevel1 = Bevel1;
                                                    res.Bevel2 = Bevel2;
                                                    res.Type = CutType.VCut;

                                                    return new List<ICut>() { res };
                                                }
                                            }

                                            #endregion Cut rotation angle and bevel angle
                                        }
                                        #endregion DistanceFromCut -1
                                    }
                                }
                            }
                            #endregion Reference Plane
                            #endregion Refplane
                        }
                    }
                }
            }
            catch
            { }
            // Reached when any check fails or when an exception was swallowed above.
            return new List<ICut>();  
        }
    }
}
