using System.Drawing;

namespace RalnoDor.Revit.ExcelReader.Servises.ExcelTextUtils
{
    /// <summary>
    /// Measures text as the sheet shows it.
    /// </summary>
    public static class TextSizeUtils
    {
        /// <summary>
        /// Width in points of the text laid out in the named font at the given size in points; the widest line counts.
        /// </summary>
        public static double GetTextWidthByFormattedText(string fontName, float fontSize, string text)
        {
            using (var font = new Font(fontName, fontSize, GraphicsUnit.Point))
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                return graphics.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic).Width * 72 / graphics.DpiX;
            }
        }
    }
}
