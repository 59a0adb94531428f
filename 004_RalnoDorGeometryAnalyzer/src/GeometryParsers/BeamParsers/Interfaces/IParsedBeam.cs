/*
 * Defines a parsed beam contract. It adds connected and intersecting beam lists, center lines for
 * four sides, and a method that returns side center lines at an offset, including LC by default.
 */
using RalnoDor.GeometryAnalyzer.Models;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IParsedBeam: IParsedElement
    {
        List<ConnectedParsedBeamInfo> ConnectedBeams { get; set; }

        List<ConnectedParsedBeamInfo> IntersectingBeams { get; set; }

        Curve CenterLOnFence { get; }
        Curve CenterLOnFenceOp { get; }
        Curve CenterLOnTable { get; }
        Curve CenterLOnTop { get; }
        List<Curve> CenterLines { get; }

        List<Curve> GetSideCenterLines(double offset, bool includeLc = true);
    }
}
