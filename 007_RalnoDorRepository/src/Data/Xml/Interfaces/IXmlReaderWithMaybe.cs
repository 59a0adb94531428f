using System.Collections.Generic;
using RalnoDor.CollectionExtensions;

namespace RalnoDor.Repository.Data.Xml.Interfaces
{
    /// <summary>
    /// Reads and writes objects kept as XML files given by path; a missing file reads as None.
    /// </summary>
    public interface IXmlReaderWithMaybe<T>
    {
        List<T> DeserializeItems(IEnumerable<string> fullPaths);

        Maybe<T> DeserializeItem(string fullPath);

        void SerializeItem(T item, string fullPath);
    }
}
