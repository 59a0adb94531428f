namespace RalnoDor.Common.ValueProviders.Interfaces
{
    /// <summary>
    /// Gives a value that needs no input.
    /// </summary>
    public interface IProvider<T>
    {
        T Provide();
    }
}
