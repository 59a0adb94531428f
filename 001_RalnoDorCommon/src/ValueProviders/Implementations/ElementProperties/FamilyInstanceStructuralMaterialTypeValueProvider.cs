/*
 * Reads a family instance's structural material type as text. It first asks ParameterProvider for
 * the parameter, by default the family's FAMILY_STRUCT_MATERIAL_TYPE, and uses its value string.
 * When that is blank or the parameter is missing, a FamilyInstance falls back to its
 * StructuralMaterialType enum name. Writing is not supported.
 */
using RalnoDor.Common.ValueProviders.Implementations.Parameters;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ElementProperties
{
    public class FamilyInstanceStructuralMaterialTypeValueProvider : IValueGeterAndSetter<Element, Parameter, object>
    {
        #region Properties

        /// <summary>
        /// Settable so another parameter lookup can be swapped in; Provide reads it on every call.
        /// </summary>
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; } = new ParameterByFamilyBuiltInProvider(BuiltInParameter.FAMILY_STRUCT_MATERIAL_TYPE);

        #endregion Properties

        #region Methods

        public object Provide(Element item)
        {
            try
            {
                var par = ParameterProvider.Provide(item);
                if (par != null)
                {
                    string val = ParameterUtilsAc.GetParameterValueAsValueStringNotNullable(par, string.Empty);
                    if (string.IsNullOrWhiteSpace(val) && item is FamilyInstance fi)
                    {
                        val = fi.StructuralMaterialType.ToString();
                    }
                    return val;
                }
                else if (item is FamilyInstance fi2)
                {
                    return fi2.StructuralMaterialType.ToString();
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Leaves the element unchanged and returns false for every write.
        /// </summary>
        public bool SetValue(Element item, object value)
        {
            return false;
        }

        #endregion Methods
    }
}
