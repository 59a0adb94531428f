/*
 * Looks up a parameter by name on the element first. If the element has none, it looks on the
 * element's type instead. Either way it takes the first match, regardless of whether the parameter
 * is shared.
 */
using System.Linq;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterInstanceOrTypeByParameterNameProvider :
        IValueProvider<Element, Parameter>
    {
        private string _parameterName;

        public ParameterInstanceOrTypeByParameterNameProvider(
            string parameterName)
        {
            _parameterName = parameterName;
        }

        public Parameter Provide(Element item)
        {
            // Every exception from either lookup is swallowed, and null is returned.
            try
            {
                var parameter =
                    item?.GetParameters(_parameterName)?.FirstOrDefault();
                // With a null item, the type lookup below throws, and the catch turns that into
                // null.
                if (parameter == null)
                {
                    parameter = item.GetElementType()?.
                        GetParameters(_parameterName)?.
                        FirstOrDefault();
                }

                return parameter;
            }
            catch
            {

            }

            return null;
        }
    }
}
