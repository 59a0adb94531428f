namespace RalnoDor.Repository.Data.Factory.Interfaces
{
    /// <summary>
    /// Makes a new object from the helper value it is given.
    /// </summary>
    public interface IFactory<T, THelper>
    {
        T Construct(THelper helper);
    }
}
