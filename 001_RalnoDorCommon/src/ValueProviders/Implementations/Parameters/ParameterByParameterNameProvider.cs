/*
 * Fetches a parameter from the element itself by a name fixed at construction. The lookup rules,
 * including behaviour on a null item, are left to ParameterUtilsAc.GetParameter.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByParameterNameProvider :
IValueProvider<Element, Parameter>
    {
        private string _parameterName;

        public ParameterByParameterNameProvider(string parameterName)
        {
            _parameterName = parameterName;
        }

        public Parameter Provide(Element item)
        {
            return ParameterUtilsAc.GetParameter(item, _parameterName);
        }
    }
}
