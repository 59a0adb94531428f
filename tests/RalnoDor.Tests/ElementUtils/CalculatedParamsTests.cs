/*
 * Tests the CalculatedParams extensions that work out an element's room, space, level, coordinates
 * and host instead of reading a stored value. The constructor sets up Level 1 at elevation 0 with
 * two 10×10 rooms of height 3 side by side: Kitchen spans x 0 to 10 and Hall spans x 10 to 20. It
 * also adds a table type. Place puts an instance of that type on the level at a point. The tests
 * then set a calculation point, from/to points or a box to choose which rule GetRoom uses.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using RalnoDor.ElementUtils;
using RalnoDor.Tests.Geometry;
using Xunit;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// Values that are computed, not held: the room, space, level and point of an element (part 003's CalculatedParams).
    /// </summary>
    public class CalculatedParamsTests
    {
        private readonly Document _document = new Document();
        private readonly Level _level;
        private readonly Room _kitchen;
        private readonly Room _hall;
        private readonly FamilySymbol _symbol;

        public CalculatedParamsTests()
        {
            _level = _document.AddElement(new Level() { Name = "Level 1", Elevation = 0 });
            _kitchen = AddRoom(0, "Kitchen");
            _hall = AddRoom(10, "Hall");
            _symbol = Model.Symbol(_document, "Table", "Small");
        }

        private Room AddRoom(double x, string name)
        {
            // Each room is a square outline starting at x. Its Name is added as a parameter
            // because the tests read a found room through LookupParameter("Name").
            var room = _document.AddElement(new Room(_level, Shapes.Loop(new XYZ(x, 0, 0), new XYZ(x + 10, 0, 0), new XYZ(x + 10, 10, 0), new XYZ(x, 10, 0)), 3));
            room.AddParameter(new Parameter("Name", name));
            return room;
        }

        private FamilyInstance Place(XYZ point)
        {
            return _document.AddElement(new FamilyInstance(_symbol) { Location = new LocationPoint(point), LevelId = _level.Id });
        }

        [Fact]
        public void AnElementsRoomLevelAndCoordinatesAreAskedForByName()
        {
            var table = Place(new XYZ(12, 4, 0));
            // The point (12,4,1) lies in Hall, which spans x 10 to 20.
            table.SpatialElementCalculationPoint = new XYZ(12, 4, 1);

            Assert.Equal("Hall", ((Parameter)table.GetCalculatedParameter("Room Name")).AsString());
            Assert.Same(_level, table.GetCalculatedParameter("Level"));
            // Coordinate_X comes back as a plain double, not a Parameter.
            Assert.Equal(12.0, table.GetCalculatedParameter("Coordinate_X"));
            // A room asked for its own Room Name gives its own name.
            Assert.Equal("Kitchen", ((Parameter)_kitchen.GetCalculatedParameter("Room Name")).AsString());
            // The document has no space, so Space Name gives null, and so does a name the method
            // does not know.
            Assert.Null(table.GetCalculatedParameter("Space Name"));
            Assert.Null(table.GetCalculatedParameter("Unknown"));
        }

        [Fact]
        public void AnUnknownNameGivesTheElementsOwnParameterOnlyWhenAskedTo()
        {
            var table = Place(new XYZ(12, 4, 0));
            _symbol.AddParameter(new Parameter("Material", "Oak"));

            // Material is not a calculated name. It gives null unless the flag is true, and then
            // the element's own parameter is returned, here found on its type.
            Assert.Null(table.GetCalculatedParameter("Material"));
            Assert.Equal("Oak", ((Parameter)table.GetCalculatedParameter("Material", true)).AsString());
        }

        /// <summary>
        /// A door's room: the calculation point first, then the room on the "from" side where the "to" side has none,
        /// then the middle of its box.
        /// </summary>
        [Theory]
        [InlineData("point", "Kitchen")]
        [InlineData("to side outside", "Hall")]
        [InlineData("to side in a room", null)]
        [InlineData("box", "Kitchen")]
        public void ARoomIsFoundByTheRulesInTurn(string points, string expected)
        {
            // The door stands at (50,50), outside both rooms, so only the points or box set below
            // can find a room.
            var door = Place(new XYZ(50, 50, 0));
            if (points == "point")
                door.SpatialElementCalculationPoint = new XYZ(5, 5, 1);
            if (points == "to side outside")
                door.SpatialElementFromToCalculationPoints = new[] { new XYZ(15, 5, 1), new XYZ(50, 5, 1) };
            if (points == "to side in a room")
                door.SpatialElementFromToCalculationPoints = new[] { new XYZ(15, 5, 1), new XYZ(5, 5, 1) };
            if (points == "box")
                door.WithBox(new XYZ(4, 4, 0), new XYZ(6, 6, 2));

            Assert.Equal(expected, door.GetRoom()?.LookupParameter("Name").AsString());
        }

        [Fact]
        public void ASpaceIsNotLookedForFurtherWhenTheCalculationPointMissesOne()
        {
            // The space covers the same square as Kitchen, and the terminal's box has its middle
            // (5,5,1) inside it.
            var space = _document.AddElement(new Space(_level, Shapes.Loop(new XYZ(0, 0, 0), new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0)), 3));
            var terminal = Place(new XYZ(5, 5, 0)).WithBox(new XYZ(4, 4, 0), new XYZ(6, 6, 2));
            Assert.Same(space, terminal.GetSpace());

            // Once a calculation point is set and misses every space, the box is no longer used,
            // so the result is null.
            terminal.SpatialElementCalculationPoint = new XYZ(50, 5, 1);
            Assert.Null(terminal.GetSpace());
        }

        [Fact]
        public void TheHostIsTheHostIdParameter()
        {
            var wall = _document.AddElement(new Wall());
            var lamp = Place(XYZ.Zero);
            Assert.Null(lamp.GetHost());

            // The host is the element whose id HOST_ID_PARAM holds; without that parameter GetHost
            // gives null.
            lamp.AddParameter(new Parameter(BuiltInParameter.HOST_ID_PARAM, wall.Id));
            Assert.Same(wall, lamp.GetHost());
        }
    }
}
