using System.Collections.Generic;
using RalnoDor.Repository.Common;
using RalnoDor.Repository.Configuration.Interfaces;

namespace RalnoDor.Repository.Repositories.Interfaces
{
    /// <summary>
    /// Keeps the configurations of a folder, one file each: made new from another, saved, renamed, deleted, and
    /// one of them the default.
    /// </summary>
    public interface IConfigurationFilesRepository<T> where T : IConfiguration
    {
        IEnumerable<DeserializedObjectFromFile<T>> Configurations { get; }

        void ReLoad();

        DeserializedObjectFromFile<T> GetDefaultConfig();

        void SetDefaultConfig(DeserializedObjectFromFile<T> item);

        DeserializedObjectFromFile<T> New(DeserializedObjectFromFile<T> itemFrom, string configurationName);

        void Save(DeserializedObjectFromFile<T> item);

        void Rename(DeserializedObjectFromFile<T> itemFrom, string newName);

        void Delete(DeserializedObjectFromFile<T> item);
    }
}
