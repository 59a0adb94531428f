namespace RalnoDor.Utilities.GenericUtils
{
    /// <summary>
    /// Helpers for values of any type.
    /// </summary>
    public static class GenericExtensions
    {
        /// <summary>
        /// Exchanges the two values.
        /// </summary>
        public static void Swap<T>(ref this T value, ref T other) where T : struct
        {
            (value, other) = (other, value);
        }
    }
}
