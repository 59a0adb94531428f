/*
 * Drives the beam parsers over beams built by the test helper Framing and checks what they derive:
 * sizes, bounding planes, faces, centre lines and CNC part values. Most tests use a beam 4 long
 * along X from the origin, 0.2 wide and 0.3 high. Other tests swap the parser through
 * Framing.Parser, pass a transform, or strip the beam's geometry. Each test makes its own
 * Document, so nothing carries over between tests.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Xunit;
using static RalnoDor.Tests.ElementUtils.Model;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    public class BeamParserTests
    {
        [Fact]
        public void BeamIsParsedIntoItsPlanesFacesLinesSizesAndCncPart()
        {
            var beam = Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0));
            beam.AddParameter(new Parameter("CNC Part Number", "12"));

            var parsed = Framing.Parse(beam);

            // Length, width and height come from the solids as 4, 0.2 and 0.3, rounded to 9 places
            // to drop floating error. b() and h() give the same width and height.
            Assert.Equal(new[] { 4, 0.2, 0.3 }, new[] { parsed.L_by_Solids, parsed.W_by_Solids, parsed.H_by_Solids }.Select(x => System.Math.Round(x, 9)));
            Assert.Equal(new[] { 0.2, 0.3 }, new[] { parsed.b(), parsed.h() });
            AssertPoint(new XYZ(4, 0, 0), parsed.End_P_by_Solids());
            // The middle of the fence centre line lies at z = 0.15, half of the 0.3 height above
            // the location line.
            AssertPoint(new XYZ(2, 0, 0.15), parsed.CenterLOnFence.Evaluate(0.5, true));
            // A box beam gives one face on each of its six sides, so six faces in all.
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { parsed.BF.LeftFaces, parsed.BF.RightFaces, parsed.BF.TopFaces, parsed.BF.BottomFaces, parsed.BF.FrontFaces, parsed.BF.BackFaces }.Select(x => x.Count));
            Assert.Equal(6, parsed.Faces.Count);
            // With CNC Part Number set to 12, the part number is read from it, while the part name
            // falls back to the element id.
            Assert.Equal(("12", beam.Id.IntegerValue.ToString()), (parsed.BeamCNCPartNumberOrId(), parsed.BeamCNCPartNameOrId()));
        }

        [Fact]
        public void SideCenterLinesAreOffsetOutOfTheirSides()
        {
            var parsed = Framing.Parse(Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0)));

            // An offset of 1 gives four side centre lines. The first starts at y = 1.1, which is 1
            // beyond the side at y = 0.1, half of the 0.2 width. The parsed beam keeps five centre
            // lines.
            var lines = parsed.GetSideCenterLines(1, false);

            Assert.Equal(4, lines.Count);
            AssertPoint(new XYZ(0, 1.1, 0), lines[0].GetEndPoint(0));
            Assert.Equal(5, parsed.CenterLines.Count);
        }

        [Fact]
        public void OriginalPlanesOutrankTheParsedOnes()
        {
            var parsed = (ParsedBeam)Framing.Parse(Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0)));
            var original = parsed.BP;
            // BPOriginal and BpByElementPv both get the same freshly parsed planes, which are then
            // moved up by 1.
            parsed.BPOriginal = parsed.BpByElementPv = new BoundingPlanesParser().Parse(parsed.PV, parsed.Faces, null);
            parsed.BPOriginal.ApplyTransform(Transform.CreateTranslation(new XYZ(0, 0, 1)));

            // Once BP is set to null, BP hands back BPOriginal. The length centre line therefore
            // reads (2,0,1) at its middle and no longer uses the first planes.
            parsed.BP = null;

            Assert.Same(parsed.BPOriginal, parsed.BP);
            AssertPoint(new XYZ(2, 0, 1), parsed.LC_by_Solids.Evaluate(0.5, true));
            Assert.NotSame(original, parsed.BP);
        }

        [Fact]
        public void OnlyDetailsWhosePointIsInsideTheBeamAreFound()
        {
            var document = new Document();
            var parsed = Framing.Parse(Framing.Beam(document, new XYZ(0, 0, 0), new XYZ(4, 0, 0)));
            // The first detail's location point (1,0.1,0.15) lies within the beam and is found.
            // The second, at y = 0.3, lies outside the 0.1 half width and is not found.
            var inside = document.AddElement(new Element() { Location = new LocationPoint(new XYZ(1, 0.1, 0.15)) }).WithBox(new XYZ(0.9, 0, 0), new XYZ(1.1, 0.2, 0.2));
            document.AddElement(new Element() { Location = new LocationPoint(new XYZ(2, 0.3, 0)) }).WithBox(new XYZ(1.9, 0.1, 0), new XYZ(2.1, 0.4, 0.1));

            Assert.Equal(new[] { inside }, parsed.FindElementsByLocationPointInsideBoundary());
        }

        [Fact]
        public void CncPartNumberFallsBackToTheIdWhereItIsNoNumber()
        {
            var document = new Document();
            var parsed = Framing.Parse(Framing.Beam(document, new XYZ(0, 0, 0), new XYZ(4, 0, 0)));
            var id = parsed.E.Id.IntegerValue;
            // An empty CNC Part Number gives the id as the integer-or-id value and -1 as the
            // number. A non-numeric A7 gives the id for both, and 7 gives 7 for both.
            var number = parsed.E.AddParameter(new Parameter("CNC Part Number", ""));

            Assert.Equal((id, -1), (parsed.BeamCNCPartNumberOrIdInteger(), parsed.BeamCNCPartNumberAsInt()));
            number.Set("A7");
            Assert.Equal((id, id), (parsed.BeamCNCPartNumberOrIdInteger(), parsed.BeamCNCPartNumberAsInt()));
            number.Set("7");
            Assert.Equal((7, 7), (parsed.BeamCNCPartNumberOrIdInteger(), parsed.BeamCNCPartNumberAsInt()));
        }

        [Fact]
        public void PositionVectorsOnlyParserBoundsTheLocationLine()
        {
            var beam = Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(0, 3, 0));

            // With position vectors only, the parser bounds the location line. It puts the right
            // plane at the end (0,3,0) facing +Y, gives a length of 3 and leaves Faces null.
            var parsed = new BeamParserOnlyPositionVectors() { PositionVectorsCalculatorProvider = Framing.BeamVectors() }.Parse(beam, Transform.Identity);

            AssertPoint(new XYZ(0, 3, 0), parsed.BP.Right.Origin);
            AssertPoint(XYZ.BasisY, parsed.BP.Right.Normal);
            Assert.Equal(3, parsed.L_by_Solids, 9);
            Assert.Null(parsed.Faces);
        }

        [Fact]
        public void ParsersGiveNullForAnElementWithoutSolids()
        {
            var beam = Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0));
            // Without geometry there are no solids, so both the default parser and the
            // bounding-planes parser return null.
            beam.SetGeometry(null);

            Assert.Null(Framing.Parse(beam));
            Assert.Null(Framing.Parser(new BeamParserOnlyBoundingPlanes()).Parse(beam, Transform.Identity));
        }

        [Fact]
        public void BeamMovedByTheTransformIsBoundedWhereItWasMovedTo()
        {
            var beam = Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0));

            // A translation of 10 along X moves the bounding planes, so the middle of the centre
            // line lands at (12,0,0) instead of (2,0,0).
            var parsed = Framing.Parser(new BeamParserOnlyBoundingPlanes()).Parse(beam, Transform.CreateTranslation(new XYZ(10, 0, 0)));

            AssertPoint(new XYZ(12, 0, 0), parsed.BP.CenterL.Evaluate(0.5, true));
        }

        [Fact]
        public void ParserOnAxesPutsTheLeftPointOnZeroAndTheWiderSidesAsFenceSides()
        {
            // This beam runs along Y from (1,1,0), with sizes 0.3 and 0.2. The parser on axes
            // places one end point at the origin, turns the right direction to +X, and reports 0.3
            // and 0.2 as width and height by position vectors.
            var beam = Framing.Beam(new Document(), new XYZ(1, 1, 0), new XYZ(1, 5, 0), 0.3, 0.2);

            var parsed = Framing.Parser(new BeamParserWithTransformToXYZBaseAndLeftPointOnZero()).Parse(beam, Transform.Identity);

            Assert.Contains(parsed.BP.EndPoints(), x => x.IsAlmostEqualTo(XYZ.Zero));
            AssertPoint(XYZ.BasisX, parsed.PV.Right);
            Assert.Equal(0.3, parsed.W_by_Solids_PV, 9);
            Assert.Equal(0.2, parsed.H_by_Solids_PV, 9);
        }

        [Fact]
        public void MemberFacingTheFrameHasItsSidesSwapped()
        {
            var beam = Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0));
            // A frame normal of +Z makes the fence side face -Z and the top side face +Y. The
            // fence plane's origin then sits at z = -0.15, half of the 0.3 height below the axis.
            var parser = Framing.Parser(new BeamParserInRegardOfFrameWup() { FrameVectors = new FrameVectorBase() { Normal = XYZ.BasisZ } });

            var parsed = parser.Parse(beam, Transform.Identity);

            AssertPoint(-XYZ.BasisZ, parsed.PV.FenceSide);
            AssertPoint(XYZ.BasisY, parsed.PV.TopSide);
            Assert.Equal(-0.15, parsed.BP.FenceSide.Origin.Z, 9);
        }
    }
}
