/*
 * Tests that typed lengths become host feet and back, that small converters turn integers, ids,
 * elements and categories into display values, and that checkers report validity together with a
 * message. Every test builds its converters or checkers over the one Document field; xUnit makes a
 * new class instance for each test, so no state carries from one test to the next.
 */
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueChecking.Implementations;
using RalnoDor.Common.ValueChecking.Interfaces;
using RalnoDor.Common.ValueConverter.Implementations;
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations;
using RalnoDor.Tests.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.Common
{
    /// <summary>
    /// Values converted for display and for criteria, and typed input checked (part 001's converters and checkers).
    /// </summary>
    public class ConvertersAndCheckersTests
    {
        /// <summary>
        /// The length converters take their units from this document, so every length case here
        /// depends on it.
        /// </summary>
        private readonly Document _document = new Document();

        /// <summary>
        /// A length typed in the document's units (millimetres) becomes feet for the host and back; what cannot be read
        /// gives 0.
        /// </summary>
        [Fact]
        public void LengthsAreConvertedBetweenTheDocumentsUnitsAndTheHosts()
        {
            var toApi = new ToApiValueConverter(_document, SpecTypeId.Length);
            var fromApi = new FromApiValueConverter(_document, SpecTypeId.Length);

            // Worked: 1200 mm / 304.8 mm per foot ≈ 3.937 ft, compared to 12 decimal places; "1.2
            // m" gives the same feet, so a unit typed with the value wins over the document's
            // unit.
            Assert.Equal(1200 / 304.8, (double)toApi.Convert("1200"), 12);
            Assert.Equal(1200 / 304.8, (double)toApi.Convert("1.2 m"), 12);
            // Round trip: the feet value is shown again in millimetres with the unit suffix.
            Assert.Equal("1200 mm", fromApi.Convert(toApi.Convert("1200")));
            // A mass cannot be read as a length, so the result is 0.0 and no exception is thrown;
            // likewise text fed back gives "0".
            Assert.Equal(0.0, toApi.Convert("12 kg"));
            Assert.Equal("0", fromApi.Convert("long"));
            // With an empty spec type no unit is known, so even a plain number converts to 0.
            Assert.Equal(0.0, new ToApiValueConverter(_document, new ForgeTypeId()).Convert("1200"));
        }

        [Fact]
        public void ValuesAreConvertedForDisplay()
        {
            // The wall is put into the document so its Id is real; its name and Walls category
            // feed the name converters below.
            var wall = _document.AddElement(new Wall() { Name = "W1", Category = Model.Category(BuiltInCategory.OST_Walls) });
            // Columns: converter, input, expected output. Only "1" reads as true; an integer
            // string becomes the enum value while a name string stays as it is; input that is not
            // an element id gives -1 and input that is not an element gives "".
            var cases = new (IValueConverter<object, object> converter, object value, object converted)[]
            {
                (new IntAsBoolValueConverter(), "1", true),
                (new IntAsBoolValueConverter(), "2", false),
                (new IntAsBoolValueConverter(), "true", false),
                (new IntAsEnumStringValueConverter(typeof(StorageType)), "2", StorageType.Double),
                (new IntAsEnumStringValueConverter(typeof(StorageType)), "Double", "Double"),
                (new ElementIdAsIntValueConverter(), wall.Id, wall.Id.IntegerValue),
                (new ElementIdAsIntValueConverter(), "W1", -1),
                (new ElementAsNameValueConverter(), wall, "W1"),
                (new ElementAsNameValueConverter(), "W1", ""),
                (new CategoryAsNameValueConverter(), wall.Category, "Walls"),
                (new EmptyValueConverter(), wall, wall)
            };

            Assert.All(cases, x => Assert.Equal(x.converted, x.converter.Convert(x.value)));
            // Rounding keeps 2 digits, so 1.2345 gives 1.23; null gives 0.0.
            Assert.Equal(1.23, new DoubleRoundingValueProvider(2).Provide(1.2345));
            Assert.Equal(0.0, new DoubleRoundingValueProvider(2).Provide(null));
        }

        /// <summary>
        /// A check gives false with its message where the input cannot be read.
        /// </summary>
        [Theory]
        [InlineData("length", "1200", true, "")]
        [InlineData("length", "1.2 m", true, "")]
        [InlineData("length", "twelve", false, "Value is not valid Length")]
        [InlineData("no spec", "1200", false, "Value could not be converted")]
        [InlineData("double", "12", true, "")]
        [InlineData("double", "twelve", false, "Value is not a number")]
        [InlineData("any", null, true, null)]
        public void TypedInputIsChecked(string check, string input, bool valid, string message)
        {
            // The cast on the last branch gives the nested conditionals a common type, which the
            // other branches then convert to.
            IValueCheckForObject checker = check == "length" ? new ApiValueChecker(_document, SpecTypeId.Length)
                : check == "no spec" ? new ApiValueChecker(_document, new ForgeTypeId())
                : check == "double" ? new DoubleValueChecker()
                : (IValueCheckForObject)new EmptyValueChecker();

            // Tuple parts are evaluated left to right, so CheckValue runs before CheckMessage is
            // read and the message belongs to this input; the null row expects a null message.
            Assert.Equal((valid, message), (checker.CheckValue(input), checker.CheckMessage));
        }
    }
}
