/*
 * Builds a document holding a material element, a beam family and its type, and two framing beams,
 * then lists the beams the framing provider returns with three parameters each, read through a
 * finder and the reader the factory builds for the parameter found. A length typed in the
 * document's units (the first argument, or "5200") is checked next. Only when the check passes is
 * it converted, written to the first beam's cut length and read back, both as stored and turned
 * back into the document's units.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueChecking.Implementations;
using RalnoDor.Common.ValueConverter.Implementations;
using RalnoDor.Common.ValueProviders.Implementations.ElementUniqueIds;
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues;
using RalnoDor.Common.ValueProviders.Implementations.Parameters;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Part 001: the beams of a document, their parameters found and read by the reader their storage type takes, a
    /// length typed in the document's units written to one of them, and their keys.
    /// </summary>
    public static class Example001
    {
        public static void Run(string[] args)
        {
            var document = new Document();
            var steel = document.AddElement(new Element() { Name = "S235" });
            var family = document.AddElement(new Family() { Name = "Steel Beam" });
            var type = document.AddElement(new FamilySymbol(family, "IPE 200"));
            type.AddParameter(new Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, "Steel Beam"));
            // Material is added to the type only, not to the beams; its value is the material
            // element's id.
            type.AddParameter(new Parameter("Material", steel.Id));
            foreach (var (mark, length) in new[] { ("B1", 4.0), ("B2", 6.5) })
            {
                var beam = document.AddElement(new FamilyInstance(type) { Category = new Category(BuiltInCategory.OST_StructuralFraming, "Structural Framing") });
                beam.AddParameter(new Parameter("Mark", mark));
                // The numbers 4.0 and 6.5 are the stored values, which the last line of output
                // labels as feet.
                beam.AddParameter(new Parameter(BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH, length, null, SpecTypeId.Length));
            }

            var beams = new StructuralFramingBeamsProvider().Provide(document);
            foreach (var beam in beams)
            {
                Console.WriteLine($"Beam {beam.Id} (key {new ElementCategoryFamilyAssemblyGroupKeyProvider().Provide(beam)}):");
                // Each row pairs a printed label with a finder; the third finder searches the beam
                // or its type, which is where Material was put.
                foreach (var (name, finder) in new (string, IValueProvider<Element, Parameter>)[] { ("Mark", new ParameterByParameterNameProvider("Mark")), ("Cut Length", new ParameterByBuiltInProvider(BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH)), ("Material (type)", new ParameterInstanceOrTypeByParameterNameProvider("Material")) })
                {
                    var parameter = finder.Provide(beam);
                    // The factory chooses the reader from the parameter found on this beam, and
                    // the reader is then given the same finder before Provide is called with the
                    // beam.
                    var reader = new ParameterValueProviderFactory().Construct(parameter);
                    reader.ParameterProvider = finder;
                    Console.WriteLine($"  {name}: {Show(reader.Provide(beam))} ({parameter.StorageType}, shown as \"{parameter.AsValueString()}\")");
                }
            }

            var input = args.Length > 0 ? args[0] : "5200";
            var checker = new ApiValueChecker(document, SpecTypeId.Length);
            // On a failed check the checker's message is printed, and the method returns before
            // anything is written.
            Console.WriteLine($"Typed cut length \"{input}\": {(checker.CheckValue(input) ? "valid" : checker.CheckMessage)}");
            if (!checker.CheckValue(input))
                return;
            var first = beams.First();
            var cutLength = new ParameterByBuiltInProvider(BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH);
            var written = new ParameterValueProviderFactory().Construct(cutLength.Provide(first));
            written.ParameterProvider = cutLength;
            // If the document shows lengths in millimetres, "5200" becomes 5200 / 304.8 ≈ 17.06
            // stored feet.
            var value = new ToApiValueConverter(document, SpecTypeId.Length).Convert(input);
            Console.WriteLine($"Cut length of beam {first.Id} set to \"{input}\": {written.SetValue(first, value)}; now {Show(written.Provide(first))} ft = {new FromApiValueConverter(document, SpecTypeId.Length).Convert(written.Provide(first))}");
        }

        /// <summary>
        /// Element values print by name; anything else prints in the invariant culture, so decimals
        /// always use a point.
        /// </summary>
        private static string Show(object value) => value is Element element ? $"element \"{element.Name}\"" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
