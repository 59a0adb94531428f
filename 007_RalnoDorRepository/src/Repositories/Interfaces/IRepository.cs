namespace RalnoDor.Repository.Repositories.Interfaces
{
    /// <summary>
    /// Keeps one object: loads, saves and deletes it, writing as its Mode allows.
    /// </summary>
    public interface IRepository<T>
    {
        RepositoryMode Mode { get; set; }

        T Load();

        bool Save(T item);

        bool Delete();
    }
}
