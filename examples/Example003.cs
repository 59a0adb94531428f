/*
 * Builds a wall that hosts a door and an opening, and a 6 by 4 room on a level, then prints the
 * wall's inserts and the door's host and room name. It then adds a floor type with one 0.2 layer
 * and, inside a transaction, creates a floor on the room's outline and gives one edge a concrete
 * cantilever of 0.25. After the commit it prints the floor's thickness and every model line with
 * its ends and its cantilever value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RalnoDor.ElementUtils;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Part 003: the inserts of a wall and their hosts and rooms, and a floor created with the cantilevers of its edges.
    /// </summary>
    public static class Example003
    {
        public static void Run(string[] args)
        {
            var document = new Document();
            var level = document.AddElement(new Level() { Name = "Level 1", Elevation = 0 });
            var wall = document.AddElement(new Wall() { Name = "Wall", Category = new Category(BuiltInCategory.OST_Walls, "Walls") });
            var symbol = document.AddElement(new FamilySymbol(document.AddElement(new Family() { Name = "Door" }), "900 x 2100"));
            // The from/to points lie one unit on either side of the wall line y = 0; (2, 1, 1)
            // lies inside the room, which spans y from 0 to 4.
            var door = document.AddElement(new FamilyInstance(symbol) { Name = "Door", Host = wall, Location = new LocationPoint(new XYZ(2, 0, 0)), SpatialElementFromToCalculationPoints = new[] { new XYZ(2, 1, 1), new XYZ(2, -1, 1) } });
            document.AddElement(new Opening() { Name = "Opening", Host = wall });
            var room = document.AddElement(new Room(level, Loop(new XYZ(0, 0, 0), new XYZ(6, 0, 0), new XYZ(6, 4, 0), new XYZ(0, 4, 0)), 3));
            room.AddParameter(new Parameter("Name", "Office"));

            Console.WriteLine($"Inserts of the wall: {string.Join(", ", HostUtils.GetInserts(wall).Select(x => x.Name))}");
            Console.WriteLine($"Host of the door: {HostUtils.GetHost(door).Name}; its room: {((Parameter)door.GetCalculatedParameter("Room Name")).AsString()}");

            var floorType = document.AddElement(new FloorType() { Name = "Slab 200" });
            floorType.Layers.Add(new CompoundStructureLayer(0.2));
            using (var transaction = new Transaction(document, "Floor"))
            {
                transaction.Start();
                var profile = new CurveArray();
                var corners = new[] { new XYZ(0, 0, 0), new XYZ(6, 0, 0), new XYZ(6, 4, 0), new XYZ(0, 4, 0) };
                // The modulo closes the outline: when i = 3, the last corner (0, 4, 0) joins back
                // to (0, 0, 0).
                for (var i = 0; i < corners.Length; i++)
                    profile.Append(Line.CreateBound(corners[i], corners[(i + 1) % corners.Length]));
                var floor = FloorUtils.NewFloor(document, profile, level, floorType, true);
                // The cantilever edge runs from (6, 4) to (6, 0), the reverse of the profile's
                // edge from (6, 0) to (6, 4).
                FloorUtils.SetConcreteCantilever(document, floor, new List<ConcreteCantilever>() { new ConcreteCantilever(Line.CreateBound(new XYZ(6, 4, 0), new XYZ(6, 0, 0)), 0.25) });
                transaction.Commit();

                Console.WriteLine($"Floor {floor.Id} of type {floorType.Name}, {FloorUtils.GetFloorThickness(floor)} thick; its edges:");
                foreach (var line in new FilteredElementCollector(document).OfClass(typeof(ModelLine)).Cast<ModelLine>())
                {
                    Console.WriteLine($"  {line.GeometryCurve.GetEndPoint(0)} to {line.GeometryCurve.GetEndPoint(1)}, cantilever {line.get_Parameter(BuiltInParameter.STRUCTURAL_SLAB_ADD_CANTILEVER_PARAM).AsDouble()}");
                }
            }
        }

        /// <summary>
        /// Joins the points in order into straight lines and closes the loop back to the first
        /// point.
        /// </summary>
        private static CurveLoop Loop(params XYZ[] points)
        {
            return CurveLoop.Create(points.Select((p, i) => (Curve)Line.CreateBound(p, points[(i + 1) % points.Length])).ToList());
        }
    }
}
