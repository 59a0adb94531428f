namespace RalnoDor.Common.Filtering.Implementations.CriteriaComparers
{
    public static class CriteriaComparersConstants
    {
        /// <summary>
        /// The Guid of the comparison that every value meets (EmptyCriteriaComparer).
        /// </summary>
        public const string EmptyCriteriaComparerGuid = "26a3d087-8e6b-45d4-9494-d0244f4e0f49";
    }
}
