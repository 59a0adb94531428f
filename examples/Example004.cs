/*
 * Builds a document with one 0.2 by 0.3 timber section type, a plate along X and a joist that
 * starts on the plate's side, and gives each a box solid. It then runs both through a frame model
 * and prints what that model derived. The model's three calls run in order: GenerateFrame from the
 * instance list, then CollectConnectedFrameBeams, then CollectMarkingInfo. FrameBeams is read only
 * after all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Implementations;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.FrameModel;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.MarkingInfoCollectors;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Part 004: two beams that meet, a joist ending on the side of a plate, parsed from their location, section and
    /// solid: their sizes, position vectors and bounding planes, how they connect and where the joist marks the plate.
    /// </summary>
    public static class Example004
    {
        public static void Run(string[] args)
        {
            var document = new Document();
            var type = document.AddElement(new FamilySymbol(document.AddElement(new Family() { Name = "Timber" }), "200 x 300"));
            type.AddParameter(new Parameter(BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH, 0.2));
            type.AddParameter(new Parameter(BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT, 0.3));
            var plate = Beam(document, type, "Plate", new XYZ(0, 0, 0), new XYZ(4, 0, 0));
            plate.AddParameter(new Parameter("CNC Part Name", "P1"));
            // The joist starts at y = 0.1, half the plate's 0.2 width, so its start lies on the
            // plate's side face at x = 2, the middle of the 4-long plate.
            var joist = Beam(document, type, "Joist", new XYZ(2, 0.1, 0), new XYZ(2, 3, 0));

            // The beam parser gets one part per role: a solid extractor, a face collector working
            // from solids, a bounding plane parser and a marking collector that reaches the
            // document through a container; the position vector provider gets an empty list of
            // element tests and calculators.
            var frame = new FrameModelNew(
                new BeamParserOnlyBoundingPlanes()
                {
                    PositionVectorsCalculatorProvider = new PositionVectorsCalculatorsProvider(new List<Tuple<Func<Element, bool>, IPositionVectorsCalculator>>()),
                    SolidsExtractor = new JoinedSolidExtractor(),
                    BeamFacesCollector = new SimpleFaceInfoCollectorFromSolids(),
                    BoundaryPlanesParser = new BoundingPlanesParser(),
                    MarkingCollector = new MarkingInfoCollectorByBoundaryPlanes(new DocumentContainer(document))
                },
                new ConnectedParsedBeamsCollectorByLocationLineIntersectionsAtEndsAndProjectionOnHorizontalPlane(),
                new ConnectedParsedBeamsCollectorByLocationLineIntersectionsAtEndsAndProjectionOnHorizontalPlane(),
                null,
                plate);
            frame.GenerateFrame(new List<FamilyInstance>() { plate, joist });
            frame.CollectConnectedFrameBeams();
            frame.CollectMarkingInfo();

            foreach (var beam in frame.FrameBeams)
            {
                // The boxes Beam builds measure 4 by 0.2 by 0.3 for the plate and 2.9 by 0.2 by
                // 0.3 for the joist, to set against the type's section printed last.
                Console.WriteLine($"{beam.E.Name} (CNC part {beam.BeamCNCPartNameOrId()}, number {beam.BeamCNCPartNumberOrId()}): {beam.L_by_Solids:0.###} long, {beam.W_by_Solids:0.###} wide, {beam.H_by_Solids:0.###} high; section from its type {beam.b():0.###} x {beam.h():0.###}");
                Console.WriteLine($"  position vectors: right {beam.PV.Right}, top {beam.PV.Top}, front {beam.PV.Front}");
                Console.WriteLine($"  centre line {beam.LC_by_Solids.GetEndPoint(0)} to {beam.LC_by_Solids.GetEndPoint(1)}");
                Console.WriteLine($"  connected: {string.Join(", ", beam.ConnectedBeams.Select(x => x.Beam.E.Name).DefaultIfEmpty("none"))}");
                foreach (var marking in beam.BeamMarkings())
                {
                    Console.WriteLine($"  marked by {marking.Beam.E.Name}'s {marking.BeamEndPosition} end on its {marking.Position} side at {marking.Point}, across {marking.PerpedicularCurvesToLcFullWidth.Count} full-width lines");
                }
            }
        }

        /// <summary>
        /// A beam as the host hands it: its location line, its type, its placement (hand along the line, facing to its
        /// left seen from above) and the box solid its section makes.
        /// </summary>
        private static FamilyInstance Beam(Document document, FamilySymbol type, string name, XYZ start, XYZ end)
        {
            var along = (end - start).Normalize();
            // Z × along is along turned a quarter to the left seen from above: (1, 0, 0) gives (0,
            // 1, 0) and (0, 1, 0) gives (-1, 0, 0); a vertical line would give zero.
            var facing = XYZ.BasisZ.CrossProduct(along);
            var beam = document.AddElement(new FamilyInstance(type)
            {
                Name = name,
                Category = new Category(BuiltInCategory.OST_StructuralFraming, "Structural Framing"),
                Location = new LocationCurve(Line.CreateBound(start, end)),
                Transform = new Transform(Transform.Identity) { Origin = start, BasisX = along, BasisY = facing, BasisZ = XYZ.BasisZ }
            });
            // Offset from the line to a box corner: 0.1 sideways and 0.15 up, half the 0.2 by 0.3
            // section, written as numbers rather than read from the type.
            var half = facing * 0.1 + XYZ.BasisZ * 0.15;
            beam.SetGeometry(new GeometryElement(new[] { Box(start - half, end + half, along, facing) }));
            return beam;
        }

        /// <summary>
        /// The solid from one corner to the opposite one, its edges along the two directions and up, its faces looking
        /// out.
        /// </summary>
        private static Solid Box(XYZ min, XYZ max, XYZ along, XYZ facing)
        {
            var size = max - min;
            // Projecting size onto along, facing and Z gives the three edge vectors, and min need
            // not be the smallest corner: for the joist size is (-0.2, 2.9, 0.3), so a = (0, 2.9,
            // 0), b = (-0.2, 0, 0) and c = (0, 0, 0.3).
            var (a, b, c) = (along * size.DotProduct(along), facing * size.DotProduct(facing), XYZ.BasisZ * size.Z);
            PlanarFace Face(XYZ o, XYZ u, XYZ v) => new PlanarFace(CurveLoop.Create(new List<Curve>() { Line.CreateBound(o, o + u), Line.CreateBound(o + u, o + u + v), Line.CreateBound(o + u + v, o + v), Line.CreateBound(o + v, o) }));
            // Each loop runs o, o+u, o+u+v, o+v, and the pairs are ordered so that u × v points
            // out of the box: b × a down, a × b up, a × c and c × a on the two long sides, c × b
            // back at the start and b × c on at the end.
            return new Solid(new Face[] { Face(min, b, a), Face(min + c, a, b), Face(min, a, c), Face(min + b, c, a), Face(min, c, b), Face(min + a, b, c) });
        }
    }
}
