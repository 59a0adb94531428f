namespace RalnoDor.Repository.Data.Factory.Interfaces
{
    /// <summary>
    /// Makes a new object.
    /// </summary>
    public interface IFactory<T>
    {
        T Construct();
    }
}
