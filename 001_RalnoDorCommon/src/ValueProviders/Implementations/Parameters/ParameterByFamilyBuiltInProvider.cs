/*
 * Looks up a built-in parameter on the family of a family instance rather than on the instance
 * itself. It goes from the instance to its Symbol and from there to the Family.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class
        ParameterByFamilyBuiltInProvider : IValueProvider<Element, Parameter>
    {
        private BuiltInParameter _parameter;

        public ParameterByFamilyBuiltInProvider(BuiltInParameter parameter)
        {
            _parameter = parameter;
        }

        public Parameter Provide(Element item)
        {

            if (item is FamilyInstance)
            {
                // The null-conditionals stop at a missing symbol or family instead of throwing.
                Element element = (item as FamilyInstance)?.Symbol?.Family;
                if (element != null)
                {
                    return
                        ParameterUtilsAc.GetParameter(element, _parameter);
                }
            }

            // Elements that are not family instances, and instances with no symbol or family,
            // yield null.
            return null;
        }
    }
}
