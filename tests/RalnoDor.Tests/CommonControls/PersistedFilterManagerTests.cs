using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Common.Filtering.Implementations.CriteriaComparers;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.Filtering.Model;
using RalnoDor.CommonControls.Filtering.Implementations.Persistance;
using Xunit;
using Manager = RalnoDor.CommonControls.Filtering.Implementations.Persistance.PersitedFilterWithBooleanOperationManager<Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Parameter>;

namespace RalnoDor.Tests.CommonControls
{
    /// <summary>
    /// A rule row of the filter view saved as a rule, set again from the rule, and made a filter of elements (part
    /// 002's PersitedFilterWithBooleanOperationManager).
    /// </summary>
    public class PersistedFilterManagerTests
    {
        private readonly Document _document = new Document();
        private readonly List<IFilterBy<Element, Parameter, object>> _available;

        public PersistedFilterManagerTests()
        {
            _available = Rules.AvailableFilters(_document);
        }

        private FilterVmModelExtended<Element, Parameter, object> Row() => new FilterVmModelExtended<Element, Parameter, object>() { AvailableFilters = _available };

        /// <summary>
        /// The criterion is saved as the host's value and shown again in the document's units.
        /// </summary>
        [Fact]
        public void ARowIsSavedAsARuleSetAgainFromItAndFiltersElements()
        {
            var row = Row();
            row.CurrentFilter = _available.Find(x => x.Guid == Rules.Width);
            row.CurrentCriteria = row.AvailableCriterias.Find(x => x.Guid == Rules.GreaterThan);
            row.CurrentSearchTerm = "1.2 m";
            row.CurrentBooleanOperation = FilterBooleanOperation.ComparisonOr;

            var rule = Manager.Convert(row);
            var again = Row();
            var filter = Manager.ConvertToParameterValueFilter(_available, rule);

            Assert.True(Manager.SetValuesByConfig(again, rule));
            Assert.Equal((row.CurrentFilter, row.CurrentCriteria, "1200 mm", FilterBooleanOperation.ComparisonOr, true, true),
                (again.CurrentFilter, again.CurrentCriteria, again.CurrentSearchTerm, again.CurrentBooleanOperation, again.Lodaded, again.SearchCriteriasAreAvailable));
            Assert.True(filter.Belongs(Rules.Wall(_document, "W1", 1500)));
            Assert.False(filter.Belongs(Rules.Wall(_document, "W2", 1200)));
        }

        /// <summary>
        /// A rule whose filter is no longer offered resets the row to the first filter and reports it; a comparison no
        /// longer offered takes the first and drops the criterion; no rule leaves the row as it is.
        /// </summary>
        [Fact]
        public void ARuleThatIsNoLongerOfferedResetsTheRow()
        {
            var gone = new PersistedFilterWithBooleanOperation() { FilterByGuid = "gone", Criteria = "A", CriteriaApi = "A" };
            var otherComparison = new PersistedFilterWithBooleanOperation() { FilterByGuid = Rules.Width, FilterCriteriaGuid = "gone", CriteriaApi = "3" };
            var row = Row();
            var other = Row();
            var none = Row();

            Assert.False(Manager.SetValuesByConfig(row, gone));
            Assert.True(Manager.SetValuesByConfig(other, otherComparison));
            Assert.True(Manager.SetValuesByConfig(none, null));

            Assert.Equal((_available[0], CriteriaComparersConstants.EmptyCriteriaComparerGuid, "", true), (row.CurrentFilter, row.CurrentCriteria.Guid, row.CurrentSearchTerm, row.Lodaded));
            Assert.Equal((Rules.GreaterThan, ""), (other.CurrentCriteria.Guid, other.CurrentSearchTerm));
            Assert.Equal((null, true), (none.CurrentFilter, none.Lodaded));
        }

        /// <summary>
        /// A row with nothing chosen saves as the empty rule; the empty rule, and a rule whose comparison its filter
        /// does not offer, make no filter.
        /// </summary>
        [Fact]
        public void AnEmptyOrUnboundRuleMakesNoFilter()
        {
            var empty = Manager.Convert(Row());
            var otherComparison = new PersistedFilterWithBooleanOperation() { FilterByGuid = Rules.Mark, FilterCriteriaGuid = Rules.GreaterThan };

            Assert.Equal(Manager.GetNone().GetUid(), empty.GetUid());
            Assert.Equal(CriteriaComparersConstants.EmptyCriteriaComparerGuid, empty.FilterCriteriaGuid);
            Assert.Null(Manager.ConvertToParameterValueFilter(_available, empty));
            Assert.Null(Manager.ConvertToParameterValueFilter(_available, otherComparison));
        }
    }
}
