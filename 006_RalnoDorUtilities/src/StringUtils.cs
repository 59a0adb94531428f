using System.Linq;

namespace RalnoDor.Utilities
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringUtils
    {
        private static readonly char[] _invalidFileNameChars = { '<', '>', ':', '"', '|', '?', '*' };

        /// <summary>
        /// Replaces each character a file name may not hold by '_'. Folder separators are kept, so the name may carry
        /// subfolders: "a\b?.xml" gives "a\b_.xml".
        /// </summary>
        public static string PrepareFileName(string fileName)
        {
            return new string(fileName.Select(x => _invalidFileNameChars.Contains(x) || char.IsControl(x) ? '_' : x).ToArray());
        }
    }
}
