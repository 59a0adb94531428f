/*
 * Tests how FittingExt places a fitting at the connectors of family instances. The constructor
 * builds a level and a terminal type with two connectors: an outward one at (1,0,0) facing X and
 * an inward one at (0,0,1) facing Z. It also builds a fitting type whose single bidirectional
 * connector lies 0.2 behind its origin, facing -X. Terminal places a terminal with a transform, on
 * the level or off it. Insert passes the terminals to
 * InsertFittingConnectorsWithDirectionVectorOfConnector and returns the fitting handed back by
 * ref.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.ElementExtentions;
using RalnoDor.Global;
using RalnoDor.Tests.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.ElementExtentions
{
    /// <summary>
    /// Fittings placed at the connectors of MEP elements (part 008's FittingExt).
    /// </summary>
    public class FittingExtTests
    {
        private readonly Document _document = new Document();
        private readonly Level _level;
        private readonly FamilySymbol _fitting;
        private readonly FamilySymbol _terminal;

        public FittingExtTests()
        {
            // Terminals are placed on this level unless told otherwise; one placed off it gets no
            // fitting.
            _level = _document.AddElement(new Level());
            _terminal = Model.Symbol(_document, "Terminal", "Box");
            _terminal.Connectors.Add(new Connector(new XYZ(1, 0, 0), XYZ.BasisX, FlowDirectionType.Out));
            _terminal.Connectors.Add(new Connector(new XYZ(0, 0, 1), XYZ.BasisZ, FlowDirectionType.In));
            _fitting = Model.Symbol(_document, "Collar", "Round");
            // Because this connector is 0.2 behind the origin, a fitting joined to a terminal
            // connector has its origin 0.2 past that connector.
            _fitting.Connectors.Add(new Connector(new XYZ(-0.2, 0, 0), XYZ.BasisX.Negate(), FlowDirectionType.Bidirectional));
        }

        private FamilyInstance Terminal(Transform transform, bool onLevel = true)
        {
            return _document.AddElement(new FamilyInstance(_terminal) { Transform = transform, LevelId = onLevel ? _level.Id : ElementId.InvalidElementId });
        }

        private FamilyInstance Insert(IEnumerable<Element> elements, FlowDirectionType direction, FormExitCodes connectionType = FormExitCodes.OK, bool onlyHorizontal = true)
        {
            // Both refs start as null, and the method fills them only when it places a fitting, so
            // a null return means nothing was placed.
            FamilyInstance fitting = null;
            Connector connected = null;
            FittingExt.InsertFittingConnectorsWithDirectionVectorOfConnector(elements.ToList(), _fitting, _document, direction, connectionType, onlyHorizontal, ref fitting, ref connected);
            return fitting;
        }

        [Fact]
        public void AFittingIsPlacedTurnedAndJoinedAtAConnector()
        {
            // A quarter turn about Z moves the Out connector from (1,0,0) to (0,1,0), now facing
            // +Y.
            var terminal = Terminal(Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2));

            var fitting = Insert(new[] { terminal }, FlowDirectionType.Out);

            // The origin is 0.2 along the connector direction past (0,1,0), giving (0,1.2,0), and
            // the fitting's hand orientation follows that direction.
            Model.AssertPoint(new XYZ(0, 1.2, 0), ((LocationPoint)fitting.Location).Point);
            Model.AssertPoint(XYZ.BasisY, fitting.HandOrientation);
            var joint = fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Single();
            Model.AssertPoint(new XYZ(0, 1, 0), joint.Origin);
            // The fitting's one connector sits at the terminal's connector and refers back to the
            // terminal.
            Assert.Same(terminal, joint.AllRefs.Cast<Connector>().Single().Owner);
        }

        /// <summary>
        /// A fitting for a small flexible connection is turned round, to face the way the connector does.
        /// </summary>
        [Theory]
        [InlineData(FormExitCodes.OK, 1.2)]
        [InlineData(FormExitCodes.WithSmallFlex, 0.8)]
        public void AFittingForASmallFlexIsTurnedRound(FormExitCodes connectionType, double x)
        {
            // With OK the origin lands at 1+0.2=1.2. With WithSmallFlex the fitting is turned
            // round, so the origin lands at 1-0.2=0.8.
            var fitting = Insert(new[] { Terminal(Transform.Identity) }, FlowDirectionType.Out, connectionType);

            Model.AssertPoint(new XYZ(x, 0, 0), ((LocationPoint)fitting.Location).Point);
        }

        [Fact]
        public void OnlyConnectorsOfTheFlowDirectionOfElementsOnALevelGetFittings()
        {
            // No fitting is placed off the level, for a direction the terminal lacks, or for the
            // upward In connector while only horizontal connectors are asked for.
            Assert.Null(Insert(new[] { Terminal(Transform.Identity, false) }, FlowDirectionType.Out));
            Assert.Null(Insert(new[] { Terminal(Transform.Identity) }, FlowDirectionType.Bidirectional));
            Assert.Null(Insert(new[] { Terminal(Transform.Identity) }, FlowDirectionType.In));

            // With onlyHorizontal false, the upward In connector at (0,0,1) gets the fitting.
            var upright = Insert(new[] { Terminal(Transform.Identity) }, FlowDirectionType.In, FormExitCodes.OK, false);
            Model.AssertPoint(new XYZ(0, 0, 1), upright.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Single().Origin);
            // Only one instance of the fitting type exists after all four calls, so the three null
            // calls added nothing.
            Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>(), x => x.Symbol == _fitting);
        }
    }
}
