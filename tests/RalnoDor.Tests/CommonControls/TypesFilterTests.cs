using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.Filtering.Model;
using RalnoDor.CommonControls.Filtering.Implementations.Persistance;
using RalnoDor.Repository.Data.Xml.Implemantations;
using Xunit;

namespace RalnoDor.Tests.CommonControls
{
    /// <summary>
    /// An element filter of up to three rules joined by And and Or, saved as XML and read back, that allows or
    /// rejects elements (part 002's TypesFilter and TypesFilterInstance).
    /// </summary>
    public class TypesFilterTests : IDisposable
    {
        private const FilterBooleanOperation And = FilterBooleanOperation.ComparisonAnd, Or = FilterBooleanOperation.ComparisonOr;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RalnoDor.Tests", Guid.NewGuid().ToString());
        private readonly Document _document = new Document();
        private readonly List<IFilterBy<Element, Parameter, object>> _available;
        private readonly Wall _wall;

        public TypesFilterTests()
        {
            _available = Rules.AvailableFilters(_document);
            _wall = Rules.Wall(_document, "A", 1500);
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A rule as the filter view's row gives it.
        /// </summary>
        private PersistedFilterWithBooleanOperation Rule(string filterBy, string criteria, string term, FilterBooleanOperation operation = And)
        {
            var row = new FilterVmModelExtended<Element, Parameter, object>() { AvailableFilters = _available };
            row.CurrentFilter = _available.Find(x => x.Guid == filterBy);
            row.CurrentCriteria = row.AvailableCriterias.Find(x => x.Guid == criteria);
            row.CurrentSearchTerm = term;
            row.CurrentBooleanOperation = operation;
            return PersitedFilterWithBooleanOperationManager<Element, Parameter>.Convert(row);
        }

        /// <summary>
        /// "yes" is a rule the wall meets, "no" one it does not, "none" the empty rule.
        /// </summary>
        private PersistedFilterWithBooleanOperation Rule(string meets, FilterBooleanOperation operation)
        {
            var rule = meets == "none" ? PersitedFilterWithBooleanOperationManager<Element, Parameter>.GetNone() : Rule(Rules.Mark, Rules.EqualTo, meets == "yes" ? "A" : "Z");
            rule.BooleanOperation = operation;
            return rule;
        }

        [Fact]
        public void AFilterOfThreeRulesIsSavedReadBackAndAllowsElements()
        {
            var walls = new[] { _wall, Rules.Wall(_document, "B", 900), Rules.Wall(_document, "C", 1500), Rules.Wall(_document, "B", 1200) };
            var filter = new TypesFilter()
            {
                Filters = new List<PersistedFilterWithBooleanOperation>
                {
                    Rule(Rules.Mark, Rules.EqualTo, "A", Or),
                    Rule(Rules.Mark, Rules.EqualTo, "B", And),
                    Rule(Rules.Width, Rules.GreaterThan, "1000")
                }
            };
            var path = Path.Combine(_folder, "Walls.xml");

            Assert.True(new XmlFullReader<TypesFilter>(path).SerializeItem(filter));
            var read = new XmlFullReader<TypesFilter>(path).DeserializeItem();
            var instance = TypesFilterInstance.GetTypesFilterInstance(read, _document, _available);

            Assert.Equal(filter.GetUid(), read.GetUid());
            Assert.Equal("1000", read.Filters[2].Criteria);
            Assert.Equal(new[] { walls[0], walls[3] }, walls.Where(instance.AllowElement));
        }

        /// <summary>
        /// Of three rules, the second's operation joins the second and third, the first's joins the first with that;
        /// an empty third rule joined by Or does not count. An empty rule allows every element.
        /// </summary>
        [Theory]
        [InlineData(And, And, "yes", "yes", "no", false)]
        [InlineData(Or, And, "yes", "no", "no", true)]
        [InlineData(And, Or, "yes", "no", "yes", true)]
        [InlineData(And, Or, "yes", "no", "none", false)]
        [InlineData(And, And, "yes", "none", "none", true)]
        public void ThreeRulesAreJoinedByTheirOperations(FilterBooleanOperation first, FilterBooleanOperation second, string rule1, string rule2, string rule3, bool allowed)
        {
            var filter = new TypesFilter() { Filters = new List<PersistedFilterWithBooleanOperation> { Rule(rule1, first), Rule(rule2, second), Rule(rule3, And) } };

            Assert.Equal(allowed, new TypesFilterInstance(filter, _available).AllowElement(_wall));
        }

        /// <summary>
        /// Other than three rules: runs of rules joined by Or are taken together, and those joined by And; a rule
        /// whose filter is not offered is left out.
        /// </summary>
        [Theory]
        [InlineData(new[] { "no", "yes", "yes", "yes" }, new[] { Or, And, And, Or }, true)]
        [InlineData(new[] { "no", "no", "yes", "yes" }, new[] { Or, And, And, And }, false)]
        [InlineData(new[] { "yes", "unknown", "no" }, new[] { Or, And, And }, true)]
        [InlineData(new[] { "yes", "no" }, new[] { And, Or }, false)]
        public void OtherThanThreeRulesOrRunsAreJoinedByAnd(string[] meets, FilterBooleanOperation[] operations, bool allowed)
        {
            var rules = meets.Select((x, i) => x == "unknown" ? new PersistedFilterWithBooleanOperation() { FilterByGuid = "gone" } : Rule(x, operations[i])).ToList();

            Assert.Equal(allowed, new TypesFilterInstance(new TypesFilter() { Filters = rules }, _available).AllowElement(_wall));
        }

        /// <summary>
        /// A rule whose comparison is not offered allows every element; no rules allow every element; a saved filter
        /// without rules reads back as three empty rules.
        /// </summary>
        [Fact]
        public void RulesThatCannotBeBoundAllowEveryElement()
        {
            var unknownComparison = Rule(Rules.Mark, Rules.EqualTo, "Z");
            unknownComparison.FilterCriteriaGuid = "gone";
            var path = Path.Combine(_folder, "Empty.xml");
            Directory.CreateDirectory(_folder);
            File.WriteAllText(path, "<?xml version=\"1.0\"?><TypesFilter><Filters /></TypesFilter>");

            Assert.True(new TypesFilterInstance(new TypesFilter() { Filters = new List<PersistedFilterWithBooleanOperation> { unknownComparison } }, _available).AllowElement(_wall));
            Assert.True(new TypesFilterInstance(new TypesFilter() { Filters = new List<PersistedFilterWithBooleanOperation>() }, _available).AllowElement(_wall));
            var read = new XmlFullReader<TypesFilter>(path).DeserializeItem();
            Assert.Equal(3, read.Filters.Count);
            Assert.Equal(new TypesFilter().GetUid(), read.GetUid());
        }

        [Fact]
        public void AFilterWithAnAdditionalFilterSharesTheRulesAndMarksItsUid()
        {
            var filter = new TypesFilter();
            var additional = new TypesFilterWithAdditionalFilter(filter, x => x is Wall, "+walls");

            Assert.Same(filter.Filters, additional.Filters);
            Assert.Equal(filter.GetUid() + "+walls", additional.GetUid());
            Assert.Equal(3, new TypesFilterWithAdditionalFilter(null, null, "").Filters.Count);
        }
    }
}
