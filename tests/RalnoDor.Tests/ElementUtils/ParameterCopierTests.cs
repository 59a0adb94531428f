/*
 * Checks that a duct's values are copied into a sleeve instance inserted on it. The constructor
 * gives the duct a type parameter Material, the built-in diameter 0.5, and instance parameters
 * Mark and System. Each test then adds empty parameters to the sleeve and checks which of them
 * receive values.
 */
using Autodesk.Revit.DB;
using RalnoDor.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// Copying values from a host into the detail inserted on it (part 003's ParameterCopier).
    /// </summary>
    public class ParameterCopierTests
    {
        /// <summary>
        /// Only sleeve parameters in this group are expected to be filled. A parameter in any other
        /// group keeps its value.
        /// </summary>
        private static readonly ForgeTypeId Group = GroupTypeId.Data;
        private readonly Document _document = new Document();
        private readonly Element _duct;
        private readonly FamilyInstance _detail;

        public ParameterCopierTests()
        {
            var ductType = _document.AddElement(new FamilySymbol(_document.AddElement(new Family()), "Round"));
            ductType.AddParameter(new Parameter("Material", "Steel"));
            _duct = _document.AddElement(new FamilyInstance(ductType) { Category = Model.Category(BuiltInCategory.OST_DuctCurves) });
            _duct.AddParameter(new Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, 0.5));
            _duct.AddParameter(new Parameter("Mark", "D-1"));
            _duct.AddParameter(new Parameter("System", "Supply"));
            _detail = _document.AddElement(new FamilyInstance(Model.Symbol(_document, "Sleeve", "Round")));
        }

        /// <summary>
        /// A sleeve parameter goes into the Data group unless another group is passed.
        /// </summary>
        private Parameter DetailParameter(string name, object value, ForgeTypeId group = null)
        {
            return _detail.AddParameter(new Parameter(name, value, group ?? Group));
        }

        [Fact]
        public void TheHostsValuesAreCopiedIntoTheDetail()
        {
            var mark = DetailParameter("Mark", "");
            // Diameter is expected to receive the duct's built-in diameter, 0.5.
            var diameter = DetailParameter("Diameter", 0.0);
            // The leading # still matches the duct's System parameter, so "Supply" is expected.
            var system = DetailParameter("#System", "");
            // Material is a type parameter of the duct, and the default call is expected to copy
            // it too.
            var material = DetailParameter("Material", "");
            // This parameter has the same name as the duct's System but sits in the Geometry
            // group, so it stays empty.
            var other = DetailParameter("System", "", GroupTypeId.Geometry);

            ParameterCopier.CopyParametersFromConnectsToInsertedElement(_duct, _detail, Group);

            // The source keeps its own value after the copy.
            Assert.Equal("D-1", _duct.LookupParameter("Mark").AsString());
            Assert.Equal(new object[] { "D-1", 0.5, "Supply", "Steel", "" }, new object[] { mark.AsString(), diameter.AsDouble(), system.AsString(), material.AsString(), other.AsString() });
        }

        /// <summary>
        /// Values of other storage or data types are not copied, and type values only where asked.
        /// </summary>
        [Fact]
        public void OnlyValuesOfTheSameKindAreCopied()
        {
            // Here Mark is an integer while the duct's Mark is text, so the value stays 0.
            var mark = DetailParameter("Mark", 0);
            // With the fourth argument false, the type value "Steel" is expected not to reach this
            // parameter.
            var material = DetailParameter("Material", "");
            var diameter = DetailParameter("Diameter", 0.0);
            // This parameter is declared with the Length spec. The duct's insulation thickness of
            // 0.1 is expected not to be copied into it, so it stays 0.
            var length = _detail.AddParameter(new Parameter("Insulation Thickness", 0.0, Group, SpecTypeId.Length));
            _duct.AddParameter(new Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, 0.1));

            ParameterCopier.CopyParametersFromConnectsToInsertedElement(_duct, _detail, Group, false);

            Assert.Equal(0, mark.AsInteger());
            Assert.Equal("", material.AsString());
            Assert.Equal(0, length.AsDouble());
        }
    }
}
