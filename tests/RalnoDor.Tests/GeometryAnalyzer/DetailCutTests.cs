/*
 * Turns cutting details hosted on a parsed beam into cuts through the detail cut parsers and
 * checks the sizes and positions of those cuts. Detail adds each detail to the test's own Document
 * as a family instance whose family and symbol are named after its CNC command. It sets the
 * detail's transform from its hand and facing directions and adds its CNC parameters. On wraps a
 * detail in a CutInfo of the chosen type. The constructor builds the beam and its parsed form once
 * per test, and the last test starts a transaction on the document before running its parsers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces.CuttingDetailFacesParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.HousingCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RipCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SlotCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.TenonCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using Xunit;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    /// <summary>
    /// Cutting details (bvx CNC commands) hosted on a beam 4 long along X, 0.2 wide, 0.3 high, centred on the X axis,
    /// turned into their cuts.
    /// </summary>
    public class DetailCutTests
    {
        private readonly Document _doc = new Document();
        private readonly FamilyInstance _beam;
        private readonly IParsedBeam _parsed;

        public DetailCutTests()
        {
            // The beam runs from the origin to (4,0,0), and every detail below is hosted on it.
            _beam = Framing.Beam(_doc, XYZ.Zero, new XYZ(4, 0, 0));
            _parsed = Framing.Parse(_beam);
        }

        /// <summary>
        /// A detail at the point, its length along facing, width along hand, with the CNC command and parameters.
        /// </summary>
        private FamilyInstance Detail(string command, XYZ point, XYZ hand, XYZ facing, params (string, object)[] parameters)
        {
            // Family, symbol and instance are each added to the document, and the family and
            // symbol take the command as their name. The Z basis is hand crossed with facing, so
            // the three bases form a right-handed frame when hand and facing are perpendicular
            // unit vectors.
            var detail = _doc.AddElement(new FamilyInstance(_doc.AddElement(new FamilySymbol(_doc.AddElement(new Family() { Name = command }), command)))
            {
                Host = _beam,
                Location = new LocationPoint(point),
                Transform = new Transform(Transform.Identity) { Origin = point, BasisX = hand, BasisY = facing, BasisZ = hand.CrossProduct(facing) }
            });
            // Every detail is marked as a bvx detail with its command. The extra parameters that
            // follow may hold numbers or strings.
            detail.AddParameter(new Parameter("CNC Type", "bvx"));
            detail.AddParameter(new Parameter("CNC Command", command));
            foreach (var (name, value) in parameters)
            {
                detail.AddParameter(new Parameter(name, value));
            }
            return detail;
        }

        private static CutInfo On(Element detail, CutType type) => new CutInfo() { CuttingElement = detail, Type = type };

        [Fact]
        public void HousingDetailOnTheEndGivesAHousingOfItsSizes()
        {
            var detail = Detail("Housing", new XYZ(4, 0, 0.15), XYZ.BasisY, XYZ.BasisZ, ("CNC Length", 0.1), ("CNC Depth", 0.05), ("CNC Width", 0.08));

            // A DistanceFromStart1 of 3.95 is 0.05 short of the end at x = 4, where the detail
            // sits. Length and width carry over from the CNC values.
            var cut = (HousingCut)new HousingCutByDetailParser().Calculate(_parsed, On(detail, CutType.HousingByDetail)).Single();

            Assert.Equal(0.1, cut.CutLenght, 6);
            Assert.Equal(0.08, cut.CutWidth, 6);
            Assert.Equal(3.95, cut.DistanceFromStart1, 6);
        }

        [Fact]
        public void LapDetailOnTheTopGivesASeat()
        {
            var detail = Detail("Lap", new XYZ(1, 0, 0.15), XYZ.BasisY, XYZ.BasisX, ("CNC Length", 0.3), ("CNC Depth", 0.1), ("CNC Width", 0.2));

            // The lap sits 1 along the beam, so the seat's distance from the start is 1, and its
            // length is the CNC length of 0.3.
            var cut = (SeatCut)new SeatCutByDetailParser().Calculate(_parsed, On(detail, CutType.LapByDetail)).Single();

            Assert.Equal(0.3, cut.CutLenght, 6);
            Assert.Equal(1, cut.DistanceFromStart1, 6);
        }

        [Fact]
        public void DrillingDetailGivesADrillOfItsDiameter()
        {
            var detail = Detail("Drilling", new XYZ(2, 0, 0.15), XYZ.BasisX, XYZ.BasisY, ("CNC Depth", 0.3), ("CNC Sink hole Depth", ""), ("CNC Splinter-Free", "No"),
                ("CNC drill diameter", 0.05), ("CNC countersink diameter", 0.0));

            // An empty sink hole depth and a zero countersink diameter are passed. The drill keeps
            // the 0.05 diameter and sits 2 from the start.
            var cut = (DrillCut)new DrillCutByDetailParser().Calculate(_parsed, On(detail, CutType.DrillByDetail)).Single();

            Assert.Equal(0.05, cut.Diameter, 6);
            Assert.Equal(2, cut.DistanceFromStart1, 6);
        }

        [Fact]
        public void SlotDetailGivesARectangularSlotOfItsSizes()
        {
            var detail = Detail("Slot", new XYZ(1, 0, 0.15), XYZ.BasisY, XYZ.BasisX, ("CNC Length", 0.4));
            // Width and depth are set on the symbol and the length on the instance, and the slot
            // picks up the depth of 0.1 from the symbol.
            detail.Symbol.AddParameter(new Parameter("Cut Width", 0.02));
            detail.Symbol.AddParameter(new Parameter("Cut Depth", 0.1));

            var cut = (RectHoleCut)new SlotCutParserByDetail(new DocumentContainer(_doc), false).Calculate(_parsed, On(detail, CutType.SlotByDetail)).Single();

            Assert.Equal(0.4, cut.CutLenght, 6);
            Assert.Equal(0.1, cut.CutDepth, 6);
        }

        [Fact]
        public void TenonFromTheGeneralParserIsPlacedAtItsDetail()
        {
            var detail = Detail("Tenon", new XYZ(4, 0, 0), XYZ.BasisY, XYZ.BasisX);
            // The general parser hands back this tenon object, and the detail parser then places
            // it. Its point ends up at (3.95,0,0) and its distance from the start is 4, at the
            // detail.
            var tenon = new Tenon() { Length = 0.1, Orientation = RalnoDor.Geometry.VectorDirection.Right, CutPositionPlane = _parsed.BP.Right, RightSidePlane = _parsed.BP.Front };
            var general = new Parser((b, c) => new List<ICut>() { tenon });

            new TenonByDetailCutParserBTL(new DocumentContainer(_doc), general).Calculate(_parsed, On(detail, CutType.Undifiend));

            Assert.True(tenon.Point.IsAlmostEqualTo(new XYZ(3.95, 0, 0)));
            Assert.Equal(4, tenon.DistanceFromStart1, 6);
        }

        [Fact]
        public void MortiseDetailOnTheEndGivesATenonReachingItsDepth()
        {
            var mortise = Detail("Mortise", new XYZ(4, 0, 0), XYZ.BasisY, XYZ.BasisZ, ("CNC Length", 0.1), ("CNC Depth", 0.05), ("CNC Width", 0.08));
            var housing = Detail("Housing", new XYZ(4, 0, 0), XYZ.BasisY, XYZ.BasisX, ("CNC Length", 0.1), ("CNC Depth", 0.05), ("CNC Width", 0.08));

            // A mortise on the end facing +Z, taken on the right, gives a tenon on the
            // fence-opposite side. The tenon's length 0.1, width 0.08 and depth 0.05 come from the
            // CNC values; its angle is π/2, its offset 0.1 and its distance from the start 4. Its
            // point lies 0.05 below the axis and its opposite point 0.05 past the end.
            var tenon = (Tenon)new TenonByMortiseDetailCutParser(null).Calculate(_parsed, new CutInfo() { CuttingElement = mortise, Position = CutPosition.Right }).Single();

            Assert.Equal((CutPosition.FenceOpSide, 0.1, 0.08, 0.05), (tenon.Position, tenon.Length, tenon.Width, tenon.Depth));
            Assert.Equal((Math.PI / 2, 0.1, 4d), (tenon.Angle, Math.Round(tenon.Offset, 9), tenon.DistanceFromStart1));
            Assert.True(tenon.Point.IsAlmostEqualTo(new XYZ(4, 0, -0.05)));
            Assert.True(tenon.PointOposite.IsAlmostEqualTo(new XYZ(4.05, 0, 0)));
            // A housing detail at the same place gives no tenon.
            Assert.Empty(new TenonByMortiseDetailCutParser(null).Calculate(_parsed, new CutInfo() { CuttingElement = housing, Position = CutPosition.Right }));
        }

        [Fact]
        public void MortiseDetailGoesToTheGeneralTenonParserAndAShoulderMortiseIsCutByItsFaces()
        {
            var general = new List<Element>();
            // The general parser only records which cutting element it was given and returns no
            // cuts. After both calls only the plain mortise has been recorded, and the shoulder
            // mortise gives an empty result.
            var parser = new TenonByMortiseDetailCutParserBTL(null, new Parser((e, c) => { general.Add(c.CuttingElement); return new List<ICut>(); }), new DrillCutByDetailParser());
            var mortise = Detail("Mortise", new XYZ(4, 0, 0), XYZ.BasisY, XYZ.BasisZ, ("CNC Length", 0.1), ("CNC Depth", 0.05), ("CNC Width", 0.08));
            var shoulder = Detail("Shoulder Mortise", new XYZ(4, 0, 0), XYZ.BasisY, XYZ.BasisZ, ("CNC Length", 0.1), ("CNC Depth", 0.05), ("CNC Width", 0.08));

            parser.Calculate(_parsed, new CutInfo() { CuttingElement = mortise, Position = CutPosition.Right });

            Assert.Empty(parser.Calculate(_parsed, new CutInfo() { CuttingElement = shoulder, Position = CutPosition.Right }));
            Assert.Equal(new Element[] { mortise }, general);
        }

        /// <summary>
        /// Wraps a delegate as a cut parser, so a test can control and observe what the general
        /// parser receives and returns.
        /// </summary>
        private class Parser : ICutParser
        {
            private readonly Func<IParsedElement, CutInfo, List<ICut>> _calculate;
            public Parser(Func<IParsedElement, CutInfo, List<ICut>> calculate) => _calculate = calculate;
            public List<ICut> Calculate(IParsedElement element, CutInfo cutInfo) => _calculate(element, cutInfo);
        }

        [Fact]
        public void DetailOfAnotherKindIsNotTaken()
        {
            // A Drilling detail handed to the housing parser gives no cut, even though it carries
            // housing sizes.
            var detail = Detail("Drilling", new XYZ(4, 0, 0.15), XYZ.BasisY, XYZ.BasisZ, ("CNC Length", 0.1), ("CNC Depth", 0.05), ("CNC Width", 0.08));

            Assert.Empty(new HousingCutByDetailParser().Calculate(_parsed, On(detail, CutType.HousingByDetail)));
        }

        [Fact]
        public void RipCutAndDetailFacesDeleteTheDetailThenStopAtRegeneratingTheModel()
        {
            var rip = Detail("Longitudinal Rip Cut", new XYZ(0, 0, 0.15), XYZ.BasisY, XYZ.BasisX);
            // The rip cut detail runs along the top of the beam over its full length.
            rip.Location = new LocationCurve(Line.CreateBound(new XYZ(0, 0, 0.15), new XYZ(4, 0, 0.15)));
            var drill = Detail("Drilling", new XYZ(2, 0, 0.15), XYZ.BasisX, XYZ.BasisY);
            // BPInitial is set to the current planes before the parsers run.
            _parsed.BPInitial = _parsed.BP;
            var container = new DocumentContainer(_doc);
            new Transaction(_doc, "parse").Start();

            // Inside the started transaction both parsers return empty lists, and both details can
            // still be found in the document afterwards.
            Assert.Empty(new LongitudinalRipCutBtlParser(container).Calculate(_parsed, On(rip, CutType.LongitudinalRipCut)));
            Assert.Empty(new CuttingDetailFacesParserByDetailDelete(container).AnalyzeDetailForFaces(_parsed, drill, Transform.Identity));
            Assert.Same(rip, _doc.GetElement(rip.Id));
            Assert.Same(drill, _doc.GetElement(drill.Id));
        }
    }
}
