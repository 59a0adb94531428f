using System.Collections.Generic;
using RalnoDor.Repository.Common;
using RalnoDor.Repository.Configuration;

namespace RalnoDor.Repository.Repositories.Interfaces
{
    /// <summary>
    /// Keeps the configurations of a folder, one file each, and knows which is the default.
    /// </summary>
    public interface IConfigurationFilesRepositorySimple<T> where T : IXmlConfiguration
    {
        IEnumerable<DeserializedObjectFromFile<T>> Configurations { get; }

        DefaultConfigurationNameProvider DefaultConfigInfo { get; set; }

        void ReLoad();

        DeserializedObjectFromFile<T> GetDefaultConfig();

        List<T> GetConfigBaseInfo(bool addToCount = false);
    }
}
