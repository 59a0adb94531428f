/*
 * Turns the faces of one parsed Revit element into a list of candidate cuts, using the element's
 * bounding planes and the faces already sorted onto each bounding side. CollectPossibleCuts drives
 * the pass in a fixed order. It first turns end faces into start or end cuts and pairs end faces
 * into V cuts. It then reads slanted faces, and on request recessed faces, on the four long sides,
 * and finally groups non-bounding faces reached through face joins into side cuts. Every step
 * appends to the one shared Cuts list, and later steps read it to skip faces an earlier step
 * already claimed. Leftover undefined bounding faces can force a second pass, and cylindrical
 * faces are split out of mixed cuts into drill or round-hole cuts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Comparers;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.VCuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.Utilities;
using RalnoDor.Utilities.Comparers;
using RalnoDor.Utilities.Extensions;
using Autodesk.Revit.DB;
using DoubleEqualityComparer = RalnoDor.Utilities.Comparers.DoubleEqualityComparerWithTolerance;
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts
{
    /// <summary>
    /// Collects candidate cuts for one element per call; one instance can be reused, since each
    /// call starts from an empty result.
    /// </summary>
    public class CutsPrecollector : ICutsPrecollector
    {
        #region Private properties

        private DocumentContainer _docH;
        /// <summary>
        /// Shared result list; the private steps add to it through both _cuts and Cuts, which refer
        /// to the same list until Cuts is reassigned.
        /// </summary>
        private List<CutInfo> _cuts = new List<CutInfo>();
        /// <summary>
        /// When true, cuts other than start and end cuts are dropped unless at least one of their
        /// faces, matched by GUID, is among the faces that were not bounding faces at the start.
        /// </summary>
        private bool _onlyCutsWithRemainingFaces;

        #endregion

        #region Public properties

        public List<CutInfo> Cuts { get => _cuts; set => _cuts = value; }

        #endregion
        public CutsPrecollector(DocumentContainer docH, bool onlyCutsWithRemainingFaces = false)
        {
            _docH = docH;
            _onlyCutsWithRemainingFaces = onlyCutsWithRemainingFaces;
        }

        /// <summary>
        /// Runs the whole collection for one element and returns the cuts. allFacesCur is the
        /// caller's list and can grow during the call when undefined bounding faces are folded into
        /// it. Any exception stops the pass and returns whatever Cuts held at that point.
        /// </summary>
        public List<CutInfo> CollectPossibleCuts(IParsedElement parsedElement, List<FaceInfo> allFacesCur)
        {
            // Assigns a new list rather than clearing the old one, so a list returned by an
            // earlier call is left as it was.
            Cuts = new List<CutInfo>();

            try
            {
                _ = parsedElement.PV;
                BoundingPlanes bp = parsedElement.BP;
                BoundingFaces bf = parsedElement.BF;

                // Faces on no bounding side. The list is captured before end faces are added to bf
                // below, so faces later found to be end cuts stay in it.
                List<FaceInfo> remainingFaces = allFacesCur.FindAll(x => !bf.Contains(x));

                // Turns remaining faces that qualify as end cuts into start or end cuts and adds
                // them to bf's left or right faces, so AddEndCuts below sees them too.
                FindStartEndCleanCutFaces(parsedElement, bp, remainingFaces, ref bf);

                // End faces are handled first so their cuts are already in Cuts when
                // AnalyzeRemainingFaces builds its list of claimed faces.
                AddEndCuts(parsedElement, bf.LeftFaces, bp, CutPosition.Left, allFacesCur);
                AddEndCuts(parsedElement, bf.RightFaces, bp, CutPosition.Right, allFacesCur);

                // The same mapping of face groups to positions is used in every pass below: back
                // to TableSide, front to TopSide, top to FenceSide and bottom to FenceOpSide.
                ParseAlongSideCutOfBoundingFaces(bp, bf.BackFaces, CutPosition.TableSide, allFacesCur);
                ParseAlongSideCutOfBoundingFaces(bp, bf.FrontFaces, CutPosition.TopSide, allFacesCur);
                ParseAlongSideCutOfBoundingFaces(bp, bf.TopFaces, CutPosition.FenceSide, allFacesCur);
                ParseAlongSideCutOfBoundingFaces(bp, bf.BottomFaces, CutPosition.FenceOpSide, allFacesCur);

                // Faces parallel to a bounding plane but set off from it are looked for only when
                // the element asks for its original bounding geometry.
                if (parsedElement.UseBpOriginalGeometry)
                {
                    ParseLongitiudionalSideCutOfBoundingFaces(bp, bf.BackFaces, CutPosition.TableSide, allFacesCur);
                    ParseLongitiudionalSideCutOfBoundingFaces(bp, bf.FrontFaces, CutPosition.TopSide, allFacesCur);
                    ParseLongitiudionalSideCutOfBoundingFaces(bp, bf.TopFaces, CutPosition.FenceSide, allFacesCur);
                    ParseLongitiudionalSideCutOfBoundingFaces(bp, bf.BottomFaces, CutPosition.FenceOpSide, allFacesCur);
                }

                if (!CollectionUtils.IsNullOrEmptyIList(remainingFaces))
                {
                    // Groups non-bounding faces reached through joins from each side into side
                    // cuts, skipping faces that earlier cuts already hold.
                    AnalyzeRemainingFaces(parsedElement, bp, bf, allFacesCur, remainingFaces);

                    if (_onlyCutsWithRemainingFaces)
                    {
                        // For example, an along-side cut whose faces are all bounding faces shares
                        // no GUID with remainingFaces and is removed, while start and end cuts
                        // stay whatever their faces.
                        _cuts.RemoveAll(c => c.Type != CutType.StartCut && c.Type != CutType.EndCut && !remainingFaces.Any(rf => c.AllFaces.Any(cf => cf.GUID == rf.GUID)));
                    }
                }

                if (!CollectionUtils.IsNullOrEmptyIList(bf.UndefinedSideBoundingFaces))
                {
                    //remove from undefined faces that are already catched in possile cuts 
                    bf.UndefinedSideBoundingFaces.RemoveAll(x => Cuts.Any(cut => cut.CutFaces.Any(f => f.GUID == x.GUID) || cut.CutFacesOnSamePlanes.Any(f => f.GUID == x.GUID)));

                    // After faces already held by a cut are taken out, exactly two planar
                    // undefined faces may still form a V cut at the nearer end.
                    var UnFaces = AnalyzeUndefinedFacesInBoundingFaces(bp, bf, allFacesCur);

                    if (!CollectionUtils.IsNullOrEmptyIList(UnFaces))
                    {
                        _cuts.AddRange(UnFaces);
                    }

                    // Faces taken by the new V cut are removed as well, so the list now holds only
                    // undefined faces that no cut accounts for.
                    bf.UndefinedSideBoundingFaces.RemoveAll(x => Cuts.Any(cut => cut.CutFaces.Any(f => f.GUID == x.GUID) || cut.CutFacesOnSamePlanes.Any(f => f.GUID == x.GUID)));

                    // Parts and I-beams by profile keep their cuts as they are; other elements
                    // with unaccounted faces get a second pass.
                    if (!(parsedElement.E is Part) && !CollectionUtils.IsNullOrEmptyIList(bf.UndefinedSideBoundingFaces) && !BeamUtils.IsIBeamByProfile(parsedElement.E as FamilyInstance))
                    {
                        // The second pass starts from an empty list and treats the leftover
                        // undefined faces as ordinary faces. They are cleared from bf and appended
                        // to allFacesCur, and remainingFaces is recomputed from it.
                        // FindStartEndCleanCutFaces and the recessed-face pass are not run again.
                        Cuts = new List<CutInfo>();
                        var tempFaces = bf.UndefinedSideBoundingFaces.Select(x => x).ToList();
                        bf.UndefinedSideBoundingFaces.Clear();
                        allFacesCur.AddRange(tempFaces);
                        remainingFaces = allFacesCur.FindAll(x => !bf.Contains(x));
                        AddEndCuts(parsedElement, bf.LeftFaces, bp, CutPosition.Left, allFacesCur);
                        AddEndCuts(parsedElement, bf.RightFaces, bp, CutPosition.Right, allFacesCur);

                        ParseAlongSideCutOfBoundingFaces(bp, bf.BackFaces, CutPosition.TableSide, allFacesCur);
                        ParseAlongSideCutOfBoundingFaces(bp, bf.FrontFaces, CutPosition.TopSide, allFacesCur);
                        ParseAlongSideCutOfBoundingFaces(bp, bf.TopFaces, CutPosition.FenceSide, allFacesCur);
                        ParseAlongSideCutOfBoundingFaces(bp, bf.BottomFaces, CutPosition.FenceOpSide, allFacesCur);

                        if (!CollectionUtils.IsNullOrEmptyIList(remainingFaces))
                        {
                            AnalyzeRemainingFaces(parsedElement, bp, bf, allFacesCur, remainingFaces);

                            if (_onlyCutsWithRemainingFaces)
                            {
                                _cuts.RemoveAll(c => c.Type != CutType.StartCut && c.Type != CutType.EndCut && !remainingFaces.Any(rf => c.AllFaces.Any(cf => cf.GUID == rf.GUID)));
                            }
                        }
                    }
                }


                if (!CollectionUtils.IsNullOrEmptyIList(Cuts))
                {
                    // Drill extraction runs only when some cut holds a cylindrical face; its
                    // result is a new list that replaces Cuts.
                    if (Cuts.Any(x => x.CutFaces.Any(c => c.F is CylindricalFace)))
                    {
                        Cuts = ExtractPossibleDrills(Cuts, bp, bf);
                    }
                }

                foreach (var cut in Cuts)
                {
                    // Undifiend cuts come from drill extraction; their faces are trimmed to those
                    // whose GUID is present in allFacesCur.
                    if (cut.Type == CutType.Undifiend)
                    {
                        cut.CutFaces.RemoveAll(fi => !allFacesCur.Any(ffc => ffc.GUID == fi.GUID));
                    }
                }
            }
            catch
            {

            }

            return Cuts;
        }

        /// <summary>
        /// Builds at most one V cut from the undefined bounding faces. This happens only when there
        /// are exactly two, both are planar and CutsRecognizeUtils accepts them as a V end cut. Any
        /// other input, or an exception, gives an empty list.
        /// </summary>
        private List<CutInfo> AnalyzeUndefinedFacesInBoundingFaces(BoundingPlanes bp, BoundingFaces bf, List<FaceInfo> allFacesCur)
        {
            var result = new List<CutInfo>();

            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(bf.UndefinedSideBoundingFaces))
                {
                    if (bf.UndefinedSideBoundingFaces.All(f => f.F is PlanarFace) &&
                        bf.UndefinedSideBoundingFaces.Count == 2)
                    {
                        if ((CutsRecognizeUtils.IsPossibleVEndCut(bp, allFacesCur, bf.UndefinedSideBoundingFaces)))
                        {
                            CutInfo cutInfo = new CutInfo()
                            {
                                Position = CutPosition.None,
                            };
                            cutInfo.Type = CutType.VCut;

                            // Left or right is chosen by which end plane the first face's center
                            // is nearer to, and a tie goes to Left. For example, distances of 0.2
                            // to Left and 3.0 to Right give Left.
                            var center = FaceUtils.GetFaceCenter(bf.UndefinedSideBoundingFaces[0].F, null);
                            var closestLeftPoint = ProjectionUtils.PointProjectionOnPlane(bp.Left, center);
                            var closestRightPoint = ProjectionUtils.PointProjectionOnPlane(bp.Right, center);

                            var distanceLeft = closestLeftPoint.DistanceTo(center);
                            var distanceRight = closestRightPoint.DistanceTo(center);
                            if (distanceLeft < distanceRight || DoubleUtilities.IsDoublesEqual(distanceLeft, distanceRight))
                            {
                                cutInfo.Position = CutPosition.Left;
                            }
                            else
                            {
                                cutInfo.Position = CutPosition.Right;
                            }
                            cutInfo.MainFace = bf.UndefinedSideBoundingFaces[0];
                            // The cut takes a copy of the list, so the later RemoveAll and
                            // Clear calls on bf.UndefinedSideBoundingFaces leave its faces.
                            cutInfo.CutFaces = bf.UndefinedSideBoundingFaces.ToList();
                            result.Add(cutInfo);
                        }
                    }
                }
            }
            catch
            {

            }

            return result;
        }

        /// <summary>
        /// Turns the faces on one end into cuts in two phases. Faces are grouped by shared plane,
        /// then each group is paired with another group into a V cut or, if alone, becomes a start
        /// or end cut when its plane is clean. A group that is neither is removed from faces, which
        /// is bf's own list, so later steps stop treating it as end faces.
        /// </summary>
        private void AddEndCuts(IParsedElement parsedElement, List<FaceInfo> faces, BoundingPlanes bp, CutPosition cutPosition, List<FaceInfo> allFacesCur)
        {
            // Phase one: each face joins the group of the first unchecked face whose plane through
            // its center it shares, and guidsChecked keeps a face from landing in two groups.
            List<List<FaceInfo>> groupedFaces = new List<List<FaceInfo>>();
            List<string> guidsChecked = new List<string>();
            foreach (var f in faces)
            {
                if (!guidsChecked.Any(x => x == f.GUID))
                {
                    var groupFaces = new List<FaceInfo>();

                    var samePLane = f.PlaneByCenter;


                    foreach (var ff in faces)
                    {
                        if (guidsChecked.Any(x => x == ff.GUID))
                            continue;

                        if (PlaneUtils.IsTheSamePlane(samePLane, ff.PlaneByCenter))
                        {
                            guidsChecked.Add(ff.GUID);
                            groupFaces.Add(ff);
                        }
                    }

                    groupedFaces.Add(groupFaces);
                }
            }

            // Holds indices of groups already used in a V cut, not GUIDs. Such groups are skipped
            // both as first and as second partner.
            List<int> guids = new List<int>();
            for (int i = 0; i < groupedFaces.Count; i++)
            {
                if (guids.Any(x => x == i))
                    continue;

                var groupFaces1 = groupedFaces[i];
                // Stays true while no V partner is found for group i; once one is, the breaks
                // below end the f2, f1 and j loops in turn.
                bool wasBypassBreak = true;
                for (int j = 0; j < groupedFaces.Count; j++)
                {
                    if (i == j)
                        continue;

                    if (guids.Any(x => x == j))
                    {
                        continue;
                    }

                    var groupFaces2 = groupedFaces[j];
                    foreach (var f1 in groupFaces1)
                    {
                        foreach (var f2 in groupFaces2)
                        {
                            if (f1.GUID != f2.GUID)
                            {
                                var vllist = new List<FaceInfo>() { f1, f2 };

                                // A pair becomes a V cut only if both the general V end-cut test
                                // and the position-specific end test accept it; the first accepted
                                // pair in loop order wins.
                                var possibleV = CutsRecognizeUtils.IsPossibleVEndCut(bp, allFacesCur, vllist);
                                if (possibleV)
                                {
                                    if (VCutParserFrontBackHundegger.IsPossibleVCutOnEnd(bp, new List<FaceInfo>() { f1, f2 }, cutPosition))
                                    {
                                        guids.Add(i);
                                        guids.Add(j);
                                        CutInfo cutInfo = new CutInfo();
                                        cutInfo.MainFace = f1;
                                        cutInfo.Position = cutPosition;
                                        cutInfo.CutFaces = new List<FaceInfo>() { f1, f2 };
                                        // Both whole coplanar groups are kept here, while CutFaces
                                        // holds only the pair. For example, groups {A1, A2} and
                                        // {B1} paired through A1 and B1 give CutFaces A1, B1 and
                                        // CutFacesOnSamePlanes A1, A2, B1.
                                        cutInfo.CutFacesOnSamePlanes.AddRange(groupFaces1);
                                        cutInfo.CutFacesOnSamePlanes.AddRange(groupFaces2);
                                        cutInfo.Type = CutType.VCut;
                                        Cuts.Add(cutInfo);
                                        wasBypassBreak = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (!wasBypassBreak)
                        {
                            break;
                        }
                    }

                    if (!wasBypassBreak)
                    {
                        break;
                    }
                }

                if (wasBypassBreak)
                {
                    // A group with no V partner is judged by its first face alone, checked against
                    // all faces of the element.
                    if (CutInfo.CheckIfFacePlaneCutIsClean(groupFaces1[0], parsedElement.Faces))
                    {
                        CutInfo cutInfo = new CutInfo();
                        cutInfo.MainFace = groupFaces1[0];
                        cutInfo.Position = cutPosition;
                        cutInfo.CutFaces = new List<FaceInfo>() { groupFaces1[0] };
                        cutInfo.CutFacesOnSamePlanes.AddRange(groupFaces1);
                        // Left gives a start cut; any other position passed here gives an end cut.
                        cutInfo.Type = cutPosition == CutPosition.Left ? CutType.StartCut : CutType.EndCut;
                        Cuts.Add(cutInfo);
                    }
                    else
                    {
                        faces.RemoveAll(x => groupFaces1.Any(lf => lf.GUID == x.GUID));
                    }                                     
                }
            }


        }

        /// <summary>
        /// Looks for a face whose normal equals the side's bounding plane normal, whose plane is
        /// clean and whose center is off that plane. A cut is added only when exactly one such face
        /// exists, and its Type keeps the CutInfo default, so two faces at different depths give no
        /// cut at all. Any exception leaves Cuts unchanged.
        /// </summary>
        private void ParseLongitiudionalSideCutOfBoundingFaces(BoundingPlanes bp, List<FaceInfo> faces, CutPosition cutPosition, List<FaceInfo> allFacesCur)
        {
            Plane cutPosPlane;
            try
            {
                cutPosPlane = bp.GetBoundingPlaneByPosition(cutPosition);


                if (cutPosPlane != null)
                {
                    var facesInGroup = faces.FindAll(x => x.N.AreEqual(cutPosPlane.Normal) && CutInfo.CheckIfFacePlaneCutIsClean(x, allFacesCur) && !x.C.DistanceTo(cutPosPlane).IsDoubleEqual(0));
                    if (!CollectionUtils.IsNullOrEmptyIList(facesInGroup) && facesInGroup.Count == 1)
                    {
                        CutInfo cutInfo = new CutInfo()
                        {
                            Position = cutPosition,
                        };

                        cutInfo.MainFace = facesInGroup[0];
                        cutInfo.CutFaces = new List<FaceInfo>() { facesInGroup[0] };

                        _cuts.Add(cutInfo);
                    }
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Acts only when at least one face on the side has a normal that differs from the bounding
        /// plane's normal. With up to two faces, each such face gets its own AlongSideCut. With
        /// more than two, only clean faces of that kind count, and each gets a one-face cut,
        /// provided there are at most two of them. For example, three clean slanted faces give no
        /// cut.
        /// </summary>
        private void ParseAlongSideCutOfBoundingFaces(BoundingPlanes bp, List<FaceInfo> faces, CutPosition cutPosition, List<FaceInfo> allFacesCur)
        {
            Plane cutPosPlane = bp.GetBoundingPlaneByPosition(cutPosition);

            if (cutPosPlane != null && faces.Any(x => !x.N.IsAlmostEqualTo(cutPosPlane.Normal)))
            {
                if (faces.Count > 2)
                {
                    var facesInGroup = faces.FindAll(x => CutInfo.IsCleanCutFace(x, bp, allFacesCur) && !x.N.IsAlmostEqualTo(cutPosPlane.Normal));
                    if (facesInGroup.Count <= 2)
                    {
                        foreach (var f in facesInGroup)
                        {
                            if (!f.N.IsAlmostEqualTo(cutPosPlane.Normal))
                            {
                                CutInfo cutInfo = new CutInfo();
                                cutInfo.MainFace = f;
                                cutInfo.Position = cutPosition;
                                cutInfo.CutFaces = new List<FaceInfo>() { f };
                                cutInfo.Type = CutType.AlongSideCut;
                                this.Cuts.Add(cutInfo);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var f in faces)
                    {
                        if (!f.N.IsAlmostEqualTo(cutPosPlane.Normal))
                        {
                            CutInfo cutInfo = new CutInfo();
                            cutInfo.MainFace = f;
                            cutInfo.Position = cutPosition;
                            // CutFaces copies all the side's faces, parallel ones included. With
                            // one slanted and one parallel face, the single cut has the slanted
                            // face as MainFace and both faces in CutFaces.
                            cutInfo.CutFaces = faces.Select(x => x).ToList();
                            cutInfo.Type = CutType.AlongSideCut;
                            this.Cuts.Add(cutInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every face already held by a cut, then runs ParseSideCuts over the six sides
        /// with one shared list of claimed faces, so a face reached from an earlier side is not
        /// claimed again from a later one.
        /// </summary>
        private void AnalyzeRemainingFaces(IParsedElement parsedElement, BoundingPlanes bp, BoundingFaces bf, List<FaceInfo> allFaces, List<FaceInfo> remainingFaces)
        {
            List<FaceInfo> alreadyAnalyzedFaces = new List<FaceInfo>();

            //where were alredy checked for cuts we should not use this faces
            if (!CollectionUtils.IsNullOrEmptyIList(Cuts))
            {
                foreach (var c in Cuts)
                {
                    if (c.MainFace != null)
                        alreadyAnalyzedFaces.Add(c.MainFace);

                    if (!CollectionUtils.IsNullOrEmptyIList(c.CutFaces))
                        alreadyAnalyzedFaces.AddRange(c.CutFaces);

                    if (!CollectionUtils.IsNullOrEmptyIList(c.CutFacesOnSamePlanes))
                        alreadyAnalyzedFaces.AddRange(c.CutFacesOnSamePlanes);
                }
            }

            // The order is top, bottom, front, back, left, right; changing it changes which side's
            // position a face reachable from two sides ends up under.
            ParseSideCuts(parsedElement, bf.TopFaces, bp, bf, allFaces, CutPosition.FenceSide, ref alreadyAnalyzedFaces);
            ParseSideCuts(parsedElement, bf.BottomFaces, bp, bf, allFaces, CutPosition.FenceOpSide ,ref alreadyAnalyzedFaces);

            ParseSideCuts(parsedElement, bf.FrontFaces, bp, bf, allFaces, CutPosition.TopSide, ref alreadyAnalyzedFaces);
            ParseSideCuts(parsedElement, bf.BackFaces, bp, bf, allFaces, CutPosition.TableSide, ref alreadyAnalyzedFaces);

            ParseSideCuts(parsedElement, bf.LeftFaces, bp, bf, allFaces, CutPosition.Left, ref alreadyAnalyzedFaces);
            ParseSideCuts(parsedElement, bf.RightFaces, bp, bf, allFaces, CutPosition.Right, ref alreadyAnalyzedFaces);
        }

        /// <summary>
        /// Each face accepted by CutInfo.IsCutFaceIsEndCut becomes a one-face start or end cut and
        /// is added to bf's left or right faces. The face center is projected onto the Left and
        /// Right planes, the shorter distance wins, and ties go to Left.
        /// </summary>
        private void FindStartEndCleanCutFaces(IParsedElement parsedElement, BoundingPlanes bp, List<FaceInfo> allFaces, ref BoundingFaces bf)
        {
            foreach (var f in allFaces)
            {
                if (CutInfo.IsCutFaceIsEndCut(f, bp, parsedElement.Faces))
                {
                    CutInfo cutInfo = new CutInfo();
                    cutInfo.MainFace = f;
                    cutInfo.CutFaces = new List<FaceInfo>() { f };
                    var center = FaceUtils.GetFaceCenter(f.F, null);
                    var closestLeftPoint = ProjectionUtils.PointProjectionOnPlane(bp.Left, center);
                    var closestRightPoint = ProjectionUtils.PointProjectionOnPlane(bp.Right, center);

                    var distanceLeft = closestLeftPoint.DistanceTo(center);
                    var distanceRight = closestRightPoint.DistanceTo(center);

                    if (distanceLeft < distanceRight || DoubleUtilities.IsDoublesEqual(distanceLeft, distanceRight))
                    {
                        cutInfo.Type = CutType.StartCut;
                        cutInfo.Position = CutPosition.Left;
                        bf.LeftFaces.Add(f);
                    }
                    else
                    {
                        cutInfo.Type = CutType.EndCut;
                        cutInfo.Position = CutPosition.Right;
                        bf.RightFaces.Add(f);
                    }

                    Cuts.Add(cutInfo);
                }
            }
        }

        /// <summary>
        /// For each face on one side, follows its join links into non-bounding faces and gathers
        /// each connected, unclaimed group into one cut. That cut has the side face as MainFace,
        /// the side as Position and the default Type. Faces in the group that pass the end-cut test
        /// are split off first as their own start or end cuts.
        /// </summary>
        private void ParseSideCuts(IParsedElement parsedElement, List<FaceInfo> faces, BoundingPlanes bp, BoundingFaces bf, List<FaceInfo> allFaces, CutPosition cutPosition, ref List<FaceInfo> alreadyAnalyzedFaces)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(faces))
            {
                foreach (var f in faces)
                {
                    if (!CollectionUtils.IsNullOrEmptyIList(f.JoinedFaces))
                    {
                        //do not take into cut list faces if they are at the beginig or at the end of the element because we are analyzing side cuts
                        var joinedfaces = new List<JoinedFacesInfo>(f.JoinedFaces);
                        // Joined faces that bf contains are dropped here and in
                        // ProceedSearchForJointFaces, so the walk stays among faces off the
                        // bounding sides.
                        joinedfaces.RemoveAll(x => bf.Contains(x.JoinedFace));



                        if (!CollectionUtils.IsNullOrEmptyIList(joinedfaces))
                        {
                            foreach (var jfi in joinedfaces)
                            {
                                // A joined face starts a new group only if no cut lists it in
                                // CutFaces and no earlier walk has claimed it. It is marked before
                                // the walk so the recursion does not add it again.
                                if (!Cuts.Any(c => c.CutFaces.Any(cf => cf.GUID == jfi.JoinedFace.GUID)) &&
                                    !alreadyAnalyzedFaces.Any(x => x.GUID == jfi.JoinedFace.GUID))
                                {
                                    alreadyAnalyzedFaces.Add(jfi.JoinedFace);
                                    List<FaceInfo> facesInCut = new List<FaceInfo>() { jfi.JoinedFace };

                                    ProceedSearchForJointFaces(bf, jfi, facesInCut, alreadyAnalyzedFaces);


                                    // The loop runs over a copy because matching faces are removed
                                    // from facesInCut inside it.
                                    var facesInCutCopy = facesInCut.Select(x => x).ToList();
                                    foreach (var fI in facesInCutCopy)
                                    {
                                        if (CutInfo.IsCutFaceIsEndCut(fI, bp, parsedElement.Faces))
                                        {
                                            facesInCut.RemoveAll(x => x.GUID == fI.GUID);

                                            CutInfo cutInfo = new CutInfo();
                                            cutInfo.MainFace = fI;
                                            cutInfo.CutFaces = new List<FaceInfo>() { fI };

                                            var center = FaceUtils.GetFaceCenter(fI.F, null);
                                            var closestLeftPoint = ProjectionUtils.PointProjectionOnPlane(bp.Left, center);
                                            var closestRightPoint = ProjectionUtils.PointProjectionOnPlane(bp.Right, center);

                                            var distanceLeft = closestLeftPoint.DistanceTo(center);
                                            var distanceRight = closestRightPoint.DistanceTo(center);

                                            if (distanceLeft < distanceRight || DoubleUtilities.IsDoublesEqual(distanceLeft, distanceRight))
                                            {
                                                cutInfo.Type = CutType.StartCut;
                                                cutInfo.Position = CutPosition.Left;
                                            }
                                            else
                                            {
                                                cutInfo.Type = CutType.EndCut;
                                                cutInfo.Position = CutPosition.Right;
                                            }

                                            Cuts.Add(cutInfo);
                                        }
                                    }

                                    // If every face of the group became an end cut, no side cut is
                                    // added.
                                    if (!CollectionUtils.IsNullOrEmptyIList(facesInCut))
                                    {
                                        CutInfo cutInfo = new CutInfo()
                                        {
                                            Position = cutPosition
                                        };
                                        cutInfo.MainFace = f;
                                        cutInfo.CutFaces = facesInCut;
                                        _cuts.Add(cutInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk over join links: each joined face that bf does not contain and that is
        /// unclaimed is marked, appended to facesInCut and walked from in turn. Marking before
        /// recursing makes cycles end. For example, with A joined to B, and B joined to A and C, a
        /// walk from A adds B, then C, and stops at A.
        /// </summary>
        private void ProceedSearchForJointFaces(BoundingFaces bf, JoinedFacesInfo jfi, List<FaceInfo> facesInCut, List<FaceInfo> alreadyAnalyzedFaces)
        {
            if (jfi != null)
            {
                List<JoinedFacesInfo> subJoined = new List<JoinedFacesInfo>(jfi.JoinedFace.JoinedFaces);
                subJoined.RemoveAll(x => bf.Contains(x.JoinedFace));
                subJoined.RemoveAll(x => alreadyAnalyzedFaces.Any(a => a.GUID == x.JoinedFace.GUID));

                if (subJoined.Count > 0)
                {
                    foreach (var sub in subJoined)
                    {
                        // Checked again because recursion on an earlier sibling may already have
                        // claimed this face.
                        if (!alreadyAnalyzedFaces.Any(a => a.GUID == sub.JoinedFace.GUID))
                        {
                            alreadyAnalyzedFaces.Add(sub.JoinedFace);
                            facesInCut.Add(sub.JoinedFace);
                            ProceedSearchForJointFaces(bf, sub, facesInCut, alreadyAnalyzedFaces);
                        }
                    }
                }
            }
        }

        #region Drills Analyzing

        /// <summary>
        /// Pull possible drill cylindrical face from remaining cut faces
        /// </summary>
        private List<CutInfo> ExtractPossibleDrills(List<CutInfo> cuts, BoundingPlanes bp, BoundingFaces bf)
        {
            // Builds a new list in which each cut that mixes cylindrical and other faces may be
            // split. The drill faces go into a new cut added just before it, followed by the
            // original with those faces removed. Cuts that are wholly or not at all cylindrical,
            // or that throw, are added unchanged.
            List<CutInfo> newCuts = new List<CutInfo>();
            foreach (var cut in cuts)
            {
                try
                {
                    if (cut.CutFaces.Any(c => c.F is CylindricalFace))
                    {
                        if (!cut.CutFaces.All(c => c.F is CylindricalFace))
                        {
                            // Works on a copy so cut.CutFaces stays untouched while faces are
                            // sorted below.
                            List<FaceInfo> tempCutFaces = cut.CutFaces.Select(x => x).ToList();

                            var cylindricalFaces = tempCutFaces.FindAll(c => c.F is CylindricalFace);
                            if (!CollectionUtils.IsNullOrEmptyIList(cylindricalFaces))
                            {
                                List<Edge> arcEdges = new List<Edge>();

                                cylindricalFaces.ForEach(cF => arcEdges.AddRange(cF.EdgesAll.FindAll(e => e.AsCurve() is Arc)));

                                // Non-cylindrical faces that lie on a cylinder's arc edge, or are
                                // joined to no cylinder, are kept for the cut itself; the rest,
                                // with the cylinders, are drill candidates.
                                var remainingFaces = tempCutFaces.FindAll(x => !cylindricalFaces.Any(cF => cF.GUID == x.GUID) &&
                                                                              (arcEdges.Any(aE => x.IsOnAyEdgeCurve(aE.AsCurve())) ||
                                                                              !cylindricalFaces.Any(cf => cf.JoinedFaces.Any(jf => jf.JoinedFace.GUID == x.GUID))));
                                if (!CollectionUtils.IsNullOrEmptyIList(remainingFaces))
                                {
                                    // Faces joined to no other face of that kept set move to the
                                    // drill side too. For example, with kept faces {P, Q, R} where
                                    // only P and Q are joined to each other, R becomes a drill
                                    // candidate.
                                    var possibleDepthFaces = remainingFaces.FindAll(f => !f.JoinedFaces.Any(jf => remainingFaces.Any(rf => rf.GUID != f.GUID && rf.GUID == jf.JoinedFace.GUID)));

                                    remainingFaces.RemoveAll(x => possibleDepthFaces.Any(y => x.GUID == y.GUID));

                                    var possibleDrillFaces = tempCutFaces.FindAll(x => !remainingFaces.Any(rf => rf.GUID == x.GUID));

                                    tempCutFaces.RemoveAll(x => possibleDrillFaces.Any(y => y.GUID == x.GUID));

                                    // When nothing is left for the cut, the cylinders are grouped
                                    // by radius and origin into round holes instead.
                                    if (!CollectionUtils.IsNullOrEmptyIList(tempCutFaces))
                                    {
                                        CutPosition position = CutPosition.None;
                                        // The position comes from the bounding plane with the
                                        // smallest angle to the first cylinder's axis. A None
                                        // position or null plane leaves mainFace null, and the cut
                                        // is then kept whole.
                                        var plane = bp.FindPlaneBySmallestAngleToDirInRegardsOfRightPlane((cylindricalFaces[0].F as CylindricalFace).Axis, out position);


                                        FaceInfo mainFace = null;
                                        if (position != CutPosition.None && plane != null)
                                        {
                                            // MainFace is searched in up to four steps, each run
                                            // only if the previous one found nothing. The first
                                            // two look among bounding faces for one on which an
                                            // arc edge lies, then one found by any arc edge. The
                                            // last two repeat those searches among the cut's own
                                            // faces.
                                            mainFace = bf.AllBoundingFaces.Find(f => arcEdges.Any(e => FaceUtils.IsOnFace(f.F, e.AsCurve(), CurveUtils.Tolerance)));

                                            //exten search for the main faces for cut (real cases showed the sketch is on cound points where arc region is started and ended and no concrete ege sketch is found but something near)
                                            if (mainFace == null)
                                            {
                                                mainFace = FaceInfo.FindFaceByAnyEdge(bf.AllBoundingFaces, arcEdges);

                                                if (mainFace == null)
                                                {
                                                    mainFace = cut.CutFaces.Find(f => arcEdges.Any(e => FaceUtils.IsOnFace(f.F, e.AsCurve(), CurveUtils.Tolerance)));

                                                    if (mainFace == null)
                                                    {
                                                        mainFace = FaceInfo.FindFaceByAnyEdge(cut.CutFaces, arcEdges);
                                                    }
                                                }
                                            }
                                        }

                                        if (mainFace != null)
                                        {
                                            CutInfo newCutInfo = new CutInfo();
                                            newCutInfo.CutFaces = possibleDrillFaces;
                                            newCutInfo.Type = CutType.Undifiend;
                                            newCutInfo.Position = position;
                                            newCutInfo.MainFace = mainFace;
                                            newCuts.Add(newCutInfo);

                                            cut.CutFaces.RemoveAll(x => possibleDrillFaces.Any(y => y.GUID == x.GUID));

                                            // The cut's position is rechecked against the
                                            // positions its remaining faces give. It is kept if
                                            // still among them, otherwise its opposite is used
                                            // when present, otherwise the first position found.
                                            // For example, with found positions [P1, P2] that
                                            // include neither the current one nor its opposite,
                                            // the cut takes P1.
                                            var cutPositions = bf.FindCutPositions(cut.CutFaces);
                                            if (!CollectionUtils.IsNullOrEmptyIList(cutPositions))
                                            {
                                                if (!cutPositions.Any(x => x == cut.Position))
                                                {
                                                    var oposite = CutInfo.GetOpositePosition(cut.Position);
                                                    if (cutPositions.Any(x => x == oposite))
                                                    {
                                                        cut.Position = oposite;
                                                    }
                                                    else
                                                    {
                                                        cut.Position = cutPositions[0];
                                                    }
                                                }
                                            }

                                            newCuts.Add(cut);
                                            // continue skips the Add after the try block, so this
                                            // cut is not listed twice.
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        ExtractPossibleDrillCutsByGroupingCylindricalFaces(bp, newCuts, cut, cylindricalFaces);
                                    }
                                }
                                else
                                {
                                    ExtractPossibleDrillCutsByGroupingCylindricalFaces(bp, newCuts, cut, cylindricalFaces);
                                }
                            }
                        }
                    }
                }
                catch
                {

                }

                // Reached by every cut not already added before continue, including after an
                // exception, so no cut is lost from the new list.
                newCuts.Add(cut);
            }

            return newCuts;
        }

        /// <summary>
        /// Splits the cylindrical faces into groups of equal radius, within the comparer's
        /// tolerance, and then of equal origin. A group of two or more faces becomes a RoundHole
        /// cut when two of its arc edges close a loop and the period of the first face's first
        /// parametric direction is 2π. Its faces are then removed from the parent cut. For example,
        /// two half-cylinders sharing radius and origin whose arcs close a circle form one hole.
        /// </summary>
        private static void ExtractPossibleDrillCutsByGroupingCylindricalFaces(BoundingPlanes bp, List<CutInfo> newCuts, CutInfo cut, List<FaceInfo> cylindricalFaces)
        {
            foreach (var gCylF in cylindricalFaces.GroupBy(x => FaceUtils.GetCylindricalFaceRadius(x.F as CylindricalFace), new DoubleEqualityComparer()))
            {
                foreach (var gCylFByOrigin in gCylF.ToList().GroupBy(x => (x.F as CylindricalFace).Origin, new XYZEqualityComparer()))
                {
                    try
                    {
                        if (gCylFByOrigin.Count() > 1)
                        {
                            var oFaces = gCylFByOrigin.ToList();

                            var period = (oFaces[0].F as CylindricalFace).get_Period(0);

                            List<Edge> arcEdges = new List<Edge>();
                            oFaces.ForEach(cF => arcEdges.AddRange(cF.EdgesAll.FindAll(e => e.AsCurve() is Arc)));

                            var closedArcs = false;
                            for (int i = 0; i < arcEdges.Count; i++)
                            {
                                for (int j = 0; j < arcEdges.Count; j++)
                                {
                                    if (i != j)
                                    {
                                        if (CurveUtils.CheckIfLoopIsClosed(new List<Curve>() { arcEdges[i].AsCurve(), arcEdges[j].AsCurve() }))
                                        {
                                            closedArcs = true;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (closedArcs && DoubleUtilities.IsDoublesEqual(2 * Math.PI, period) && oFaces.All(x => DoubleUtilities.IsDoublesEqual((oFaces[0].F as CylindricalFace).get_Period(0), period)))
                            {
                                CutPosition position = CutPosition.None;
                                // The position comes from the bounding plane with the smallest
                                // angle to the axis of cylindricalFaces[0]; the hole cut gets no
                                // MainFace.
                                var plane = bp.FindPlaneBySmallestAngleToDirInRegardsOfRightPlane((cylindricalFaces[0].F as CylindricalFace).Axis, out position);
                                if (position != CutPosition.None && plane != null)
                                {
                                    CutInfo newCutInfo = new CutInfo();
                                    newCutInfo.CutFaces = oFaces;
                                    newCutInfo.Type = CutType.RoundHole;
                                    newCutInfo.Position = position;
                                    newCuts.Add(newCutInfo);

                                    cut.CutFaces.RemoveAll(x => oFaces.Any(y => y.GUID == x.GUID));

                                    // The parent cut is added once, by the caller after this
                                    // method returns.
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }

        #endregion

    }
}
