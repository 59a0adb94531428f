using System.Collections.Generic;
using RalnoDor.CollectionExtensions;

namespace RalnoDor.Repository.Repositories.Interfaces
{
    /// <summary>
    /// Gives the objects a repository keeps, or one of them by id as a Maybe.
    /// </summary>
    public interface IGetRepositoryWithMaybe<T>
    {
        List<T> Get();

        Maybe<T> Get(string id);
    }
}
