// Stand-in of the maker's localization framework (Ac.Mui): UI texts read from the plain strings files that ship beside
// the add-in, and the thread culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Ac.Mui
{
    public static class Localization
    {
        private static Dictionary<string, string> _texts;

        public static string Language { get; set; } = "en";

        /// <summary>
        /// The text of a key, read from the "*.strings" files beside this assembly: one "key=text" a line, "\n" for
        /// a line break, '#' starting a comment. A key with no text is answered with the key itself.
        /// </summary>
        public static string GetString(string key)
        {
            if (_texts == null)
                _texts = ReadTexts(Path.GetDirectoryName(typeof(Localization).Assembly.Location));
            return key != null && _texts.TryGetValue(key, out var text) ? text : key;
        }

        /// <summary>
        /// The text of a key, or the default text where the key has none.
        /// </summary>
        public static string GetString(string key, string defaultText)
        {
            var text = GetString(key);
            return text == key ? defaultText : text;
        }

        /// <summary>
        /// The text of a key with its "{0}"... filled in by the values.
        /// </summary>
        public static string GetString(string key, string[] values)
        {
            return string.Format(GetString(key), values);
        }

        private static Dictionary<string, string> ReadTexts(string folder)
        {
            var texts = new Dictionary<string, string>();
            foreach (var file in Directory.GetFiles(folder, "*.strings"))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    var separator = line.IndexOf('=');
                    if (line.StartsWith("#") || separator <= 0)
                        continue;
                    texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
                }
            }
            return texts;
        }
    }
}

namespace Ac.Mui.Utils
{
    public static class Culture
    {
        private static readonly CultureInfo _originalCulture = Thread.CurrentThread.CurrentCulture;
        private static readonly CultureInfo _originalUICulture = Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// Gives the current thread back the cultures it had when the framework was first used.
        /// </summary>
        public static void ResetCurrentCultureToOriginal()
        {
            Thread.CurrentThread.CurrentCulture = _originalCulture;
            Thread.CurrentThread.CurrentUICulture = _originalUICulture;
        }
    }
}
