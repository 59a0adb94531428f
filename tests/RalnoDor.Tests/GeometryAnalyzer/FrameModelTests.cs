/*
 * Builds a small frame from three beams: a plate along X, a joist running along Y from beside the
 * plate's middle, and a far beam 5 away, parallel to the plate. The frame model parses them with
 * the bounding-planes parser. It uses one location-line collector for both connected and
 * intersecting beams and takes its markings from boundary planes. The tests call
 * CollectConnectedFrameBeams before CollectMarkingInfo, and the constructor runs GenerateFrame
 * anew for each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.FrameModel;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.MarkingInfoCollectors;
using Xunit;
using static RalnoDor.Tests.ElementUtils.Model;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    public class FrameModelTests
    {
        private readonly Document _document = new Document();
        private readonly FamilyInstance _plate, _joist, _far;
        private readonly FrameModelNew _frame;

        public FrameModelTests()
        {
            _plate = Framing.Beam(_document, new XYZ(0, 0, 0), new XYZ(4, 0, 0));
            _joist = Framing.Beam(_document, new XYZ(2, 0.1, 0), new XYZ(2, 3, 0));
            _far = Framing.Beam(_document, new XYZ(0, 5, 0), new XYZ(4, 5, 0));
            var markings = new MarkingInfoCollectorByBoundaryPlanes(new DocumentContainer(_document));
            var collector = new ConnectedParsedBeamsCollectorByLocationLineIntersectionsAtEndsAndProjectionOnHorizontalPlane();
            // The same collector instance is passed for connected and intersecting elements, and
            // _plate is passed last.
            _frame = new FrameModelNew(Framing.Parser(new BeamParserOnlyBoundingPlanes() { MarkingCollector = markings }), collector, collector, markings, _plate);
            _frame.GenerateFrame(new List<FamilyInstance>() { _plate, _joist, _far });
        }

        [Fact]
        public void JoistEndingOnThePlateIsConnectedAndMarksIt()
        {
            _frame.CollectConnectedFrameBeams();
            _frame.CollectMarkingInfo();

            // The joist's end at (2,0.1,0) lies on the plate's side at y = 0.1, so only the joist
            // connects to the plate. The far beam connects to nothing.
            Assert.Equal(new[] { _joist }, _frame.FrameBeams[0].ConnectedBeams.Select(x => x.Beam.E));
            var marking = _frame.FrameBeams[0].BeamMarkings().Single();
            // The single marking is on the table side at the left end. Its perpendicular centre
            // curve starts 0.15 below the joist's end, at z = -0.15, and there are two full-width
            // curves.
            Assert.Equal((CutPosition.TableSide, CutPosition.Left), (marking.Position, marking.BeamEndPosition));
            AssertPoint(new XYZ(2, 0.1, 0), marking.Point);
            AssertPoint(new XYZ(2, 0.1, -0.15), marking.CenterCurvePerpedicularToLc.GetEndPoint(0));
            Assert.Equal(2, marking.PerpedicularCurvesToLcFullWidth.Count);
            Assert.Empty(_frame.FrameBeams[2].ConnectedBeams);
        }

        [Fact]
        public void BeamLandingBesideTheLineOrStoppingShortIsNotConnected()
        {
            var collector = new ConnectedParsedBeamsCollectorByLocationLineIntersectionsAtEndsAndProjectionOnHorizontalPlane();
            // The first new beam starts at x = 5, beyond the plate's end at x = 4. The second
            // starts at y = 0.5, 0.4 away from the plate's side at y = 0.1. Only these two are
            // given to GenerateFrame.
            _frame.GenerateFrame(new List<FamilyInstance>() { Framing.Beam(_document, new XYZ(5, 0.1, 0), new XYZ(5, 3, 0)), Framing.Beam(_document, new XYZ(1, 0.5, 0), new XYZ(1, 3, 0)) });

            Assert.Single(collector.CollectConnectedBeams(_frame.FrameBeams[0], _frame.FrameBeams));
        }

        [Fact]
        public void TopPlateMarkingsAreAddedToItsOwn()
        {
            _frame.CollectConnectedFrameBeams();
            _frame.CollectMarkingInfo();

            // Adding top plate markings for the plate and the far beam leaves two markings on the
            // plate and none on the joist or the far beam.
            _frame.CollectMarkingInfoForTopPlates(new List<FamilyInstance>() { _plate, _far });

            Assert.Equal(new[] { 2, 0, 0 }, _frame.FrameBeams.Select(x => x.BeamMarkings().Count));
        }

        [Fact]
        public void EmptyFrameIsRefusedAndUnparsedBeamsDropped()
        {
            // The joist loses its geometry, so parsing it gives nothing. An empty list makes
            // GenerateFrame return false, while a list with the plate and the joist returns true
            // but keeps a single frame beam. A null parser throws ArgumentNullException.
            _joist.SetGeometry(null);
            var frame = new FrameModelNew(_frame.BeamGeometryParser, _frame.ConnectedElementsCollector, _frame.IntersectingElementsCollector, null, _plate);

            Assert.False(frame.GenerateFrame(new List<FamilyInstance>()));
            Assert.True(frame.GenerateFrame(new List<FamilyInstance>() { _plate, _joist }));
            Assert.Single(frame.FrameBeams);
            Assert.Throws<ArgumentNullException>(() => new FrameModelNew(null, null, null, null, _plate));
        }
    }
}
