/*
 * Wraps a Revit element together with several candidate bounding-plane sets and derives its center
 * line, dimensions and side center lines from whichever set is in effect. BP picks among
 * BpOriginalGeometry, BPOriginal and the stored value, while the dimension properties prefer
 * BPOriginal directly. Nothing is cached, so each access recomputes its value from the current
 * plane sets.
 */
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.Revit.UnitUtilities;
using RalnoDor.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
  public class ParsedBeam : IParsedBeam
  {
    private Element _e;
    private BoundingPlanes _bp;

    public string ElementUID { get; set; }
    public Document Doc { get; set; }
    public Element E { get => _e; set => _e = value; }

    public PositionVectors ElementPv { get; set; }

    public PositionVectors PV { get; set; }
    public BoundingPlanes BPInitial { get; set; }

    /// <summary>
    /// The priority order is: BpOriginalGeometry, but only when UseBpOriginalGeometry is set and it
    /// exists; then BPOriginal; then the stored value. The setter writes only the stored value, so
    /// anything assigned here stays hidden while BPOriginal is non-null.
    /// </summary>
    public BoundingPlanes BP
    {
      get
      {
        if (UseBpOriginalGeometry && BpOriginalGeometry != null)
        {
          return BpOriginalGeometry;
        }
        if (BPOriginal != null)
        {
          return BPOriginal;
        }

        return _bp;
      }
      set => _bp = value;

    }

    public BoundingPlanes BPOriginal { get; set; }

    public BoundingPlanes BpByElementPv { get; set; }
    public bool UseBpOriginalGeometry { get; set; }
    public BoundingPlanes BpOriginalGeometry { get; set; }

    public BoundingFaces BF { get; set; }
    public List<FaceInfo> Faces { get; set; }


    public List<CutInfo> InitialCutouts { get; set; }

    /// <summary>
    /// Recomputed on every access; CenterLines and GetSideCenterLines each read it more than once.
    /// </summary>
    public Curve LC_by_Solids => CalculateLC();

    public double L_by_Solids => LC_by_Solids.ApproximateLength;

    public double W_by_Solids => (BPOriginal ?? BP).Back.DistanceTo((BPOriginal ?? BP).Front);

    public double H_by_Solids => (BPOriginal ?? BP).Top.DistanceTo((BPOriginal ?? BP).Bottom);

    public double L_by_Solids_PV => (BPOriginal ?? BP).Left.DistanceTo((BPOriginal ?? BP).Right);

    /// <summary>
    /// The _PV variants measure between the FenceSide/TableSide named planes, while the versions
    /// above use Back/Front and Top/Bottom.
    /// </summary>
    public double W_by_Solids_PV => (BPOriginal ?? BP).FenceSide.DistanceTo((BPOriginal ?? BP).FenceSideOp);

    public double H_by_Solids_PV => (BPOriginal ?? BP).TableSide.DistanceTo((BPOriginal ?? BP).TopSide);

    public Solid JoinedSolid { get; set; }
    public Curve CenterLOnFence => (BP ?? BPOriginal)?.CenterLOnFence;
    public Curve CenterLOnFenceOp => (BP ?? BPOriginal)?.CenterLOnFenceOp;
    public Curve CenterLOnTable => (BP ?? BPOriginal)?.CenterLOnTable;
    public Curve CenterLOnTop => (BP ?? BPOriginal)?.CenterLOnTop;


    /// <summary>
    /// Order is: main center line, then table, fence, top and opposite-fence center lines. Any that
    /// resolve to null are left out.
    /// </summary>
    public List<Curve> CenterLines
    {
      get
      {
        var res = new List<Curve>();
        if (LC_by_Solids != null) res.Add(LC_by_Solids);
        if (CenterLOnTable != null) res.Add(CenterLOnTable);
        if (CenterLOnFence != null) res.Add(CenterLOnFence);
        if (CenterLOnTop != null) res.Add(CenterLOnTop);
        if (CenterLOnFenceOp != null) res.Add(CenterLOnFenceOp);
        return res;
      }
    }


    public List<ConnectedParsedBeamInfo> ConnectedBeams { get; set; } = new List<ConnectedParsedBeamInfo>();

    public List<ConnectedParsedBeamInfo> IntersectingBeams { get; set; } = new List<ConnectedParsedBeamInfo>();

    public Dictionary<string, object> AdditionalCachedProperties { get; set; } = new Dictionary<string, object>();


    public ParsedBeam(Element e)
    {
      Doc = e?.Document;
      ElementUID = e?.UniqueId;
      E = e;
    }

    /// <summary>
    /// The plane set's own CenterL is tried first. Without it, the element's location curve is
    /// clipped between the Left and Right planes into a straight line. If either clip point is
    /// missing, the unclipped location curve is returned. When the location curve or an end plane
    /// is missing and BP exists, BP.CenterL is used instead.
    /// </summary>
    private Curve CalculateLC()
    {
      var result = (BPOriginal ?? BP)?.CenterL;
      if (result == null)
      {
        result = E.GetLocationCurveCurve();
        if (result != null && BP?.Left != null && BP?.Right != null)
        {
          var p1 = result.CurvePlaneIntersection(BP.Left, true);
          var p2 = result.CurvePlaneIntersection(BP.Right, true);
          if (p1 != null && p2 != null)
          {
            return LineUtils.NewLine(p1, p2);
          }
        }
        else if (BP != null)
        {
          result = BP.CenterL;
        }
      }
      
      return result;
    }


    /// <summary>
    /// Outputs: the beam center line and the side center lines, each projected onto a plane offset from its side.
    /// </summary>
    public List<Curve> GetSideCenterLines(double offset, bool includeLc = true)
    {
      // Each side center line is projected onto a plane parallel to its side and shifted by offset
      // along that side's normal. For example, an offset of 0.1 moves the table plane's origin 0.1
      // along TableSide.Normal. A negative offset shifts the plane the opposite way.
      var lines = new List<Curve>();

      if (includeLc && LC_by_Solids != null) lines.Add(LC_by_Solids);

      if (CenterLOnTable != null)
      {
        var projected = CenterLOnTable.CurveProjectionOnPlane((BP.TableSide.Origin + BP.TableSide.Normal * offset).NewPlane(BP.TableSide.Normal));
        if (projected != null)
        {
          lines.Add(projected);
        }

      }

      if (CenterLOnFence != null)
      {
        var projected = CenterLOnFence.CurveProjectionOnPlane((BP.FenceSide.Origin + BP.FenceSide.Normal * offset).NewPlane(BP.FenceSide.Normal));
        if (projected != null)
        {
          lines.Add(projected);
        }
      }

      if (CenterLOnTop != null)
      {
        var projected = CenterLOnTop.CurveProjectionOnPlane((BP.TopSide.Origin + BP.TopSide.Normal * offset).NewPlane(BP.TopSide.Normal));
        if (projected != null)
        {
          lines.Add(projected);
        }
      }

      if (CenterLOnFenceOp != null)
      {
        var projected = CenterLOnFenceOp.CurveProjectionOnPlane((BP.FenceSideOp.Origin + BP.FenceSideOp.Normal * offset).NewPlane(BP.FenceSideOp.Normal));
        if (projected != null)
        {
          lines.Add(projected);
        }
      }

      return lines;
    }
  }
}
