/*
 * Writes two text files into a temp library folder and loads them as families inside one
 * transaction. It gives the terminal type and one collar type a connector each, places a terminal
 * rotated a quarter turn and has a fitting inserted at the terminal. The fitting and the connector
 * it used come back through the ref arguments. The library folder is deleted after the transaction
 * block.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.ElementExtentions;
using RalnoDor.Global;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Part 008: families loaded from a library folder, and a fitting placed at a terminal's connector.
    /// </summary>
    public static class Example008
    {
        public static void Run(string[] args)
        {
            var document = new Document();
            var library = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalnoDor.Example008")).FullName;
            File.WriteAllLines(Path.Combine(library, "Terminal.rfa"), new[] { "Box" });
            // The lookups below expect each family to be named after its file and to have one type
            // per line: Terminal with Box, and Collar with Round 200 and Round 250.
            File.WriteAllLines(Path.Combine(library, "Collar.rfa"), new[] { "Round 200", "Round 250" });

            using (var transaction = new Transaction(document, "Fittings"))
            {
                transaction.Start();
                FamilyLoaderUtilities.LoadAllRFAFromLibrary(document, library, showProgress: false);
                var symbols = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
                Console.WriteLine($"Loaded from {library}: {string.Join(", ", symbols.Select(x => x.FamilyName + " : " + x.Name))}");

                var terminalType = symbols.First(x => x.FamilyName == "Terminal");
                terminalType.Connectors.Add(new Connector(new XYZ(0.5, 0, 0), XYZ.BasisX, FlowDirectionType.Out));
                var collar = symbols.First(x => x.Name == "Round 200");
                collar.Connectors.Add(new Connector(new XYZ(-0.1, 0, 0), XYZ.BasisX.Negate(), FlowDirectionType.Bidirectional));
                var level = document.AddElement(new Level() { Elevation = 0 });
                // The rotation by π/2 about Z through the origin maps the type connector's (0.5,
                // 0, 0) to (0, 0.5, 0) and its +X direction to +Y.
                var terminal = document.AddElement(new FamilyInstance(terminalType) { LevelId = level.Id, Transform = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI / 2, XYZ.Zero) });

                FamilyInstance fitting = null;
                Connector connector = null;
                FittingExt.InsertFittingConnectorsWithDirectionVectorOfConnector(new[] { (Element)terminal }.ToList(), collar, document, FlowDirectionType.Out, FormExitCodes.OK, true, ref fitting, ref connector);
                transaction.Commit();

                // Single throws unless the placed fitting has exactly one connector.
                var joint = fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Single();
                Console.WriteLine($"Terminal connector at {connector.Origin}, facing {connector.CoordinateSystem.BasisZ}");
                Console.WriteLine($"Collar placed at {((LocationPoint)fitting.Location).Point}, its connector at {joint.Origin} facing {joint.CoordinateSystem.BasisZ}, joined: {joint.IsConnectedTo(connector)}");
            }
            Directory.Delete(library, true);
        }
    }
}
