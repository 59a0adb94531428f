using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using static RalnoDor.Tests.Geometry.Shapes;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    /// <summary>
    /// Beams as the host hands them: a location line, a type with its section sizes, a placement (hand along the line,
    /// facing to its left seen from above) and the box solid of the section; and the parsers built on them.
    /// </summary>
    public static class Framing
    {
        public static FamilyInstance Beam(Document document, XYZ start, XYZ end, double width = 0.2, double height = 0.3)
        {
            var type = document.AddElement(new FamilySymbol(document.AddElement(new Family() { Name = "Timber" }), $"{width} x {height}"));
            type.AddParameter(new Parameter(BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH, width));
            type.AddParameter(new Parameter(BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT, height));
            var along = (end - start).Normalize();
            var facing = XYZ.BasisZ.CrossProduct(along);
            var beam = document.AddElement(new FamilyInstance(type)
            {
                Category = new Category(BuiltInCategory.OST_StructuralFraming, "Structural Framing"),
                Location = new LocationCurve(Line.CreateBound(start, end)),
                Transform = new Transform(Transform.Identity) { Origin = start, BasisX = along, BasisY = facing, BasisZ = XYZ.BasisZ }
            });
            var min = start - facing * (width / 2) - XYZ.BasisZ * (height / 2);
            XYZ a = end - start, b = facing * width, c = XYZ.BasisZ * height;
            PlanarFace Side(XYZ o, XYZ u, XYZ v) => Face(o, o + u, o + u + v, o + v);
            beam.SetGeometry(new GeometryElement(new[] { new Solid(new Face[] { Side(min, b, a), Side(min + c, a, b), Side(min, a, c), Side(min + b, c, a), Side(min, c, b), Side(min + a, b, c) }) }));
            return beam;
        }

        public static XYZ P(double x, double y, double z) => new XYZ(x, y, z);

        public static PositionVectorsCalculatorsProvider BeamVectors() => new PositionVectorsCalculatorsProvider(new List<Tuple<Func<Element, bool>, IPositionVectorsCalculator>>());

        /// <summary>
        /// A parser of the beam's vectors, solids, faces, planes and bounding faces, as the program's classes build it.
        /// </summary>
        public static T Parser<T>(T parser) where T : IBeamParserBase
        {
            parser.PositionVectorsCalculatorProvider = BeamVectors();
            parser.SolidsExtractor = new JoinedSolidExtractor();
            parser.BeamFacesCollector = new SimpleFaceInfoCollectorFromSolids();
            parser.BoundaryPlanesParser = new BoundingPlanesParser();
            parser.BoundaryFacesParserProvider = new FucValueProvider<Element, IBoundingFacesParser>(x => new BoundingFacesParser());
            return parser;
        }

        /// <summary>
        /// The beam parsed by the program's BeamParser, as Parser builds it.
        /// </summary>
        public static IParsedBeam Parse(Element beam) => Parser(new BeamParser(null)).Parse(beam, Transform.Identity);
    }
}
