/*
 * Builds a profile of a host's planar face, split into left, right, bottom and top curves along
 * the frame vectors, plus a line spanning the profile in the left-to-right direction. Analyze
 * tries three strategies in turn: a contour analyzer fed with the face info, then a contour
 * analyzer fed with the face's profile curves, then a static walk that picks side curves by
 * sorting and chains the bottom and top from them. Exceptions are swallowed, so a failed analysis
 * leaves the model unset. ApplyLinkedTransform later moves the frame vectors and the model, and
 * its transform also shifts where the spanning line is placed.
 */
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Comparers;
using RalnoDor.Geometry.DataClasses;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.Utilities;
using Autodesk.Revit.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    public class HostBaseProfileAnalyzer : FaceClosedLoopsAnalyzer
    {
        /// <summary>
        /// Passed on to the contour analyzers and the curve comparers; it is not used on its own.
        /// </summary>
        Document _doc;
        public FaceInfo FI { get; set; }

        /// <summary>
        /// Set by ApplyLinkedTransform and read only when the spanning line is built, so a
        /// transform applied after Analyze does not move a line that was already computed.
        /// </summary>
        public Transform AppliedTransform { get; set; }
        /// <summary>
        /// Stays null until one of the Analyze strategies produces a model.
        /// </summary>
        public Curve LeftToRightLine => faceProfileModel?.LeftToRightLine;

        /// <summary>
        /// The "as" cast gives the base a null face when the face is not planar, and Analyze then
        /// does nothing.
        /// </summary>
        public HostBaseProfileAnalyzer(Document doc, FaceInfo faceI, FrameVectorBase frameVectors) : base(faceI.F as PlanarFace, frameVectors)
        {
            FI = faceI;
            _doc = doc;
        }
        public override void Analyze()
        {
            // Any exception ends the analysis silently, keeping whatever model was set before the
            // failure.
            try
            {
                if(_face != null)
                {
                    // The analysis plane goes through the face origin but takes its normal from
                    // the frame vectors rather than from the face.
                    ContourAnalyzerByVectors cAnalyzer = ContourAnalyzerByVectors.CreateContourAnalyzer(_doc, PlaneUtils.NewPlane(_frameVectors.Normal, _face.Origin), FI, _frameVectors.LeftToRight, _frameVectors.BottomToTop);
                    if (cAnalyzer.CalculateProfileFromParts(true))
                    {
                        // Orientation is normalized before the sides are copied, so the model
                        // holds curves already running rightward and upward.
                        cAnalyzer.MakeCurvesGoToRightAndTop();
                        faceProfileModel = new ProfileCurveModel();
                        faceProfileModel.LeftSideCurves = cAnalyzer.LeftSide;
                        faceProfileModel.RightSideCurves = cAnalyzer.RightSide;
                        faceProfileModel.BottomCurves = cAnalyzer.BottomSide;
                        faceProfileModel.TopCurves = cAnalyzer.TopSide;
                        faceProfileModel.LeftToRightLine = CalculateLeftToRightLineByFaceOriginAndCurves(faceProfileModel.AllCurves);
                    }
                    else
                    {
                        // Only this fallback branch fills the inherited closed-loop list, pairing
                        // each loop with a polygon laid out on the face's own X and Y axes.
                        foreach (var line in BaseProfileManager.CalculateInnerLoopsFromFace(_face))
                        {
                            _closedLoopsOfFace.Add(new Tuple<SimpleProfileModel, AcPolygon>(new SimpleProfileModel(line), new AcPolygon(line, _face.XVector, _face.YVector)));
                        }
                        // The second analyzer gets the face's profile curves instead of the face
                        // info, and DefineGeneralBoundings has to run before
                        // DefineBoundingCurvesForContour.
                        ContourAnalyzerByVectors cAnalyzer2 = ContourAnalyzerByVectors.CreateContourAnalyzer(_doc, PlaneUtils.NewPlane(_frameVectors.Normal, _face.Origin), CurveArrayUtils.ToList(BaseProfileManager.CalculateProfileFromFace(_face)), _frameVectors.LeftToRight, _frameVectors.BottomToTop);
                        cAnalyzer2.DefineGeneralBoundings();
                        if (cAnalyzer2.DefineBoundingCurvesForContour())
                        {
                            cAnalyzer2.MakeCurvesGoToRightAndTop();
                            faceProfileModel = new ProfileCurveModel();
                            faceProfileModel.LeftSideCurves = cAnalyzer2.LeftSide;
                            faceProfileModel.RightSideCurves = cAnalyzer2.RightSide;
                            faceProfileModel.BottomCurves = cAnalyzer2.BottomSide;
                            faceProfileModel.TopCurves = cAnalyzer2.TopSide;
                            faceProfileModel.LeftToRightLine = CalculateLeftToRightLineByFaceOriginAndCurves(faceProfileModel.AllCurves);
                        }
                        else
                        {
                            // Last fallback. The result can be null, in which case faceProfileModel
                            // stays unset and LeftToRightLine returns null.
                            faceProfileModel = GetHostProfileCurveModel(_doc, _face, _frameVectors.LeftToRight, _frameVectors.BottomToTop);
                            if (faceProfileModel != null)
                            {
                                faceProfileModel.LeftToRightLine = CalculateLeftToRightLineByFaceOriginAndCurves(faceProfileModel.AllCurves);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sorts every endpoint along LeftToRight and projects the two extremes onto an unbounded
        /// line through the face origin. For example, with LeftToRight = X, extreme points at x = 2
        /// and x = 7, and the origin at (0,5,0), the result runs from (2,5,0) to (7,5,0). The
        /// method returns null when there are no curves or no points.
        /// </summary>
        public Curve CalculateLeftToRightLineByFaceOriginAndCurves(List<Curve> curves)
        {
            Line result = null;
            if (!CollectionUtils.IsNullOrEmptyIList(curves))
            {
                var pts = CurveUtils.GetPointsOfCurves(curves);
                if (!CollectionUtils.IsNullOrEmptyIList(pts))
                {
                    XYZ_ByDirectionComparer comparer = new XYZ_ByDirectionComparer(_frameVectors.LeftToRight);
                    pts.Sort(comparer);
                    XYZ pMin = pts.First();
                    XYZ pMax = pts.Last();
                    // The length of 1000 only fixes the direction, because the line is made
                    // unbound before the projection.
                    Line construct = LineUtils.NewLine(_face.Origin, _face.Origin + _frameVectors.LeftToRight * 1000);
                    if(AppliedTransform != null)
                    {
                        // Only the origin is transformed here, because ApplyLinkedTransform has
                        // already applied the transform to the frame vectors.
                        construct = LineUtils.NewLine(AppliedTransform.OfPoint(_face.Origin), AppliedTransform.OfPoint(_face.Origin) + _frameVectors.LeftToRight * 1000);
                    }
                    construct = LineUtils.MakeLineUnbound(construct);
                    pMin = ProjectionUtils.GetPointProjectedWith90Deg(construct, pMin);
                    pMax = ProjectionUtils.GetPointProjectedWith90Deg(construct, pMax);
                    result = LineUtils.NewLine(pMin, pMax);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns null for a null face, for an empty profile, or when an exception is thrown.
        /// </summary>
        public static ProfileCurveModel GetHostProfileCurveModel(Document doc, PlanarFace face, XYZ leftDir, XYZ topDir)
        {
            try
            {
                if (face != null)
                {
                    var profile = BaseProfileManager.CalculateProfileFromFace(face);
                    if(profile != null && profile.Size > 0)
                    {
                        return GetHostProfileCurveModel(doc, profile, leftDir, topDir);
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Call this after Analyze, because the model is transformed only if it already exists. A
        /// null transform leaves everything untouched.
        /// </summary>
        public void ApplyLinkedTransform(Transform linkedTransfom)
        {
            if(linkedTransfom != null)
            {
                AppliedTransform = linkedTransfom;
                if(_frameVectors != null)
                {
                    _frameVectors.ApplyTransform(linkedTransfom);
                }
                if(faceProfileModel != null)
                {
                    faceProfileModel.ApplyTransform(linkedTransfom);
                }
            }
        }
        /// <summary>
        /// Picks the leftmost and rightmost curves as the sides. It then walks from the left
        /// curve's lower end to gather the bottom curves and from its upper end to gather the top
        /// curves, and each walk stops when it reaches the right side.
        /// </summary>
        public static ProfileCurveModel GetHostProfileCurveModel(Document doc, CurveArray faceProfile, XYZ leftDir, XYZ topDir, bool draw = false)
        {
            ProfileCurveModel model = null;
            try
            {
                if (faceProfile != null && faceProfile.Size > 0)
                {
                    model = new ProfileCurveModel();
                    Curve leftSide = null, rightSide = null;
                    // Curves parallel to leftDir cannot be sides, so they are filtered out. If
                    // every curve is parallel, all of them stay as candidates.
                    List<Curve> avlCurveList = CurveArrayUtils.ToList(faceProfile), lines = CurveArrayUtils.ToList(faceProfile).FindAll(x => !CurveUtils.AreParallel(x, leftDir));
                    if (CollectionUtils.IsNullOrEmptyIList(lines))
                    {
                        lines = CurveArrayUtils.ToList(faceProfile);
                    }
                    CurveByMultipleDirectionComparerByNearestEndPoint comparer = new CurveByMultipleDirectionComparerByNearestEndPoint(leftDir, topDir, doc);
                    lines.Sort(comparer);
                    leftSide = lines.First();
                    // The left curve is removed from both lists, so the right-side sort cannot
                    // pick it again.
                    lines.RemoveAll(x => CurveUtils.IsCurvesEqual(x, leftSide));
                    avlCurveList.RemoveAll(x => CurveUtils.IsCurvesEqual(x, leftSide));
                    // Negating leftDir reverses the order, so the first curve is now the rightmost
                    // one.
                    CurveByMultipleDirectionComparerByNearestEndPoint comparer2 = new CurveByMultipleDirectionComparerByNearestEndPoint(leftDir.Negate(), topDir, doc);
                    lines.Sort(comparer2);
                    rightSide = lines.First();
                    avlCurveList.RemoveAll(x => CurveUtils.IsCurvesEqual(x, rightSide));
                    // Drawing is only a visual aid and does not change the model.
                    if (draw)
                    {
                        DrawUtils.DrawCurve(doc, leftSide);
                        DrawUtils.DrawCurve(doc, rightSide);
                    }
                    model.LeftSideCurves.Add(leftSide);
                    model.RightSideCurves.Add(rightSide);
                    // The two ends of the left curve are ordered along topDir. The lower end
                    // starts the bottom chain and the upper end starts the top chain.
                    List<XYZ> lst = new List<XYZ>() { CurveUtils.GetEndPoint(leftSide, 0), CurveUtils.GetEndPoint(leftSide, 1) };
                    XYZ_ByDirectionComparer comparer3 = new XYZ_ByDirectionComparer(topDir);
                    lst.Sort(comparer3);
                    XYZ pMin = lst.First();
                    XYZ pMax = lst.Last();
                    XYZ crossPoint = CurveUtils.GetConnectionPoint(leftSide, rightSide);
                    // When the sides meet at the lower end, there is no bottom edge to collect.
                    // The same check applies to the top.
                    if (crossPoint == null || !pMin.IsAlmostEqualTo(crossPoint))
                    {
                        bool goOn = true;
                        // Each pass consumes the curve touching the current point and moves to its
                        // far end. In a rectangle, the bottom edge touches the right side, so a
                        // single curve is collected. The chain stops when no curve touches the
                        // point, and removing each found curve shrinks the pool.
                        while (goOn)
                        {
                            var line = CurveUtils.GetCurveByEndPointEqualToPoint(avlCurveList, pMin);
                            if (line != null)
                            {
                                avlCurveList.RemoveAll(x => CurveUtils.IsCurvesEqual(x, line));
                                model.BottomCurves.Add(line);
                                if (CurveUtils.AreConnected(line, rightSide))
                                {
                                    goOn = false;
                                    break;
                                }
                                pMin = CurveUtils.GetEndPoint(line, 0).IsAlmostEqualTo(pMin) ? CurveUtils.GetEndPoint(line, 1) : CurveUtils.GetEndPoint(line, 0);
                            }
                            else
                            {
                                goOn = false;
                                break;
                            }
                        }
                    }
                    // Same walk as for the bottom, starting from the upper end of the left curve.
                    if (crossPoint == null || !pMax.IsAlmostEqualTo(crossPoint))
                    {
                        bool goOn = true;
                        while (goOn)
                        {
                            var line = CurveUtils.GetCurveByEndPointEqualToPoint(avlCurveList, pMax);
                            if (line != null)
                            {
                                avlCurveList.RemoveAll(x => CurveUtils.IsCurvesEqual(x, line));
                                model.TopCurves.Add(line);
                                if (CurveUtils.AreConnected(line, rightSide))
                                {
                                    goOn = false;
                                    break;
                                }
                                pMax = CurveUtils.GetEndPoint(line, 0).IsAlmostEqualTo(pMax) ? CurveUtils.GetEndPoint(line, 1) : CurveUtils.GetEndPoint(line, 0);
                            }
                            else
                            {
                                goOn = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // The model is created before the walks, so an exception partway through returns a
            // partly filled model rather than null.
            return model;
        }
    }
}
