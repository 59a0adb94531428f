namespace RalnoDor.Common.ValueConverter.Interfaces
{
    /// <summary>
    /// Turns a value into another form, such as a number into its display string.
    /// </summary>
    public interface IValueConverter<TIn, TOut>
    {
        TOut Convert(TIn val);
    }
}
