/*
 * Holds the text sizes, border heights and paddings for the header, body and footer of a drawn
 * data table, plus one side padding, as a plain set of public fields.
 */
using Autodesk.Revit.DB;

namespace RalnoDor.Revit.Extentions.DrawDataTable
{
    internal class FontParameters
    {
        public double textSize;
        public double headerSize;
        public double footerSize;
        public double headerBorderHeight;
        public double headerPadding;
        public double textBorderHeight;
        public double textPadding;
        public double footerBorderHeight;
        public double footerPadding;
        public double sidePadding;

        /// <summary>
        /// Copies each argument into the field of the same name with no checks, so callers must
        /// pass the values in the declared order; swapping two doubles still compiles.
        /// </summary>
        public FontParameters(double textSize, double headerSize, double footerSize, double headerBorderHeight, double headerPadding, double textBorderHeight, double textPadding, double footerBorderHeight, double footerPadding, double sidePadding)
        {
            this.textSize = textSize;
            this.headerSize = headerSize;
            this.footerSize = footerSize;
            this.headerBorderHeight = headerBorderHeight;
            this.headerPadding = headerPadding;
            this.textBorderHeight = textBorderHeight;
            this.textPadding = textPadding;
            this.footerBorderHeight = footerBorderHeight;
            this.footerPadding = footerPadding;
            this.sidePadding = sidePadding;
        }
    }
}
