/*
 * Builds four walls with a Mark and a Width, and three filter options: none, Mark compared as
 * text, and Width compared as a number. It then fills three rule rows the way the filter view
 * does, choosing an option, its first criterion, a search term and a boolean operation for each
 * row. The rows are persisted into a TypesFilter, written to an XML file in the temp folder,
 * printed, and read back. From the saved rules and the same options a filter instance is built,
 * and each wall is printed as allowed or rejected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using RalnoDor.Common.Filtering.Implementations.FiltersBy;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.Filtering.Model;
using RalnoDor.Common.ValueConverter.Implementations;
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Double;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.String;
using RalnoDor.Common.ValueProviders.Implementations.Parameters;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.CommonControls.Filtering.Implementations.Persistance;
using RalnoDor.Repository.Data.Xml.Implemantations;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Part 002: a filter of walls, "Mark is A, or Mark is B and Width is more than 1000 mm", set in three rule rows as
    /// the filter view would, saved as XML, read back and applied to the walls.
    /// </summary>
    public static class Example002
    {
        /// <summary>
        /// A filter option. Guid is what a saved row names it by, ValueProvider reads the element's
        /// value, and Criterias are the comparers a row can choose from. Both converters pass
        /// criteria unchanged unless they are replaced, as the width option does.
        /// </summary>
        private class FilterBy : IFilterBy<Element, Parameter, object>
        {
            public string Guid { get; set; }
            public IValueGeterAndSetter<Element, Parameter, object> ValueProvider { get; set; }
            public List<ICriteriaComparer<Element, Parameter, object>> Criterias { get; set; }
            public IValueConverter<object, object> CriteriaValueConverterToApi { get; set; } = new EmptyValueConverter();
            public IValueConverter<object, object> CriteriaValueConverterFromApi { get; set; } = new EmptyValueConverter();
        }

        /// <summary>
        /// MeetsCriteria reads the element's value through the option's provider and hands it, with
        /// the row's criterion, to Meets.
        /// </summary>
        private class Comparer : ICriteriaComparer<Element, Parameter, object>
        {
            public string Guid { get; set; }
            public Func<object, object, bool> Meets { get; set; }
            public bool MeetsCriteria(Element element, IValueGeterAndSetter<Element, Parameter, object> valueProvider, object criteria) => Meets(valueProvider.Provide(element), criteria);
        }

        public static void Run(string[] args)
        {
            var document = new Document();
            var walls = new List<Wall>();
            foreach (var (mark, width) in new[] { ("A", 900.0), ("B", 900.0), ("B", 1200.0), ("C", 1500.0) })
            {
                var wall = document.AddElement(new Wall() { Name = $"Wall {walls.Count + 1}" });
                wall.AddParameter(new Parameter("Mark", mark));
                // Widths are given in millimetres and stored in feet: 1200 / 304.8 ≈ 3.94.
                wall.AddParameter(new Parameter("Width", width / 304.8, null, SpecTypeId.Length));
                walls.Add(wall);
            }
            // Compares the string forms, so a missing value matches only a missing criterion.
            var isEqual = new Comparer() { Guid = "equal", Meets = (value, criteria) => Equals(value?.ToString(), criteria?.ToString()) };
            var isMore = new Comparer() { Guid = "more", Meets = (value, criteria) => Convert.ToDouble(value) > Convert.ToDouble(criteria) };
            var available = new List<IFilterBy<Element, Parameter, object>>
            {
                new EmptyFilterBy<Element, Parameter>(),
                new FilterBy() { Guid = "mark", ValueProvider = new StringByParamValueProvider(new ParameterByParameterNameProvider("Mark")), Criterias = new List<ICriteriaComparer<Element, Parameter, object>> { isEqual } },
                new FilterBy() { Guid = "width", ValueProvider = new DoubleByParamValueProvider(new ParameterByParameterNameProvider("Width")), Criterias = new List<ICriteriaComparer<Element, Parameter, object>> { isMore },
                    CriteriaValueConverterToApi = new ToApiValueConverter(document, SpecTypeId.Length), CriteriaValueConverterFromApi = new FromApiValueConverter(document, SpecTypeId.Length) }
            };

            var typesFilter = new TypesFilter() { Filters = new List<PersistedFilterWithBooleanOperation>() };
            // Read as the class summary states, Wall 1 (A) passes, Wall 3 (B, 1200) passes, and
            // Walls 2 (B, 900) and 4 (C) fail.
            foreach (var (filterBy, term, operation) in new[] { ("mark", "A", FilterBooleanOperation.ComparisonOr), ("mark", "B", FilterBooleanOperation.ComparisonAnd), ("width", "1000", FilterBooleanOperation.ComparisonAnd) })
            {
                var row = new FilterVmModelExtended<Element, Parameter, object>() { AvailableFilters = available, CurrentFilter = available.Find(x => x.Guid == filterBy) };
                // Each option here lists exactly one comparer, so index 0 is the only criterion a
                // row can take.
                row.CurrentCriteria = row.AvailableCriterias[0];
                row.CurrentSearchTerm = term;
                row.CurrentBooleanOperation = operation;
                // Turns the row into its persisted form, which keeps the option's and the
                // criterion's Guid rather than the objects.
                typesFilter.Filters.Add(PersitedFilterWithBooleanOperationManager<Element, Parameter>.Convert(row));
            }

            var path = Path.Combine(Path.GetTempPath(), "RalnoDor.Examples", "WallsFilter.xml");
            new XmlFullReader<TypesFilter>(path).SerializeItem(typesFilter);
            Console.WriteLine($"Saved {path}:");
            Console.WriteLine(File.ReadAllText(path));
            // The same option list is passed in, so the Guids saved in the file can be matched
            // back to live providers and comparers.
            var filter = TypesFilterInstance.GetTypesFilterInstance(new XmlFullReader<TypesFilter>(path).DeserializeItem(), document, available);
            foreach (var wall in walls)
            {
                Console.WriteLine($"{wall.Name} (Mark {wall.LookupParameter("Mark").AsString()}, Width {wall.LookupParameter("Width").AsValueString()}): {(filter.AllowElement(wall) ? "allowed" : "rejected")}");
            }
        }
    }
}
