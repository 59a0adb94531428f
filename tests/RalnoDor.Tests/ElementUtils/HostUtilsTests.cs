/*
 * Checks how hosts and the elements they carry are found: the inserts and shadow inserts of a
 * wall, the host of an insert or opening, instances whose point falls in a host's box, the order
 * in which the simple host lookup is resolved, a family's hosting behaviour, and the filtering of
 * a given list by hosting rules. The constructor gives every test a wall in the walls category and
 * a door symbol. Insert ties a new instance of that symbol to any host, with a chosen category.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RalnoDor.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// Hosts, hosted elements and inserts (part 003's HostUtils).
    /// </summary>
    public class HostUtilsTests
    {
        private readonly Document _document = new Document();
        private readonly Wall _wall;
        private readonly FamilySymbol _symbol;

        public HostUtilsTests()
        {
            _wall = _document.AddElement(new Wall() { Category = Model.Category(BuiltInCategory.OST_Walls) });
            _symbol = Model.Symbol(_document, "Door", "900");
        }

        /// <summary>
        /// Every insert shares the one door symbol, so the lookups under test can tell inserts
        /// apart only by host and category.
        /// </summary>
        private FamilyInstance Insert(Element host, BuiltInCategory category)
        {
            return _document.AddElement(new FamilyInstance(_symbol) { Host = host, Category = Model.Category(category) });
        }

        [Fact]
        public void TheInsertsOfAWallAndTheirHostsAreFound()
        {
            var door = Insert(_wall, BuiltInCategory.OST_Doors);
            var opening = _document.AddElement(new Opening() { Host = _wall });
            // The window is hosted by a different wall but is listed in this wall's shadows, so it
            // should appear only when shadows are included.
            var shadow = Insert(_document.AddElement(new Wall()), BuiltInCategory.OST_Windows);
            _wall.Shadows.Add(shadow.Id);

            // By default shadows are included, giving the door, the opening and then the shadow
            // window, in that order.
            Assert.Equal(new[] { door.Id, opening.Id, shadow.Id }, HostUtils.GetInserts(_wall).Select(x => x.Id));
            // Passing false drops the shadow window and keeps the directly hosted door and
            // opening.
            Assert.Equal(new[] { door.Id, opening.Id }, HostUtils.GetInserts(_wall, false).Select(x => x.Id));
            // The expected shadow-insert list holds the door and the shadow window and leaves out
            // the opening.
            Assert.Equal(new[] { door.Id, shadow.Id }, HostUtils.GetShadowInserts(_wall).Select(x => x.Id));
            // A door carries nothing, so its insert list is empty.
            Assert.Empty(HostUtils.GetInserts(door));
            Assert.Same(_wall, HostUtils.GetHost(door));
            // The cast makes the call bind to the Element-typed parameter, and the opening's host
            // is still expected to resolve.
            Assert.Same(_wall, HostUtils.GetHost((Element)opening));
            // A wall with no host gives null.
            Assert.Null(HostUtils.GetHost(_wall));
        }

        [Fact]
        public void TheInstancesPlacedAtAPointOnAHostAreHostedOnIt()
        {
            // The door's box, x from 2 to 3, lies inside the wall's box, x from 0 to 10. The
            // door's location point (2.5, 0.5, 0) falls within both boxes.
            _wall.WithBox(XYZ.Zero, new XYZ(10, 1, 3));
            var door = Insert(_wall, BuiltInCategory.OST_Doors).WithBox(new XYZ(2, 0, 0), new XYZ(3, 1, 2));
            door.Location = new LocationPoint(new XYZ(2.5, 0.5, 0));

            Assert.Equal(new[] { door.Id }, HostUtils.GetHostedFamilyInstanceElementsSimple(_wall).Select(x => x.Id));
        }

        [Fact]
        public void TheSimpleHostIsTheHostIdParameterBeforeTheInstancesOwn()
        {
            var other = _document.AddElement(new Wall());
            var door = Insert(_wall, BuiltInCategory.OST_Doors);
            Assert.Same(_wall, HostUtils.GetElementHostSimple(door));

            // Once HOST_ID_PARAM names the other wall, it takes precedence over the instance's own
            // Host.
            door.AddParameter(new Parameter(BuiltInParameter.HOST_ID_PARAM, other.Id));
            Assert.Same(other, HostUtils.GetElementHostSimple(door));

            // A nested instance with no host falls back to its super component.
            var nested = _document.AddElement(new FamilyInstance(_symbol) { SuperComponent = door });
            Assert.Same(door, HostUtils.GetElementHostSimple(nested));
            // A rebar is expected to report the element named by its HostId.
            var rebar = _document.AddElement(new Rebar() { HostId = _wall.Id });
            Assert.Same(_wall, HostUtils.GetElementHostSimple(rebar));
        }

        [Theory]
        [InlineData(null, FamilyHostingBehavior.None)]
        [InlineData(1, FamilyHostingBehavior.Wall)]
        [InlineData(5, FamilyHostingBehavior.Face)]
        public void AFamilyHostsByItsHostingParameter(int? value, FamilyHostingBehavior expected)
        {
            // A null case adds no parameter and expects None. The values 1 and 5 are expected to
            // map to Wall and Face.
            if (value.HasValue)
                _symbol.Family.AddParameter(new Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, value.Value));

            Assert.Equal(expected, HostUtils.GetFamilyHostingBehavior(_symbol));
        }

        /// <summary>
        /// From a list: doors and windows are skipped, the lowest nested instances of a hosted instance come instead of
        /// it, bars in the host and an undivided part of it count, a divided part does not, and elements hosted on
        /// hosted ones are found too.
        /// </summary>
        [Fact]
        public void HostedElementsAreFoundInAListByTheirRules()
        {
            var door = Insert(_wall, BuiltInCategory.OST_Doors);
            var frame = Insert(_wall, BuiltInCategory.OST_StructuralFraming);
            var nested = _document.AddElement(new FamilyInstance(_symbol) { SuperComponent = frame });
            frame.SubComponentIds.Add(nested.Id);
            var onNested = Insert(nested, BuiltInCategory.OST_StructuralFraming);
            var rebar = _document.AddElement(new Rebar() { HostId = _wall.Id });
            var part = _document.AddElement(new Part() { Category = Model.Category(BuiltInCategory.OST_Parts) });
            part.SourceElementIds.Add(_wall.Id);
            // This part becomes divided because the next line adds another part that takes it as
            // its source.
            var divided = _document.AddElement(new Part() { Category = Model.Category(BuiltInCategory.OST_Parts) });
            divided.SourceElementIds.Add(_wall.Id);
            _document.AddElement(new Part() { Category = Model.Category(BuiltInCategory.OST_Parts) }).SourceElementIds.Add(divided.Id);
            var byFunction = _document.AddElement(new ReferencePlane());
            var all = new List<Element>() { door, frame, nested, onNested, rebar, part, divided, byFunction };

            // The third argument supplies a host for each element. Here only the reference plane
            // is reported as hosted on the wall, through this function rather than through the
            // plane's own data.
            var hosted = HostUtils.GetHostedElements(_wall, all, x => x == byFunction ? _wall : null);

            // The expected order is the function-hosted plane, the undivided part, the rebar, the
            // nested instance and then the element on it. The door, the frame and the divided part
            // are absent.
            Assert.Equal(new[] { byFunction.Id, part.Id, rebar.Id, nested.Id, onNested.Id }, hosted.Select(x => x.Id));
            // With the last argument true, and with the function now returning null for every
            // element, the undivided part is expected to be left out.
            Assert.DoesNotContain(HostUtils.GetHostedElements(_wall, all, x => null, true), x => x.Id == part.Id);
        }

        [Fact]
        public void ElementsHostedInTheBoxOfAnElementAreFound()
        {
            _wall.WithBox(XYZ.Zero, new XYZ(10, 0.5, 3));
            var door = Insert(_wall, BuiltInCategory.OST_Doors).WithBox(new XYZ(1, 0, 0), new XYZ(2, 0.5, 2));
            // The window names the wall as its host, but its box at x from 20 to 21 lies outside
            // the wall's box at x from 0 to 10.
            Insert(_wall, BuiltInCategory.OST_Windows).WithBox(new XYZ(20, 0, 0), new XYZ(21, 0.5, 2));
            var categories = new List<Category>();

            // The categories are collected into the passed list, which is passed by reference.
            // Only the door's category, Doors, is expected.
            HostUtils.FindWhatCategoriesElementHosts(_wall, ref categories);

            Assert.Equal(new[] { door.Id }, HostUtils.FindElementsHostetByElement(_wall, _document).Select(x => x.Id));
            Assert.Equal(new[] { "Doors" }, categories.Select(x => x.Name));
        }
    }
}
