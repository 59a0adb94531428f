using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalnoDor.Utilities.FileUtils
{
    /// <summary>
    /// The files of a folder that fit a pattern (family files by default), in the folder only or in its subfolders too.
    /// </summary>
    public class FileListProvider
    {
        private readonly string _folder;
        private readonly SearchOption _searchOption;
        private readonly string _pattern;

        public FileListProvider(string folder, SearchOption searchOption, string pattern = "*.rfa")
        {
            _folder = folder;
            _searchOption = searchOption;
            _pattern = pattern;
        }

        /// <summary>
        /// The files' paths, in order of name; with fullPath false, their names only. Null where the folder is missing.
        /// </summary>
        public List<string> GetObjectsFromPath(bool fullPath)
        {
            if (string.IsNullOrWhiteSpace(_folder) || !Directory.Exists(_folder))
                return null;
            return Directory.GetFiles(_folder, _pattern, _searchOption).OrderBy(x => x).Select(x => fullPath ? x : Path.GetFileName(x)).ToList();
        }
    }
}
