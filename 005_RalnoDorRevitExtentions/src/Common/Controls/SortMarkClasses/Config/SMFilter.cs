using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.Filtering.Model;
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Common.ValueProviders;
using System;
using System.Text;
using Autodesk.Revit.DB;
using System.Xml.Serialization;


namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// Filtr pro elementy.
    /// </summary>
    public class SMFilter
    {
        private string _criteriaApi;
        private string _criteria;

        /// <summary>
        /// Guid parametru, dle ktereho filtrovat.
        /// </summary>
        public string FilterByGuid { get; set; }

        /// <summary>
        /// Guid parametru, dle ktereho filtrovat.
        /// </summary>
        public string FilterCriteriaGuid { get; set; }

        /// <summary>
        /// Kriterium filtrovani, u ktereho je jiz hotova konverze pro API.
        /// </summary>
        public string CriteriaApi
        {
            get
            {
                return _criteriaApi;
            }
            set
            {
                _criteriaApi = value;
            }
        }

        /// <summary>
        /// Kriterium filtrovani.
        /// </summary>
        public string Criteria
        {
            // When an API criterion and a back converter exist, the user-facing value is derived
            // from the API form, and the stored _criteria is ignored.
            get
            {
                if (_criteriaApi != null && CriteriaValueConverterFromApi != null) return CriteriaValueConverterFromApi.Convert(_criteriaApi)?.ToString();

                return _criteria;
            }
            // Setting the criterion also refreshes CriteriaApi when a converter exists; without
            // one, CriteriaApi keeps its previous value.
            set
            {
                _criteria = value;
                if (CriteriaValueConverterToApi != null)
                {
                    CriteriaApi = CriteriaValueConverterToApi.Convert(_criteria)?.ToString();
                }
            }
        }

        /// <summary>
        /// Operace, jakou spojit nasledujici filtr. Nyni není využíváno
        /// </summary>
        public FilterBooleanOperation NextFilterJoinOperation { get; set; }

        /// <summary>
        /// Zisk a nastaveni hodnoty z instance.
        /// </summary>
        [XmlIgnore]
        public IValueGeterAndSetter<Element, Parameter, object> ValueProvider { get; set; }

        /// <summary>
        /// Zpusob porovnani a kontroly hodnoty parametru proti zadanemu kriteriu.
        /// </summary>
        [XmlIgnore]
        public ICriteriaComparer<Element, Parameter, object> CriteriaComparer { get; set; }

        /// <summary>
        /// Konvertor hodnot uzivatele. Provadi se konverze z uzivatelske hodnoty na hodnotu pro hledani.
        /// </summary>
        [XmlIgnore]
        public IValueConverter<object, object> CriteriaValueConverterToApi { get; set; }

        /// <summary>
        /// Konvertor hodnot uzivatele. Provadi se konverze z uzivatelske hodnoty na hodnotu pro hledani.
        /// </summary>
        [XmlIgnore]
        public IValueConverter<object, object> CriteriaValueConverterFromApi { get; set; }

        /// <summary>
        /// Kontroluje, zda dany element splnuje podminky filtru.
        /// </summary>
        /// <param name="element">Element, ktery ma projit filtrem.</param>
        /// <returns><c>True</c>, pokud splnuje. <c>False</c>, pokud element podminku nesplnuje.</returns>
        public bool MeetsFilter(Element element)
        {
            if (ValueProvider == null || CriteriaComparer == null) return true; // Pokud se pouziva defaultni konstruktor, filtr nema nastaveny hodnoty a je automaticky provaditi

            // The API-form criterion wins; otherwise the user criterion is converted on each call,
            // and stays null when there is no converter.
            var criteria = _criteriaApi == null
                ? CriteriaValueConverterToApi?.Convert(Criteria)
                : _criteriaApi;

            return CriteriaComparer?.MeetsCriteria(element, ValueProvider, criteria) ?? true;
        }
    }
}
