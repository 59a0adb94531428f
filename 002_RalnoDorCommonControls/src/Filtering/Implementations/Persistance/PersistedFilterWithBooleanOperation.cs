using RalnoDor.Common.Filtering.Model;

namespace RalnoDor.CommonControls.Filtering.Implementations.Persistance
{
    /// <summary>
    /// One rule of an element filter as it is saved: what it filters by and the comparison (by their Guids), the
    /// criterion as the user typed it and as converted for the comparison, and how it joins the next rule.
    /// </summary>
    public class PersistedFilterWithBooleanOperation
    {
        #region Properties

        public string FilterByGuid { get; set; }

        public string FilterCriteriaGuid { get; set; }

        public string Criteria { get; set; }

        public string CriteriaApi { get; set; }

        public FilterBooleanOperation BooleanOperation { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// A text that rules with the same settings share.
        /// </summary>
        public string GetUid()
        {
            return $"{FilterByGuid}|{FilterCriteriaGuid}|{CriteriaApi}|{BooleanOperation};";
        }

        #endregion Methods
    }
}
