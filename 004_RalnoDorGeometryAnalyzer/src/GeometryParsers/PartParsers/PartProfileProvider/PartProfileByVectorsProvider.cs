/*
 * Builds a part's planar profile, an outer outline plus inner loops, on the datum plane given in
 * the parser arguments. For ordinary parts it projects every face edge onto the plane, splits the
 * edges where they cross and keeps only curves that sit in connected networks. Roof-hosted parts
 * go to a second provider, which instead rebuilds the outline from lines where clean-cut faces
 * meet the part's top and table planes. Both providers drop inner loops whose probe line crosses a
 * face facing against the plane normal, and both return null when a step yields nothing or throws.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Geometry; 
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Analyzers;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils.PartUtilities;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.PartParsers.PartProfileProvider
{
    public class PartProfileByVectorsProvider : IPartProfileByVectorsProvider
    {
        DocumentContainer _docH;
        public PartProfileByVectorsProvider(DocumentContainer docH)
        {
            _docH = docH;
        }
        /// <summary>
        /// Any exception in the steps below is swallowed, so callers get null instead of an
        /// exception.
        /// </summary>
        public ProfileByVectors Provide(PartParserArgs item)
        {
            try
            {
                // Roof hosts take the cut-plane path; a new provider instance is created on each
                // call.
                if (item.PartHost is RoofBase)
                {
                    return new PartProfileByVectorsProviderByCleanCutPlanesIntersections(_docH).Provide(item);
                }
                Transform facesTransf;
                var partFaces = item.P.GetFacesAll(out facesTransf);
                if (partFaces.IsNullOrEmptyIList() == false)
                {
                    var edges = new List<Curve>();
                    // Every edge of every face is projected onto the datum plane, and edges whose
                    // projection comes back null are skipped.
                    foreach (var f in partFaces)
                    {
                        foreach (var c in f.GetEdgesAsCurves())
                        {
                            var p = c.CurveProjectionOnPlane(item.DatumPlane);
                            if (p != null)
                                edges.Add(p);
                        }
                    }
                    edges = edges.RemoveDuplicates();
                    // Duplicates from shared face edges are removed first, then curves are split
                    // at their crossings using the application's short curve tolerance.
                    var divided = edges.DivideCurvesByIntersections(_docH.Doc.Application.ShortCurveTolerance);
                    if (divided.IsNullOrEmptyIList() == false)
                    {
                        divided = divided.Distinct();
                        // After Distinct, pieces that are parallel and connected are merged by
                        // ConnectecConnectedParallelCurves.
                        divided = divided.ConnectecConnectedParallelCurves();


                        // The edges list is reused to collect the filtered curves.
                        edges.Clear();
                        foreach (var c in divided)
                        {
                            var connectedCurves = divided.GetConnectedCurvesOnEndsOfCurve(c);
                            List<Curve> hostEdgeWithConnected = new List<Curve> { c };
                            hostEdgeWithConnected.AddRange(connectedCurves ?? new List<Curve>());
                            // A curve is kept if more than one curve touches its ends, or if it
                            // and its neighbours close a loop. For example, a stub touching one
                            // other segment at one end, not closing a loop, is dropped. A null
                            // neighbour list compares as not greater than 1.
                            if (connectedCurves?.Count > 1 || hostEdgeWithConnected.IsClosedLoop())
                                edges.Add(c);
                        }
                        edges = edges.RemoveDuplicates();
                        // The profile is built from the filtered curves, oriented by the position
                        // vectors PV.
                        var profileByVectors = ProfileByVectorsAnalyzer.GetProfileByVectors(edges, item.DatumPlane, item.PV, false, _docH.Doc);
                        if (profileByVectors.InnerClosedLoops.IsNullOrEmptyIList() == false)
                        {
                            var innerClosedLoopsForRemove = new List<List<Curve>>();
                            var planeDir = item.DatumPlane.Normal;
                            // Only faces whose normal equals the reversed datum normal are probed;
                            // with none, no inner loop is removed.
                            var faces = partFaces.FindAll(x => x.GetNormal().AreEqual(planeDir.Negate()));
                            if (faces.IsNullOrEmptyIList() == false)
                            {
                                foreach (var innerClosedLoop in profileByVectors.InnerClosedLoops)
                                {
                                    var centerOfInner = innerClosedLoop.GetCenter();
                                    // A line running 100000 units each way along the plane normal
                                    // through the loop center is tested against those faces. Any
                                    // hit marks the loop for removal and skips the per-edge
                                    // probes.
                                    if (LineUtils.NewLineBound(centerOfInner + planeDir * 100000d, centerOfInner + planeDir.Negate() * 100000d)
                                        .GetIntersectingFaces(faces).IsNullOrEmptyIList() == false)
                                    {
                                        innerClosedLoopsForRemove.Add(innerClosedLoop);
                                        continue;
                                    }
                                    // If the center misses, a point beside each edge's midpoint is
                                    // probed. The first hit marks the loop and stops the probing.
                                    // An exception on one edge skips only that edge.
                                    foreach (var innerOfClosed in innerClosedLoop)
                                    {
                                        try
                                        {
                                            var middlePoint = innerOfClosed.MiddlePoint();
                                            XYZ stepDirection = null;
                                            if (innerOfClosed is Arc)
                                            {
                                                // For an arc, the step runs from the arc's center
                                                // toward the loop center.
                                                stepDirection = (innerOfClosed as Arc).Center.GetVector(centerOfInner);
                                            }
                                            else
                                            {
                                                // For a line, the direction from the loop center to
                                                // the line is reversed; a null direction leaves the
                                                // edge unprobed.
                                                stepDirection = centerOfInner.DirectionToLine(innerOfClosed)?.Negate();
                                            }
                                            if (stepDirection != null)
                                            {
                                                // A line edge's midpoint is moved 0.00985 along the
                                                // step. An arc adds 0.013123359580052493, giving
                                                // about 0.02297.
                                                var offsetDist = 0.00985d;
                                                if (innerOfClosed is Arc)
                                                {
                                                    offsetDist = offsetDist + 0.013123359580052493d;
                                                }
                                                middlePoint = middlePoint + stepDirection * offsetDist;
                                                // The same long normal line is cast through the
                                                // shifted point.
                                                if (LineUtils.NewLineBound(middlePoint + planeDir * 100000d, middlePoint + planeDir.Negate() * 100000d)
                                                   .GetIntersectingFaces(faces).IsNullOrEmptyIList() == false)
                                                {
                                                    innerClosedLoopsForRemove.Add(innerClosedLoop);
                                                    break;
                                                }
                                            }
                                        }
                                        catch
                                        { }
                                    }
                                }
                            }
                            // Marked loops are removed from InnerLoops by AreEqual comparison, so
                            // every equal entry goes.
                            profileByVectors.InnerLoops.RemoveAll(inner => innerClosedLoopsForRemove.Any(x => inner.AreEqual(x)));
                        }
                        // Curves are made contiguous only after pruning, and the profile is
                        // returned even when nothing was pruned.
                        ProfileByVectorsAnalyzer.MakeCurvesContiguous(profileByVectors, true);
                        return profileByVectors;
                    }
                }
            }
            catch (Exception)
            { }
            // Reached on an exception, when the part has no faces, or when splitting gave no
            // curves.
            return null;
        }
    }


    /// <summary>
    /// Provider used for roof-hosted parts. It rebuilds the outline from where each clean-cut
    /// face's center plane meets the part's top and table faces, rather than projecting face edges.
    /// </summary>
    public class PartProfileByVectorsProviderByCleanCutPlanesIntersections : IPartProfileByVectorsProvider
    {
        DocumentContainer _docH;

        public PartProfileByVectorsProviderByCleanCutPlanesIntersections(DocumentContainer docH)
        {
            _docH = docH;
        }
        public ProfileByVectors Provide(PartParserArgs item)
        {
            //RoofProfileByVectors
            try
            {
                Transform partFacesTransform;
                var partFaces = item.P.GetFacesAll(out partFacesTransform);
                if (partFaces.IsNullOrEmptyIList() == false)
                {
                    // The front and back planes come from the faces on the PV top and table sides,
                    // using each face's normal and untransformed origin.
                    var topFace = PartUtilities.GetPartFrontFace(partFaces, partFacesTransform, item.PV.TopSide);
                    var tableFace = PartUtilities.GetPartFrontFace(partFaces, partFacesTransform, item.PV.TableSide);
                    var frontPlane = PlaneUtils.NewPlane(FaceUtils.GetNormal(topFace), FaceUtils.GetNotTransformedOrigin(topFace));
                    var backPlane = PlaneUtils.NewPlane(FaceUtils.GetNormal(tableFace), FaceUtils.GetNotTransformedOrigin(tableFace));

                    var infos = partFaces.Select(x => new Models.FaceInfo(x, item.P, partFacesTransform)).ToList();
                    // All face infos are passed as both candidate lists, bounded by the front and
                    // back planes.
                    var cutInfo = Models.CutInfo.FindCleanCutFaces(infos, infos, new ValueObjects.BoundingPlanes { Front = frontPlane, Back = backPlane });

                    if (cutInfo.IsNullOrEmptyIList() == false)
                    {
                        // The top face center is the reference point for choosing each cut's edge.
                        var c = FaceUtils.GetFaceCenter(topFace, null);
                        var edges = new List<Curve>();
                        var directionLines = new List<Tuple<XYZ, XYZ, Curve>>();
                        foreach (var ci in cutInfo)
                        {
                            var backEdge = ci.PlaneByCenter.Intersect(backPlane);
                            var topEdge = ci.PlaneByCenter.Intersect(frontPlane);
                            // A cut contributes only if its center plane meets both planes.
                            if (backEdge != null && topEdge != null)
                            {
                                // The back edge is moved onto the front plane through its
                                // projected origin, so both candidate edges lie in one plane.
                                backEdge =
                                    PlaneExtensions.Project(frontPlane, backEdge.Origin)?.NewLine(backEdge.Direction(), false);
                                var direction = c.DirectionToLine(backEdge);

                                // Of the front edge and the moved back edge, the one ordered last
                                // along the direction from the top face center is kept.
                                var topEdgeY = new List<Curve> { topEdge, backEdge }
                                  .OrderCurvesByDirection(direction, true).LastOrDefault();

                                // The kept edge is rebuilt through the perpendicular projection of
                                // the cut's point C, keeping its direction.
                                var projectedCenter = ProjectionUtils.GetPointProjectedPerpendicular(topEdgeY, ci.C);
                                topEdgeY = projectedCenter.NewLine(topEdgeY.Direction(), false);

                                // Each tuple holds one cut's anchor point, direction and line.
                                directionLines.Add(new Tuple<XYZ, XYZ, Curve>(projectedCenter, topEdgeY.Direction(), topEdgeY));
                                edges.Add(topEdgeY);
                            }
                        }
                        if (directionLines.IsNullOrEmptyIList() == false)
                        {
                            List<Curve> outerCurves = new List<Curve>();
                            foreach (var dLine in directionLines)
                            {
                                // Only edges that are not parallel to this cut, in either sense,
                                // can bound it.
                                var forIntersection = edges.FindAll(l =>
                                !l.Direction().AreEqualInAnyDirection(dLine.Item2));
                                // Rays 1000000 long are cast both ways from the anchor, and the
                                // nearest hit on each side becomes a segment end. For example,
                                // hits at 3 and 8 on one side and 5 on the other give a segment
                                // from the 3 hit to the 5 hit.
                                var ints = IntersectionUtils.GetIntersectionsWithCurves(forIntersection, dLine.Item1.NewLine(dLine.Item1.OffsetPoint(dLine.Item2, 1000000d), true));
                                var intsneg = IntersectionUtils.GetIntersectionsWithCurves(forIntersection, dLine.Item1.NewLine(dLine.Item1.OffsetPoint(dLine.Item2.Negate(), 1000000d), true));
                                // A cut missing a hit on either side adds no segment.
                                if (ints.IsNullOrEmptyIList() == false && intsneg.IsNullOrEmptyIList() == false)
                                {
                                    var first = dLine.Item1.FindNearestPoint(ints);
                                    var second = dLine.Item1.FindNearestPoint(intsneg);
                                    if (first != null && second != null)
                                    {
                                        outerCurves.Add(first.NewLine(second, true));
                                    }
                                }
                            }
                            if (!outerCurves.IsNullOrEmptyIList())
                            {
                                outerCurves = outerCurves.RemoveDuplicates();
                                outerCurves = outerCurves.ConnectecConnectedParallelCurves();
                                // Segments are deduplicated and parallel connected pieces are
                                // merged before they are chained into a contiguous outline.
                                var contig = outerCurves.GetContiguosCurves(true);

                                if (contig.IsNullOrEmptyIList() == false)
                                {

                                    // The outer profile is built from the contiguous outline.
                                    var pV = ProfileByVectorsAnalyzer.GetProfileByVectors(contig, item.DatumPlane, item.PV, false, _docH.Doc);
                                    if (pV != null)
                                    {
                                        // Inner loops are taken from the top face's own edges,
                                        // because the rebuilt outline holds only cut lines.
                                        var forInners = ProfileByVectorsAnalyzer.GetProfileByVectors(FaceUtils.GetEdgesAsCurves(topFace), item.DatumPlane, item.PV, false, _docH.Doc);
                                        if (forInners != null && forInners.InnerClosedLoops.IsNullOrEmptyIList() == false)
                                        {
                                            var innerClosedLoopsForRemove = new List<List<Curve>>();
                                            var planeDir = item.DatumPlane.Normal;
                                            var faces = partFaces.FindAll(x => x.GetNormal().AreEqual(planeDir.Negate()));
                                            if (faces.IsNullOrEmptyIList() == false)
                                            {
                                                foreach (var innerClosedLoop in forInners.InnerClosedLoops)
                                                {
                                                    var centerOfInner = innerClosedLoop.GetCenter();
                                                    // This uses the same covering test as the general
                                                    // path, but only at the loop center, with no probes
                                                    // beside each edge.
                                                    if (LineUtils.NewLineBound(centerOfInner + planeDir * 100000d, centerOfInner + planeDir.Negate() * 100000d)
                                                        .GetIntersectingFaces(faces).IsNullOrEmptyIList() == false)
                                                    {
                                                        innerClosedLoopsForRemove.Add(innerClosedLoop);
                                                    }
                                                }
                                            }
                                            forInners.InnerLoops.RemoveAll(inner => innerClosedLoopsForRemove.Any(x => inner.AreEqual(x)));
                                            // pV's inner loops are replaced only here; when
                                            // forInners has no inner closed loops, pV keeps its
                                            // own.
                                            pV.InnerLoops = forInners.InnerLoops;
                                        }
                                        return pV;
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
            // Reached on an exception or when any stage above produced nothing.
            return null;
        }
    }
}
