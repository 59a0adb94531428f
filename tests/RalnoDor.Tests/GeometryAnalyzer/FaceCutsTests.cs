/*
 * Builds beams along X from hand-made faces, parses each through the framing helper, and runs the
 * cut pre-collector over the parsed faces to get candidate cuts. The three shapes are a V end,
 * slanted end, holes and a pocket; a lap at the left end; and a slot with a leaning floor. Each
 * candidate goes to parsers for the various machine formats. The tests check the values measured
 * on the cut a parser accepts, and that it returns null or nothing for a cut of another kind. Cuts
 * are addressed by index into the pre-collector's list, so the order fixed in the first test
 * underlies all the others.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;
using RalnoDor.ElementUtils;
using RalnoDor.ElementExtentions;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CleanCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.HousingCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ProfileCutParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularRotatedHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts.Hundegger;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.VCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using Xunit;
using RalnoDor.Tests.Geometry;
using static RalnoDor.Tests.Geometry.Shapes;
using static RalnoDor.Tests.GeometryAnalyzer.Framing;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    /// <summary>
    /// A beam along X (0 to 4, 0.2 wide, 0.3 high) whose left end is a pointed V (its tip at z 0, or at tip), whose right
    /// end is cut on the slant, with a rectangular hole (x 1 to 1.4) and a round one (at x 2.5) through it from top to
    /// bottom (blind: down to a floor at z 0), and a pocket (x 3 to 3.3, 0.05 deep) in its top; the host hands its faces
    /// over.
    /// </summary>
    public class FaceCutsTests
    {
        /// <summary>
        /// Half the width and half the height: the section runs from y -0.1 to 0.1 and from z -0.15
        /// to 0.15.
        /// </summary>
        private const double W = 0.1, H = 0.15;

        /// <summary>
        /// tip sets the z of the V's point at x 0. blind ends the drill at a floor at z 0 instead
        /// of at the bottom face. halves replaces the drill with two half cylinders and a floor.
        /// </summary>
        private static IParsedElement CutBeam(out List<FaceInfo> faces, double tip, bool blind = false, bool halves = false)
        {
            var document = new Document();
            var beam = Framing.Beam(document, P(0, 0, 0), P(4, 0, 0));
            // A circle of radius 0.04 around (2.5, 0) at height z, made of two arcs.
            CurveLoop Circle(double z) => CurveLoop.Create(new List<Curve>() { Arc.Create(P(2.46, 0, z), P(2.54, 0, z), P(2.5, 0.04, z)), Arc.Create(P(2.54, 0, z), P(2.46, 0, z), P(2.5, -0.04, z)) });
            CurveLoop Hole(double x0, double x1, double z) => Loop(P(x0, -0.05, z), P(x0, 0.05, z), P(x1, 0.05, z), P(x1, -0.05, z));
            // The four side walls of a 0.1-wide rectangular opening from x0 to x1, between heights
            // z0 and z1.
            PlanarFace[] Walls(double x0, double x1, double z0, double z1) => new[] { Face(P(x0, -0.05, z0), P(x0, 0.05, z0), P(x0, 0.05, z1), P(x0, -0.05, z1)),
                Face(P(x0, -0.05, z0), P(x0, -0.05, z1), P(x1, -0.05, z1), P(x1, -0.05, z0)), Face(P(x1, -0.05, z0), P(x1, -0.05, z1), P(x1, 0.05, z1), P(x1, 0.05, z0)),
                Face(P(x0, 0.05, z0), P(x1, 0.05, z0), P(x1, 0.05, z1), P(x0, 0.05, z1)) };
            // The top face from x 0.1 (where the V ends) to 4. Its inner loops are the rectangular
            // hole, the round hole and the pocket.
            var top = new PlanarFace(Loop(P(0.1, -W, H), P(4, -W, H), P(4, W, H), P(0.1, W, H)), Hole(1, 1.4, H), Circle(H), Hole(3, 3.3, H));
            // The bottom stops at x 3.8 because of the slanted end. A blind drill leaves no circle
            // in it.
            var bottom = new PlanarFace(Loop(P(0.1, -W, -H), P(0.1, W, -H), P(3.8, W, -H), P(3.8, -W, -H)), blind ? new[] { Hole(1, 1.4, -H) } : new[] { Hole(1, 1.4, -H), Circle(-H) });
            // The side outline: the V point at (0, tip), the slanted end from (3.8, -H) to (4, H),
            // and the top back to x 0.1.
            var front = Face(P(0, -W, tip), P(0.1, -W, -H), P(3.8, -W, -H), P(4, -W, H), P(0.1, -W, H));
            var back = Face(P(0.1, W, H), P(4, W, H), P(3.8, W, -H), P(0.1, W, -H), P(0, W, tip));
            var vUp = Face(P(0, -W, tip), P(0.1, -W, H), P(0.1, W, H), P(0, W, tip));
            var vDown = Face(P(0, -W, tip), P(0, W, tip), P(0.1, W, -H), P(0.1, -W, -H));
            var end = Face(P(3.8, -W, -H), P(3.8, W, -H), P(4, W, H), P(4, -W, H));
            // A cylinder of radius 0.04 along Z, from the top down to z 0 when blind, or through
            // to -H otherwise.
            var drill = new CylindricalFace(P(2.5, 0, 0), XYZ.BasisZ, P(0.04, 0, 0), Circle(H), Circle(blind ? 0 : -H));
            // Half of the cylinder, from H down to 0; the sign of y picks which side of x 2.5 its
            // arcs pass through.
            CylindricalFace Half(double y) => new CylindricalFace(P(2.5, 0, 0), XYZ.BasisZ, P(0.04, 0, 0), CurveLoop.Create(new List<Curve>() { Arc.Create(P(2.46, 0, H), P(2.54, 0, H), P(2.5, y, H)),
                Line.CreateBound(P(2.54, 0, H), P(2.54, 0, 0)), Arc.Create(P(2.54, 0, 0), P(2.46, 0, 0), P(2.5, y, 0)), Line.CreateBound(P(2.46, 0, 0), P(2.46, 0, H)) }));
            var floor = new PlanarFace(CurveLoop.Create(new List<Curve>() { Arc.Create(P(2.54, 0, 0), P(2.46, 0, 0), P(2.5, 0.04, 0)), Arc.Create(P(2.46, 0, 0), P(2.54, 0, 0), P(2.5, -0.04, 0)) }));
            // The pocket's walls run from z 0.1 up to H, so it is 0.05 deep, and a flat face at z
            // 0.1 closes it.
            var pocket = Walls(3, 3.3, 0.1, H).Append(Face(P(3, -0.05, 0.1), P(3.3, -0.05, 0.1), P(3.3, 0.05, 0.1), P(3, 0.05, 0.1)));
            beam.SetGeometry(new GeometryElement(new[] { new Solid(new Face[] { top, bottom, front, back, vUp, vDown, end }.Concat(Walls(1, 1.4, -H, H)).Concat(halves ? new Face[] { Half(0.04), Half(-0.04), floor } : blind ? new Face[] { drill, floor } : new Face[] { drill }).Concat(pocket).ToList()) }));

            var parsed = Framing.Parse(beam);
            faces = parsed.Faces.ToList();
            return parsed;
        }

        /// <summary>
        /// The same beam with no holes, square at the right end, and at the left a lap (x 0 to 0.5) taking the front
        /// half (y below 0) off: its floor and its seat, across the beam from top to bottom; acrossTop mirrors it
        /// (y and z swapped), so the lap takes the top half off, across the beam from front to back.
        /// </summary>
        private static IParsedElement LapBeam(out List<FaceInfo> faces, bool acrossTop = false)
        {
            // Swapping y and z is a reflection, which turns every face's orientation inside out;
            // reversing the points puts each face's outward direction back.
            XYZ P(double x, double y, double z) => acrossTop ? new XYZ(x, z, y) : new XYZ(x, y, z);
            PlanarFace Face(params XYZ[] points) => Shapes.Face(acrossTop ? points.Reverse().ToArray() : points);
            var document = new Document();
            var beam = Framing.Beam(document, P(0, 0, 0), P(4, 0, 0));
            // The lap's floor lies in the plane y 0, from x 0 to 0.5, across the full height.
            var floor = Face(P(0, 0, -H), P(0.5, 0, -H), P(0.5, 0, H), P(0, 0, H));
            // The seat closes the lap at x 0.5, from the front at y -W to the middle at y 0.
            var seat = Face(P(0.5, -W, -H), P(0.5, -W, H), P(0.5, 0, H), P(0.5, 0, -H));
            var top = Face(P(0, 0, H), P(0.5, 0, H), P(0.5, -W, H), P(4, -W, H), P(4, W, H), P(0, W, H));
            var bottom = Face(P(0, W, -H), P(4, W, -H), P(4, -W, -H), P(0.5, -W, -H), P(0.5, 0, -H), P(0, 0, -H));
            var sides = new[] { Face(P(0, 0, -H), P(0, 0, H), P(0, W, H), P(0, W, -H)), Face(P(4, -W, -H), P(4, W, -H), P(4, W, H), P(4, -W, H)),
                Face(P(0.5, -W, -H), P(4, -W, -H), P(4, -W, H), P(0.5, -W, H)), Face(P(0, W, -H), P(0, W, H), P(4, W, H), P(4, W, -H)) };
            beam.SetGeometry(new GeometryElement(new[] { new Solid(new Face[] { floor, seat, top, bottom }.Concat(sides).ToList()) }));

            var parsed = Framing.Parse(beam);
            faces = parsed.Faces.ToList();
            return parsed;
        }

        /// <summary>
        /// The same beam with no holes, square at both ends, and at the left a slot (y -0.05 to 0.05) from top to
        /// bottom whose floor leans: 0.5 in at the top, 0.8 at the bottom; atEnd turns it round (x to 4 - x, y and z
        /// swapped), so the slot is at the right end, from front to back, its floor 0.5 in at the back and 0.8 at the
        /// front.
        /// </summary>
        private static IParsedElement SlotBeam(out List<FaceInfo> faces, bool atEnd = false)
        {
            // Mirroring x to 4 - x and swapping y and z are two reflections, which together keep
            // faces facing outward, so Face is not overridden here.
            XYZ P(double x, double y, double z) => atEnd ? new XYZ(4 - x, z, y) : new XYZ(x, y, z);
            const double S = 0.05;
            var beam = Framing.Beam(new Document(), XYZ.Zero, new XYZ(4, 0, 0));
            var walls = new[] { Face(P(0, -S, -H), P(0, -S, H), P(0.5, -S, H), P(0.8, -S, -H)), Face(P(0, S, -H), P(0.8, S, -H), P(0.5, S, H), P(0, S, H)) };
            // The slot's floor leans from x 0.5 at the top to 0.8 at the bottom, 0.3 in x over the
            // 0.3 height.
            var floor = Face(P(0.5, -S, H), P(0.5, S, H), P(0.8, S, -H), P(0.8, -S, -H));
            var top = Face(P(0, -W, H), P(4, -W, H), P(4, W, H), P(0, W, H), P(0, S, H), P(0.5, S, H), P(0.5, -S, H), P(0, -S, H));
            var bottom = Face(P(0, -W, -H), P(0, -S, -H), P(0.8, -S, -H), P(0.8, S, -H), P(0, S, -H), P(0, W, -H), P(4, W, -H), P(4, -W, -H));
            var sides = new[] { Face(P(0, -W, -H), P(0, -W, H), P(0, -S, H), P(0, -S, -H)), Face(P(0, S, -H), P(0, S, H), P(0, W, H), P(0, W, -H)), Face(P(4, -W, -H), P(4, W, -H), P(4, W, H), P(4, -W, H)),
                Face(P(0, -W, -H), P(4, -W, -H), P(4, -W, H), P(0, -W, H)), Face(P(0, W, -H), P(0, W, H), P(4, W, H), P(4, W, -H)) };
            beam.SetGeometry(new GeometryElement(new[] { new Solid(new Face[] { floor, top, bottom }.Concat(walls).Concat(sides).ToList()) }));

            var parsed = Framing.Parse(beam);
            faces = parsed.Faces.ToList();
            return parsed;
        }

        /// <summary>
        /// Rounds to 6 places, so floating-point noise does not break equality in tuple
        /// comparisons.
        /// </summary>
        private static double R(double value) => System.Math.Round(value, 6);

        private static List<CutInfo> PreCollected(out IParsedElement parsed, bool lap = false, bool acrossTop = false, bool slot = false, double tip = 0, bool blind = false, bool halves = false)
        {
            List<FaceInfo> faces = null;
            // slot wins over lap. For the slot beam, acrossTop is passed on as atEnd.
            var element = parsed = slot ? SlotBeam(out faces, acrossTop) : lap ? LapBeam(out faces, acrossTop) : CutBeam(out faces, tip, blind, halves);
            var cuts = new CutsPrecollector(new DocumentContainer(parsed.Doc)).CollectPossibleCuts(parsed, faces);
            // Parsers reach the parsed beam through HostSolidData, so every cut has to be linked
            // to it before use.
            cuts.ForEach(x => x.HostSolidData = element);
            return cuts;
        }

        [Fact]
        public void BeamFacesArePreCollectedBySide()
        {
            var cuts = PreCollected(out var parsed);

            // Index 0 and 1 are start cuts, 2 is the slanted end, and 3 is the V with two faces.
            // Index 5 is the rectangular hole's 4 walls, 6 the drill's cylinder, and 7 the
            // pocket's 5 faces.
            Assert.Equal(new[] { (CutType.StartCut, CutPosition.Left, 1), (CutType.StartCut, CutPosition.Left, 1), (CutType.EndCut, CutPosition.Right, 1), (CutType.VCut, CutPosition.Left, 2),
                (CutType.EndCut, CutPosition.Right, 1), (CutType.Undifiend, CutPosition.FenceSide, 4), (CutType.Undifiend, CutPosition.FenceSide, 1), (CutType.Undifiend, CutPosition.FenceSide, 5) }, cuts.Select(x => (x.Type, x.Position, x.CutFaces.Count)));
            // Each cut from index 5 on has the top face as its main face.
            Assert.Equal(new[] { parsed.BF.TopFaces[0] }, cuts.Skip(5).Select(x => x.MainFace).Distinct());
            // Moving the V's point to z 0.04 must not change the types or positions collected.
            Assert.Equal(cuts.Select(x => (x.Type, x.Position)), PreCollected(out _, tip: 0.04).Select(x => (x.Type, x.Position)));
        }

        [Fact]
        public void OnlyAnIShapedSectionMakesAnIBeam()
        {
            var beam = Framing.Beam(new Document(), P(0, 0, 0), P(4, 0, 0));

            // A beam without a structural section is not an I-beam, and neither is a rectangular
            // hollow section.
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

            // The end rises 0.3 over 0.2 in x, and atan(0.3/0.2) ≈ 56.31 degrees; the bevel is
            // square at 90 degrees.
            Assert.Equal((CutType.Cut, 56.31, 90d), (cut.Type, System.Math.Round(cut.Angle * 180 / System.Math.PI, 2), System.Math.Round(cut.Bevel * 180 / System.Math.PI, 9)));
            AssertPoint(P(4, W, H), cut.InsertionPoint);
            // The distance is the end at x 4; the depth is the width of 0.2 and the width is the
            // height of 0.3.
            Assert.Equal((4d, 0.2, 0.3), (System.Math.Round(cut.DistanceFromStart1, 9), System.Math.Round(cut.CutDepth, 9), System.Math.Round(cut.CutWidth, 9)));
            // Top faces given as a right-end cut must be rejected, while a left-end cut with no
            // faces is put at distance 0.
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
            // The rectangular hole's cut, index 5, must give no V.
            Assert.Empty(new VCutParserFrontBackHundegger().Calculate(parsed, cuts[5]));
        }

        [Fact]
        public void RectangularHoleIsMeasuredThroughTheBeam()
        {
            var cuts = PreCollected(out var parsed);

            var hole = (RectHoleCut)new GeneralRectHoleCutParser().Calculate(parsed, cuts[5]).Single();

            // The opening runs x 1 to 1.4 (0.4 long), is 0.1 wide, and goes through the full 0.3
            // height.
            Assert.Equal((CutType.RectangularOpening, 0.4, 0.1, 0.3), (hole.Type, System.Math.Round(hole.CutLenght, 9), System.Math.Round(hole.CutWidth, 9), System.Math.Round(hole.CutDepth, 9)));
            // The insertion point is the centre of the opening on the top face, x (1+1.4)/2 = 1.2.
            AssertPoint(P(1.2, 0, H), hole.InsertionPoint);
            Assert.Empty(new GeneralRectHoleCutParser().Calculate(parsed, cuts[6]));
        }

        [Fact]
        public void RoundHoleIsMeasuredFromItsCylinder()
        {
            var cuts = PreCollected(out var parsed);

            var drill = (DrillCut)new RoundCutParserGeneral().Calculate(parsed, cuts[6]).Single();

            // The diameter is 2 × 0.04 = 0.08, and the hole is a through opening the full 0.3
            // deep.
            Assert.Equal((CutType.RoundOpening, 0.08, 0.3), (drill.Type, System.Math.Round(drill.Diameter, 9), System.Math.Round(drill.Depth, 9)));
            AssertPoint(P(2.5, 0, H), drill.InsertionPoint);
            Assert.Empty(new RoundCutParserGeneral().Calculate(parsed, cuts[5]));
        }

        [Fact]
        public void BlindRoundHoleIsMeasuredToItsFloor()
        {
            var cuts = PreCollected(out var parsed, blind: true);
            var hole = cuts.Single(x => x.CutFaces.Any(f => f.F is CylindricalFace));
            // The faces are reversed in place, so the parsers see them in the opposite order from
            // the pre-collector's.
            hole.CutFaces.Reverse();

            var general = (DrillCut)new RoundCutParserGeneral().Calculate(parsed, hole).Single();
            var hundegger = (DrillCut)new RoundCutParserHundeggerWithLeftRight().Calculate(parsed, hole).Single();

            // Both parsers measure 0.15 from the top down to the floor at z 0, and call it a hole
            // rather than an opening.
            Assert.Equal(new[] { (CutType.RoundHole, 0.08, H), (CutType.RoundHole, 0.08, H) }, new[] { general, hundegger }.Select(x => (x.Type, R(x.Diameter), R(x.Depth))));
        }

        [Fact]
        public void AHoleOfTwoHalfCylindersIsSplitFromItsCutAndTheCutIsKeptOnce()
        {
            var cuts = PreCollected(out _, blind: true, halves: true);

            // Exactly one RoundHole cut holding two faces is expected, and no cut may be listed
            // twice.
            Assert.Equal(2, cuts.Single(x => x.Type == CutType.RoundHole).CutFaces.Count);
            Assert.Equal(cuts.Count, cuts.Distinct().Count());
        }

        [Fact]
        public void TwoFacesOfNoKnownSideMakingAVKeepTheirFaces()
        {
            // Parses the beam without pre-collecting, so the side lists can be edited before the
            // collector runs.
            var parsed = CutBeam(out var faces, 0);
            // The V's faces, at the left end, slanted up and down.
            parsed.BF.UndefinedSideBoundingFaces.AddRange(faces.FindAll(x => x.F is PlanarFace p && System.Math.Abs(p.FaceNormal.X) > 0.1 && p.Origin.X < 1));

            var cuts = new CutsPrecollector(new DocumentContainer(parsed.Doc)).CollectPossibleCuts(parsed, faces);

            // The two unsided faces must form exactly one V at the left end, keeping both faces.
            Assert.Equal((CutPosition.Left, 2), cuts.Where(x => x.Type == CutType.VCut).Select(x => (x.Position, x.CutFaces.Count)).Single());
        }
        [Fact]
        public void CleanCutVendorsMeasureTheSlantedEndAndNotALap()
        {
            var cuts = PreCollected(out var parsed);
            var laps = PreCollected(out var lapBeam, true);

            // The Bvx parser takes the slanted end, index 2; the other two take the start, index
            // 0.
            var bvx = (MachineOperation)new CleanCutParserBvxClt().Calculate(parsed, cuts[2]).Single();
            var hundegger = (MachineOperation)new CleanCutParserHundegger().Calculate(parsed, cuts[0]).Single();
            var rcs = (MachineOperation)new CleanCutParserRCS().Calculate(parsed, cuts[0]).Single();

            // These angles are compared in radians, not converted to degrees.
            Assert.Equal((2.55359, 2.158799, 0.982794), (System.Math.Round(bvx.Angle, 5), R(hundegger.Angle), R(rcs.Angle)));
            AssertPoint(P(4, W, H), bvx.InsertionPoint);
            // The end is at x 4; the start is measured at x 0.1, where the V meets the full
            // section.
            Assert.Equal((4d, 0.1, 0.1), (R(bvx.DistanceFromStart1), R(hundegger.DistanceFromStart1), R(rcs.DistanceFromStart1)));
            // All three reject the lap beam's cut at index 2.
            Assert.Null(new CleanCutParserBvxClt().Calculate(lapBeam, laps[2]));
            Assert.Null(new CleanCutParserHundegger().Calculate(lapBeam, laps[2]));
            Assert.Null(new CleanCutParserRCS().Calculate(lapBeam, laps[2]));
        }

        /// <summary>
        /// A right end slanted in plan (from x 3.8 at y -0.1 to x 4 at y 0.1) and its mirror: RCS turns the cut
        /// line to the front, so the two bevels are 45 and 135 degrees.
        /// </summary>
        [Fact]
        public void RcsBevelOfARightEndSlantedInPlanFollowsItsSlant()
        {
            // mirror flips y and reverses each face's points, so the mirrored faces still face
            // outward.
            double Bevel(bool mirror)
            {
                XYZ Q(double x, double y, double z) => new XYZ(x, mirror ? -y : y, z);
                PlanarFace F(params XYZ[] points) => Face(mirror ? points.Reverse().ToArray() : points);
                var beam = Framing.Beam(new Document(), P(0, 0, 0), P(4, 0, 0));
                // Top, bottom, front to x 3.8, back to x 4, the square left end, and the end
                // slanting in plan.
                beam.SetGeometry(new GeometryElement(new[] { new Solid(new List<Face>() { F(Q(0, -W, H), Q(3.8, -W, H), Q(4, W, H), Q(0, W, H)), F(Q(0, W, -H), Q(4, W, -H), Q(3.8, -W, -H), Q(0, -W, -H)),
                    F(Q(0, -W, -H), Q(3.8, -W, -H), Q(3.8, -W, H), Q(0, -W, H)), F(Q(0, W, -H), Q(0, W, H), Q(4, W, H), Q(4, W, -H)), F(Q(0, -W, -H), Q(0, -W, H), Q(0, W, H), Q(0, W, -H)),
                    F(Q(3.8, -W, -H), Q(4, W, -H), Q(4, W, H), Q(3.8, -W, H)) }) }));
                var parsed = Framing.Parse(beam);
                var cuts = new CutsPrecollector(new DocumentContainer(parsed.Doc)).CollectPossibleCuts(parsed, parsed.Faces.ToList());
                cuts.ForEach(x => x.HostSolidData = parsed);
                var end = cuts.First(x => x.Position == CutPosition.Right);
                return System.Math.Round(((MachineOperation)new CleanCutParserRCS().Calculate(parsed, end).Single()).Bevel * 180 / System.Math.PI, 6);
            }

            // The slanted end gives 45 degrees and its mirror 135.
            Assert.Equal((45d, 135d), (Bevel(false), Bevel(true)));
        }

        [Fact]
        public void VCutVendorsTakeTheirVAndNotAnother()
        {
            var cuts = PreCollected(out var parsed);
            var laps = PreCollected(out var lapBeam, true);

            // WUP takes the V at index 3.
            var wup = (VCutOperation)new VCutParserFrontBackWup().Calculate(parsed, cuts[3]).Single();
            // BTLX measures a V whose joint runs up the beam where the joint meets the bottom; the lap's faces make one.
            var btlx = (VCutOperation)new VCutParserFrontBackBTLX().Calculate(lapBeam, laps[2]).Single();

            Assert.Equal((VectorDirection.Left, CutPosition.FenceSide, 0.1), (wup.Orientation, wup.ReferenceSide1, R(wup.DistanceFromStart1)));
            // BTLX measures the lap's cut from the opposite fence side, at x 0.5, where the seat
            // stands.
            Assert.Equal((CutPosition.FenceOpSide, 0.5), (btlx.ReferenceSide1, R(btlx.DistanceFromStart1)));
            Assert.Empty(new VCutParserFrontBackWup().Calculate(parsed, cuts[5]));
            // BTLX rejects the V at index 3 of the cut beam.
            Assert.Empty(new VCutParserFrontBackBTLX().Calculate(parsed, cuts[3]));
        }

        [Fact]
        public void RectangularHoleVendorsPlaceTheHoleTheirWay()
        {
            var cuts = PreCollected(out var parsed);

            var btl = (RectHoleCut)new RectHoleCutParserBTL().Calculate(parsed, cuts[5]).Single();
            var btl1 = (MachineOperation)new RectHoleCutParserBTL1().Calculate(parsed, cuts[5]).Single();
            var pocket = (MachineOperation)new RectHoleCutParserBTL1().Calculate(parsed, cuts[7]).Single();
            var round = (MachineOperation)new RectHoleCutParserBTL1().Calculate(parsed, cuts[6]).Single();
            var hundegger = (RectHoleCut)new RectHoleCutParserHundeggerWithAngle().Calculate(parsed, cuts[5]).Single();
            var wup = (RectHoleCut)new RectHoleCutParserWUP().Calculate(parsed, cuts[5]).Single();

            // BTL places the hole at its corner (1, -0.05, H). That is 1 from the start, and 0.05
            // from the front side at -0.1.
            AssertPoint(P(1, -0.05, H), btl.InsertionPoint);
            Assert.Equal((1d, 0.05), (R(btl.DistanceFromStart1), R(btl.DistanceFromReferenceSide)));
            Assert.Equal((CutType.RectangularOpening, 0.1, 0.1), (btl1.Type, R(btl1.CrossMeas1), R(btl1.CrossMeas2)));
            // The pocket at index 7 is not through, so it is a hole 0.15 - 0.1 = 0.05 deep.
            Assert.Equal((CutType.RectangularHole, 0.05), (pocket.Type, R(pocket.CutDepth)));
            Assert.Equal(System.Math.PI / 2, hundegger.Angle, 9);
            Assert.NotEmpty(wup.OpeningLoopOnPositionPlane);
            Assert.Empty(new RectHoleCutParserBTL().Calculate(parsed, cuts[6]));
            // BTL1 also accepts the round cut at index 6, as a round opening 0.3 deep; the other
            // three parsers reject it.
            Assert.Equal((CutType.RoundOpening, 0.3), (round.Type, R(round.CutDepth)));
            Assert.Empty(new RectHoleCutParserHundeggerWithAngle().Calculate(parsed, cuts[6]));
            Assert.Empty(new RectHoleCutParserWUP().Calculate(parsed, cuts[6]));
        }

        [Fact]
        public void RoundHoleIsTakenByTheOtherDrillRecognisers()
        {
            var cuts = PreCollected(out var parsed);
            // Both cuts are retyped as round holes, so the next parsers must tell them apart by
            // their faces alone.
            cuts[5].Type = cuts[6].Type = CutType.RoundHole;

            var hundegger = (DrillCut)new RoundCutParserHundeggerWithLeftRight().Calculate(parsed, cuts[6]).Single();
            var byFaces = (DrillCut)new DrillCutByCylindricalFacesInfoParser().Calculate(parsed, cuts[6]).Single();

            Assert.Equal((0.08, 0.1, 0d), (R(hundegger.Diameter), R(hundegger.CrossMeas1), hundegger.CrossMeas2));
            // The distance from the start is the drill's centre at x 2.5.
            Assert.Equal((CutType.RoundHole, 0.08, 2.5), (byFaces.Type, R(byFaces.Diameter), R(byFaces.DistanceFromStart1)));
            AssertPoint(P(2.5, 0, H), byFaces.InsertionPoint);
            // The rectangular hole's walls are still rejected, even though it is typed as a round
            // hole.
            Assert.Empty(new RoundCutParserHundeggerWithLeftRight().Calculate(parsed, cuts[5]));
            Assert.Empty(new DrillCutByCylindricalFacesInfoParser().Calculate(parsed, cuts[5]));
        }

        [Fact]
        public void LapIsASeatOnceItsPositionIsTheSideItIsCutFrom()
        {
            var laps = PreCollected(out var lapBeam, true);
            var cuts = PreCollected(out var parsed);

            var seat = (SeatCut)new SeatCutParserHundeggerNew1().Calculate(lapBeam, laps[2]).Single();

            // After pre-collection, the lap of the mirrored beam is placed on the top side, the
            // side it is cut from.
            Assert.Equal(CutPosition.TopSide, laps[2].Position);
            // The depth is 0.1 (half the 0.2 width), the width is the 0.3 height, and the distance
            // is the middle of x 0 to 0.5.
            Assert.Equal((CutType.SeatCut, 0.1, 0.3, 0.25), (seat.Type, R(seat.CutDepth), R(seat.CutWidth), R(seat.DistanceFromStart1)));
            // The length is the lap's 0.5 plus 1 mm expressed in feet, 0.001/0.3048.
            Assert.Equal(0.5 + 0.001 / 0.3048, seat.CutLenght, 9);
            // The seat is inserted at the middle of the lap, x 0.25, at y 0 and z -H; the mirrored
            // beam maps this from (0.25, -H, 0).
            AssertPoint(P(0.25, 0, -H), seat.InsertionPoint);
            Assert.Empty(new SeatCutParserHundeggerNew1().Calculate(parsed, cuts[5]));
        }

        [Fact]
        public void LapIsAHousingForBothHousingRecognisers()
        {
            var laps = PreCollected(out var lapBeam, true);
            var cuts = PreCollected(out var parsed);

            var btl = (HousingCut)new HousingCutParserBTL().Calculate(lapBeam, laps[2]).Single();
            var hundegger = (HousingCut)new HousingCutParserHundegger().Calculate(lapBeam, laps[2]).Single();

            // BTL reports the 0.5-long, 0.1-deep and 0.3-wide lap with angle 0, from the top side.
            Assert.Equal((CutPosition.TopSide, 0.1, 0.5, 0.3, 0d), (btl.Position, R(btl.CutDepth), R(btl.CutLenght), R(btl.CutWidth), R(btl.Angle)));
            AssertPoint(P(0, 0, -H), btl.InsertionPoint);
            Assert.Equal((CutPosition.TopSide, 0.1, 0.5, 0.3), (hundegger.Position, R(hundegger.CutDepth), R(hundegger.CutLenght), R(hundegger.CutWidth)));
            AssertPoint(P(1 / 3d, -W, 0), hundegger.InsertionPoint);
            Assert.Empty(new HousingCutParserBTL().Calculate(parsed, cuts[5]));
        }

        [Fact]
        public void LapAcrossTheBeamIsAProfileContour()
        {
            var laps = PreCollected(out var lapBeam, true);
            // The positional true sets lap, and the named true mirrors it, so the lap runs across
            // the top.
            var mirrored = PreCollected(out var acrossTop, true, true);
            var cuts = PreCollected(out var parsed);

            var btl = (ProfileContourCut)new ProfileContourCutParserBTL().Calculate(lapBeam, laps[2]).Single();
            // The general contour parser is built with null and given the mirrored lap.
            var contour = (ProfileContourCut)new ProfileContourCutParser(null).Calculate(acrossTop, mirrored[2]).Single();

            // On the lap beam, BTL reads the lap as a contour from the fence side, through the
            // beam, 0.3 deep.
            Assert.Equal((CutType.ProfileCotour, CutPosition.FenceSide, true, 0.3), (btl.Type, btl.Position, btl.GoesThrough, R(btl.CutDepth)));
            // On the mirrored beam, the general parser reads it from the table side, not through,
            // starting at distance 0.
            Assert.Equal((CutPosition.TableSide, false, 0.3, 0d), (contour.Position, contour.GoesThrough, R(contour.CutDepth), R(contour.DistanceFromStart1)));
            Assert.Empty(new ProfileContourCutParserBTL().Calculate(parsed, cuts[5]));
            Assert.Empty(new ProfileContourCutParser(null).Calculate(parsed, cuts[5]));
        }

        [Fact]
        public void SlotThroughTheEndFromFrontToBackIsAProfileOfAllItsEdges()
        {
            // With acrossTop set, the slot beam is built with atEnd, so the slot sits at the right
            // end, from front to back.
            var slots = PreCollected(out var slotBeam, acrossTop: true, slot: true);

            var contour = (ProfileContourCut)new ProfileContourCutParser(null).Calculate(slotBeam, slots[2]).Single();
            var btl = (ProfileContourCut)new ProfileContourCutParserBTL().Calculate(slotBeam, slots[2]).Single();

            IEnumerable<(double, double, double, double)> Path(ProfileContourCut cut) => cut.ProfileCurves.Select(c => (R(c.GetEndPoint(0).X), R(c.GetEndPoint(0).Z), R(c.GetEndPoint(1).X), R(c.GetEndPoint(1).Z)));
            // The general parser traces x from 4 in to 3.5 (0.5 in, at the back) and out again,
            // going from z -0.05 to 0.05.
            Assert.Equal(new[] { (4d, -0.05, 3.5, -0.05), (3.5, -0.05, 3.5, 0.05), (3.5, 0.05, 4d, 0.05) }, Path(contour));
            // BTL traces the same slot at 3.2 (0.8 in, at the front) and goes round it the other
            // way, from z 0.05 to -0.05.
            Assert.Equal(new[] { (4d, 0.05, 3.2, 0.05), (3.2, 0.05, 3.2, -0.05), (3.2, -0.05, 4d, -0.05) }, Path(btl));
        }

        [Fact]
        public void SlotWithALeaningFloorIsARotatedHole()
        {
            var slots = PreCollected(out var slotBeam, slot: true);
            var cuts = PreCollected(out var parsed);

            var hole = (RectHoleCut)new GeneralRectRotatedHoleCutParser(false).Calculate(slotBeam, slots[2]).Single();

            // The floor leans 0.3 in x over the 0.3 height, which is 45 degrees, so the rotation
            // is -π/4; the slot opens at the left end.
            Assert.Equal((CutType.RectangularHole, CutPosition.Left, R(-System.Math.PI / 4)), (hole.Type, hole.EndCutPosition, R(hole.Rotation)));
            AssertPoint(P(0.6, 0, H), hole.InsertionPoint);
            // The distance from the start is 0.6 and from the reference side 0.1; the depth is 0.5
            // and the width is the 0.1 of the slot.
            Assert.Equal((0.6, 0.1, 0.5, 0.1, R(0.4 * System.Math.Sqrt(2))), (R(hole.DistanceFromStart1), R(hole.DistanceFromReferenceSide), R(hole.CutDepth), R(hole.CutWidth), R(hole.CutLenght)));
            Assert.Empty(new GeneralRectRotatedHoleCutParser(false).Calculate(parsed, cuts[5]));
        }

        [Fact]
        public void SlotAtTheEndIsACutoutRunningOutThroughIt()
        {
            var slots = PreCollected(out var slotBeam, slot: true);
            var laps = PreCollected(out var lapBeam, true);

            var cutout = (RectHoleCut)new RectCutoutOnEndParserWup().Calculate(slotBeam, slots[2]).Single();

            // The cutout has a square bevel of π/2 and runs 0.8 in, the depth of the floor at the
            // bottom.
            Assert.Equal((CutType.EndRectCutout, System.Math.PI / 2, 0.8), (cutout.Type, cutout.Bevel, R(cutout.CutLenght)));
            // The lap's cut at index 2 is not taken as an end cutout.
            Assert.Empty(new RectCutoutOnEndParserWup().Calculate(lapBeam, laps[2]));
        }

        [Fact]
        public void RotatedHoleTakesTheAngleOfItsLengthEdge()
        {
            var slots = PreCollected(out var slotBeam, slot: true);
            var cuts = PreCollected(out var parsed);

            var hole = (RectHoleCut)new RectRotatedHoleCutParserHundeggerWithAngle().Calculate(slotBeam, slots[2]).Single();

            // The angle comes out as π/2 for the slot's length edge.
            Assert.Equal(System.Math.PI / 2, hole.Angle, 9);
            // The round cut at index 6 must not be taken as a rotated hole.
            Assert.Empty(new RectRotatedHoleCutParserHundeggerWithAngle().Calculate(parsed, cuts[6]));
        }
    }
}
