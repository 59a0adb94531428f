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
        /// be read. With checkForCanDeserialize, the files whose root does not fit the type (other kinds of files kept
        /// in the folder) and those that cannot be read are left out.
        /// </summary>
        public List<DeserializedObjectFromFile<T>> GetObjectsAndFileInfoFromPath<T>(bool checkForCanDeserialize)
        {
            var items = Directory.GetFiles(_path, "*.xml")
                .Where(x => !ExcludeNames.Contains(Path.GetFileName(x)))
                .OrderBy(x => x)
                .Select(x => new DeserializedObjectFromFile<T>((T)Serializer.DeserializeXml(typeof(T), x, true, checkForCanDeserialize), x));
            return (checkForCanDeserialize ? items.Where(x => x.Item != null) : items).ToList();
        }

        /// <summary>
        /// The file with the object read from it; null where the file cannot be read as the type.
        /// </summary>
        public static DeserializedObjectFromFile<T> GetObjectAndFileInfoFromFullPath<T>(string fullPath)
        {
            var item = Serializer.DeserializeXml(typeof(T), fullPath, true, true);
            return item == null ? null : new DeserializedObjectFromFile<T>((T)item, fullPath);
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
