/*
 * Holds everything a part parser call needs: the part, its host element, position vectors, datum
 * plane and three flags (contour trimming, contour cut analysis, flipped frame vectors). The part,
 * vectors, plane and trim flag are fixed at construction. The host, the cut-analysis flag, the
 * bounding planes and the flip flag can still be changed afterwards.
 */
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.PartParsers
{
    public class PartParserArgs
    {
        public Part P { get; private set; }
        public Element PartHost { get; set; }
        public PositionVectors PV { get; private set; }
        public Plane DatumPlane { get; private set; }
        public bool TrimPanelContour { get; private set; }
        public bool AnalyzePanelContourForCuts { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns it.
        /// </summary>
        public BoundingPlanes BP { get; set; }
        public bool FrameVectorsFliped { get; set; }

        /// <summary>
        /// Every argument is stored as given, with no validation or copying.
        /// </summary>
        public PartParserArgs(Part part, Element partHost, PositionVectors pv, Plane datumPlane, bool trimPanelContour, bool analyzePanelContourForCuts, bool frameVectorsFliped)
        {
            P = part;
            PartHost = partHost;
            PV = pv;
            DatumPlane = datumPlane;
            TrimPanelContour = trimPanelContour;
            AnalyzePanelContourForCuts = analyzePanelContourForCuts;
            FrameVectorsFliped = frameVectorsFliped;
        }
    }
}
