using System.Collections.Generic;

namespace RalnoDor.Repository.Repositories.Interfaces
{
    /// <summary>
    /// Keeps objects in a folder, one file a name.
    /// </summary>
    public interface IDirectoryRepository<T>
    {
        T Load(string fileName);

        string Save(string fileName, T configuration);

        bool Delete(string fileName);

        List<T> GetAll();
    }
}
