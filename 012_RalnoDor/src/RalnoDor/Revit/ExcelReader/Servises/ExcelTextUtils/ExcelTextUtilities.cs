using System.Collections.Generic;

namespace RalnoDor.Revit.ExcelReader.Servises.ExcelTextUtils
{
    /// <summary>
    /// Lays text out in lines as a cell that wraps its text does.
    /// </summary>
    public static class ExcelTextUtilities
    {
        /// <summary>
        /// Breaks the text into lines no wider than the width in points, at spaces and at its own line breaks; a word
        /// wider than the width stands on a line of its own. E.g. "one two three" in a width that holds two words
        /// gives "one two" and "three".
        /// </summary>
        public static List<string> WrapText(string text, double width, string fontName, float fontSize)
        {
            var lines = new List<string>();
            foreach (var paragraph in text.Split('\n'))
            {
                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var longer = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && TextSizeUtils.GetTextWidthByFormattedText(fontName, fontSize, longer) > width)
                    {
                        lines.Add(line);
                        longer = word;
                    }
                    line = longer;
                }
                lines.Add(line);
            }
            return lines;
        }
    }
}
