/*
 * Tests sort-and-mark configurations on a SortMarkModel. It covers the parameters walls offer,
 * saving and reading a configuration as XML, reading values for each parameter source, writing
 * values back, filters, and the repository of configuration files in a folder. Each test instance
 * gets its own model and a new temporary folder, which Dispose removes with its contents. Read
 * wraps a one-element reader and uses the wall configuration unless another is passed. Named
 * builds a plain parameter whose name and display name are the same.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controllers;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.MultiConfig;
using RalnoDor.Tests.CommonControls;
using RalnoDor.Tests.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Sort and mark configurations: the parameters offered, values read and written by each source, the filters,
    /// and the folder of configurations (part 005).
    /// </summary>
    public class SortMarkTests : IDisposable
    {
        private readonly SortMarkModel _model = new SortMarkModel();
        /// <summary>
        /// A GUID-named folder keeps the tests apart; the directory is created when the field is
        /// initialized.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalnoDor.Tests", Guid.NewGuid().ToString())).FullName;

        /// <summary>
        /// xUnit calls Dispose after each test, and the folder is deleted recursively.
        /// </summary>
        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Wall subnumbering and marking; several tests fetch the wall-function enum from a
        /// configuration built here.
        /// </summary>
        private static SMConfig WallConfig() => new SMConfig(Model.Category(BuiltInCategory.OST_Walls), "SortMark") { NumberingType = SMNumberingType.WallSubnumberingAndMarking };

        /// <summary>
        /// The reader is built on a list holding only this element, and the last argument is passed
        /// as null.
        /// </summary>
        private object Read(Element element, SMParameter parameter, SMConfig config = null) => new SMParameterReader(new List<Element>() { element }).GetParameterValue(element, parameter, config ?? WallConfig(), null);

        /// <summary>
        /// The storage type fills both storage slots and the name fills both name arguments.
        /// </summary>
        private static SMParameter Named(SMParameter.ParameterSource source, SMParameter.ParameterStorageType storageType, string name) =>
            new SMParameter(new ForgeTypeId(), SMParameter.ParameterType.Parameter, source, storageType, storageType, name, name, true);

        [Fact]
        public void TheWallsParametersAreCollectedWithThosePredefinedThatTheyHave()
        {
            var config = WallConfig();
            var parameters = SMParameterAnalizer.CollectParameters(config, _model.Walls);

            Assert.Contains(Named(SMParameter.ParameterSource.Instance, SMParameter.ParameterStorageType.Double, "Width"), parameters);
            Assert.Contains(config.PredefinedParameters.ParameterFunction, parameters);
            Assert.Equal("Type: Function", config.PredefinedParameters.ParameterFunction.DisplayName);
            // Room number is offered for walls, while space name, host mark and the door's
            // from-room are not.
            Assert.Contains(config.PredefinedParameters.ParameterRoomNumber, parameters);
            // No space, host or door rooms for walls; the sort mark parameter is found on them.
            Assert.DoesNotContain(config.PredefinedParameters.ParameterSpaceName, parameters);
            Assert.DoesNotContain(config.PredefinedParameters.ParameterHostMark, parameters);
            Assert.DoesNotContain(config.PredefinedParameters.ParameterFromRoomNumber, parameters);
            // Exists is set on the predefined sort mark parameter because the walls carry
            // SortMark.
            Assert.True(config.PredefinedParameters.ParameterSortMark.Exists);
        }

        [Fact]
        public void AConfigurationIsSavedAsXmlAndReadBack()
        {
            var config = WallConfig();
            var parameters = SMParameterAnalizer.CollectParameters(config, _model.Walls);
            config.ParamsGroupBy.Add(config.PredefinedParameters.ParameterFunction);
            config.ParamsSortBy.Add(config.PredefinedParameters.ParameterLevelName);
            config.ParamsSortBy.Add(config.PredefinedParameters.ParameterFromRoomNumber);
            // A mark is built from parts: the text W- followed by the sort mark number.
            config.Mark.Add(new SMConfigMark(config.PredefinedParameters.ParameterSortMark) { new SMConfigMarkPart("W-"), new SMConfigMarkPart(config.PredefinedParameters.ParameterSortMarkNumber) });
            ((SMEnumWallFunction)config.Enums[config.PredefinedParameters.ParameterFunction.ID()]).MarksNonBearing[(int)WallFunction.Exterior] = "X";

            // The door's rooms are not available for walls: the sort parameter is dropped.
            config.FixAndRemoveNonAvailableParams(parameters);
            // Saved after the fix-up, so the dropped from-room sort never reaches the file.
            config.Save(Path.Combine(_folder, "walls.xml"));
            // The parameter name given to DeSerialize matches the one the configuration was built
            // with.
            var read = SMConfig.DeSerialize(File.ReadAllText(Path.Combine(_folder, "walls.xml")), "SortMark");

            Assert.Equal(config.ConfigurationGUID, read.ConfigurationGUID);
            // Only the level sort survives; the from-room sort was removed before saving.
            Assert.Equal(new[] { config.PredefinedParameters.ParameterLevelName }, read.ParamsSortBy);
            Assert.Equal(config.PredefinedParameters.ParameterFunction, read.ParamsGroupBy.Single());
            Assert.Equal("W-", read.Mark.Single()[0].Text);
            Assert.Equal(config.PredefinedParameters.ParameterSortMarkNumber, read.Mark.Single()[1].Parameter);
            var function = (SMEnumWallFunction)read.Enums[config.PredefinedParameters.ParameterFunction.ID()];
            Assert.Equal("X", function.MarksNonBearing[(int)WallFunction.Exterior]);
            // Only the non-bearing mark was changed; the exterior bearing mark keeps E.
            Assert.Equal("E", function.Marks[(int)WallFunction.Exterior]);
        }

        [Fact]
        public void EachSourcesValueIsReadForAnElement()
        {
            // A configuration without a category still supplies the predefined parameters.
            var p = new SMConfig().PredefinedParameters;
            Assert.Equal("W1", Read(_model.Wall1, new SMParameter(new ForgeTypeId(), SMParameter.ParameterType.BuildInParameter, SMParameter.ParameterSource.Instance, SMParameter.ParameterStorageType.String, SMParameter.ParameterStorageType.String, BuiltInParameter.ALL_MODEL_MARK.ToString(), "", true)));
            // Width is stored in feet and read as 200 mm.
            Assert.Equal(200.0, Read(_model.Wall1, Named(SMParameter.ParameterSource.Instance, SMParameter.ParameterStorageType.Double, "Width")));
            Assert.Equal((int)WallFunction.Exterior, Read(_model.Wall1, p.ParameterFunction));
            // Host values for the door all come from Wall1.
            Assert.Equal("W1", Read(_model.Door, p.ParameterHostMark));
            Assert.Equal("Generic 200", Read(_model.Door, p.ParameterHostTypeName));
            Assert.Equal(_model.Wall1.Id.IntegerValue, Read(_model.Door, p.ParameterHostElementId));
            Assert.Equal("Level 2", Read(_model.Wall2, p.ParameterLevelName));
            Assert.Equal(2, Read(_model.Wall2, p.ParameterLevelNumber));
            // The door stands at x = 5 ft, and 5 × 304.8 = 1524 mm, given as text with its unit.
            Assert.Equal("1524 mm", Read(_model.Door, p.ParameterPositionX));
            // From-room and to-room follow the door's calculation points: 101 at y = -1 and Office
            // at y = 1.
            Assert.Equal("101", Read(_model.Door, p.ParameterFromRoomNumber));
            Assert.Equal("Office", Read(_model.Door, p.ParameterToRoomName));
            // The family's structural material is marked through the configuration's enum.
            Assert.Equal("C", Read(_model.Beam, p.ParameterStructuralMaterialType, new SMConfig()));
            // A wall has no host, so its host mark reads as null.
            Assert.Null(Read(_model.Wall1, p.ParameterHostMark));
        }

        [Fact]
        public void AWallsFunctionIsMarkedByWhetherTheWallBears()
        {
            var config = WallConfig();
            var function = config.PredefinedParameters.ParameterFunction;
            // The postfix is set before the enum is fetched by ID, and the lookup still finds the
            // enum.
            function.DisplayNamePostfix = "*";
            ((SMEnumWallFunction)config.Enums[function.ID()]).MarksNonBearing[(int)WallFunction.Exterior] = "X";

            // Wall1 bears and gets the bearing mark E; Wall2 does not, so it gets the non-bearing
            // X.
            Assert.Equal("E", Read(_model.Wall1, function, config));
            Assert.Equal("X", Read(_model.Wall2, function, config));
        }

        [Fact]
        public void AValueIsWrittenToTheInstanceOrItsType()
        {
            var sortMark = new SMConfig(Model.Category(BuiltInCategory.OST_Walls), "SortMark").PredefinedParameters.ParameterSortMark;
            // The integer 7 is written into the text parameter SortMark as "7".
            Assert.Equal(RenumberSetParameterResult.Ok, SMParameterWriter.SetParameterValueFromDBValue(_model.Wall1, sortMark, 7));
            Assert.Equal("7", _model.Wall1.LookupParameter("SortMark").AsString());
            // A type source writes to the wall type, which is seen through Wall2 because both
            // walls share it.
            Assert.Equal(RenumberSetParameterResult.Ok, SMParameterWriter.SetParameterValueFromDBValue(_model.Wall1, Named(SMParameter.ParameterSource.Type, SMParameter.ParameterStorageType.String, "Type Name"), "Generic 250"));
            Assert.Equal("Generic 250", _model.Wall2.WallType.LookupParameter("Type Name").AsString());

            // DBNull into a length parameter gives Err; the beam has no SortMark, which gives
            // NoParameter.
            Assert.Equal(RenumberSetParameterResult.Err, SMParameterWriter.SetParameterValueFromDBValue(_model.Wall1, Named(SMParameter.ParameterSource.Instance, SMParameter.ParameterStorageType.Double, "Width"), DBNull.Value));
            Assert.Equal(RenumberSetParameterResult.NoParameter, SMParameterWriter.SetParameterValueFromDBValue(_model.Beam, sortMark, 7));
        }

        [Fact]
        public void AFilterAllowsTheElementsMeetingItsRuleAndKeepsThreeSlots()
        {
            var mark = Rules.AvailableFilters(_model.Document)[1];
            // The filter copies the rule's value provider, first comparer and converter; only the
            // criterion is set afterwards.
            var filter = new SMFilter() { FilterByGuid = Rules.Mark, ValueProvider = mark.ValueProvider, CriteriaComparer = mark.Criterias[0], CriteriaValueConverterToApi = mark.CriteriaValueConverterToApi };
            filter.Criteria = "W1";
            Assert.True(filter.MeetsFilter(Rules.Wall(_model.Document, "W1", 200)));
            Assert.False(filter.MeetsFilter(Rules.Wall(_model.Document, "W2", 200)));
            // A filter with nothing set lets the element through.
            Assert.True(new SMFilter().MeetsFilter(_model.Wall2));

            // Empty filters are kept in their slots, so the count stays at three.
            var config = new SMConfig() { ElementsFilter = new List<SMFilter>() { new SMFilter(), filter, new SMFilter() } };
            Assert.Equal(3, config.ElementsFilter.Count);
            Assert.Contains(filter, config.ElementsFilter);
        }

        [Fact]
        public void OnlyModelLinesNotYetPickedPassTheSortCurvesFilter()
        {
            var line = _model.Document.AddElement(new ModelLine() { Category = Model.Category(BuiltInCategory.OST_Lines), Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(1, 0, 0))) });
            var config = new SMConfig() { SortCurves = new List<SortCurvesData>() };
            var filter = new SMModelCurvesFilter(config);
            // The line passes while no sort curve holds it, and a wall is refused; once the line
            // is added to SortCurves, the same filter refuses it, because the filter reads the
            // configuration's current list.
            Assert.True(filter.AllowElement(line));
            Assert.False(filter.AllowElement(_model.Wall1));

            config.SortCurves.Add(new SortCurvesData() { Curve = line, Elements = new List<ElementData>() });
            Assert.False(filter.AllowElement(line));
        }

        [Fact]
        public void TheRepositoryKeepsAFoldersConfigurationsOfTheCategoryAndParameter()
        {
            var walls = Model.Category(BuiltInCategory.OST_Walls);
            // An empty folder yields only the placeholder entry, whose GUID is "-1".
            var repository = new SMConfigRepository(_folder, walls, "SortMark", false);
            var placeholder = repository.Configurations.Single();
            Assert.Equal(("-1", "<Please select a configuration>"), (placeholder.Item.ConfigurationGUID, placeholder.Item.ConfigurationName));

            // New writes a file named after the configuration into a subfolder named by the
            // category, OST_Walls, and gives it a GUID other than the placeholder's.
            var a = repository.New(placeholder, "A");
            Assert.True(File.Exists(Path.Combine(_folder, "OST_Walls", "A.xml")));
            Assert.NotEqual("-1", a.Item.ConfigurationGUID);
            var b = repository.New(a, "B");
            repository.SetDefaultConfig(b);
            // Renaming keeps the GUID, as the order after reload shows.
            repository.Rename(a, "A1");
            var other = new SMConfig(walls, "Other") { ConfigurationName = "C" };
            other.ConfigurationParameter = other.PredefinedParameters.ParameterSortMark;
            // C is for walls but another parameter and D is for doors; neither appears after the
            // reload.
            other.Save(repository.GetFullPath("C.xml"));
            new SMConfig(Model.Category(BuiltInCategory.OST_Doors), "SortMark") { ConfigurationName = "D" }.Save(repository.GetFullPath("D.xml"));

            repository = new SMConfigRepository(_folder, walls, "SortMark", false);
            // The placeholder comes first, then A1 and B.
            Assert.Equal(new[] { "-1", a.Item.ConfigurationGUID, b.Item.ConfigurationGUID }, repository.Configurations.Select(x => x.Item.ConfigurationGUID));
            Assert.Equal("A1", repository.Configurations.ElementAt(1).Item.ConfigurationName);
            Assert.Equal("B", repository.GetDefaultConfig().Item.ConfigurationName);

            // Deleting the default and reloading leaves A1 as the default.
            repository.Delete(repository.GetDefaultConfig());
            repository.ReLoad();
            Assert.Equal("A1", repository.GetDefaultConfig().Item.ConfigurationName);
        }

        [Fact]
        public void ANameThatCannotNameAFileLosesNoConfiguration()
        {
            var repository = new SMConfigRepository(_folder, Model.Category(BuiltInCategory.OST_Walls), "SortMark", false);
            var a = repository.New(repository.Configurations.Single(), "A");

            // A name with a slash cannot name a file: New does not give back a, and Rename leaves
            // A.xml in place.
            Assert.NotSame(a, repository.New(a, "A/B"));
            repository.Rename(a, "A/C");
            Assert.True(File.Exists(Path.Combine(_folder, "OST_Walls", "A.xml")));
        }

        [Fact]
        public void TheTemplatesAreCopiedOnce()
        {
            // The template root holds a Configurations/Common/<category> folder.
            var template = Directory.CreateDirectory(Path.Combine(_folder, "tmpl", "Configurations", "Common", "OST_Walls")).FullName;
            WallConfig().Save(Path.Combine(template, "Template.xml"));
            var loader = new SMConfigFilesPreloader(Path.Combine(_folder, "tmpl"), Path.Combine(_folder, "user"));
            var copy = Path.Combine(loader.DestinationDirectory, "OST_Walls", "Template.xml");

            // The first load copies the template; after the copy is deleted, a second load does
            // not bring it back.
            loader.LoadNeededFilesToDestination(BuiltInCategory.OST_Walls, true);
            Assert.True(File.Exists(copy));
            File.Delete(copy);
            loader.LoadNeededFilesToDestination(BuiltInCategory.OST_Walls, true);
            Assert.False(File.Exists(copy));
        }
    }
}
