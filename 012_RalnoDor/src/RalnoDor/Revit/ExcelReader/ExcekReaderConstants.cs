/*
 * Holds the string constants the Excel reader compares against and the names of its per-cell
 * DataTable columns. Several values are spelled to equal the text that enum and bool ToString
 * calls produce, so comparisons in the reader succeed only while these spellings stay unchanged.
 */
using System;
using System.IO;

namespace RalnoDor.Revit.ExcelReader
{
    /// <summary>
    /// All members are public static string fields shared across the reader.
    /// </summary>
    public class ExcekReaderConstants
    {
        #region Application Constans
        /// <summary>
        /// Words joined with a leading space into the font style column, for example " Bold
        /// Italic".
        /// </summary>
        public static string
            Fstyle_Regular = "Regular",
            Fstyle_Bold = "Bold",
            Fstyle_Italic = "Italic",
            Fstyle_Underline = "Underline";

        /// <summary>
        /// Logic_True and Logic_False equal bool.ToString output, which is how the italic and
        /// underline flags are compared.
        /// </summary>
        public static string
            Logic_No = "No",
            Logic_Yes = "Yes",

            Logic_True = "True",
            Logic_False = "False";

        /// <summary>
        /// Six hex digits with no alpha part, recorded when a font has no RGB color.
        /// </summary>
        public static string
            Color_Black = "000000";

        /// <summary>
        /// Equals the None name of the border style enum, so it marks an undrawn edge.
        /// </summary>
        public static string
            lineStyleName_None = "None";

        /// <summary>
        /// Compared with HorizontalAlignment.ToString, so CenterContinuous must match that enum
        /// name exactly.
        /// </summary>
        public static string
            Allign_Center = "Center",
            Allign_CenterContinuous = "CenterContinuous",
            Allign_Top = "Top",
            Allign_Bottom = "Bottom",
            Allign_Left = "Left",
            Allign_Right = "Right",
            Allign_General = "General";

        /// <summary>
        /// @ is the Excel number format for text.
        /// </summary>
        public static string
            NumFormat_Text = "@";

        public static string
            Metr_Metric = "METRIC",
            Metr_Imperial = "IMPERIAL";

        public static string
            Font_Arial = "Arial";

        /// <summary>
        /// Built once when the class is first used, from the current temp folder; Path.GetTempPath
        /// ends with a separator, so the file name is appended directly.
        /// </summary>
        public static string
            File_E2RPreview = Path.GetTempPath() + "E2RPreview.xps";

        /// <summary>
        /// Names of columns that GetAllFromExcelSheet does not create.
        /// </summary>
        public static string
            ColumnName_Pic_Error = "pic",
            ColumnName_CheckBoxSelected = "selected",
            ColumnName_ViewName = "viewName",
            ColumnName_Url = "url",
            ColumnName_SourceUrl = "sourceUrl",
            ColumnName_Sheet = "sheet",
            ColumnName_DateModified = "dateMod",
            ColumnName_DateInserted = "dateIns",
            ColumnName_RevitFont = "RevitFont",
            ColumnName_Description = "desc",
            ColumnName_Changed = "cha",
            ColumnName_ViewType = "viewType";

        /// <summary>
        /// Keys of the per-cell DataTable; ColumnName_Row and ColumnName_Col also build the row,col
        /// lookup keys in the border pass. The reader uses these fields rather than literals, so a
        /// changed value renames the column without breaking its lookups.
        /// </summary>
        public static string
            ColumnName_Row = "row",
            ColumnName_Col = "col",
            ColumnName_Address = "address",
            ColumnName_Text = "text",
            ColumnName_Wrap = "wrap",
            ColumnName_Rewrap = "rewrap",
            ColumnName_Lines = "lines",
            ColumnName_NumFormat = "numFormat",
            ColumnName_Value = "value",
            ColumnName_Formula = "formula",
            ColumnName_Height = "height",
            ColumnName_Width = "width",
            ColumnName_Top = "topS",
            ColumnName_Left = "leftS",
            ColumnName_Font = "font",
            ColumnName_FontColor = "fcolor",
            ColumnName_FontSize = "fsize",
            ColumnName_FontStyle = "fstyle",
            ColumnName_Bold = "bold",
            ColumnName_Italic = "italic",
            ColumnName_Underline = "underline",
            ColumnName_TextOrient = "textorient",
            ColumnName_VAllign = "vallign",
            ColumnName_HAllign = "hallign",
            ColumnName_Indent = "indent",
            ColumnName_Merge = "merge",
            ColumnName_MergedColumns = "mergedColumns",
            ColumnName_MergedRows = "mergedRows",
            ColumnName_MergedFirst = "mergedfirst",
            ColumnName_MergedFirstAddress = "mergedFirstAddress",
            ColumnName_Centered = "centeredPerSelection",
            ColumnName_CenteredColumns = "centeredColumns",
            ColumnName_CenteredRows = "centeredRows",
            ColumnName_CenteredFirst = "centeredfirst",
            ColumnName_CenteredFirstAddress = "centeredFirstAddress",
            ColumnName_BColorR = "bcolorR",
            ColumnName_BColorL = "bcolorL",
            ColumnName_BColorT = "bcolorT",
            ColumnName_BColorB = "bcolorB",
            ColumnName_BColorDU = "bcolorDU",
            ColumnName_BColorDD = "bcolorDD",
            ColumnName_BStyleR = "bstyleR",
            ColumnName_BStyleL = "bstyleL",
            ColumnName_BStyleT = "bstyleT",
            ColumnName_BStyleB = "bstyleB",
            ColumnName_BStyleDU = "bstyleDU",
            ColumnName_BStyleDD = "bstyleDD",
            ColumnName_FillColor = "fillColor";

        /// <summary>
        /// Display names for line weights, separate from the border style names below.
        /// </summary>
        public static string
            LineStyleName_Thin = "Thin Lines",
            LineStyleName_Wide = "Wide Lines",
            LineStyleName_Medium = "Medium Lines";
        /// <summary>
        /// CellType_Text repeats NumFormat_Text.
        /// </summary>
        public static string
            CellType_Text = "@",
            CellType_General = "General";
        /// <summary>
        /// These match the names of EPPlus border style values, which are what the bstyle columns
        /// hold.
        /// </summary>
        public static string
            BorderStyle_Thin = "Thin",
            BorderStyle_Hair = "Hair",
            BorderStyle_Dotted = "Dotted",
            BorderStyle_Dashed = "Dashed",
            BorderStyle_DashDot = "DashDot",
            BorderStyle_DashDotDot = "DashDotDot",
            BorderStyle_Double = "Double",
            BorderStyle_Medium = "Medium",
            BorderStyle_MediumDashed = "MediumDashed",
            BorderStyle_MediumDashDot = "MediumDashDot",
            BorderStyle_MediumDashDotDot = "MediumDashDotDot",
            BorderStyle_Thick = "Thick";

        #endregion Application Constans
    }
}
