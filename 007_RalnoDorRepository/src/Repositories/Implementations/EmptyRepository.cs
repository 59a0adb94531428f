/*
 * Stands in for a repository that holds nothing: Save and Delete do nothing, Get returns a new
 * empty list, and Get by id always returns None.
 */
using RalnoDor.Repository.Repositories.Interfaces;
using RalnoDor.CollectionExtensions;
using System.Collections.Generic;

namespace RalnoDor.Repository.Repositories.Implementations
{
    public class EmptyRepository<T> : IRepositoryWithMaybe<T>, IGetRepositoryWithMaybe<T>
    {
        public void Save(T item) { }
        public void Delete(T item) { }
        public List<T> Get() { return new List<T>(); }
        public Maybe<T> Get(string id) { return Maybe<T>.None(); }
    }
}
