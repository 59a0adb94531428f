/*
 * Holds an ordered list of persisted filter rules that starts with three empty rules and is
 * serialized to XML as an array named Filters. GetUid concatenates each rule's Uid in list order,
 * so the result changes when the rules or their order change.
 */
using Autodesk.Revit.DB;

namespace RalnoDor.CommonControls.Filtering.Implementations.Persistance
{
    using RalnoDor.Common.Filtering.Implementations.CriteriaComparers;
    using RalnoDor.Common.Filtering.Implementations.FiltersBy;
    using RalnoDor.Common.Filtering.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    public class TypesFilter
    {
        [XmlIgnore]
        public List<PersistedFilterWithBooleanOperation> Filters { get => _filters; set => _filters = value; }

        /// <summary>
        /// XmlSerializer uses this array instead of the list. A null or empty array on
        /// deserialization keeps the current list, so the three default rules survive an empty
        /// Filters element.
        /// </summary>
        [XmlArray(ElementName = "Filters")]
        public PersistedFilterWithBooleanOperation[] FiltersSerializationHack { get => _filters.ToArray(); set { if (value is object && value.Length > 0) { _filters = value.ToList(); } } }

        private List<PersistedFilterWithBooleanOperation> _filters = new List<PersistedFilterWithBooleanOperation>
        {
            new PersistedFilterWithBooleanOperation
            {
                FilterByGuid = new EmptyFilterBy<Element, Parameter>().Guid,
                FilterCriteriaGuid = new EmptyCriteriaComparer<Element, Parameter>().Guid
            },
            new PersistedFilterWithBooleanOperation
            {
                FilterByGuid = new EmptyFilterBy<Element, Parameter>().Guid,
                FilterCriteriaGuid = new EmptyCriteriaComparer<Element, Parameter>().Guid
            },
            new PersistedFilterWithBooleanOperation
            {
                FilterByGuid = new EmptyFilterBy<Element, Parameter>().Guid,
                FilterCriteriaGuid = new EmptyCriteriaComparer<Element, Parameter>().Guid
            }
        };

        public virtual string GetUid()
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
