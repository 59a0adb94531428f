/*
 * Tests the chained cut parser, which walks each cutout stored on the parsed beam through a linked
 * list of rules, each pairing a predicate with a cut parser. PlanarCutParser stands in for the
 * real cut parsers: it makes one MachineOperation of its type unless the cutout has a cylindrical
 * face. Link wraps it into a ChainedParser rule. The shared beam field is parsed anew for each
 * test, since xUnit makes a new class instance for every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using Xunit;
using static RalnoDor.Tests.Geometry.Shapes;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    public class CutChainTests
    {
        private readonly IParsedBeam _beam = Framing.Parse(Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0)));

        /// <summary>
        /// A cut parser that makes one cut of its type from a cutout without cylindrical faces.
        /// </summary>
        private class PlanarCutParser : ICutParser
        {
            public CutType Type;

            public List<ICut> Calculate(IParsedElement element, CutInfo cutInfo)
            {
                // A cutout that has any cylindrical face gets an empty list, not null. Any other
                // cutout gets exactly one cut of the configured type.
                return cutInfo.AllFaces.Any(x => x.F is CylindricalFace) ? new List<ICut>() : new List<ICut>() { new MachineOperation(cutInfo) { Type = Type } };
            }
        }

        private static IChainedCutParser Link(Func<IParsedElement, CutInfo, bool> predicate, CutType type, IChainedCutParser next)
        {
            return new ChainedParser() { Predicate = predicate, CutParser = new PlanarCutParser() { Type = type }, Next = next };
        }

        private static FaceInfo Planar() => new FaceInfo() { F = Bottom() };

        [Fact]
        public void EachCutoutGetsItsHostAndTheCutsOfTheFirstRuleThatMakesAny()
        {
            var cutout = new CutInfo() { CutFaces = { Planar() } };
            _beam.InitialCutouts = new List<CutInfo>() { cutout };
            // The first rule's predicate fails, so the Housing rule is the first that makes a cut
            // and the VCut rule after it adds nothing. The result is one Housing cut, and the
            // cutout records the beam as its host.
            var parser = new ChainedCutsParser() { ParserRules = Link((b, c) => false, CutType.SeatCut, Link((b, c) => true, CutType.Housing, Link((b, c) => true, CutType.VCut, new VoidParser()))) };

            var cuts = parser.AnalyzeElementForCuts(_beam);

            Assert.Equal(CutType.Housing, cuts.Single().Type);
            Assert.Same(_beam, cutout.HostSolidData);
        }

        [Fact]
        public void LoneCylindricalFaceIsDroppedAndTheChainRunAgain()
        {
            var cylinder = new FaceInfo() { F = new CylindricalFace(XYZ.Zero, XYZ.BasisZ, XYZ.BasisX) };
            var cutout = new CutInfo() { CutFaces = { Planar(), cylinder }, CutFacesOnSamePlanes = { Planar() } };
            var withTwo = new CutInfo() { CutFaces = { Planar(), cylinder, new FaceInfo() { F = new CylindricalFace(XYZ.Zero, XYZ.BasisZ, XYZ.BasisY) } } };
            _beam.InitialCutouts = new List<CutInfo>() { cutout, withTwo };

            // The cutout with one cylindrical face is expected to lose that face, keeping its two
            // planar faces and giving the single cut. The cutout with two cylindrical faces gives
            // no cut.
            var cuts = new ChainedCutsParser() { ParserRules = Link((b, c) => true, CutType.Housing, new VoidParser()) }.AnalyzeElementForCuts(_beam);

            Assert.Same(cutout, cuts.Single().CutData);
            Assert.Equal(2, cutout.AllFaces.Count);
        }

        [Fact]
        public void EmptyPrecollectorGivesNoCutouts()
        {
            // The empty precollector gives no cutouts, and a null element also gives an empty list
            // rather than an exception.
            _beam.InitialCutouts = new CutsPrecollectorEmpty().CollectPossibleCuts(_beam, _beam.Faces);

            Assert.Empty(new ChainedCutsParser().AnalyzeElementForCuts(_beam));
            Assert.Empty(new ChainedCutsParser().AnalyzeElementForCuts(null));
        }
    }
}
