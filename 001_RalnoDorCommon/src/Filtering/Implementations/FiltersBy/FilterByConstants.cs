namespace RalnoDor.Common.Filtering.Implementations.FiltersBy
{
    public static class FilterByConstants
    {
        /// <summary>
        /// The Guid of the rule that filters by nothing (EmptyFilterBy).
        /// </summary>
        public const string EmptyFilterByGuid = "0058f69d-8de6-4e51-ad2f-15c2333f9b62";
    }
}
