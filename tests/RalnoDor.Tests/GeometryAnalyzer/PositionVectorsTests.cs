/*
 * Tests the calculators that turn an element's placement into named side vectors, and the provider
 * that picks a calculator per element. Beams come from Framing.Beam, whose transform has BasisX
 * along the beam and BasisY equal to Z crossed with that direction; other elements get the Turned
 * transform. Each calculator is called directly with an element and a transform or null, and the
 * results are compared vector by vector.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using Xunit;
using static RalnoDor.Tests.ElementUtils.Model;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    public class PositionVectorsTests
    {
        /// <summary>
        /// Turned maps X to Y, Y to Z and Z to X, so each vector's source basis can be read from
        /// where it ends up.
        /// </summary>
        private static readonly Transform Turned = new Transform(Transform.Identity) { BasisX = XYZ.BasisY, BasisY = XYZ.BasisZ, BasisZ = XYZ.BasisX };

        [Fact]
        public void BeamSidesFollowItsHandAndFacing()
        {
            // Along +Y, the beam's facing is Z × Y = -X.
            var beam = Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(0, 4, 0));

            var pv = new BeamPositionVectorsCalculator().Calculate(beam, Transform.Identity);

            // Right follows the beam's direction +Y, Back is its facing -X, Top is +Z, and TopSide
            // is +X.
            AssertPoint(XYZ.BasisY, pv.Right);
            AssertPoint(-XYZ.BasisX, pv.Back);
            AssertPoint(XYZ.BasisZ, pv.Top);
            AssertPoint(XYZ.BasisX, pv.TopSide);
        }

        [Fact]
        public void BeamVectorsAreTurnedIntoAGivenTransform()
        {
            var beam = Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0));

            // The beam's direction +X, turned by Turned, gives Right = +Y.
            var pv = new BeamPositionVectorsCalculator().Calculate(beam, Turned);

            AssertPoint(XYZ.BasisY, pv.Right);
            Assert.Same(Turned, pv.AppliedTransform);
        }

        [Fact]
        public void ColumnAndDirectShapeTakeTheirLengthFromBasisZ()
        {
            var document = new Document();
            // The column has only a type and the Turned transform, no location or section sizes.
            var column = document.AddElement(new FamilyInstance(document.AddElement(new FamilySymbol(document.AddElement(new Family()), "C"))) { Transform = Turned });
            var shape = document.AddElement(new DirectShape());
            shape.SetGeometry(new GeometryElement(new[] { new GeometryInstance(null, new GeometryElement(new GeometryObject[0]), Turned) }));

            var columnPv = new PositionVectorsCalculatorStructuralColumns().Calculate(column, null);
            var shapePv = new PositionVectorsCalculatorForDirectShape().Calculate(shape, null);

            // Right = +X is Turned's BasisZ and Bottom = +Z is its BasisY, so the column's length
            // comes from BasisZ.
            AssertPoint(XYZ.BasisX, columnPv.Right);
            AssertPoint(XYZ.BasisZ, columnPv.Bottom);
            // The direct shape's vectors come from the transform of its geometry instance, with
            // TableSide +Z and FenceSide -Y.
            AssertPoint(XYZ.BasisX, shapePv.Right);
            AssertPoint(XYZ.BasisZ, shapePv.TableSide);
            AssertPoint(-XYZ.BasisY, shapePv.FenceSide);
            // The direct-shape calculator gives null for an element that is not a direct shape.
            Assert.Null(new PositionVectorsCalculatorForDirectShape().Calculate(column, null));
        }

        [Fact]
        public void HandFlippedCncDetailIsTurnedHalfRoundWithoutAnAppliedTransform()
        {
            var beam = Framing.Beam(new Document(), new XYZ(0, 0, 0), new XYZ(4, 0, 0));
            var calculator = new PositionVectorsCalculatorForDetailsInCncMachine();
            // The first result is read before HandFlipped is set, so it shows the unflipped Right
            // of +X.
            var plain = calculator.Calculate(beam, null);
            beam.HandFlipped = true;

            var flipped = calculator.Calculate(beam, null);

            AssertPoint(XYZ.BasisX, plain.Right);
            // A hand-flipped detail has its Right reversed to -X, while its applied transform
            // stays the identity.
            AssertPoint(-XYZ.BasisX, flipped.Right);
            Assert.True(flipped.AppliedTransform.IsIdentity);
        }

        [Fact]
        public void FirstMatchingCalculatorWinsAndOthersGetTheBeamOne()
        {
            var column = new PositionVectorsCalculatorStructuralColumns();
            var provider = new PositionVectorsCalculatorsProvider(new List<Tuple<Func<Element, bool>, IPositionVectorsCalculator>>()
            {
                Tuple.Create<Func<Element, bool>, IPositionVectorsCalculator>(x => x is FamilyInstance, column),
                Tuple.Create<Func<Element, bool>, IPositionVectorsCalculator>(x => true, new PositionVectorsCalculatorForDirectShape())
            });

            // The first predicate matches a family instance, so its calculator is returned even
            // though the second predicate also matches.
            Assert.Same(column, provider.Provide(new FamilyInstance(null)));
            // With an empty list no predicate matches, so any element, even a direct shape, gets
            // the beam calculator.
            Assert.IsType<BeamPositionVectorsCalculator>(Framing.BeamVectors().Provide(new DirectShape()));
            // The provider refuses a null list.
            Assert.Throws<ArgumentNullException>(() => new PositionVectorsCalculatorsProvider(null));
        }
    }
}
