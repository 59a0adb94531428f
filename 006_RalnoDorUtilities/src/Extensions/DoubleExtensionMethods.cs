namespace RalnoDor.Utilities.Extensions
{
    /// <summary>
    /// Comparing doubles with DoubleUtilities' tolerance, as extension methods.
    /// </summary>
    public static class DoubleExtensionMethods
    {
        public static bool IsDoubleEqual(this double value1, double value2) => DoubleUtilities.IsDoublesEqual(value1, value2);
    }
}
