using System.Xml.Serialization;
using Autodesk.Revit.DB;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.CommonControls.Filtering.Implementations.Persistance
{
    /// <summary>
    /// A saved rule bound to what it filters by: it reads the element's value and compares it with the criterion.
    /// </summary>
    public class FilterInstance : PersistedFilterWithBooleanOperation
    {
        #region Constructors

        public FilterInstance(PersistedFilterWithBooleanOperation filter)
        {
            FilterByGuid = filter.FilterByGuid;
            FilterCriteriaGuid = filter.FilterCriteriaGuid;
            Criteria = filter.Criteria;
            CriteriaApi = filter.CriteriaApi;
            BooleanOperation = filter.BooleanOperation;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Reads the value of an element.
        /// </summary>
        [XmlIgnore]
        public IValueGeterAndSetter<Element, Parameter, object> ValueProvider { get; set; }

        /// <summary>
        /// Compares the value with the criterion.
        /// </summary>
        [XmlIgnore]
        public ICriteriaComparer<Element, Parameter, object> CriteriaComparer { get; set; }

        /// <summary>
        /// From the user's criterion to the value compared.
        /// </summary>
        [XmlIgnore]
        public IValueConverter<object, object> CriteriaValueConverterToApi { get; set; }

        /// <summary>
        /// From the value compared to the criterion shown to the user.
        /// </summary>
        [XmlIgnore]
        public IValueConverter<object, object> CriteriaValueConverterFromApi { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Whether the element meets the rule; a rule with no value to read or no comparison allows every element.
        /// </summary>
        public bool AllowElement(Element element)
        {
            if (ValueProvider == null || CriteriaComparer == null) return true;

            // The criterion converted when the rule was saved wins; otherwise the user's criterion is converted now.
            var criteria = CriteriaApi == null
                ? CriteriaValueConverterToApi?.Convert(Criteria)
                : CriteriaApi;

            return CriteriaComparer.MeetsCriteria(element, ValueProvider, criteria);
        }

        #endregion Methods
    }
}
