/*
 * Builds tenon-type cuts for a beam from a mortise detail family instance that cuts it. Calculate
 * first checks that the cutting element is a mortise element. A detail named "shoulder mortise"
 * goes through CreateTenonByCombinedCuts, which matches the detail's faces by direction, finds a
 * base face on the beam joined to them, and turns each face into one or two SeatCut objects
 * through CreateTenonsSideCut. Any other mortise detail yields a single Tenon from
 * CreateTenonFromElement, which reads CNC parameters and measures against the beam's bounding
 * planes; drill details inside the element are then handed to the injected drill parser.
 * Separately, CorrectLeftRightBoundingPlanes widens a parsed beam's Left and Right planes to
 * enclose the corner points of its "mortise" cuts, gathered by CollectTenonByMortiseBoudingPoints.
 */
using RalnoDor.ElementUtils;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.TenonCuts
{
    /// <summary>
    /// ICutParser for mortise detail elements. Its only state is the drill parser given to the
    /// constructor, which is used after the tenon or seat cuts have been built.
    /// </summary>
    public class TenonByMortiseDetailCutParser : ICutParser
    {
        
        /// <summary>
        /// Turns each drill detail CutInfo into cuts. When it is null, Calculate skips drill holes
        /// entirely and returns only the tenon or seat cuts.
        /// </summary>
        private ICutParser _drillByDetailParser;
        public TenonByMortiseDetailCutParser(ICutParser drillByDetailParser)
        {
            this._drillByDetailParser = drillByDetailParser;
        }

        /// <summary>
        /// Creates tenon cuts (or seat cuts for shoulder mortises) and drill cuts from a mortise detail element
        /// </summary>
        public List<ICut> Calculate(IParsedElement beam, CutInfo cut)
        {
            // Any exception thrown below discards the cuts already gathered, so the caller gets
            // the empty list at the end instead of a partial result.
            try
            {
                var cuts = new List<ICut>();

                // Only mortise family instances give cuts; a null cutting element returns an empty
                // list. The as cast yields null for an element that is not a FamilyInstance, and
                // that null is passed on to IsMortiseElement.
                if (cut.CuttingElement != null && MortiseByMortiseDetailCutParser.IsMortiseElement(cut.CuttingElement as FamilyInstance))
                {
                    var cutDetailName = CutsByDetailsHelperUtils.GetDetailCommandName(cut.CuttingElement, true);

                    // The detail name is lowered before comparing, so case does not matter. A
                    // shoulder mortise is cut as several seat cuts derived from the detail's faces
                    // instead of one tenon.
                    if (cutDetailName.ToLower() == "shoulder mortise")
                    {
                        // A Left cut position maps to Left orientation; every other position,
                        // Total included, maps to Right. The same mapping is used for a single
                        // tenon below.
                        List<ICut> Tenons = CreateTenonByCombinedCuts(beam, cut, cut.Position == CutPosition.Left ? VectorDirection.Left : VectorDirection.Right);
                        if (!CollectionUtils.IsNullOrEmptyIList(Tenons))
                        {
                            cuts.AddRange(Tenons);
                        }                        
                    }
                    else
                    {
                        // CreateTenonFromElement returns null when the detail gives no usable
                        // geometry or throws, so the null check keeps nulls out of the result
                        // list.
                        Tenon tenon = TenonByMortiseDetailCutParser.CreateTenonFromElement(beam, cut.CuttingElement as FamilyInstance, cut.Position == CutPosition.Left ? VectorDirection.Left : VectorDirection.Right);
                        if (tenon != null)
                        {
                            cuts.Add(tenon);
                        }
                    }

                    // Drill cuts are appended after the tenon or seat cuts, so those always come
                    // first in the result. Drill holes are added even when no tenon or seat cut
                    // was built.
                    if (this._drillByDetailParser != null)
                    {
                        //CREATE AditionalsRoundHoles IF EXTENSION EXISTS INSIDE TENON                    
                        var holesToCutF = DrillCutByDetailParser.ExtractDrillDetailsCuts(cut.CuttingElement as FamilyInstance);

                        if (!CollectionUtils.IsNullOrEmptyIList(holesToCutF))
                        {
                            foreach (var cutHoles in holesToCutF)                                                           
                            {
                                // Each drill CutInfo is parsed separately against the same beam,
                                // and its results are appended in the order the details were
                                // extracted.
                                cuts.AddRange(this._drillByDetailParser.Calculate(beam, cutHoles));                                
                            }
                        }

                    }
                }

                return cuts;
            }
            catch (Exception)
            {
                
            }
            return new List<ICut>();
        }

        /// <summary>
        /// Builds one Tenon from a mortise detail. The head point lies half the CNC Length back
        /// from the connector location along the detail's length direction, and the cut is placed
        /// on the beam side plane picked for the reversed length direction with the Left or Right
        /// normal as preference. Angle and Bevel come from angles measured with
        /// orientation-dependent operands. Returns null when an input is null, the length is zero,
        /// a plane lookup fails, or anything throws.
        /// </summary>
        public static Tenon CreateTenonFromElement(IParsedElement beamM, FamilyInstance tenon, VectorDirection orientation)
        {
            try
            {
                if (beamM != null && tenon != null)
                {
                    // Detail points and vectors are mapped through the beam's applied transform
                    // when it differs from the identity; otherwise the identity leaves them
                    // unchanged.
                    var tr = Transform.Identity;

                    if (beamM.PV.AppliedTransform != Transform.Identity)
                    {
                        tr = beamM.PV.AppliedTransform;
                    }

                    var tenonLocationPoint = tr.OfPoint(CutsByDetailsHelperUtils.GetLocationPointByConnector(tenon));

                    // CNC Length is read from the instance or the type parameter. A length equal
                    // to zero within tolerance means no tenon is built.
                    var tenonLenght = tenon.GetParameter_InstanceOrType("CNC Length").GetParameterValueAsDoubleNotNullable();

                    if (tenonLocationPoint != null && !DoubleUtilities.IsDoublesEqual(0, tenonLenght))
                    {
                        var tenonLenghtDir = tr.OfVector(CutsByDetailsHelperUtils.GetDetailLenghtDirection(tenon));
                        var tenonWidthDir = tr.OfVector(CutsByDetailsHelperUtils.GetDetailWidthDirection(tenon));

                      
                        // Example: location (0,0,0), length direction (1,0,0) and CNC Length 4
                        // give head point (-2,0,0), the end of the tenon opposite the length
                        // direction.
                        var tenonHeadPoint = tenonLocationPoint + tenonLenghtDir.Negate() * (tenonLenght / 2);

                        #region CreateTenonPlane

                        // The reversed length direction points from the location toward the head.
                        // The Left or Right normal, chosen by orientation, is passed as the
                        // preferred side.
                        var tenonCutPositionPlane = beamM.BP.FindSidePlaneBySmallestAngleToDir(tenonLenghtDir.Negate(), orientation == VectorDirection.Left ? beamM.BP.Left.Normal : beamM.BP.Right.Normal);

                        if (tenonCutPositionPlane != null)
                        {
                            var tenonPlanePosition = beamM.BP.FindPositionByNormal(tenonCutPositionPlane.Normal);

                            // A side plane that maps to CutPosition.Total is not a usable side, so
                            // no tenon is made for it.
                            if (tenonPlanePosition != CutPosition.Total)
                            {
                                Plane tenonLeftSidePlane = null; Plane tenonRightSidePlane = null;

                                // The left and right side planes for this cut side bound the tenon
                                // across the beam. CrossMeas and the Angle measurements below use
                                // the right one.
                                beamM.BP.FindLeftRightSidePlanesForCutPossition(tenonCutPositionPlane, out tenonLeftSidePlane, out tenonRightSidePlane);

                                if (tenonLeftSidePlane != null && tenonRightSidePlane != null)
                                {
                                    var tenonCut = new Tenon();

                                    tenonCut.Orientation = orientation;

                                    tenonCut.Point = tenonHeadPoint;                                    
                                    // PointOposite is the detail's opposite-side location point,
                                    // mapped through the same transform as the head point.
                                    tenonCut.PointOposite = tr.OfPoint(MortiseByMortiseDetailCutParser.OpositeSideLocationPoint(tenon));                                    
                                                                        
                                    tenonCut.Width = tenon.GetParameter_InstanceOrType("CNC Width").GetParameterValueAsDoubleNotNullable();
                                    tenonCut.Shape = CutsByDetailsHelperUtils.GetShapeFromCNCShapeParameter(tenon);
                                    tenonCut.Radius = tenon.GetParameter_InstanceOrType("CNC Corner radius").GetParameterValueAsDoubleNotNullable();
                                    tenonCut.Depth = tenon.GetParameter_InstanceOrType("CNC Depth").GetParameterValueAsDoubleNotNullable();
                                    // CrossMeas is the perpendicular distance from the head point
                                    // to the right side plane, found by projecting the point onto
                                    // that plane and measuring the gap.
                                    tenonCut.CrossMeas = tenonHeadPoint.DistanceTo(ProjectionUtils.PointProjectionOnPlane(tenonRightSidePlane, tenonHeadPoint));

                                    var tenonWidthPlane = beamM.BP.FindPlaneWith90DegAngleToPlaneInRegardsOfRightPlane(tenonCutPositionPlane);
                                    
                                    // HALF_PI is only a default; both branches below overwrite
                                    // Angle.
                                    tenonCut.Angle = UtilConstants.HALF_PI;
                                    if (orientation == VectorDirection.Left)
                                    {
                                        // For Left orientation, Angle is measured between the
                                        // length direction and the beam's Right normal on the
                                        // right side plane, and Bevel between the width direction
                                        // and the width plane's normal around the length
                                        // direction.
                                        tenonCut.Angle = tenonLenghtDir.GetAngleOnPlane(beamM.BP.Right.Normal, tenonRightSidePlane.Normal, false, false, false);
                                        tenonCut.Bevel = tenonWidthDir.GetAngleOnPlane(tenonWidthPlane.Normal, tenonLenghtDir, false, true, false);
                                    }
                                    else
                                    {
                                        // For Right orientation the operands swap and the width
                                        // plane normal and length direction are reversed, so both
                                        // orientations measure from the matching side.
                                        tenonCut.Angle = beamM.BP.Left.Normal.GetAngleOnPlane(tenonLenghtDir, tenonRightSidePlane.Normal, false, false, false);
                                        tenonCut.Bevel = tenonWidthPlane.Normal.Negate().GetAngleOnPlane(tenonWidthDir, tenonLenghtDir.Negate(), false, true, false);
                                    }

                                    // Bevel above PI is shifted by a full turn into a signed
                                    // range; for example 3π/2 becomes -π/2.
                                    if (tenonCut.Bevel > UtilConstants.PI)
                                    {
                                        tenonCut.Bevel -= UtilConstants.PI * 2;
                                    }

                                    tenonCut.Position = tenonPlanePosition;

                                    // The segment from the location to the head point, intersected
                                    // with the cut position plane, gives where the tenon meets the
                                    // beam side. Offset is the head point's distance from that
                                    // point.
                                    var intPoint = IntersectionUtils.CurvePlaneIntersection(LineUtils.NewLineBound(tenonLocationPoint, tenonHeadPoint), tenonCutPositionPlane, true);

                                    tenonCut.Offset = tenonHeadPoint.DistanceTo(intPoint);

                                    // DistanceFromStart1 measures that intersection point, not the
                                    // head point, from the beam's start plane.
                                    tenonCut.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(intPoint, beamM.BP.StartPlaneForDistance);

                                    tenonCut.Length = tenonLenght;

                                    // CNC Rotation is copied as read; no transform is applied to
                                    // it.
                                    tenonCut.Rotation = tenon.GetParameter_InstanceOrType("CNC Rotation").GetParameterValueAsDoubleNotNullable();

                                    tenonCut.CutPositionPlane = tenonCutPositionPlane;
                                    tenonCut.LeftSidePlane = tenonLeftSidePlane;
                                    tenonCut.RightSidePlane = tenonRightSidePlane;


                                    return tenonCut;
                                }
                            }
                        }

                        #endregion
                    }
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Builds seat cuts for a shoulder mortise from the cut faces whose normals match the
        /// detail's width direction, its negation, the length direction and its negation. At least
        /// two matching faces are needed. The base face is a planar beam face outside BF joined to
        /// the first two matched faces, taken first after ordering. When no such face exists, each
        /// matched face is handled alone through CreateTenonsSideCutFromSideFace. Partial results
        /// are returned if an exception occurs.
        /// </summary>
        List<ICut> CreateTenonByCombinedCuts(IParsedElement beamM, CutInfo cutInfo, VectorDirection orientation)
        {
            var cuts = new List<ICut>();

            try
            {
                var tenon = cutInfo.CuttingElement as FamilyInstance;

                    // A missing beam, a non-FamilyInstance element, empty cut faces or a detail
                    // without a location connector gives an empty list.
                    if (beamM != null && tenon != null && !CollectionUtils.IsNullOrEmptyIList(cutInfo.CutFaces) 
                      && CutsByDetailsHelperUtils.GetDetailsLocationConnector(tenon) != null)
                    {  
                        var tenonNormal = CutsByDetailsHelperUtils.GetDetailNormal(tenon);

                        var posLenghtDir = CutsByDetailsHelperUtils.GetDetailLenghtDirection(tenon);

                        var posWidtDir = CutsByDetailsHelperUtils.GetDetailWidthDirection(tenon);

                        if(tenonNormal != null && posLenghtDir != null && posWidtDir!=null)
                        {
                            var sideFaces = new List<FaceInfo>();

                        
                            // Find returns the first face whose normal equals the direction, so
                            // further faces with the same normal are ignored.
                            var sideF1 = cutInfo.CutFaces.Find(fi => fi.N.AreEqual(posWidtDir));

                            if(sideF1 != null)
                            {
                                sideFaces.Add(sideF1);
                            }

                            var sideF2 = cutInfo.CutFaces.Find(fi => fi.N.AreEqual(posWidtDir.Negate()));

                            if (sideF2 != null)
                            {
                                sideFaces.Add(sideF2);
                            }

                            // Top and bottom face along and against the length direction. They are
                            // added after the two sides, so sideFaces[0] and sideFaces[1] are the
                            // first two found in side, side, top, bottom order.
                            var topF = cutInfo.CutFaces.Find(fi => fi.N.AreEqual(posLenghtDir));

                            if (topF != null)
                            {
                                sideFaces.Add(topF);
                            }

                            var bottomF = cutInfo.CutFaces.Find(fi => fi.N.AreEqual(posLenghtDir.Negate()));

                            if (bottomF != null)
                            {
                                sideFaces.Add(bottomF);
                            }

                            // At least two matched faces are required, because the base face
                            // search below joins on sideFaces[0] and sideFaces[1]. A single
                            // matched face gives no cuts.
                            if (!CollectionUtils.IsNullOrEmptyIList(sideFaces) && sideFaces.Count > 1)
                            {
                                //Front and Back PLANES
                                var sidePlane = orientation == VectorDirection.Left ? beamM.BP.Left : beamM.BP.Right;
                                                                
                                // intPlane is the side plane opposite the orientation; its origin
                                // is the point the candidate base faces are ordered from.
                                var intPlane = orientation == VectorDirection.Left ? beamM.BP.Right : beamM.BP.Left;

                                // Candidates must be planar faces of the beam, not contained in
                                // BF, and joined to both of the first two matched faces.
                                var baseFaces = beamM.Faces.FindAll(fi => fi.F is PlanarFace && !beamM.BF.Contains(fi, true) && fi.JoinedFaces.Any(j => j.JoinedFace.GUID == sideFaces[0].GUID) 
                                && fi.JoinedFaces.Any(j => j.JoinedFace.GUID == sideFaces[1].GUID));

                                if(!CollectionUtils.IsNullOrEmptyIList(baseFaces))
                                {
                                    // Top and bottom faces cannot be base faces. When one of them
                                    // was not found, its null-conditional GUID is null and matches
                                    // no face.
                                    baseFaces.RemoveAll(fi => fi.GUID == topF?.GUID || fi.GUID == bottomF?.GUID);

                                    // Candidates are ordered from intPlane's origin along
                                    // sidePlane's normal, and the first one becomes the shared
                                    // base face.
                                    baseFaces = FaceInfo.OrderFacesByDirectionByFaceCenterCorrect(baseFaces, intPlane.Origin, sidePlane.Normal);

                                    var baseFace = baseFaces.FirstOrDefault();

                                    if (baseFace != null)
                                    {
                                        // All four faces are cut against the same base face.
                                        // CreateTenonsSideCut returns an empty list for a face
                                        // that was not found, so missing faces add no cuts.
                                        cuts.AddRange(CreateTenonsSideCut(beamM, cutInfo, orientation, sideF1, baseFace));

                                        cuts.AddRange(CreateTenonsSideCut(beamM, cutInfo, orientation, sideF2, baseFace));

                                        cuts.AddRange(CreateTenonsSideCut(beamM, cutInfo, orientation, topF, baseFace));                                                                                
                                        
                                        cuts.AddRange(CreateTenonsSideCut(beamM, cutInfo, orientation, bottomF, baseFace));                                       
                                    }                                    
                                }
                                else
                                {
                                    // With no shared base face, every matched face looks up its
                                    // own base face instead.
                                    foreach(var face in sideFaces)
                                    {
                                        if (face != null)
                                        {
                                            cuts.AddRange(CreateTenonsSideCutFromSideFace(beamM, cutInfo, orientation, face));
                                        }                                       
                                    }                                    
                                }
                            }
                        }
                    }
            }
            catch (Exception)
            {

            }
            
            return cuts;
        }

        /// <summary>
        /// Finds a base face for one detail face alone and delegates to CreateTenonsSideCut.
        /// Returns an empty list when no base face is found or on any exception.
        /// </summary>
        IEnumerable<ICut> CreateTenonsSideCutFromSideFace(IParsedElement beamM, CutInfo cutInfo, VectorDirection orientation, FaceInfo sideF)
        {
            var cuts = new List<ICut>();

            try
            {
                //Front and Back PLANES
                var sidePlane = orientation == VectorDirection.Left ? beamM.BP.Left : beamM.BP.Right;

                var intPlane = orientation == VectorDirection.Left ? beamM.BP.Right : beamM.BP.Left;

                // Unlike the combined search, only one joined face is required here and top and
                // bottom faces are not removed from the candidates.
                var baseFaces = beamM.Faces.FindAll(fi => fi.F is PlanarFace && !beamM.BF.Contains(fi, true) 
                && fi.JoinedFaces.Any(j => j.JoinedFace.GUID == sideF.GUID ));

                if (!CollectionUtils.IsNullOrEmptyIList(baseFaces))
                {                                        
                    // Ordering matches the combined case, so the same side of the beam is
                    // preferred when choosing the base face.
                    baseFaces = FaceInfo.OrderFacesByDirectionByFaceCenterCorrect(baseFaces, intPlane.Origin, sidePlane.Normal);

                    var baseFace = baseFaces.FirstOrDefault();

                    if (baseFace != null)
                    {
                        return CreateTenonsSideCut(beamM, cutInfo, orientation, sideF, baseFace);                       
                    }
                }
            }
            catch (Exception)
            {

            }

            return cuts;

        }

        /// <summary>
        /// Turns one detail face and its base face into seat cuts. The edge they share is the cut
        /// line, and the base direction's angle on the cut side plane picks the case. At 90° or
        /// more there is one cut, plus a second cut rotated by the excess above 90°. Below 90°
        /// there are two cuts built from where the base plane meets the side plane. Returns an
        /// empty list for a null face, a missing edge, a zero base direction or a failed plane
        /// lookup.
        /// </summary>
        IEnumerable<ICut> CreateTenonsSideCut(IParsedElement beamM, CutInfo cutInfo, VectorDirection orientation, FaceInfo sideF, 
            FaceInfo baseFace)
        {
            var cuts = new List<ICut>();

            try
            {
                if (sideF != null)
                {
                    // GetConnectionEdge gives the edge the two faces share; without one there is
                    // nothing to cut.
                    var lineBaseSide = FaceInfo.GetConnectionEdge(sideF, baseFace)?.AsCurve();

                    if (lineBaseSide != null)
                    {
                        // baseNormal runs from the edge midpoint to a point nudged along sideF's
                        // normal by the short-curve tolerance and moved onto the base face plane,
                        // so it lies in the base plane, pointing away from the edge.
                        var baseNormal = lineBaseSide.MiddlePoint().GetVector((lineBaseSide.MiddlePoint() + sideF.N * beamM.E.Document.Application.ShortCurveTolerance).GetOnPlane(baseFace.P));

                        // If sideF's normal is parallel to the base face normal, the nudge lands
                        // back on the midpoint and the vector is zero, so no cut is made.
                        if (baseNormal != null && !baseNormal.AreEqual(XYZ.Zero))
                        {
                            #region Get Side Planes

                            // The side plane is picked by sideF's normal with the Right normal as
                            // preference, whatever the orientation.
                            var sidePlane = beamM.BP.FindSidePlaneBySmallestAngleToDir(sideF.N, beamM.BP.Right.Normal);

                            if (sidePlane != null)
                            {
                                var position = beamM.BP.FindPositionByNormal(sidePlane.Normal);

                                if (position != CutPosition.Total)
                                {
                                    Plane left = null; Plane right = null;

                                    beamM.BP.FindLeftRightSidePlanesForCutPossition(sidePlane, out left, out right);

                                    if (left != null && right != null)
                                    {
                                        // Here intPlane is the side on the orientation, unlike in
                                        // the callers where it is the opposite side. cutSidePlane
                                        // is the opposite one of left and right.
                                        var intPlane = orientation == VectorDirection.Left ? beamM.BP.Left : beamM.BP.Right;
                                        var cutSidePlane = orientation == VectorDirection.Left ? right : left;

                                        // angle is the base direction measured from intPlane's
                                        // normal on cutSidePlane, and it selects among the cases
                                        // below.
                                        var angle = baseNormal.GetAngleOnPlane(intPlane.Normal, cutSidePlane.Normal, false, false, false);

                                        #endregion

                                        // The edge is cloned and made unbound so its crossings
                                        // with the left and right planes can lie beyond the edge's
                                        // ends.
                                        var cutLine = lineBaseSide.Clone();
                                        cutLine.MakeUnbound();

                                        // center and cff are where the extended edge crosses the
                                        // left and right planes; they are the lower corners of the
                                        // first cut.
                                        var center = cutLine.Intersect(left);
                                        var cff = cutLine.Intersect(right);

                                        // rp is the distinct vertex of sideF farthest from the cut
                                        // line, showing how far the face reaches from the base
                                        // edge.
                                        var rp = sideF.EdgesAll.GetPoints().GetDistinctPoints().GetMostDistantPoint(cutLine);

                                        if (rp != null)
                                        {
                                            // lpp is rp's foot on the cut line and rpp the vector
                                            // from it to rp, the direction in which the seat cut
                                            // rises.
                                            var lpp = rp.GetOnCurve(cutLine);
                                            var rpp = lpp.GetVector(rp);

                                            //seatCut                                                     

                                            //ANGLE = 90 or BIGER ---one cut
                                            if (angle.IsMoreOrEqual(UtilConstants.HALF_PI))
                                            {
                                                // cutL, the distance from rp to the cut line, sets
                                                // the cut length and how far the upper corners are
                                                // offset along rpp.
                                                var cutL = lpp.DistanceTo(rp);

                                                var leftUp = center + rpp * cutL;
                                                var rightUp = cff + rpp * cutL;

                                                // The middle of the four corners is the reference
                                                // point for depth, start distance and reference-side
                                                // distance.
                                                var cutPointUp = new List<XYZ>() { center, cff, leftUp, rightUp }.GetMiddlePoint();

                                                // Each SeatCut carries only sideF as its cut face.
                                                // The base face is recorded in
                                                // AddedFacesDuringParse.
                                                var seatCutUp = new SeatCut(new CutInfo
                                                {
                                                    CutFaces = new List<FaceInfo>()
                                                    {
                                                    sideF,
                                                    }
                                                });

                                                seatCutUp.CutData.AddedFacesDuringParse.Add(baseFace);
                                                seatCutUp.Type = CutType.SeatCut;
                                                seatCutUp.Position = position;
                                                seatCutUp.CutPositionPlane = sidePlane;
                                                seatCutUp.LeftSidePlane = left;
                                                seatCutUp.RightSidePlane = right;
                                                seatCutUp.CenterFace = sideF;
                                                seatCutUp.CutLenght = cutL;
                                                // CutDepth is the distance from the cut point to the
                                                // side plane; DistanceFromReferenceSide uses the
                                                // right plane.
                                                seatCutUp.CutDepth = cutPointUp.DistanceTo(sidePlane);
                                                seatCutUp.DistanceFromStart1 = cutPointUp.DistanceTo(beamM.BP.StartPlaneForDistance, true);
                                                seatCutUp.DistanceFromReferenceSide = cutPointUp.DistanceTo(right);
                                                // Angle is rpp's angle from the right plane's normal
                                                // on the side plane. Bevel and RotationAngle are
                                                // zero for this first cut.
                                                seatCutUp.Angle = rpp.GetAngleOnPlane(right.Normal, sidePlane.Normal, false, false, true);
                                                seatCutUp.Bevel = 0;
                                                seatCutUp.RotationAngle = 0;

                                                cuts.Add(seatCutUp);
                                                //aditional cutt if angle >90
                                                if (angle.IsMoreAndNotEqual(UtilConstants.HALF_PI))
                                                {
                                                    // The lower cut exists only above 90°. It takes its
                                                    // corners along the base face normal instead of rpp,
                                                    // with the same length cutL.
                                                    var leftDown = center + baseFace.N * cutL;
                                                    var rightDown = cff + baseFace.N * cutL;

                                                    var cutPointDown = new List<XYZ>() { center, cff, leftDown, rightDown }.GetMiddlePoint();

                                                    var seatCutDown = new SeatCut(new CutInfo
                                                    {
                                                        CutFaces = new List<FaceInfo>()
                                                        {
                                                        sideF,
                                                        }
                                                    });

                                                    seatCutDown.CutData.AddedFacesDuringParse.Add(baseFace);
                                                    seatCutDown.Type = CutType.SeatCut;
                                                    seatCutDown.Position = position;
                                                    seatCutDown.CutPositionPlane = sidePlane;
                                                    seatCutDown.LeftSidePlane = left;
                                                    seatCutDown.RightSidePlane = right;
                                                    seatCutDown.CenterFace = sideF;
                                                    seatCutDown.CutLenght = cutL;
                                                    seatCutDown.CutDepth = cutPointDown.DistanceTo(sidePlane);
                                                    seatCutDown.DistanceFromStart1 = cutPointDown.DistanceTo(beamM.BP.StartPlaneForDistance, true);
                                                    seatCutDown.DistanceFromReferenceSide = cutPointDown.DistanceTo(right);
                                                    seatCutDown.Angle = seatCutUp.Angle;                                                    
                                                    seatCutDown.Bevel = 0;                                                   
                                                    // RotationAngle is the excess over 90°; for example
                                                    // an angle of 2π/3 gives π/6.
                                                    seatCutDown.RotationAngle = angle - UtilConstants.HALF_PI;

                                                    cuts.Add(seatCutDown);
                                                }
                                            }
                                            else
                                            {
                                                // Below 90°, the line where the base face plane
                                                // meets the side plane replaces the edge. A null
                                                // line gives no cuts.
                                                var newDownBaseLine = baseFace.P.Intersect(sidePlane);

                                                if (newDownBaseLine != null)
                                                {
                                                    var newDownLeft = newDownBaseLine.Intersect(left);
                                                    var newDownRight = newDownBaseLine.Intersect(right);

                                                    // That line's crossings with the left and right
                                                    // planes are projected onto sideF's plane, giving
                                                    // the lower corners of the first cut.
                                                    newDownLeft = sideF.P.Project(newDownLeft);
                                                    newDownRight = sideF.P.Project(newDownRight);
                                                    var cutBasePlaneCurve = newDownLeft.NewLine(newDownRight);
                                                    var clb = cutBasePlaneCurve.Clone();
                                                    clb.MakeUnbound();
                                                    // clbb, the distance from rp to the unbound line
                                                    // through those corners, is both the length and the
                                                    // offset of the first cut.
                                                    var clbb = rp.DistanceTo(rp.GetOnCurve(clb));

                                                    var bottomLeft = newDownLeft + rpp * clbb;
                                                    var bottomRight = newDownRight + rpp * clbb;

                                                    var cutPoint1 = new List<XYZ>() { newDownLeft, newDownRight, bottomLeft, bottomRight }.GetMiddlePoint();

                                                    var seatCut1 = new SeatCut(new CutInfo
                                                    {
                                                        CutFaces = new List<FaceInfo>()
                                                        {
                                                        sideF,
                                                        }
                                                    });

                                                    seatCut1.CutData.AddedFacesDuringParse.Add(baseFace);
                                                    seatCut1.Type = CutType.SeatCut;
                                                    seatCut1.Position = position;
                                                    seatCut1.CutPositionPlane = sidePlane;
                                                    seatCut1.LeftSidePlane = left;
                                                    seatCut1.RightSidePlane = right;
                                                    seatCut1.CenterFace = sideF;
                                                    seatCut1.CutLenght = clbb;
                                                    seatCut1.CutDepth = cutPoint1.DistanceTo(sidePlane);
                                                    seatCut1.DistanceFromStart1 = cutPoint1.DistanceTo(beamM.BP.StartPlaneForDistance, true);
                                                    seatCut1.DistanceFromReferenceSide = cutPoint1.DistanceTo(right);
                                                    seatCut1.Angle = rpp.GetAngleOnPlane(right.Normal, sidePlane.Normal, false, false, true);
                                                    seatCut1.Bevel = 0;
                                                    seatCut1.RotationAngle = 0;

                                                    cuts.Add(seatCut1);


                                                    // cutL holds the midpoint of the projected corner
                                                    // line. cutL2, its distance from the base face
                                                    // plane, sets the second cut's length.
                                                    var cutL = cutBasePlaneCurve.MiddlePoint();

                                                    var cutLNormalCase = baseFace.P.Project(cutL);
                                                    var cutL2 = cutL.DistanceTo(cutLNormalCase);

                                                    // The second cut starts at the original edge corners
                                                    // and rises along the base face normal by cutL2.
                                                    var leftSecond = center + baseFace.N * cutL2;
                                                    var rightSecond = cff + baseFace.N * cutL2;

                                                    var cutPoint2 = new List<XYZ>() { center, cff, leftSecond, rightSecond }.GetMiddlePoint();

                                                    var seatCut2 = new SeatCut(new CutInfo
                                                    {
                                                        CutFaces = new List<FaceInfo>()
                                                        {
                                                        sideF,
                                                        }
                                                    });

                                                    seatCut2.CutData.AddedFacesDuringParse.Add(baseFace);
                                                    seatCut2.Type = CutType.SeatCut;
                                                    seatCut2.Position = position;
                                                    seatCut2.CutPositionPlane = sidePlane;
                                                    seatCut2.LeftSidePlane = left;
                                                    seatCut2.RightSidePlane = right;
                                                    seatCut2.CenterFace = sideF;
                                                    seatCut2.CutLenght = cutL2;
                                                    seatCut2.CutDepth = cutPoint2.DistanceTo(sidePlane);
                                                    seatCut2.DistanceFromStart1 = cutPoint2.DistanceTo(beamM.BP.StartPlaneForDistance, true);
                                                    seatCut2.DistanceFromReferenceSide = cutPoint2.DistanceTo(right);
                                                    seatCut2.Angle = seatCut1.Angle;
                                                    seatCut2.Bevel = 0;

                                                    // The reference plane for RotationAngle is right
                                                    // only for Right orientation and left otherwise.
                                                    var refF = left;
                                                    if (orientation == VectorDirection.Right)
                                                    {
                                                        refF = right;
                                                    }
                                                    // RotationAngle is the base face normal's angle from
                                                    // intPlane's normal, with refF passed as the plane
                                                    // argument.
                                                    seatCut2.RotationAngle = intPlane.Normal.GetAngleOnPlane(baseFace.N, refF, false, false, true);

                                                    // Wrapped into a signed range the same way Bevel is
                                                    // in CreateTenonFromElement.
                                                    if (seatCut2.RotationAngle > UtilConstants.PI)
                                                    {
                                                        seatCut2.RotationAngle -= UtilConstants.PI * 2;
                                                    }

                                                    cuts.Add(seatCut2);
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
            catch(Exception) { }

            return cuts;
        }

                

        /// <summary>
        /// Widens a beam's Left and Right planes so they take in the corner points of every
        /// RoundedTenonByTenonMortise cut whose detail is named "mortise". Points are projected
        /// onto TableSide and then FenceSide, and the two most distant ones are ordered along the
        /// Right normal. Each bounding plane moves to its point only when that point lies in front
        /// of it. The BP object is changed in place and also returned.
        /// </summary>
        public static BoundingPlanes CorrectLeftRightBoundingPlanes(IParsedBeam parsedBeam)
        {
            try
            {
                // The null-conditional lets a detail with no command name fail the match instead
                // of throwing.
                var mortiseCuts = parsedBeam.InitialCutouts.FindAll(x => x.Type == CutType.RoundedTenonByTenonMortise &&
                CutsByDetailsHelperUtils.GetDetailCommandName(x.CuttingElement, true)?.ToLower() == "mortise");

                if (!CollectionUtils.IsNullOrEmptyIList(mortiseCuts))
                {
                    var boundingVertexes = new List<XYZ>();

                    foreach (var mortise in mortiseCuts)
                    {
                        boundingVertexes.AddRange(CollectTenonByMortiseBoudingPoints(mortise.CuttingElement as FamilyInstance));                       
                    }

                    boundingVertexes = parsedBeam.BP.TableSide.Project(boundingVertexes);
                    boundingVertexes = parsedBeam.BP.FenceSide.Project(boundingVertexes);

                    // After ordering along the Right normal, index 0 is checked against the Left
                    // plane and index 1 against the Right plane.
                    var orderedVertex = boundingVertexes.GetMostDistantTwoPoints().OrderPoints(parsedBeam.BP.Right.Normal);

                    var minVertex = orderedVertex[0];
                    var maxVertex = orderedVertex[1];

                    // A plane is replaced, keeping its normal, only when its point lies in front
                    // of it; otherwise it stays as it was.
                    if (minVertex.IsPointInFrontOfPlane(parsedBeam.BP.Left))
                    {
                        parsedBeam.BP.Left =  PlaneUtils.NewPlane(parsedBeam.BP.Left.Normal, minVertex);
                    }

                    if (maxVertex.IsPointInFrontOfPlane(parsedBeam.BP.Right))
                    {
                        parsedBeam.BP.Right =  PlaneUtils.NewPlane(parsedBeam.BP.Right.Normal, maxVertex);
                    }
                }
            }
            catch(Exception)
            {

            }

            // On any exception the planes are returned as they stand, possibly with Left already
            // replaced.
            return parsedBeam.BP;
        }

        /// <summary>
        /// Collects five points for a detail: the connector location pushed by CNC Depth along the
        /// detail normal, and the four corners of a CNC Length by CNC Width rectangle centred on
        /// it. Example: pushed location at the origin, length direction X, width direction Y,
        /// length 4 and width 2 give corners (-2,-1), (-2,1), (2,-1) and (2,1). No transform is
        /// applied here, unlike CreateTenonFromElement.
        /// </summary>
        static List<XYZ> CollectTenonByMortiseBoudingPoints(FamilyInstance tenon)
        {
            var boundingVertexes = new List<XYZ>();

            try
            {
                var locationPoint = CutsByDetailsHelperUtils.GetLocationPointByConnector(tenon);
                var tenonPosNormal = CutsByDetailsHelperUtils.GetDetailNormal(tenon);
                var tenonLenghtDir = CutsByDetailsHelperUtils.GetDetailLenghtDirection(tenon);

                var tenonWidthDir = CutsByDetailsHelperUtils.GetDetailWidthDirection(tenon);

                var tenonLenght = tenon.GetParameter_InstanceOrType("CNC Length").GetParameterValueAsDoubleNotNullable();
                var tenonWidth = tenon.GetParameter_InstanceOrType("CNC Width").GetParameterValueAsDoubleNotNullable();

                var tenonDepth = tenon.GetParameter_InstanceOrType("CNC Depth").GetParameterValueAsDoubleNotNullable();

                // The location is moved by the depth first, so all four corners are built around
                // the pushed point.
                locationPoint += tenonPosNormal * tenonDepth;

                var tenonHeadPoint = locationPoint + tenonLenghtDir.Negate() * (tenonLenght / 2) +
                    tenonWidthDir.Negate() * (tenonWidth / 2);

                var tenonHeadPoint2 = tenonHeadPoint + tenonWidthDir * tenonWidth;
                var tenonHeadPoint3 = tenonHeadPoint + tenonLenghtDir * tenonLenght;
                
                var tenonHeadPoint4 = tenonHeadPoint2 + tenonLenghtDir * tenonLenght;

                boundingVertexes.Add(locationPoint);
                boundingVertexes.Add(tenonHeadPoint);
                boundingVertexes.Add(tenonHeadPoint2);
                boundingVertexes.Add(tenonHeadPoint3);
                boundingVertexes.Add(tenonHeadPoint4);
            }
            catch(Exception)
            {}

            // Points are added only after every calculation, so a failure in those calculations
            // returns an empty list.
            return boundingVertexes;
        }
    }
}
