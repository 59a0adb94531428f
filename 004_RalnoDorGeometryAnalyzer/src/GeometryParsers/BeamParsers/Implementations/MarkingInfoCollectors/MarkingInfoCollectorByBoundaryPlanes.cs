/*
 * Builds marking records where connected beams meet the side faces of a parsed beam. For each
 * connected beam, it takes the first boundary plane of the parsed beam that the connected beam's
 * center line crosses, skipping the Left and Right end planes. It then cuts the connected beam's
 * four long edges with that plane to get a rectangle, splits the rectangle into edges
 * perpendicular and parallel to the parsed beam's center line, and derives full-width edges and
 * center lines from them. Each resulting MarkingInfo also records which end of the connected beam
 * is nearer the crossing point.
 */
using System;
using System.Collections.Generic;
using RalnoDor.ElementExtentions;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.Utilities;
using RalnoDor.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.MarkingInfoCollectors
{
  public class MarkingInfoCollectorByBoundaryPlanes : IMarkingInfoCollector
  {
    DocumentContainer _docH;

    public MarkingInfoCollectorByBoundaryPlanes(DocumentContainer docH)
    {
      this._docH = docH;
    }

    /// <summary>
    /// A connected beam whose geometry throws is skipped; the markings of the other connected
    /// beams are kept.
    /// </summary>
    public List<MarkingInfo> CalculateBeamMarkings(IParsedBeam parsedBeam)
    {
      var result = new List<MarkingInfo>();
      try
      {
        if (!parsedBeam.ConnectedBeams.IsNullOrEmptyIList())
        {
          foreach (var connected in parsedBeam.ConnectedBeams)
          {
            try
            {
            // Keeps only the parsed beam's planes that the connected beam's center line actually
            // crosses, so unrelated faces never produce a marking.
            var resultWithoutArea = parsedBeam.BP.AllPlanes.FindAll(x => connected.Beam.LC_by_Solids.CurvePlaneIntersection(x, false) != null);

            if (resultWithoutArea != null && !resultWithoutArea.IsNullOrEmptyIList())
            {
              // End planes are excluded because a marking is wanted on a side face, and the side
              // is judged from the plane normal. When several side planes qualify, the first in
              // AllPlanes order wins.
              var plane = resultWithoutArea.Find(x => parsedBeam.BP.FindPositionByNormal(x.Normal) != Enums.CutPosition.Left && parsedBeam.BP.FindPositionByNormal(x.Normal) != Enums.CutPosition.Right);

              if (plane != null)
              {
                var point = connected.Beam.LC_by_Solids.CurvePlaneIntersection(plane, false);
                var position = parsedBeam.BP.FindPositionByNormal(plane.Normal);
                // None is rejected here as well, because a plane whose normal maps to no known
                // side cannot be placed on the beam.
                if (point != null && position != Enums.CutPosition.None && position != Enums.CutPosition.Left && position != Enums.CutPosition.Right)
                {
                  // All four edge points are needed to close the rectangle; if any edge misses the
                  // plane, this connected beam yields no marking.
                  var f2 = connected.Beam.BP.TableFenceL.CurvePlaneIntersection(plane, true);
                  var f3 = connected.Beam.BP.TableFenceOpositeL.CurvePlaneIntersection(plane, true);
                  var f4 = connected.Beam.BP.BoardTopFenceL.CurvePlaneIntersection(plane, true);
                  var f5 = connected.Beam.BP.BoardTopOpositeFenceL.CurvePlaneIntersection(plane, true);

                  if (f2 != null && f3 != null && f4 != null && f5 != null)
                  {
                    // Sequence that  creates loop (Rectangle)
                    var loop = new List<Curve>
                      {
                        LineUtils.NewLineBound(f2, f4),
                        LineUtils.NewLineBound(f4, f5),
                        LineUtils.NewLineBound(f5,f3),
                        LineUtils.NewLineBound(f3, f2)
                      };
                    // Each corner connects to the next and the last back to the first, so the
                    // order f2, f4, f5, f3 matters; swapping two points would give crossing
                    // diagonals instead of sides.
                    var oldLoop = loop.FindAll(x => x.IsLinesPerpendicular(parsedBeam.LC_by_Solids));
                    if (!oldLoop.IsNullOrEmptyIList())
                    {
                      
                      // Sorting along the Right normal gives the perpendicular edges a fixed
                      // order, so index 0 and index 1 mean the same side for every connected beam.
                      oldLoop = oldLoop.OrderCurvesByDirection(parsedBeam.BP.Right.Normal);
                      var oldLoopFullWidth = new List<Curve>();

                      Plane displacedPlane1 = null;
                      Plane displacedPlane2 = null;
                      // The two displaced planes bound the parsed beam's full width at this cut
                      // position. If either one is missing, the full-width list stays empty, but
                      // the marking is still recorded.
                      parsedBeam.BP.FindLeftRightSidePlanesForCutPossition(plane, ref displacedPlane1, ref displacedPlane2);

                      if (displacedPlane1 != null && displacedPlane2 != null)
                      {


                        foreach (var ol in oldLoop)
                        {
                          try
                          {
                            // Each perpendicular edge is rebuilt between the two displaced planes
                            // and then turned to keep its original direction. If one edge fails,
                            // only that edge is dropped.
                            var start = ol.CurvePlaneIntersection(displacedPlane1, true);
                            var end = ol.CurvePlaneIntersection(displacedPlane2, true);
                            var curveW = LineUtils.NewLineBound(start, end);
                            curveW = curveW.MakeCurveGoDirection(ol.GetVectorOfCurve());
                            oldLoopFullWidth.Add(curveW);
                          }
                          catch
                          {

                          }
                        }

                      }

                      Curve oldLoopFullWidthCenterLine = null;
                      // A center line is drawn only when exactly two full-width edges exist. It
                      // joins their midpoints, so it runs across between them.
                      if (oldLoopFullWidth.Count == 2)
                      {
                        var p1 = oldLoopFullWidth[0].GetMiddlePointOfCurve();
                        var p2 = oldLoopFullWidth[1].GetMiddlePointOfCurve();
                        oldLoopFullWidthCenterLine = LineUtils.NewLineBound(p1, p2);
                      }


                      // The 0.01 tolerance lets edges that are nearly parallel count as parallel;
                      // these are ordered along the FenceSide normal.
                      var oldLoopParallelToLc = loop.FindAll(x => x.AreParallel(parsedBeam.LC_by_Solids, 0.01));
                      oldLoopParallelToLc = oldLoopParallelToLc.OrderCurvesByDirection(parsedBeam.BP.FenceSide.Normal);

                      Curve oldLoopParallelToLcCenterLine = null;
                      if (!oldLoopParallelToLc.IsNullOrEmptyIList() && oldLoopParallelToLc.Count == 2)
                      {
                        var p1 = oldLoopParallelToLc[0].GetMiddlePointOfCurve();
                        var p2 = oldLoopParallelToLc[1].GetMiddlePointOfCurve();
                        var length = p1.DistanceTo(p2);
                        // This avoids building a line shorter than Revit's short-curve tolerance,
                        // which happens when the two parallel edges' midpoints almost coincide.
                        if (length.IsMoreOrEqual(parsedBeam.E.Document.Application.ShortCurveTolerance))
                        {
                          oldLoopParallelToLcCenterLine = LineUtils.NewLineBound(p1, p2);
                        }
                      }

                      

                      // The beam end is the end plane nearer the crossing point. For example,
                      // distances of 0.2 to Left and 3.0 to Right give Left, and equal distances
                      // give Right.
                      var distanceToLeft = point.DistanceTo(ProjectionUtils.PointProjectionOnPlane(connected.Beam.BP.Left, point));
                      var distanceToRight = point.DistanceTo(ProjectionUtils.PointProjectionOnPlane(connected.Beam.BP.Right, point));

                      var markingInfo = new MarkingInfo
                      {
                        MarkedUID = connected.Beam.E.UniqueId,
                        Beam = connected.Beam,
                        BeamEndPosition = distanceToLeft < distanceToRight ? Enums.CutPosition.Left : Enums.CutPosition.Right,
                        Point = point,
                        Position = position,
                        Loop=loop,
                        PerpedicularCurvesToLc=oldLoop,
                        PerpedicularCurvesToLcFullWidth = oldLoopFullWidth,
                        CenterParallelCurve = oldLoopFullWidthCenterLine,
                        ParallelCurvesToLc=oldLoopParallelToLc,
                        CenterCurvePerpedicularToLc = oldLoopParallelToLcCenterLine

                      };


                      result.Add(markingInfo);

                    }
                  }
                }
              }
            }
            }
            catch (Exception)
            {
            }

          }
        }
      }
      catch (Exception)
      {
        // A failure outside the per-beam handling discards any markings already collected and
        // returns an empty list.
        result = new List<MarkingInfo>();
      }

      
      return result;
    }
  }
}
