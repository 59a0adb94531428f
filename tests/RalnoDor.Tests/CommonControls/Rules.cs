/*
 * Builds the filter rules the filter manager tests offer, and walls carrying the parameters those
 * rules read. AvailableFilters makes a new list on each call: an empty entry first, a Mark filter
 * that compares text, and a Width filter whose criterion is converted between the document's units
 * and feet. Each filter reads its value through a provider that looks the parameter up by name,
 * and each Comparer applies its delegate to that value and the criterion.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Common.Filtering.Implementations.FiltersBy;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueConverter.Implementations;
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Double;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.String;
using RalnoDor.Common.ValueProviders.Implementations.Parameters;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Tests.CommonControls
{
    /// <summary>
    /// What an add-in offers its filter rules to filter elements by: nothing, the mark (equal to) or the width in the
    /// document's units (greater than, equal to).
    /// </summary>
    public static class Rules
    {
        /// <summary>
        /// These strings are the Guid values that tests and saved rules match filters and
        /// comparisons by.
        /// </summary>
        public const string Mark = "mark", Width = "width", EqualTo = "equal", GreaterThan = "greater";

        public static List<IFilterBy<Element, Parameter, object>> AvailableFilters(Document document)
        {
            // Compares ToString results; null on both sides counts as equal.
            var equalTo = new Comparer(EqualTo, (value, criteria) => Equals(value?.ToString(), criteria?.ToString()));
            var greaterThan = new Comparer(GreaterThan, (value, criteria) => Convert.ToDouble(value) > Convert.ToDouble(criteria));
            // The empty filter is kept at index 0, which a row falls back to when its saved filter
            // is not offered.
            return new List<IFilterBy<Element, Parameter, object>>
            {
                new EmptyFilterBy<Element, Parameter>(),
                new FilterBy(Mark, new StringByParamValueProvider(new ParameterByParameterNameProvider("Mark")), new EmptyValueConverter(), new EmptyValueConverter(), equalTo),
                new FilterBy(Width, new DoubleByParamValueProvider(new ParameterByParameterNameProvider("Width")),
                    new ToApiValueConverter(document, SpecTypeId.Length), new FromApiValueConverter(document, SpecTypeId.Length), greaterThan, equalTo)
            };
        }

        /// <summary>
        /// A wall with a mark and a width in millimetres.
        /// </summary>
        public static Wall Wall(Document document, string mark, double widthMm)
        {
            var wall = document.AddElement(new Wall() { Name = mark });
            wall.AddParameter(new Parameter("Mark", mark));
            // Stored in feet: 1500 mm / 304.8 ≈ 4.921 ft, matching a criterion that
            // ToApiValueConverter has converted.
            wall.AddParameter(new Parameter("Width", widthMm / 304.8, null, SpecTypeId.Length));
            return wall;
        }

        private class FilterBy : IFilterBy<Element, Parameter, object>
        {
            /// <summary>
            /// The first comparison passed comes first in Criterias; for Width that is greater
            /// than.
            /// </summary>
            public FilterBy(string guid, IValueGeterAndSetter<Element, Parameter, object> valueProvider, IValueConverter<object, object> toApi, IValueConverter<object, object> fromApi, params ICriteriaComparer<Element, Parameter, object>[] criterias)
            {
                Guid = guid;
                ValueProvider = valueProvider;
                CriteriaValueConverterToApi = toApi;
                CriteriaValueConverterFromApi = fromApi;
                // The params array is copied into a new list.
                Criterias = new List<ICriteriaComparer<Element, Parameter, object>>(criterias);
            }

            public string Guid { get; }
            public IValueGeterAndSetter<Element, Parameter, object> ValueProvider { get; }
            public List<ICriteriaComparer<Element, Parameter, object>> Criterias { get; }
            public IValueConverter<object, object> CriteriaValueConverterToApi { get; }
            public IValueConverter<object, object> CriteriaValueConverterFromApi { get; }
        }

        private class Comparer : ICriteriaComparer<Element, Parameter, object>
        {
            private readonly Func<object, object, bool> _meets;

            public Comparer(string guid, Func<object, object, bool> meets)
            {
                Guid = guid;
                _meets = meets;
            }

            public string Guid { get; }

            /// <summary>
            /// The value is read from the element on every call, so a later change to the parameter
            /// shows up in the next comparison.
            /// </summary>
            public bool MeetsCriteria(Element element, IValueGeterAndSetter<Element, Parameter, object> valueProvider, object criteria) => _meets(valueProvider.Provide(element), criteria);
        }
    }
}
