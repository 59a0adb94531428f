using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalnoDor.Utilities.SerializationUtils;

namespace RalnoDor.Repository.Common
{
    /// <summary>
    /// Reads the XML files of a folder as objects of one type.
    /// </summary>
    public class SerializedTypeProvider
    {
        private readonly string _path;

        public SerializedTypeProvider(string path)
        {
            _path = path;
        }

        /// <summary>
        /// File names passed over.
        /// </summary>
        public List<string> ExcludeNames { get; set; } = new List<string>();

        /// <summary>
        /// Each ".xml" file of the folder, but the excluded, with the object read from it: null where the file cannot
        /// be read, or (with checkForCanDeserialize) where its root does not fit the type.
        /// </summary>
        public List<DeserializedObjectFromFile<T>> GetObjectsAndFileInfoFromPath<T>(bool checkForCanDeserialize)
        {
            return Directory.GetFiles(_path, "*.xml")
                .Where(x => !ExcludeNames.Contains(Path.GetFileName(x)))
                .OrderBy(x => x)
                .Select(x => new DeserializedObjectFromFile<T>((T)Serializer.DeserializeXml(typeof(T), x, true, checkForCanDeserialize), x))
                .ToList();
        }

        /// <summary>
        /// The objects read from the folder's files, leaving out the files that cannot be read.
        /// </summary>
        public List<T> GetObjectsFromPath<T>(bool checkForCanDeserialize)
        {
            return GetObjectsAndFileInfoFromPath<T>(checkForCanDeserialize).Where(x => x.Item != null).Select(x => x.Item).ToList();
        }
    }
}
