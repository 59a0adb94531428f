using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;
using RalnoDor.ElementUtils;
using RalnoDor.ElementExtentions;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CleanCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.VCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using Xunit;
using static RalnoDor.Tests.Geometry.Shapes;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    /// <summary>
    /// A beam along X (0 to 4, 0.2 wide, 0.3 high) whose left end is a pointed V, whose right end is cut on the slant,
    /// with a rectangular hole (x 1 to 1.4) and a round one (at x 2.5) through it from top to bottom; the host hands its
    /// faces over, with the faces that share an edge joined.
    /// </summary>
    public class FaceCutsTests
    {
        private const double W = 0.1, H = 0.15;

        private static XYZ P(double x, double y, double z) => new XYZ(x, y, z);

        private static IParsedElement CutBeam(out List<FaceInfo> faces)
        {
            var document = new Document();
            var beam = Framing.Beam(document, P(0, 0, 0), P(4, 0, 0));
            var top = Face(P(0.1, -W, H), P(4, -W, H), P(4, W, H), P(0.1, W, H));
            var bottom = Face(P(0.1, -W, -H), P(0.1, W, -H), P(3.8, W, -H), P(3.8, -W, -H));
            var front = Face(P(0, -W, 0), P(0.1, -W, -H), P(3.8, -W, -H), P(4, -W, H), P(0.1, -W, H));
            var back = Face(P(0.1, W, H), P(4, W, H), P(3.8, W, -H), P(0.1, W, -H), P(0, W, 0));
            var vUp = Face(P(0, -W, 0), P(0.1, -W, H), P(0.1, W, H), P(0, W, 0));
            var vDown = Face(P(0, -W, 0), P(0, W, 0), P(0.1, W, -H), P(0.1, -W, -H));
            var end = Face(P(3.8, -W, -H), P(3.8, W, -H), P(4, W, H), P(4, -W, H));
            var walls = new[]
            {
                Face(P(1, -0.05, -H), P(1, 0.05, -H), P(1, 0.05, H), P(1, -0.05, H)),
                Face(P(1, -0.05, -H), P(1, -0.05, H), P(1.4, -0.05, H), P(1.4, -0.05, -H)),
                Face(P(1.4, -0.05, -H), P(1.4, -0.05, H), P(1.4, 0.05, H), P(1.4, 0.05, -H)),
                Face(P(1, 0.05, -H), P(1.4, 0.05, -H), P(1.4, 0.05, H), P(1, 0.05, H))
            };
            CurveLoop Circle(double z) => CurveLoop.Create(new List<Curve>() { Arc.Create(P(2.46, 0, z), P(2.54, 0, z), P(2.5, 0.04, z)), Arc.Create(P(2.54, 0, z), P(2.46, 0, z), P(2.5, -0.04, z)) });
            var drill = new CylindricalFace(P(2.5, 0, 0), XYZ.BasisZ, P(0.04, 0, 0), Circle(H), Circle(-H));
            beam.SetGeometry(new GeometryElement(new[] { new Solid(new Face[] { top, bottom, front, back, vUp, vDown, end, drill }.Concat(walls).ToList()) }));

            var parsed = Framing.Parser(new BeamParser(null)).Parse(beam, Transform.Identity);
            FaceInfo Info(Face face) => parsed.Faces.Single(x => x.F == face);
            void Join(Face a, params Face[] others) => others.ToList().ForEach(b => { Info(a).JoinedFaces.Add(new JoinedFacesInfo() { JoinedFace = Info(b) }); Info(b).JoinedFaces.Add(new JoinedFacesInfo() { JoinedFace = Info(a) }); });
            Join(top, walls.Concat(new Face[] { drill, vUp }).ToArray());
            Join(bottom, walls.Concat(new Face[] { drill, vDown }).ToArray());
            Join(vUp, vDown);
            for (var i = 0; i < 4; i++)
                Join(walls[i], walls[(i + 1) % 4]);
            faces = parsed.Faces.ToList();
            return parsed;
        }

        private static List<CutInfo> PreCollected(out IParsedElement parsed)
        {
            var element = parsed = CutBeam(out var faces);
            var cuts = new CutsPrecollector(new DocumentContainer(parsed.Doc)).CollectPossibleCuts(parsed, faces);
            cuts.ForEach(x => x.HostSolidData = element);
            return cuts;
        }

        [Fact]
        public void BeamFacesArePreCollectedBySide()
        {
            var cuts = PreCollected(out var parsed);

            Assert.Equal(new[] { (CutType.StartCut, CutPosition.Left, 1), (CutType.StartCut, CutPosition.Left, 1), (CutType.EndCut, CutPosition.Right, 1), (CutType.VCut, CutPosition.Left, 2),
                (CutType.EndCut, CutPosition.Right, 1), (CutType.Undifiend, CutPosition.FenceSide, 4), (CutType.Undifiend, CutPosition.FenceSide, 1) }, cuts.Select(x => (x.Type, x.Position, x.CutFaces.Count)));
            Assert.Equal(new[] { parsed.BF.TopFaces[0] }, cuts.Skip(5).Select(x => x.MainFace).Distinct());
        }

        [Fact]
        public void OnlyAnIShapedSectionMakesAnIBeam()
        {
            var beam = Framing.Beam(new Document(), P(0, 0, 0), P(4, 0, 0));

            Assert.False(BeamUtils.IsIBeamByProfile(beam));
            beam.Symbol.StructuralSection = new StructuralSection(StructuralSectionShape.RectangleHSS);
            Assert.False(BeamUtils.IsIBeamByProfile(beam));
            beam.Symbol.StructuralSection = new StructuralSection(StructuralSectionShape.IWideFlange);
            Assert.True(BeamUtils.IsIBeamByProfile(beam));
        }

        [Fact]
        public void CleanCutIsMeasuredFromItsFaceAndTheBeamPlanes()
        {
            var cuts = PreCollected(out var parsed);

            var cut = (MachineOperation)new CleanCutParserBTL().Calculate(parsed, cuts[2]).Single();

            Assert.Equal((CutType.Cut, 56.31, 90d), (cut.Type, System.Math.Round(cut.Angle * 180 / System.Math.PI, 2), System.Math.Round(cut.Bevel * 180 / System.Math.PI, 9)));
            AssertPoint(P(4, W, H), cut.InsertionPoint);
            Assert.Equal((4d, 0.2, 0.3), (System.Math.Round(cut.DistanceFromStart1, 9), System.Math.Round(cut.CutDepth, 9), System.Math.Round(cut.CutWidth, 9)));
            Assert.Null(new CleanCutParserBTL().Calculate(parsed, new CutInfo() { CutFaces = parsed.BF.TopFaces, Position = CutPosition.Right }));
            Assert.Equal(0, ((MachineOperation)new CleanCutParserBTL().Calculate(parsed, new CutInfo() { Position = CutPosition.Left }).Single()).DistanceFromStart1);
        }

        [Fact]
        public void VCutIsRecognisedAtItsEndAndNotFromOtherFaces()
        {
            var cuts = PreCollected(out var parsed);

            var cut = (VCutOperation)new VCutParserFrontBackHundegger().Calculate(parsed, cuts[3]).Single();

            Assert.Equal((CutType.VCut, VectorDirection.Right), (cut.Type, cut.Orientation));
            Assert.Equal(0, cut.DistanceFromStart1, 9);
            Assert.Empty(new VCutParserFrontBackHundegger().Calculate(parsed, cuts[5]));
        }

        [Fact]
        public void RectangularHoleIsMeasuredThroughTheBeam()
        {
            var cuts = PreCollected(out var parsed);

            var hole = (RectHoleCut)new GeneralRectHoleCutParser().Calculate(parsed, cuts[5]).Single();

            Assert.Equal((CutType.RectangularOpening, 0.4, 0.1, 0.3), (hole.Type, System.Math.Round(hole.CutLenght, 9), System.Math.Round(hole.CutWidth, 9), System.Math.Round(hole.CutDepth, 9)));
            AssertPoint(P(1.2, 0, H), hole.InsertionPoint);
            Assert.Empty(new GeneralRectHoleCutParser().Calculate(parsed, cuts[6]));
        }

        [Fact]
        public void RoundHoleIsMeasuredFromItsCylinder()
        {
            var cuts = PreCollected(out var parsed);

            var drill = (DrillCut)new RoundCutParserGeneral().Calculate(parsed, cuts[6]).Single();

            Assert.Equal((CutType.RoundOpening, 0.08, 0.3), (drill.Type, System.Math.Round(drill.Diameter, 9), System.Math.Round(drill.Depth, 9)));
            AssertPoint(P(2.5, 0, H), drill.InsertionPoint);
            Assert.Empty(new RoundCutParserGeneral().Calculate(parsed, cuts[5]));
        }
    }
}
