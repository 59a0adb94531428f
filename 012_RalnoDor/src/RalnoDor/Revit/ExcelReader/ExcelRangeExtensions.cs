using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace RalnoDor.Revit.ExcelReader
{
    /// <summary>
    /// What a range's style draws besides its text.
    /// </summary>
    public static class ExcelRangeExtensions
    {
        /// <summary>
        /// True when a side of the range has a border line, or a diagonal line is drawn (a diagonal style with the up
        /// or down direction set).
        /// </summary>
        public static bool HasBorder(this ExcelRangeBase range)
        {
            var border = range.Style.Border;
            return border.Left.Style != ExcelBorderStyle.None || border.Right.Style != ExcelBorderStyle.None
                || border.Top.Style != ExcelBorderStyle.None || border.Bottom.Style != ExcelBorderStyle.None
                || (border.Diagonal.Style != ExcelBorderStyle.None && (border.DiagonalUp || border.DiagonalDown));
        }

        /// <summary>
        /// True when the range is filled: its fill has a pattern, solid or other.
        /// </summary>
        public static bool HasFillColor(this ExcelRangeBase range)
        {
            return range.Style.Fill.PatternType != ExcelFillStyle.None;
        }
    }
}
