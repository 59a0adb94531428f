/*
 * Keeps a single item in memory as a repository: Save replaces it and returns true whatever Mode
 * is, Load returns the latest item, and Delete returns true without clearing it.
 */
using RalnoDor.CollectionExtensions;

namespace RalnoDor.Repository.Repositories.Interfaces
{
    public class RepositoryAsSimpleProvider<T> : IRepository<T>
    {
        private T _item;

        public RepositoryMode Mode { get; set; }

        public RepositoryAsSimpleProvider(T item)
        {
            _item = item;
        }

        public bool Save(T item)
        {
            _item = item;
            return true;
        }

        public T Load()
        {
            return _item;
        }
        public bool Delete()
        {
            return true;
        }
    }
}
