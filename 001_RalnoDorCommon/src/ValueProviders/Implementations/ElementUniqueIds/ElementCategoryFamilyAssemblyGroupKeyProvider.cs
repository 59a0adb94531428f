/*
 * Builds a grouping key from an element's category id, a family name, and whether it sits in an
 * assembly or a group. The key has the form category-family-A-G, with an empty slot for each flag
 * that is unset.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ElementUniqueIds
{
    public class ElementCategoryFamilyAssemblyGroupKeyProvider : IElementUniqueGuidProvider, IValueProvider<Element, string>
    {
        #region Methods

        public string Provide(Element item)
        {
            string s = ParameterUtilsAc.GetParameterValueAsValueStringNotNullable(item.GetParameter(BuiltInParameter.ELEM_FAMILY_PARAM), "");
            // When the family parameter is blank, the name comes from the type's family name, or
            // an element type's own family name, or a Family's Name, else the element's Name. A
            // type with an empty family name gives an empty name, overwriting the Name set just
            // above.
            if (string.IsNullOrWhiteSpace(s))
            {
                var type = item?.Document.GetElement(item?.GetTypeId());
                s = item?.Name ?? "";
                if (type != null)
                {
                    s = ParameterUtilsAc.GetParameterValueAsStringNotNullable(type.GetParameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM), "");
                }
                else if (item is ElementType)
                {
                    s = ParameterUtilsAc.GetParameterValueAsStringNotNullable(item.GetParameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM), "");
                }
                else if (item is Family)
                {
                    s = item?.Name;
                }
            }

            string assembly = item?.AssemblyInstanceId != ElementId.InvalidElementId ? "A" : "";
            string group = item?.GroupId != ElementId.InvalidElementId ? "G" : "";
            // Category id 42, family "Beam", in a group but no assembly gives "42-Beam--G"; a null
            // category leaves the first slot empty.
            return $"{item?.Category?.Id.IntegerValue}-{s}-{assembly}-{group}";
        }

        #endregion Methods
    }
}
