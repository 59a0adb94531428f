using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using OfficeOpenXml;
using OfficeOpenXml.Packaging;

namespace RalnoDor.Revit.ExcelReader
{
    /// <summary>
    /// The workbook's theme: its XML and the colours it gives by index and tint.
    /// </summary>
    public static class ExcelWorkbookExtensions
    {
        #region Constants
        private const string ThemeRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme";
        private const string DrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
        #endregion Constants

        #region Fields
        /// <summary>
        /// Each workbook's theme, read the first time it is asked for: the sheet reader asks for it for every cell
        /// filled in a theme colour.
        /// </summary>
        private static readonly ConditionalWeakTable<ExcelWorkbook, XmlDocument> ThemesXmlRead = new ConditionalWeakTable<ExcelWorkbook, XmlDocument>();
        #endregion Fields

        extension(ExcelWorkbook workbook)
        {
            /// <summary>
            /// The workbook's theme part (xl/theme/theme1.xml as Excel writes it), or null when the workbook has none.
            /// </summary>
            public XmlDocument ThemesXml => ThemesXmlRead.GetValue(workbook, ReadThemesXml);

            /// <summary>
            /// The colour of the theme with the index given ("0" to "11"), lightened (tint above 0) or darkened (below
            /// 0) by the tint, as "FFRRGGBB" like an explicit colour's Rgb. Indexes 0 to 3 are the light 1, dark 1,
            /// light 2 and dark 2 colours, which the theme lists as dark 1, light 1, dark 2, light 2.
            /// </summary>
            public string CalculateRGB(string theme, decimal tint)
            {
                var manager = new XmlNamespaceManager(new NameTable());
                manager.AddNamespace("a", DrawingNamespace);
                int index = int.Parse(theme);
                index = index < 4 ? index ^ 1 : index;
                var colorNode = workbook.ThemesXml.SelectNodes("/a:theme/a:themeElements/a:clrScheme/*", manager)[index].FirstChild;
                var hex = colorNode.Attributes["lastClr"]?.Value ?? colorNode.Attributes["val"].Value;
                var color = ApplyTint(ColorTranslator.FromHtml("#" + hex), (double)tint);
                return "FF" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
            }
        }

        #region Private Methods
        /// <summary>
        /// Reads the theme part. EPPlus 4.5 keeps its package parts internal, so the part is reached by reflection.
        /// </summary>
        private static XmlDocument ReadThemesXml(ExcelWorkbook workbook)
        {
            var part = GetInternal(workbook, "Part");
            var relationship = ((IEnumerable<ZipPackageRelationship>)GetInternal(part, "GetRelationshipsByType", ThemeRelationshipType)).FirstOrDefault();
            if (relationship == null)
            {
                return null;
            }
            var themeUri = new Uri(new Uri(new Uri("package:///"), relationship.SourceUri), relationship.TargetUri);
            var themePart = GetInternal(GetInternal(part, "Package"), "GetPart", new Uri(themeUri.AbsolutePath, UriKind.Relative));
            var stream = (Stream)GetInternal(themePart, "GetStream");
            stream.Position = 0;
            var themesXml = new XmlDocument();
            themesXml.Load(stream);
            return themesXml;
        }

        /// <summary>
        /// Reads an internal property of EPPlus, or calls an internal method with the arguments.
        /// </summary>
        private static object GetInternal(object target, string member, params object[] args)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            return args.Length == 0 && target.GetType().GetProperty(member, flags) != null
                ? target.GetType().GetProperty(member, flags).GetValue(target)
                : target.GetType().GetMethod(member, flags, null, args.Select(x => x.GetType()).ToArray(), null).Invoke(target, args);
        }

        /// <summary>
        /// Excel's tint: the lightness (HSL) moves towards white by the tint above 0, towards black below 0.
        /// </summary>
        private static Color ApplyTint(Color color, double tint)
        {
            double lightness = color.GetBrightness();
            lightness = tint < 0 ? lightness * (1 + tint) : lightness * (1 - tint) + tint;
            return FromHsl(color.GetHue(), color.GetSaturation(), lightness);
        }

        /// <summary>
        /// The colour of a hue (degrees), saturation and lightness (0 to 1).
        /// </summary>
        private static Color FromHsl(double hue, double saturation, double lightness)
        {
            double q = lightness < 0.5 ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation;
            double p = 2 * lightness - q;
            Func<double, int> channel = t =>
            {
                t = (t + 1) % 1;
                double value = t < 1 / 6.0 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2 / 3.0 ? p + (q - p) * (2 / 3.0 - t) * 6 : p;
                return (int)Math.Round(value * 255);
            };
            return Color.FromArgb(channel(hue / 360 + 1 / 3.0), channel(hue / 360), channel(hue / 360 - 1 / 3.0));
        }
        #endregion Private Methods
    }
}
