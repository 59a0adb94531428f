/*
 * Turns the persisted rules of a TypesFilter into live filter instances and uses them to decide
 * whether an element passes. Init matches each rule to an available filter by Guid and attaches
 * that filter's value provider, comparer and converters. Rules whose filter is unknown are skipped
 * without notice. AllowElement combines the per-filter results using the rules' boolean
 * operations, and GetUid concatenates the instances' Uids.
 */
using Autodesk.Revit.DB;

namespace RalnoDor.CommonControls.Filtering.Implementations.Persistance
{
    using RalnoDor.CommonControls.Filtering.Implementations.Persistance;
    using RalnoDor.Common.Filtering.Implementations.FiltersBy;
    using RalnoDor.Common.Filtering.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RalnoDor.Common.Filtering.Model;

    public class TypesFilterInstance
    {
        private readonly TypesFilter _typesFilter;
        public List<FilterInstance> Filters { get => _filters; set => _filters = value; }

        private List<FilterInstance> _filters = new List<FilterInstance>();

        public static TypesFilterInstance GetTypesFilterInstance(TypesFilter typesFilter, Document doc, List<IFilterBy<Element, Parameter, object>> availableFilters)
        {
            return new TypesFilterInstance(typesFilter, availableFilters);
        }

        public TypesFilterInstance(TypesFilter typesFilter, List<IFilterBy<Element, Parameter, object>> availableFilters)
        {
            _typesFilter = typesFilter;
            Init(availableFilters);
        }

        private void Init(List<IFilterBy<Element, Parameter, object>> availableFilters)
        {
            if (_typesFilter?.Filters is object)
            {
                foreach (var filter in _typesFilter?.Filters)
                {
                    var availableFilter = availableFilters.Find(x => x.Guid == filter.FilterByGuid);
                    if (availableFilter is object)
                    {
                        // CriteriaComparer is null when the rule's criteria Guid is not among the
                        // filter's criteria.
                        var filterInstance = new FilterInstance(filter)
                        {
                            ValueProvider = availableFilter.ValueProvider,
                            CriteriaComparer = availableFilter.Criterias.Find(x => x.Guid == filter.FilterCriteriaGuid),
                            CriteriaValueConverterToApi = availableFilter.CriteriaValueConverterToApi,
                            CriteriaValueConverterFromApi = availableFilter.CriteriaValueConverterFromApi
                        };

                        Filters.Add(filterInstance);
                    }
                }
            }
        }

        public bool AllowElement(Element element)
        {
            if (Filters.Any())
            {
                // With exactly three filters, the second and third results are combined by the
                // second filter's operation, and that result is combined with the first by the
                // first filter's operation. An Or whose third filter is empty ignores the third
                // result. Example: with e1 false, e2 true and e3 false, Filters[1] set to Or with
                // a non-empty third filter, and Filters[0] set to And, r1 is true and the result
                // is true && false, which is false.
                if (Filters.Count == 3)
                {
                    var e1 = Filters[0].AllowElement(element);
                    var e2 = Filters[1].AllowElement(element);
                    var e3 = Filters[2].AllowElement(element);

                    var r1 = false;

                    if (Filters[1].BooleanOperation == FilterBooleanOperation.ComparisonAnd)
                    {
                        r1 = e2 && e3;
                    }
                    else
                    {
                        if (Filters[2].FilterByGuid == FilterByConstants.EmptyFilterByGuid)
                        {
                            r1 = e2;
                        }
                        else
                        {
                            r1 = e2 || e3;
                        }
                        
                    }

                    if (Filters[0].BooleanOperation == FilterBooleanOperation.ComparisonAnd)
                    {
                        return r1 && e1;
                    }
                    else
                    {
                        return r1 || e1;
                    }

                }
                else
                {
                    // For any other count, each filter's operation links it to the next one. Every
                    // run of Or links collapses into one value, and all collapsed values must be
                    // true, so Or binds tighter than And. Example: operations Or, And, And over
                    // the results false, true, false give [false || true, false], and the element
                    // is rejected.
                    var listOfBools = new List<bool>();

                    for (var i = 0; i < Filters.Count; i++)
                    {
                        var shoudFilter = Filters[i].AllowElement(element);

                        if (Filters[i].BooleanOperation == FilterBooleanOperation.ComparisonOr && i < Filters.Count - 1)
                        {
                            do
                            {
                                i += 1;
                                // Once shoudFilter is true, || skips the remaining AllowElement
                                // calls, but i still advances past the rest of the Or run.
                                shoudFilter = shoudFilter || Filters[i].AllowElement(element);
                            }
                            while (i < Filters.Count - 1 && Filters[i].BooleanOperation == FilterBooleanOperation.ComparisonOr);
                        }

                        listOfBools.Add(shoudFilter);
                    }

                    return listOfBools.All(x => x == true);
                }
            }

            // An empty filter list allows every element.
            return true;
        }

        public string GetUid()
        {
            var uid = string.Empty;

            foreach (var filter in Filters)
            {
                uid += filter.GetUid();
            }

            return uid;
        }
    }
}
