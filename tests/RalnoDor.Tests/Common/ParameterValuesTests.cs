/*
 * Tests parameter value providers: the factory picks a reader/writer class from the kind of value
 * a parameter stores, the test then gives it a name lookup, and it reads and writes through that
 * lookup on an element. The constructor adds two named elements that element-id parameters point
 * to and a structural framing beam that receives the parameters. Failed writes must report false
 * and leave the stored value alone.
 */
using System;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Double;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Integer;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.String;
using RalnoDor.Common.ValueProviders.Implementations.Parameters;
using RalnoDor.Tests.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.Common
{
    /// <summary>
    /// Reading and writing a parameter's value: the factory picks the reader by the parameter's storage type (part
    /// 001's parameter value providers).
    /// </summary>
    public class ParameterValuesTests
    {
        private readonly Document _document = new Document();
        private readonly Element _beam;
        private readonly Element _steel;
        private readonly Element _wood;

        public ParameterValuesTests()
        {
            _steel = _document.AddElement(new Element() { Name = "Steel" });
            _wood = _document.AddElement(new Element() { Name = "Wood" });
            // The beam's category is what the category parameter case reads back.
            _beam = _document.AddElement(new Element() { Category = Model.Category(BuiltInCategory.OST_StructuralFraming) });
        }

        /// <summary>
        /// Finds a parameter by its definition name, so the parameter must already be on the
        /// element searched.
        /// </summary>
        private static ParameterByParameterNameProvider Named(Parameter parameter) => new ParameterByParameterNameProvider(parameter.Definition.Name);

        /// <summary>
        /// Doubles, integers and strings are read as stored; an element id gives the category for the category
        /// parameter, the id itself for the element's id, and the element it points to for any other.
        /// </summary>
        [Fact]
        public void TheFactorysReaderReadsAndWritesEachKindOfValue()
        {
            // Columns: parameter, expected reader class, value read, value written, value read
            // after the write. Writing a category id reads back the Category; the parameter with
            // no value gets the empty provider, whose write reports true but reads stay null.
            var cases = new (Parameter parameter, Type reader, object read, object written, object readAfter)[]
            {
                (new Parameter("Cut Length", 10.0, null, SpecTypeId.Length), typeof(DoubleByParamValueProvider), 10.0, 12.5, 12.5),
                (new Parameter("Count", 3), typeof(IntegerByParamValueProvider), 3, 4, 4),
                (new Parameter("Comments", "old"), typeof(StringByParamValueProvider), "old", "new", "new"),
                (new Parameter("Material", _steel.Id), typeof(ElementIdAsElementByParamValueProvider), _steel, _wood, _wood),
                (new Parameter(BuiltInParameter.ELEM_CATEGORY_PARAM, _beam.Category.Id), typeof(CategoryIdByParamValueProvider), _beam.Category, _beam.Category.Id, _beam.Category),
                (new Parameter(BuiltInParameter.ID_PARAM, _beam.Id), typeof(ElementIdByParamValueProvider), _beam.Id, _beam.Id, _beam.Id),
                (new Parameter("Unset", null), typeof(EmptyValueProvider<Element, Parameter, object>), null, "x", null)
            };

            Assert.All(cases, x =>
            {
                // The parameter goes onto the beam first so the name lookup can find it there.
                _beam.AddParameter(x.parameter);
                var value = new ParameterValueProviderFactory().Construct(x.parameter);
                // The lookup is set on the factory's result; it is not passed to Construct.
                value.ParameterProvider = Named(x.parameter);

                Assert.IsType(x.reader, value);
                Assert.Equal(x.read, value.Provide(_beam));
                Assert.True(value.SetValue(_beam, x.written));
                Assert.Equal(x.readAfter, value.Provide(_beam));
            });
            // A null parameter also gives the empty provider.
            Assert.IsType<EmptyValueProvider<Element, Parameter, object>>(new ParameterValueProviderFactory().Construct(null));
        }

        [Fact]
        public void ValuesAreAlsoReadAsTheHostShowsThemAndByTheNameOfTheElementPointedTo()
        {
            var length = _beam.AddParameter(new Parameter("Cut Length", 1.0, null, SpecTypeId.Length));
            var material = _beam.AddParameter(new Parameter("Material", _steel.Id));
            var none = _beam.AddParameter(new Parameter("Finish", ElementId.InvalidElementId));

            // 1.0 ft is 304.8 mm, shown rounded to whole millimetres as "305 mm".
            Assert.Equal("305 mm", new StringAsValueProviders(Named(length)).Provide(_beam));
            Assert.Equal("Steel", new NameByElementIdByParamValueProvider(Named(material)).Provide(_beam));
            // An invalid element id gives no name and no category, rather than an exception.
            Assert.Null(new NameByElementIdByParamValueProvider(Named(none)).Provide(_beam));
            Assert.Null(new CategoryIdByParamValueProvider(Named(none)).Provide(_beam));
        }

        /// <summary>
        /// A value that the parameter cannot take, a read-only parameter and a missing one are not written.
        /// </summary>
        [Fact]
        public void AWriteThatCannotBeMadeReportsFalse()
        {
            var length = _beam.AddParameter(new Parameter("Cut Length", 1.0, null, SpecTypeId.Length));
            var locked = _beam.AddParameter(new Parameter("Locked", "a") { IsReadOnly = true });

            // "long" cannot be read as a number, so the double write fails.
            Assert.False(new DoubleByParamValueProvider(Named(length)).SetValue(_beam, "long"));
            Assert.False(new StringByParamValueProvider(Named(locked)).SetValue(_beam, "b"));
            Assert.False(new StringByParamValueProvider(new ParameterByParameterNameProvider("Missing")).SetValue(_beam, "b"));
            // Checked after the failed writes: both values are as they were.
            Assert.Equal(1.0, length.AsDouble());
            Assert.Equal("a", locked.AsString());
        }
    }
}
