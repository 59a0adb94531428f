namespace RalnoDor.Common.Filtering.Model
{
    /// <summary>
    /// How a rule joins the rule after it.
    /// </summary>
    public enum FilterBooleanOperation
    {
        ComparisonAnd = 0,
        ComparisonOr = 1
    }
}
