/*
 * Builds three walls of one type and saves a sort and mark configuration for them into a folder
 * under the temp path, making it the default there. It then prints each wall's values for that
 * configuration as read back through a second repository over the same folder. The configuration
 * groups by the type name and sorts by level name, then by X position. The group parameter must be
 * among those collected from the walls, since First throws otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controllers;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.MultiConfig;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Part 005: a sort and mark configuration for walls saved in a folder, read back as the default, and the walls'
    /// values read by it.
    /// </summary>
    public static class Example005
    {
        public static void Run(string[] args)
        {
            var document = new Document();
            var walls = new Category(BuiltInCategory.OST_Walls, "Walls");
            var wallType = document.AddElement(new WallType() { Name = "Generic 200" });
            wallType.AddParameter(new Parameter(BuiltInParameter.SYMBOL_NAME_PARAM, "Generic 200"));
            var levels = new[] { document.AddElement(new Level() { Name = "Level 1" }), document.AddElement(new Level() { Name = "Level 2" }) };
            var elements = new List<Element>();
            // Each tuple is a level index, an X start in millimetres and a mark, so wall A is on
            // Level 2 and B and C are on Level 1; dividing by 304.8 turns millimetres into feet,
            // so B starts at about 9.84.
            foreach (var (level, x, mark) in new[] { (1, 0.0, "A"), (0, 3000.0, "B"), (0, 6000.0, "C") })
            {
                var wall = document.AddElement(new Wall() { Category = walls, WallType = wallType, LevelId = levels[level].Id,
                    Location = new LocationCurve(Line.CreateBound(new XYZ(x / 304.8, 0, 0), new XYZ(x / 304.8 + 10, 0, 0))) });
                wall.AddParameter(new Parameter(BuiltInParameter.ALL_MODEL_MARK, mark));
                wall.AddParameter(new Parameter("SortMark", ""));
                elements.Add(wall);
            }

            var config = new SMConfig(walls, "SortMark") { ConfigurationName = "By level" };
            var parameters = SMParameterAnalizer.CollectParameters(config, elements);
            config.ParamsGroupBy.Add(parameters.First(p => p.InternalName == BuiltInParameter.SYMBOL_NAME_PARAM.ToString()));
            config.ParamsSortBy.Add(config.PredefinedParameters.ParameterLevelName);
            config.ParamsSortBy.Add(config.PredefinedParameters.ParameterPositionX);
            config.FixAndRemoveNonAvailableParams(parameters);

            var folder = Path.Combine(Path.GetTempPath(), "RalnoDor.Examples", "SortMark");
            var repository = new SMConfigRepository(folder, walls, "SortMark", false);
            // A configuration of the same name from an earlier run is removed first; on a first
            // run FirstOrDefault yields null, which Delete then receives.
            repository.Delete(repository.Configurations.FirstOrDefault(c => c.Item.ConfigurationName == config.ConfigurationName));
            repository.Save(new Repository.Common.DeserializedObjectFromFile<SMConfig>(config, repository.GetFullPath("new.xml")));
            // Reloaded before the lookup below, which uses First and so throws unless the saved
            // configuration is listed under its name.
            repository.ReLoad();
            repository.SetDefaultConfig(repository.Configurations.First(c => c.Item.ConfigurationName == config.ConfigurationName));

            var read = new SMConfigRepository(folder, walls, "SortMark", false).GetDefaultConfig();
            Console.WriteLine($"Default configuration \"{read.Item.ConfigurationName}\" from {read.FileInformation.FullName}");
            // Group-by columns come before sort-by ones, and each wall's values are printed in the
            // same order under this header.
            var readBy = read.Item.ParamsGroupBy.Concat(read.Item.ParamsSortBy).ToList();
            Console.WriteLine("Mark\t" + string.Join("\t", readBy.Select(p => p.DisplayName)));
            var reader = new SMParameterReader(elements);
            foreach (var wall in elements)
            {
                Console.WriteLine(wall.LookupParameter("Mark").AsString() + "\t" + string.Join("\t", readBy.Select(p => reader.GetParameterValue(wall, p, read.Item, null))));
            }
        }
    }
}
