/*
 * Builds an in-memory document for the sort-mark tests: one phase, two levels and one exterior
 * wall type. It adds two walls marked W1 and W2, a door hosted in the first wall, two rooms on
 * either side of the door and a beam. The door's two calculation points sit at y = -1 and y = 1.
 * Room 101 spans y -10 to 0 and room 102 spans y 0 to 10, so each point falls in one room. The
 * walls and the beam's family also carry raw built-in parameters read by the code under test.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RalnoDor.Tests.ElementUtils;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Two exterior walls of one type on two levels, each with a sort mark parameter; a door in the first between two
    /// rooms; a concrete beam.
    /// </summary>
    public class SortMarkModel
    {
        public readonly Document Document = new Document();
        public readonly Wall Wall1, Wall2;
        public readonly FamilyInstance Door, Beam;

        public SortMarkModel()
        {
            // The phase is shared by the door and both rooms.
            var phase = Document.AddElement(new Phase() { Name = "New Construction" });
            var level1 = Document.AddElement(new Level() { Name = "Level 1", Elevation = 0 });
            var level2 = Document.AddElement(new Level() { Name = "Level 2", Elevation = 10 });
            var wallType = Document.AddElement(new WallType() { Name = "Generic 200" });
            // The type name is also stored as a parameter; it is what the door reads back as its
            // host's type name.
            wallType.AddParameter(new Parameter(BuiltInParameter.SYMBOL_NAME_PARAM, "Generic 200"));
            wallType.AddParameter(new Parameter(BuiltInParameter.FUNCTION_PARAM, (int)WallFunction.Exterior));
            // Wall1 lies on y = 0 and is bearing; Wall2 lies on y = 20, on the second level, and
            // is not.
            Wall1 = Wall(wallType, level1, "W1", 0, true);
            Wall2 = Wall(wallType, level2, "W2", 20, false);
            Door = Document.AddElement(new FamilyInstance(Model.Symbol(Document, "Door", "900x2100"))
            {
                Category = Model.Category(BuiltInCategory.OST_Doors), Host = Wall1, Location = new LocationPoint(new XYZ(5, 0, 0)),
                LevelId = level1.Id, CreatedPhaseId = phase.Id, SpatialElementFromToCalculationPoints = new[] { new XYZ(5, -1, 1), new XYZ(5, 1, 1) }
            });
            // The host id is stored as a parameter as well as through the Host property.
            Door.AddParameter(new Parameter(BuiltInParameter.HOST_ID_PARAM, Wall1.Id));
            Room(level1, phase, "101", "Hall", -10);
            Room(level1, phase, "102", "Office", 0);
            Beam = Document.AddElement(new FamilyInstance(Model.Symbol(Document, "Beam", "300x600")) { Category = Model.Category(BuiltInCategory.OST_StructuralFraming) });
            // The structural material is set on the beam's family, not on its type or instance.
            Beam.Symbol.Family.AddParameter(new Parameter((BuiltInParameter)(-1001550), (int)Autodesk.Revit.DB.Structure.StructuralMaterialType.Concrete));
        }

        /// <summary>
        /// Builds a new list on each call.
        /// </summary>
        public List<Element> Walls => new List<Element>() { Wall1, Wall2 };

        private Wall Wall(WallType type, Level level, string mark, double y, bool bearing)
        {
            var wall = Document.AddElement(new Wall() { WallType = type, LevelId = level.Id, Category = Model.Category(BuiltInCategory.OST_Walls),
                Location = new LocationCurve(Line.CreateBound(new XYZ(0, y, 0), new XYZ(10, y, 0))) });
            wall.AddParameter(new Parameter(BuiltInParameter.ALL_MODEL_MARK, mark));
            wall.AddParameter(new Parameter("SortMark", ""));
            // Width is 0.2 m expressed in feet, 0.2 / 0.3048 ≈ 0.656, which reads back as 200 mm.
            wall.AddParameter(new Parameter("Width", 0.2 / 0.3048, null, SpecTypeId.Length));
            // Stores 1 for a bearing wall and 0 otherwise.
            wall.AddParameter(new Parameter((BuiltInParameter)(-1001596), bearing ? 1 : 0));
            return wall;
        }

        private void Room(Level level, Phase phase, string number, string name, double y0)
        {
            // A closed 10 by 10 square from y0 to y0 + 10, with each line starting where the
            // previous one ends.
            var boundary = CurveLoop.Create(new List<Curve>() { Line.CreateBound(new XYZ(0, y0, 0), new XYZ(10, y0, 0)), Line.CreateBound(new XYZ(10, y0, 0), new XYZ(10, y0 + 10, 0)),
                Line.CreateBound(new XYZ(10, y0 + 10, 0), new XYZ(0, y0 + 10, 0)), Line.CreateBound(new XYZ(0, y0 + 10, 0), new XYZ(0, y0, 0)) });
            var room = Document.AddElement(new Room(level, boundary, 8) { Phase = phase, Name = name });
            room.AddParameter(new Parameter(BuiltInParameter.ROOM_NUMBER, number));
            room.AddParameter(new Parameter(BuiltInParameter.ROOM_NAME, name));
        }
    }
}
