using Autodesk.Revit.DB;
using RalnoDor.ElementUtils;

namespace RalnoDor.ElementExtentions.StorageClasses.CNC
{
    /// <summary>
    /// The name and number an element is given as a CNC part.
    /// </summary>
    public static class CncPartUtils
    {
        /// <summary>
        /// The element's "CNC Part Name", else its id.
        /// </summary>
        public static string GetCNCPartNameOrId(this Element element) => ValueOrId(element, "CNC Part Name");

        /// <summary>
        /// The element's "CNC Part Number", else its id.
        /// </summary>
        public static string GetCNCPartNumberOrId(this Element element) => ValueOrId(element, "CNC Part Number");

        private static string ValueOrId(Element element, string parameterName)
        {
            var value = element.GetParameter_InstanceOrType(parameterName).GetParameterValueAsStringNotNullable();
            return string.IsNullOrWhiteSpace(value) ? element.Id.IntegerValue.ToString() : value;
        }
    }
}
