/*
 * Pairs a parsed beam with its cuts and any hosted details. ParsedBeamWithCutsAndReferences adds
 * reference data and forwards Cuts and BP to the wrapped beam.
 */
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.Utilities;
using RalnoDor.Utilities.Extensions;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
  public class ParsedBeamWithCuts : IParsedBeamWithCuts
  {
    public IParsedBeam ParsedBeam { get; set; }
    public List<ICut> Cuts { get; set; }
    public List<IParsedBeamWithCuts> HostedDetails { get; set; } = new List<IParsedBeamWithCuts>();
  }
  public class ParsedBeamWithCutsAndReferences
  {
    public IParsedBeamWithCuts ParsedBeam { get; set; }
    

    public List<ICut> Cuts
    {
      // When ParsedBeam is null or its cuts are empty, a fresh empty list is returned, so adding
      // to it does not change the wrapped beam. The setters require the wrapped chain to be
      // non-null.
      get => !ParsedBeam?.Cuts.IsNullOrEmptyIList() ?? false ? ParsedBeam?.Cuts : new List<ICut>();
      set => ParsedBeam.Cuts = value;
    }


    public BoundingPlanes BP
    {
      get => ParsedBeam?.ParsedBeam?.BP;
      set => ParsedBeam.ParsedBeam.BP = value;
    }
    public IEnumerable<PointAndReferenceEdgeFaceInfo> AllReferences { get; set; }
  }
}
