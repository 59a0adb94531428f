using System.IO;

namespace RalnoDor.Repository.Common
{
    /// <summary>
    /// An object read from a file, with the file it came from.
    /// </summary>
    public class DeserializedObjectFromFile<T>
    {
        /// <param name="item">The object read; null where the file could not be read.</param>
        /// <param name="fullPath">The file; an empty path gives no file information.</param>
        public DeserializedObjectFromFile(T item, string fullPath)
        {
            Item = item;
            FileInformation = string.IsNullOrEmpty(fullPath) ? null : new FileInfo(fullPath);
        }

        public T Item { get; set; }

        public FileInfo FileInformation { get; }
    }
}
