namespace RalnoDor.Repository.Repositories.Interfaces
{
    /// <summary>
    /// A repository whose reads give Maybe values, that saves and deletes objects.
    /// </summary>
    public interface IRepositoryWithMaybe<T> : IGetRepositoryWithMaybe<T>
    {
        void Save(T item);

        void Delete(T item);
    }
}
