// Stand-in of the Revit API (Autodesk.Revit.DB units): the units a document shows values in, and values formatted in
// them and read from text. Internal units are the host's: feet for lengths.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum UnitSystem
    {
        Imperial = 0,
        Metric = 1
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId General => new ForgeTypeId("autodesk.unit.unit:general-1.0.1");
        public static ForgeTypeId Millimeters => new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
        public static ForgeTypeId Meters => new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Feet => new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId SquareMeters => new ForgeTypeId("autodesk.unit.unit:squareMeters-1.0.1");
        public static ForgeTypeId SquareFeet => new ForgeTypeId("autodesk.unit.unit:squareFeet-1.0.1");
        public static ForgeTypeId Degrees => new ForgeTypeId("autodesk.unit.unit:degrees-1.0.1");
    }

    public class FormatOptions
    {
        public FormatOptions(ForgeTypeId unitTypeId, double accuracy)
        {
            _unitTypeId = unitTypeId;
            Accuracy = accuracy;
        }

        private readonly ForgeTypeId _unitTypeId;

        /// <summary>
        /// The step values are rounded to, such as 0.01.
        /// </summary>
        public double Accuracy { get; }

        public ForgeTypeId GetUnitTypeId() => _unitTypeId;
    }

    /// <summary>
    /// The format of each spec: metric shows lengths in millimetres and areas in square metres, imperial both in decimal
    /// feet; angles are shown in degrees to the hundredth.
    /// </summary>
    public class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> _formats = new Dictionary<ForgeTypeId, FormatOptions>();

        public Units(UnitSystem unitSystem)
        {
            _formats[SpecTypeId.Length] = unitSystem == UnitSystem.Metric ? new FormatOptions(UnitTypeId.Millimeters, 1) : new FormatOptions(UnitTypeId.Feet, 0.01);
            _formats[SpecTypeId.Number] = new FormatOptions(UnitTypeId.General, 0.01);
            _formats[SpecTypeId.Angle] = new FormatOptions(UnitTypeId.Degrees, 0.01);
            _formats[SpecTypeId.Area] = new FormatOptions(unitSystem == UnitSystem.Metric ? UnitTypeId.SquareMeters : UnitTypeId.SquareFeet, 0.01);
        }

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId)
        {
            return _formats.TryGetValue(specTypeId, out var options) ? options : throw new Exceptions.ArgumentException($"'{specTypeId}' is not a measurable spec.");
        }
    }

    public static class UnitUtils
    {
        /// <summary>
        /// A unit's size in feet (an area unit's in square feet, an angle unit's in radians), and its symbol.
        /// </summary>
        private static readonly Dictionary<ForgeTypeId, Tuple<double, string>> UnitSizes = new Dictionary<ForgeTypeId, Tuple<double, string>>()
        {
            { UnitTypeId.General, Tuple.Create(1.0, "") },
            { UnitTypeId.Millimeters, Tuple.Create(1 / 304.8, "mm") },
            { UnitTypeId.Meters, Tuple.Create(1 / 0.3048, "m") },
            { UnitTypeId.Feet, Tuple.Create(1.0, "'") },
            { UnitTypeId.SquareMeters, Tuple.Create(1 / 0.3048 / 0.3048, "m²") },
            { UnitTypeId.SquareFeet, Tuple.Create(1.0, "ft²") },
            { UnitTypeId.Degrees, Tuple.Create(Math.PI / 180, "°") }
        };

        public static bool IsMeasurableSpec(ForgeTypeId specTypeId) => specTypeId == SpecTypeId.Length || specTypeId == SpecTypeId.Number;

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / Size(unitTypeId).Item1;

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * Size(unitTypeId).Item1;

        internal static string Symbol(ForgeTypeId unitTypeId) => Size(unitTypeId).Item2;

        internal static IEnumerable<ForgeTypeId> UnitsOfSymbol(string symbol) => UnitSizes.Where(x => x.Value.Item2 == symbol).Select(x => x.Key);

        private static Tuple<double, string> Size(ForgeTypeId unitTypeId)
        {
            return UnitSizes.TryGetValue(unitTypeId, out var size) ? size : throw new Exceptions.ArgumentException($"'{unitTypeId}' is not a unit.");
        }
    }

    public static class UnitFormatUtils
    {
        /// <summary>
        /// The value (in internal units) in the spec's display unit, rounded to its accuracy, with the unit's symbol
        /// unless for editing.
        /// </summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing)
        {
            var options = units.GetFormatOptions(specTypeId);
            var shown = Math.Round(UnitUtils.ConvertFromInternalUnits(value, options.GetUnitTypeId()) / options.Accuracy) * options.Accuracy;
            var decimals = Math.Max(0, (int)Math.Ceiling(-Math.Log10(options.Accuracy) - 1e-9));
            var symbol = UnitUtils.Symbol(options.GetUnitTypeId());
            return shown.ToString("F" + decimals, CultureInfo.InvariantCulture) + (forEditing || symbol.Length == 0 ? "" : (symbol == "'" ? symbol : " " + symbol));
        }

        /// <summary>
        /// Reads a number, in the spec's display unit or followed by the symbol of another unit of the spec, into
        /// internal units; false where the text is not such a value.
        /// </summary>
        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value)
        {
            value = 0;
            var text = (stringToParse ?? string.Empty).Trim();
            var unit = units.GetFormatOptions(specTypeId).GetUnitTypeId();
            var symbol = new string(text.Reverse().TakeWhile(x => !char.IsDigit(x) && x != '.').Reverse().ToArray()).Trim();
            if (symbol.Length > 0)
            {
                unit = UnitUtils.UnitsOfSymbol(symbol).FirstOrDefault(x => specTypeId == SpecTypeId.Length ? x != UnitTypeId.General : x == UnitTypeId.General);
                text = text.Substring(0, text.Length - symbol.Length).Trim();
            }
            if (unit == null || !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return false;
            value = UnitUtils.ConvertToInternalUnits(number, unit);
            return true;
        }
    }
}
