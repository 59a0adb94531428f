using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    /// <summary>
    /// The beams whose centre line, seen from above, ends on the beam's centre line: the lines meet on the beam's
    /// line, at an end of the other's. An end counts within half the beam's larger section size, so a beam that stops
    /// at the beam's side is found too.
    /// </summary>
    public class ConnectedParsedBeamsCollectorByLocationLineIntersectionsAtEndsAndProjectionOnHorizontalPlane : IConnectedParsedBeamsCollector
    {
        public List<ConnectedParsedBeamInfo> CollectConnectedBeams(IParsedBeam beamM, List<IParsedBeam> otherBeams)
        {
            var result = new List<ConnectedParsedBeamInfo>();
            var horizontal = PlaneUtils.NewPlane(XYZ.BasisZ, XYZ.Zero);
            var main = beamM.LC_by_Solids?.CurveProjectionOnPlane(horizontal);
            if (main == null)
            {
                return result;
            }
            var alongMain = PlaneUtils.NewPlane(main.GetVectorOfCurve().CrossProduct(XYZ.BasisZ), main.GetEndPoint(0));
            var tolerance = Math.Max(beamM.W_by_Solids, beamM.H_by_Solids) / 2 + CurveUtils.Tolerance;
            foreach (var other in otherBeams.FindAll(x => x != beamM))
            {
                var line = other.LC_by_Solids?.CurveProjectionOnPlane(horizontal);
                var point = line == null ? null : IntersectionUtils.CurvePlaneIntersection(line, alongMain, true);
                if (point != null && main.Distance(point) <= tolerance && Math.Min(point.DistanceTo(line.GetEndPoint(0)), point.DistanceTo(line.GetEndPoint(1))) <= tolerance)
                {
                    result.Add(new ConnectedParsedBeamInfo() { Beam = other });
                }
            }
            return result;
        }
    }
}
