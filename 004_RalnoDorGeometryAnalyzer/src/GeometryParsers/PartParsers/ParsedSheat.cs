/*
 * Holds the parsed geometry state of one Revit element: the element with its document and unique
 * id, position vectors, several bounding-plane sets, faces, a joined solid and cut lists. The
 * length, width and height properties are recomputed on every read from BPOriginal when it is set,
 * otherwise from BP.
 */
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.PartParsers
{
    public class ParsedSheat : IParsedSheat, IParsedElement
    {
        #region Public Properties

        Element _e;

        public string ElementUID { get; set; }
        public Document Doc { get; set; }
        public Element E
        {
            get => _e; set => _e = value;
        }
        public PositionVectors ElementPv { get; set; }
        public PositionVectors PV { get; set; }
        public BoundingPlanes BPInitial { get; set; }
        public BoundingPlanes BP { get; set; }
        public BoundingPlanes BPOriginal { get; set; }
        public BoundingPlanes BpByElementPv { get; set; }
        public bool UseBpOriginalGeometry { get; set; }
        public BoundingPlanes BpOriginalGeometry { get; set; }
        public Solid JoinedSolid { get; set; }
        public List<FaceInfo> Faces { get; set; }
        public BoundingFaces BF { get; set; }
        /// <summary>
        /// Both cut lists start empty rather than null.
        /// </summary>
        public List<CutInfo> InitialCutouts { get; set; } = new List<CutInfo>();
        public List<ICut> Cuts { get; set; } = new List<ICut>();

        /// <summary>
        /// Null when both BPOriginal and BP are null, so L_by_Solids then yields 0.
        /// </summary>
        public Curve LC_by_Solids => (BPOriginal ?? BP)?.CenterL;

        public double L_by_Solids => LC_by_Solids?.ApproximateLength ?? 0;
        /// <summary>
        /// Has no null fallback, so BPOriginal or BP must be assigned before reading.
        /// </summary>
        public double W_by_Solids => (BPOriginal ?? BP).Back.DistanceTo((BPOriginal ?? BP).Front);
        public double H_by_Solids => (BPOriginal ?? BP).Top.DistanceTo((BPOriginal ?? BP).Bottom);


        /// <summary>
        /// These variants measure between the Left/Right, FenceSide/FenceSideOp and
        /// TableSide/TopSide planes instead of Back/Front and Top/Bottom.
        /// </summary>
        public double L_by_Solids_PV => (BPOriginal ?? BP).Left.DistanceTo((BPOriginal ?? BP).Right);
        public double W_by_Solids_PV => (BPOriginal ?? BP).FenceSide.DistanceTo((BPOriginal ?? BP).FenceSideOp);
        public double H_by_Solids_PV => (BPOriginal ?? BP).TableSide.DistanceTo((BPOriginal ?? BP).TopSide);

        public BoundaryPointsByFrame CornerPoints { get; set; }
        public ProfileByVectors ProfileContour { get; set; }

        #endregion
        /// <summary>
        /// Not initialized, so it stays null until assigned.
        /// </summary>
        public Dictionary<string, object> AdditionalCachedProperties { get; set; }
        #region Ctors

        /// <summary>
        /// A null element leaves Doc and ElementUID null rather than throwing.
        /// </summary>
        public ParsedSheat(Element e)
        {
            Doc = e?.Document;
            ElementUID = e?.UniqueId;
            E = e;
        }

        #endregion
    }
}
