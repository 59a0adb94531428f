namespace RalnoDor.Revit.ExcelReader.Servises.ExcelSizeConverter
{
    /// <summary>
    /// Factors that turn the sheet's sizes into layout sizes. Row heights are in points; column widths are in characters
    /// of the default font, one character being 7 pixels at 96 dpi (5.25 points).
    /// </summary>
    public static class CoefficientsConstants
    {
        #region Coefficients
        /// <summary>
        /// Column width in characters to points, the unit text widths are measured in.
        /// </summary>
        public const double ECellWidthCoef = 5.25;

        /// <summary>
        /// Column width in characters to millimetres.
        /// </summary>
        public const double ECellWidthPreviewCoef = ECellWidthCoef * ECellHeightCoef;

        /// <summary>
        /// Row height in points to millimetres.
        /// </summary>
        public const double ECellHeightCoef = 25.4 / 72;
        #endregion Coefficients
    }
}
