/*
 * Converts a cut made by a mortise detail family instance into machining cut records on a beam.
 * Calculate routes the work: a mortise element whose detail command name is "shoulder mortise"
 * goes through CreateTenonByCombinedCuts, other mortise elements are handed to the injected
 * general tenon parser, and anything else yields an empty list. The combined path matches the
 * cut's faces to the detail's width and length axes and picks a base face on the beam that those
 * side faces join. CreateTenonsSideCut then builds SeatCut records for each side face against that
 * base. Drill sub-details of the same family instance are parsed afterwards by the injected drill
 * parser and appended. Each stage catches its own exceptions, so a failure keeps whatever cuts
 * were collected before it.
 */
using RalnoDor.ElementExtentions;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.TenonCuts
{
    public class TenonByMortiseDetailCutParserBTL : GeometryAnalyzer.GeometryParsers.Cuts.ICutParser
    {
        private DocumentContainer _docH;
        /// <summary>
        /// Receives every cut whose cutting element is a mortise but not a shoulder mortise; its
        /// result is returned unchanged by Calculate.
        /// </summary>
        private ICutParser _generalTenonCutParser;
        /// <summary>
        /// Applied to each drill sub-detail extracted from the cutting family instance; when null,
        /// the drill stage is skipped entirely.
        /// </summary>
        private ICutParser _drillByDetailParser;
        public TenonByMortiseDetailCutParserBTL(DocumentContainer docH, ICutParser generalTenonCutParser, ICutParser drillByDetailParser)
        {
            _docH = docH;
            _generalTenonCutParser = generalTenonCutParser;
            _drillByDetailParser = drillByDetailParser;
        }
        /// <summary>
        /// Dispatches on the cutting element's kind and detail command name. Returns an empty list
        /// when there is no cutting element, when it is not a mortise element, or when any step
        /// throws.
        /// </summary>
        public List<ICut> Calculate(IParsedElement beam, CutInfo cut)
        {
            try
            {
                // The null check runs before the family-instance cast, so cuts with no cutting
                // element fall straight through to the empty result.
                if (cut.CuttingElement != null && MortiseByMortiseDetailCutParser.IsMortiseElement(cut.CuttingElement as FamilyInstance))
                {
                    // Lower-casing the command name lets "Shoulder Mortise" or any other casing
                    // take the combined path.
                    if (CutsByDetailsHelperUtils.GetDetailCommandName(cut.CuttingElement, true).ToLower() == "shoulder mortise")
                    {
                        return CreateTenonByCombinedCuts(beam, cut);
                    }
                    else
                    {
                        return _generalTenonCutParser.Calculate(beam, cut);
                    }
                }
            }
            catch { }
            // Reached for non-mortise elements and after a swallowed exception.
            return new List<ICut>();
        }
        /// <summary>
        /// Builds seat cuts for every side face of a shoulder mortise against one shared base face,
        /// then appends drill cuts. The two stages are separate try blocks, so drill cuts are still
        /// added when the face stage throws or finds nothing.
        /// </summary>
        private List<ICut> CreateTenonByCombinedCuts(IParsedElement beamM, CutInfo cutInfo)
        {
            List<ICut> recList = new List<ICut>();
            try
            {
                // Only CutPosition.Left maps to Left; every other position, including None, is
                // treated as Right.
                VectorDirection positionDir = cutInfo.Position == CutPosition.Left ? VectorDirection.Left : VectorDirection.Right;
                FamilyInstance familyInstance = cutInfo.CuttingElement as FamilyInstance;
                // The beam, a family instance, at least one cut face and a location connector on
                // the detail are all required before any geometry is read.
                if (beamM != null && familyInstance != null && !cutInfo.CutFaces.IsNullOrEmptyIList()
                    && CutsByDetailsHelperUtils.GetDetailsLocationConnector(familyInstance) != null)
                {
                    XYZ detailNormal = CutsByDetailsHelperUtils.GetDetailNormal(familyInstance);
                    var detailLenghtDirection = CutsByDetailsHelperUtils.GetDetailLenghtDirection(familyInstance);
                    var detailWidthDirection = CutsByDetailsHelperUtils.GetDetailWidthDirection(familyInstance);
                    // All three detail axes must resolve, because side faces are identified purely
                    // by matching their normals to these axes.
                    if (detailNormal != null && detailLenghtDirection != null && detailWidthDirection != null)
                    {
                        List<FaceInfo> sideFaces = new List<FaceInfo>();
                        // Find returns the first face whose normal equals the axis, so each of the
                        // four directions contributes at most one face. The list order is front,
                        // back, top, bottom, whichever are present.
                        var frontF = cutInfo.CutFaces.Find(fi => fi.N.AreEqual(detailWidthDirection));
                        if (frontF != null)
                            sideFaces.Add(frontF);
                        var backF = cutInfo.CutFaces.Find(fi => fi.N.AreEqual(detailWidthDirection.Negate()));
                        if (backF != null)
                            sideFaces.Add(backF);

                        var topF = cutInfo.CutFaces.Find(fi => fi.N.AreEqual(detailLenghtDirection));
                        if (topF != null)
                            sideFaces.Add(topF);

                        var bottomF = cutInfo.CutFaces.Find(fi => fi.N.AreEqual(detailLenghtDirection.Negate()));
                        if (bottomF != null)
                            sideFaces.Add(bottomF);

                        // At least two side faces are needed because the base face search below
                        // reads sideFaces[0] and sideFaces[1]. For example, with only front and
                        // top found, the base must join both of those.
                        if (!sideFaces.IsNullOrEmptyIList() && sideFaces.Count > 1)
                        {
                            // detailSidePlane is the beam side on the cut position;
                            // detailOtherSidePlane is the opposite side, whose origin seeds the
                            // face ordering below.
                            Plane detailSidePlane = positionDir == VectorDirection.Left ? beamM.BP.Left : beamM.BP.Right;
                            Plane detailOtherSidePlane = positionDir == VectorDirection.Left ? beamM.BP.Right : beamM.BP.Left;

                            //find mortise faces

                            var mFaces = beamM.Faces.FindAll(fi =>
                            {
                                // A base candidate must be planar, must not be one of the faces in
                                // beamM.BF, and must be joined to both of the first two side
                                // faces.
                                if (fi.F is PlanarFace && !beamM.BF.Contains(fi))
                                {
                                    return fi.JoinedFaces.Any(j => j.JoinedFace.GUID == sideFaces[0].GUID)
                                         && fi.JoinedFaces.Any(j => j.JoinedFace.GUID == sideFaces[1].GUID);
                                }
                                return false;
                            });
                            if (!mFaces.IsNullOrEmptyIList())
                            {
                                // Top and bottom cut faces are dropped from the candidates so a
                                // side face can never serve as its own base. The null-conditional
                                // access keeps a missing top or bottom face from throwing.
                                mFaces.RemoveAll(fi => fi.GUID == topF?.GUID || fi.GUID == bottomF?.GUID);
                                // Candidates are ordered by their face centres from the opposite
                                // side's origin along the cut side's normal. The first face in
                                // that order becomes the single base for all four side cuts.
                                mFaces = FaceInfo.OrderFacesByDirectionByFaceCenterCorrect(mFaces, detailOtherSidePlane.Origin, detailSidePlane.Normal);
                                var facesDown = mFaces.FirstOrDefault();
                                if (facesDown != null)
                                {
                                    // Each side is passed with its PositionSide tag. A side whose
                                    // face was not found is passed as null, and
                                    // CreateTenonsSideCut returns an empty list for it.
                                    recList.AddRange(CreateTenonsSideCut(beamM, cutInfo, positionDir, frontF, facesDown, PositionSide.Front));
                                    recList.AddRange(CreateTenonsSideCut(beamM, cutInfo, positionDir, backF, facesDown, PositionSide.Back));
                                    recList.AddRange(CreateTenonsSideCut(beamM, cutInfo, positionDir, topF, facesDown, PositionSide.Top));
                                    recList.AddRange(CreateTenonsSideCut(beamM, cutInfo, positionDir, bottomF, facesDown, PositionSide.Bottom));
                                }
                            }
                            else
                            {
                                // Fallback when no face joins the first two side faces: each side
                                // face looks up its own base face independently.
                                foreach (var sideF in sideFaces)
                                {
                                    if (sideF != null)
                                    {
                                        recList.AddRange(CreateTenonsSideCutFromSideFace(beamM, cutInfo, positionDir, sideF));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            try
            {
                // Runs whether or not the face stage produced cuts.
                if (_drillByDetailParser != null)
                {
                    // Each CutInfo extracted from the drill sub-details is parsed against the same
                    // beam, and its cuts are appended after the seat cuts.
                    var additionalCutParts = DrillCutByDetailParser.ExtractDrillDetailsCuts(cutInfo.CuttingElement as FamilyInstance);
                    if (!additionalCutParts.IsNullOrEmptyIList())
                    {
                        foreach (var ci in additionalCutParts)
                        {
                            recList.AddRange(_drillByDetailParser.Calculate(beamM, ci));
                        }
                    }
                }
            }
            catch { }
            return recList;
        }
        /// <summary>
        /// Single-face variant of the base face search. Any planar face outside beamM.BF that is
        /// joined to sideF is a candidate, ordered as in the combined path, and the first candidate
        /// becomes the base. The side cut is tagged PositionSide.None. Returns an empty list when
        /// no candidate exists or something throws.
        /// </summary>
        private IEnumerable<ICut> CreateTenonsSideCutFromSideFace(IParsedElement beamM, CutInfo cutInfo, VectorDirection orientation, FaceInfo sideF)
        {
            List<ICut> recList = new List<ICut>();
            try
            {
                //find mortise faces
                Plane sidePlane = orientation == VectorDirection.Left ? beamM.BP.Left : beamM.BP.Right;
                Plane otherSidePlane = orientation == VectorDirection.Left ? beamM.BP.Right : beamM.BP.Left;
                var mFaces = beamM.Faces.FindAll(fi =>
                {
                    return fi.F is PlanarFace && !beamM.BF.Contains(fi) && fi.JoinedFaces.Any(j => j.JoinedFace.GUID == sideF.GUID);
                });
                if (!mFaces.IsNullOrEmptyIList())
                {
                    mFaces = FaceInfo.OrderFacesByDirectionByFaceCenterCorrect(mFaces, otherSidePlane.Origin, sidePlane.Normal);
                    var facesDown = mFaces.FirstOrDefault();
                    if (facesDown != null)
                    {
                        return CreateTenonsSideCut(beamM, cutInfo, orientation, sideF, facesDown, PositionSide.None);
                    }
                }
            }
            catch { }
            return recList;
        }
        /// <summary>
        /// Turns one side face and its base face into one or two SeatCut records. The faces must
        /// share an edge. The angle aDir between the side face's in-plane direction and the beam
        /// side selects the branch: exactly π/2 gives one cut, more than π/2 gives two cuts, and
        /// anything else gives one cut on the plane facing along the reversed edge.
        /// </summary>
        private IEnumerable<ICut> CreateTenonsSideCut(IParsedElement beamM, CutInfo cutInfo, VectorDirection orientation, FaceInfo sideF,
                      FaceInfo baseFace, PositionSide sideFacePositionSide)
        {
            List<ICut> recList = new List<ICut>();
            try
            {
                if (sideF != null)
                {
                    // Without a shared edge between the side face and the base face there is no
                    // seat to describe, so nothing is produced.
                    var commonE = FaceInfo.GetConnectionEdge(sideF, baseFace)?.AsCurve();
                    if (commonE != null)
                    {
                        // Steps from the edge midpoint along the side normal by
                        // ShortCurveTolerance, projects that point onto the base plane, and takes
                        // the vector from the midpoint to it. Since the midpoint lies on the base
                        // plane, the vector is the side normal's component within the base plane.
                        // For example, with base normal Z, side normal (0.6,0,0.8) and tolerance
                        // t, it is (0.6t,0,0).
                        XYZ normalToFaceOut = commonE.MiddlePoint().GetVector((commonE.MiddlePoint() + sideF.N * beamM.E.Document.Application.ShortCurveTolerance).GetOnPlane(baseFace.P));
                        // A zero vector means the side normal is parallel to the base normal,
                        // which leaves no in-plane direction, so the face is skipped.
                        if (normalToFaceOut != null && !normalToFaceOut.AreEqual(XYZ.Zero))
                        {
                            // The cut's position plane is the beam side plane whose normal makes
                            // the smallest angle with the side face normal.
                            Plane posPlane = beamM.BP.FindSidePlaneBySmallestAngleToDir(sideF.N, beamM.BP.Right.Normal);
                            if (posPlane != null)
                            {
                                CutPosition pos = beamM.BP.FindPositionByNormal(posPlane.Normal);
                                if (pos != CutPosition.None)
                                {
                                    Plane leftSidePlane = null;
                                    Plane rightSidePlane = null;
                                    // Fills the left and right bounding planes for the chosen
                                    // position through the ref arguments; both must be found to
                                    // continue.
                                    beamM.BP.FindLeftRightSidePlanesForCutPossition(posPlane, ref leftSidePlane, ref rightSidePlane);
                                    if (leftSidePlane != null && rightSidePlane != null)
                                    {
                                        XYZ mL2CombineDir = normalToFaceOut;

                                        Plane wDirR2 = orientation == VectorDirection.Left ? beamM.BP.Left : beamM.BP.Right;
                                        // p00 is the bounding plane opposite the orientation: the
                                        // right plane for Left, the left plane for Right.
                                        Plane p00 = orientation == VectorDirection.Left ? rightSidePlane : leftSidePlane;


                                        // aDir is the angle of the in-plane direction against the
                                        // orientation side's normal, measured through
                                        // GetAngleOnPlane with p00's normal. It decides which of
                                        // the three branches below runs.
                                        var aDir = mL2CombineDir.GetAngleOnPlane(wDirR2.Normal, p00.Normal, false, false, false);

                                        // The shared edge is cloned before MakeUnbound so commonE
                                        // itself stays bounded. The unbound copy can reach the
                                        // left and right bounding planes even when they lie beyond
                                        // the edge ends.
                                        var commonEclone = commonE.Clone();
                                        commonEclone.MakeUnbound();
                                        XYZ comPLeftResolve = commonEclone.Intersect(leftSidePlane, true);
                                        XYZ comPRightResolve = commonEclone.Intersect(rightSidePlane, true);

                                        // vertP is the side face vertex farthest from the infinite
                                        // edge line, which marks how far the side face extends
                                        // away from the shared edge.
                                        XYZ vertP = sideF.EdgesAll.GetPoints().GetDistinctPoints().GetMostDistantPoint(commonEclone);
                                        if (vertP != null)
                                        {
                                            // commonOrP is the foot of vertP on the edge line, so
                                            // normalToPlaneDist runs from the edge out to that
                                            // farthest vertex, across the side face.
                                            XYZ commonOrP = vertP.GetOnCurve(commonEclone);

                                            XYZ normalToPlaneDist = commonOrP.GetVector(vertP);

                                            // mL3 runs along the edge line from the right bounding
                                            // plane to the left one; its reverse later picks the
                                            // plane for the second or reversed cut.
                                            var mL3 = comPRightResolve.GetVector(comPLeftResolve);


                                            vertP.NewLine(mL3, false);

                                            // Right-angle case: a single seat cut whose
                                            // reference-side distance is fixed at 0.
                                            if (aDir.IsDoublesEqual(Math.PI / 2))
                                            {
                                                double tolTB = commonOrP.DistanceTo(vertP);
                                                // With normalToPlaneDist of length 1 and tolTB = 40,
                                                // pp1 lies 40 units from comPRightResolve across the
                                                // side face. Left orientation measures from pp1,
                                                // Right from comPRightResolve.
                                                XYZ pp1 = comPRightResolve + normalToPlaneDist * tolTB;
                                                XYZ startPoint = orientation == VectorDirection.Left ? pp1 : comPRightResolve;

                                                // The cut is built over the side face, and the base
                                                // face is recorded as a face added during parsing.
                                                SeatCut seatCut2 = new SeatCut(new CutInfo() { CutFaces = new List<FaceInfo>() { sideF } });
                                                seatCut2.CutData.AddedFacesDuringParse.Add(baseFace);
                                                seatCut2.Type = CutType.SeatCut;
                                                seatCut2.Position = pos;
                                                seatCut2.CutPositionPlane = posPlane;
                                                seatCut2.LeftSidePlane = leftSidePlane;
                                                seatCut2.RightSidePlane = rightSidePlane;
                                                seatCut2.CenterFace = sideF;
                                                // CutLenght is the distance from the farthest side
                                                // face vertex to the shared edge, the length by which
                                                // the unit vector normalToPlaneDist is scaled.
                                                seatCut2.CutLenght = tolTB;
                                                // Depth and start distance are both measured from
                                                // the orientation-dependent start point.
                                                seatCut2.CutDepth = startPoint.DistanceTo(posPlane, false);
                                                seatCut2.DistanceFromStart1 = startPoint.DistanceTo(beamM.BP.StartPlaneForDistance, true);
                                                seatCut2.DistanceFromReferenceSide = 0;

                                                // The angle is measured against the bounding plane
                                                // opposite the orientation, in the position plane.
                                                if (orientation == VectorDirection.Left)
                                                {
                                                    seatCut2.Angle = normalToPlaneDist.GetAngleOnPlane(rightSidePlane.Normal, posPlane.Normal, false, false, true);
                                                }
                                                else
                                                {
                                                    seatCut2.Angle = normalToPlaneDist.GetAngleOnPlane(leftSidePlane.Normal, posPlane.Normal, false, false, true);
                                                }
                                                seatCut2.Bevel = 0;
                                                // RotationAngle is the angle between the side face
                                                // normal and the beam's right normal, measured in
                                                // the left bounding plane.
                                                seatCut2.RotationAngle = AngleUtils.GetAngleOnPlane(sideF.N, beamM.BP.Right.Normal, leftSidePlane.Normal, false, false, false);
                                                recList.Add(seatCut2);
                                            }
                                            else if (aDir.IsMoreAndNotEqual(Math.PI / 2))
                                            {
                                                double tolTB = commonOrP.DistanceTo(vertP);
                                                XYZ pp1 = comPRightResolve + normalToPlaneDist * tolTB;
                                                XYZ startPoint = orientation == VectorDirection.Left ? pp1 : comPRightResolve;

                                                SeatCut seatCut2 = new SeatCut(new CutInfo() { CutFaces = new List<FaceInfo>() { sideF } });
                                                seatCut2.CutData.AddedFacesDuringParse.Add(baseFace);
                                                seatCut2.Type = CutType.SeatCut;
                                                seatCut2.Position = pos;
                                                seatCut2.CutPositionPlane = posPlane;
                                                seatCut2.LeftSidePlane = leftSidePlane;
                                                seatCut2.RightSidePlane = rightSidePlane;
                                                seatCut2.CenterFace = sideF;
                                                seatCut2.CutLenght = tolTB;
                                                seatCut2.CutDepth = startPoint.DistanceTo(posPlane, false);
                                                seatCut2.DistanceFromStart1 = startPoint.DistanceTo(beamM.BP.StartPlaneForDistance, true);
                                                seatCut2.DistanceFromReferenceSide = startPoint.DistanceTo(rightSidePlane, false);
                                                if (orientation == VectorDirection.Left)
                                                {
                                                    seatCut2.Angle = normalToPlaneDist.GetAngleOnPlane(rightSidePlane.Normal, posPlane.Normal, false, false, true);
                                                }
                                                else
                                                {
                                                    seatCut2.Angle = normalToPlaneDist.GetAngleOnPlane(leftSidePlane.Normal, posPlane.Normal, false, false, true);
                                                }
                                                seatCut2.Bevel = 0;
                                                seatCut2.RotationAngle = AngleUtils.GetAngleOnPlane(sideF.N, beamM.BP.Right.Normal, leftSidePlane.Normal, false, false, false);
                                                recList.Add(seatCut2);
                                                if (aDir.IsMoreAndNotEqual(Math.PI / 2))
                                                {
                                                    // The second cut lies on the beam side whose normal
                                                    // is closest to the reversed edge direction, which
                                                    // runs from the left bounding plane towards the
                                                    // right one.
                                                    Plane posPlane11 = beamM.BP.FindSidePlaneBySmallestAngleToDir(mL3.Negate(), beamM.BP.Right.Normal);
                                                    if (posPlane11 != null)
                                                    {
                                                        CutPosition pos11 = beamM.BP.FindPositionByNormal(posPlane11.Normal);
                                                        if (pos11 != CutPosition.None)
                                                        {
                                                            Plane leftSidePlane11 = null;
                                                            Plane rightSidePlane11 = null;
                                                            beamM.BP.FindLeftRightSidePlanesForCutPossition(posPlane11, ref leftSidePlane11, ref rightSidePlane11);
                                                            if (leftSidePlane11 != null && rightSidePlane11 != null)
                                                            {
                                                                // Depth for the second cut is measured to the side
                                                                // plane opposite its position plane, found by the
                                                                // negated normal.
                                                                Plane posPlane11Rev = beamM.BP.FindPlaneByNormal(posPlane11.Normal.Negate(), false);
                                                                SeatCut seatCut22 = new SeatCut(new CutInfo() { CutFaces = new List<FaceInfo>() { sideF } });
                                                                seatCut22.CutData.AddedFacesDuringParse.Add(baseFace);
                                                                seatCut22.Type = CutType.SeatCut;
                                                                seatCut22.Position = pos11;
                                                                seatCut22.CutPositionPlane = posPlane11;
                                                                seatCut22.LeftSidePlane = leftSidePlane11;
                                                                seatCut22.RightSidePlane = rightSidePlane11;
                                                                seatCut22.CenterFace = sideF;
                                                                // The second cut shares the first cut's length and
                                                                // start point, so both describe the same extent of
                                                                // the side face.
                                                                seatCut22.CutLenght = seatCut2.CutLenght;
                                                                seatCut22.CutDepth = startPoint.DistanceTo(posPlane11Rev, false);
                                                                seatCut22.DistanceFromStart1 = startPoint.DistanceTo(beamM.BP.StartPlaneForDistance, true);
                                                                seatCut22.DistanceFromReferenceSide = startPoint.DistanceTo(leftSidePlane11, false);
                                                                if (orientation == VectorDirection.Left)
                                                                {
                                                                    // For this cut the angle comes from the base face
                                                                    // normal rather than the side face direction.
                                                                    seatCut22.Angle = baseFace.N.GetAngleOnPlane(rightSidePlane11.Normal, posPlane11.Normal, false, false, true);
                                                                }
                                                                else
                                                                {
                                                                    seatCut22.Angle = baseFace.N.GetAngleOnPlane(leftSidePlane11.Normal, posPlane11.Normal, false, false, true);
                                                                }
                                                                seatCut22.Bevel = 0;
                                                                // Rotation is fixed at π/2 for the second cut.
                                                                seatCut22.RotationAngle = Math.PI / 2;
                                                                recList.Add(seatCut22);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // This branch covers every aDir that is neither
                                                // equal to nor greater than π/2, and continues only
                                                // when the base face plane and the position plane
                                                // intersect in a line.
                                                Line splitPlaneLine = baseFace.P.Intersect(posPlane);
                                                if (splitPlaneLine != null)
                                                {
                                                    XYZ leftEnd = splitPlaneLine.Intersect(leftSidePlane, true);
                                                    XYZ rightEnd = splitPlaneLine.Intersect(rightSidePlane, true);
                                                    leftEnd = sideF.P.Project(leftEnd);
                                                    rightEnd = sideF.P.Project(rightEnd);
                                                    var sideFaceLine = leftEnd.NewLine(rightEnd, true);
                                                    var ll = sideFaceLine.Clone();
                                                    ll.MakeUnbound();

                                                    // The length is the side face's extent from the
                                                    // edge; Left orientation starts at the farthest
                                                    // vertex, Right at its foot on the edge.
                                                    double toll = vertP.DistanceTo(commonOrP);
                                                    XYZ startPoint = orientation == VectorDirection.Left ? vertP : commonOrP;

                                                    // As in the second obtuse cut, the position plane is
                                                    // the beam side closest to the reversed edge
                                                    // direction.
                                                    var plPosL = beamM.BP.FindSidePlaneBySmallestAngleToDir(mL3.Negate(), beamM.BP.Right.Normal);
                                                    if (plPosL != null)
                                                    {
                                                        CutPosition pLPos = beamM.BP.FindPositionByNormal(plPosL.Normal);
                                                        if (pLPos != CutPosition.None)
                                                        {
                                                            Plane leftSidePlane11 = null;
                                                            Plane rightSidePlane11 = null;
                                                            beamM.BP.FindLeftRightSidePlanesForCutPossition(plPosL, ref leftSidePlane11, ref rightSidePlane11);
                                                            if (leftSidePlane11 != null && rightSidePlane11 != null)
                                                            {
                                                                // The start point is moved onto the chosen position
                                                                // plane before depth and distances are measured, so
                                                                // those values are taken within that side.
                                                                startPoint = startPoint.GetOnPlane(plPosL);
                                                                Plane plPosLRev = beamM.BP.FindPlaneByNormal(plPosL.Normal.Negate(), false);
                                                                SeatCut seatCutREV = new SeatCut(new CutInfo() { CutFaces = new List<FaceInfo>() { sideF } });
                                                                seatCutREV.CutData.AddedFacesDuringParse.Add(baseFace);
                                                                seatCutREV.Type = CutType.SeatCut;
                                                                seatCutREV.Position = pLPos;
                                                                seatCutREV.CutPositionPlane = plPosL;
                                                                seatCutREV.LeftSidePlane = leftSidePlane11;
                                                                seatCutREV.RightSidePlane = rightSidePlane11;
                                                                seatCutREV.CenterFace = sideF;
                                                                seatCutREV.CutLenght = toll;
                                                                // Depth is measured to the side plane opposite
                                                                // plPosL, found by its negated normal.
                                                                seatCutREV.CutDepth = startPoint.DistanceTo(plPosLRev, false);
                                                                seatCutREV.DistanceFromStart1 = startPoint.DistanceTo(beamM.BP.StartPlaneForDistance, true);
                                                                seatCutREV.DistanceFromReferenceSide = startPoint.DistanceTo(leftSidePlane11, false);
                                                                if (orientation == VectorDirection.Left)
                                                                {
                                                                    // The angle comes from the base face normal against
                                                                    // the bounding plane opposite the orientation,
                                                                    // within plPosL.
                                                                    seatCutREV.Angle = baseFace.N.GetAngleOnPlane(rightSidePlane11.Normal, plPosL.Normal, false, false, true);
                                                                }
                                                                else
                                                                {
                                                                    seatCutREV.Angle = baseFace.N.GetAngleOnPlane(leftSidePlane11.Normal, plPosL.Normal, false, false, true);
                                                                }
                                                                seatCutREV.Bevel = 0;
                                                                // Rotation is fixed at π/2, as for the second obtuse
                                                                // cut.
                                                                seatCutREV.RotationAngle = Math.PI / 2;
                                                                recList.Add(seatCutREV);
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
                }
            }
            catch { }

            // Holds every seat cut added before any exception; it is empty when a guard failed
            // early.
            return recList;
        }
    }
}
