/*
 * Tests the pickers that let a user choose or create a parameter for a category, with every dialog
 * answered through DialogCloser and GridModel.Choose. A grid picker is answered by selecting the
 * named row, and any other dialog by typing the name into textBoxValue. Creating a parameter
 * therefore takes the create-new row first and then the typed name. The tests check which names
 * are offered and in what order, which shared parameter file receives a new parameter and which
 * categories it is bound to. They also check that type parameters and hidden ones are kept apart
 * from instance parameters.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses;
using RalnoDor.Revit.Extentions.Common.Forms;
using RalnoDor.Revit.Extentions.Utilities;
using RalnoDor.Tests.ElementUtils;
using RalnoDor.Utilities.AppDomainUtils;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// The pickers of a category's parameters, and the shared parameters they create (part 005).
    /// </summary>
    public class ParameterPickersTests : AddInTestBase
    {
        /// <summary>
        /// The row text a picker offers for creating a parameter; choosing it leads to a second
        /// dialog that asks for the name.
        /// </summary>
        private const string CreateNew = "<Create a new shared parameter>";
        /// <summary>
        /// Each test gets a fresh model, since xUnit builds a new instance of the class for every
        /// test.
        /// </summary>
        private readonly GridModel _model = new GridModel();

        private Category Walls => _model.Wall.Category;

        /// <summary>
        /// Answers the grid with the create-new row and the name dialog with the given name, and
        /// returns the name of the length parameter created for the walls' category.
        /// </summary>
        private string CreateLengthParameter(string name)
        {
            using (new DialogCloser(form => GridModel.Choose(form, form is FormShowData ? CreateNew : name)))
                return InstaceTextParametersGetter.GetParameter(_model.Document, Walls, "", SpecTypeId.Length);
        }

        [Fact]
        public void TheCategorysTextParametersAreOfferedAndTheOneChosenGiven()
        {
            var offered = new List<string>();
            using (new DialogCloser(form => GridModel.Choose(form, "Comments", offered)))
                Assert.Equal("Comments", InstaceTextParametersGetter.GetTextParameter(_model.Document, Walls));
            // Create-new comes first; of the wall's two parameters only the text one, Comments, is
            // offered, and the length Elevation is not.
            Assert.Equal(new[] { CreateNew, "Comments" }, offered);
        }

        [Fact]
        public void ANewSharedParameterIsWrittenToTheAddInsFileAndBoundToTheCategory()
        {
            Assert.Equal("Height Mark", CreateLengthParameter("Height Mark"));

            var parameter = _model.Wall.LookupParameter("Height Mark");
            Assert.True(parameter.IsShared);
            Assert.Equal((SpecTypeId.Length, GroupTypeId.IdentityData), (parameter.Definition.GetDataType(), parameter.Definition.GetGroupTypeId()));
            // The new parameter is bound to the walls' category only, so the beam on another
            // category lacks it.
            Assert.Null(_model.Beam.LookupParameter("Height Mark"));
            var file = File.ReadAllText(ApplicationData.GetFileName(InstaceTextParametersGetter.tools4RevitSharedFile, false));
            // The add-in's file holds a line with the component name and a line for the parameter
            // with its name and data type.
            Assert.Contains("\t" + ConfigAppDomain.GetComponentName() + "\n", file);
            Assert.Contains("\tHeight Mark\t" + SpecTypeId.Length + "\t1\t1", file);
            // The host's own shared-file setting stays empty, so writing to the add-in's file does
            // not change it.
            Assert.Equal(string.Empty, _model.Document.Application.SharedParametersFilename);
        }

        [Fact]
        public void WhereTheHostsFileIsToBeUsedTheParameterIsWrittenThere()
        {
            var hostFile = Path.Combine(LicenceFolder, "shared.txt");
            File.WriteAllText(hostFile, string.Empty);
            _model.Document.Application.SharedParametersFilename = hostFile;
            // The setting is reset in finally so that later tests go back to the add-in's own
            // file.
            ConfigAppDomain.SetValue("RalnoDor.Revit.Extentions.UseCurrentSharedFile", "true");
            try
            {
                CreateLengthParameter("Height Mark");
            }
            finally
            {
                ConfigAppDomain.SetValue("RalnoDor.Revit.Extentions.UseCurrentSharedFile", "false");
            }
            Assert.Contains("\tHeight Mark\t", File.ReadAllText(hostFile));
            // With the setting on, the add-in's file is never created and the host's file name is
            // left as it was.
            Assert.False(File.Exists(ApplicationData.GetFileName(InstaceTextParametersGetter.tools4RevitSharedFile, false)));
            Assert.Equal(hostFile, _model.Document.Application.SharedParametersFilename);
        }

        [Fact]
        public void ASharedParameterBoundToACategoryWithoutElementsIsFoundByTheSearchOnlyAndAHiddenOneNotAtAll()
        {
            var doors = Model.Category(BuiltInCategory.OST_Doors);
            var categories = new CategorySet();
            categories.Insert(doors);
            SharedParameters.CreateSharedParametersNew(_model.Document, "shared.txt", "Doors", new Dictionary<string, SharedParameters.Definition>()
                { { "Fire Rating", new SharedParameters.Definition("Fire Rating", SpecTypeId.String.Text, categories, GroupTypeId.Data, true) },
                  { "BID_Door_Data", new SharedParameters.Definition("BID_Door_Data", SpecTypeId.String.Text, categories, false) } });

            // With the default arguments nothing is found for doors, which have no elements; with
            // the later flags the bound shared parameter is found, while the hidden BID_Door_Data
            // stays out.
            Assert.Empty(InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_model.Document, doors, SpecTypeId.String.Text));
            var found = InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_model.Document, doors, SpecTypeId.String.Text, false, false, true);
            Assert.Equal("Fire Rating", found.Single().Value.Name);
        }

        [Fact]
        public void TheTypesOfTheCategoryAreNotTakenForItsInstances()
        {
            _model.Document.AddElement(new WallType() { Category = Walls }).AddParameter(new Parameter("Type Comments", ""));
            // Giving the beam's type the beam's category makes the provider tell the type from the
            // instance.
            _model.Beam.Symbol.Category = _model.Beam.Category;

            Assert.Equal(new[] { "Comments" }, InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_model.Document, Walls, SpecTypeId.String.Text).Keys);
            Assert.Equal(new[] { "Comments" }, InstaceTextParametersGetter.GetAllVisibleParametersInfoForCalculateValue(_model.Document, Walls, StorageType.String).Keys);
            Assert.Equal(new Element[] { _model.Beam }, new StructuralFramingBeamsProvider().Provide(_model.Document));
        }

        [Fact]
        public void TheConfigurationsRowComesFirstAndTellsItIsChosen()
        {
            var offered = new List<string>();
            var byConfiguration = false;
            // The configuration row is picked by its text, and the ref flag reports that this row,
            // rather than a parameter, was chosen.
            using (new DialogCloser(form => GridModel.Choose(form, "<By the configuration>", offered)))
                Assert.Equal("<By the configuration>", InstaceTextParametersGetter.GetParameterForSortMark(_model.Document, Walls, true, SpecTypeId.String.Text, ref byConfiguration));
            Assert.True(byConfiguration);
            Assert.Equal(new[] { "<By the configuration>", CreateNew, "Comments" }, offered);
        }

        [Fact]
        public void TypeParametersAreAddedUnderTheInstancesAndIntegersCountAsNumbers()
        {
            _model.Beam.Symbol.AddParameter(new Parameter("Elevation", 3.0));
            _model.Beam.Symbol.AddParameter(new Parameter("Count", 4));
            _model.Beam.Symbol.AddParameter(new Parameter("Maker", "ACME"));

            // The last argument adds type parameters. Elevation exists on the instance and is
            // reported as an instance parameter, the integer Count is kept for a Double search,
            // and the text Maker is left out.
            var parameters = InstaceTextParametersGetter.GetAllVisibleParametersInfoForCalculateValue(new List<Element>() { _model.Beam }, StorageType.Double, true);

            Assert.Equal(new[] { ("Elevation", true), ("Count", false) }, parameters.Values.Select(x => (x.Name, x.IsInstance)));
        }
    }
}
