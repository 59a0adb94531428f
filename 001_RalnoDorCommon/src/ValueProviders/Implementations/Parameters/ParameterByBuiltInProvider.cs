/*
 * Fetches an element's parameter by a built-in parameter id fixed at construction, leaving the
 * lookup itself to ParameterUtilsAc.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByBuiltInProvider : IValueProvider<Element, Parameter>
    {
        private BuiltInParameter _parameter;

        public ParameterByBuiltInProvider(BuiltInParameter parameter)
        {
            _parameter = parameter;
        }

        public Parameter Provide(Element item)
        {
            // No null check is made on item here before it is passed on.
            return ParameterUtilsAc.GetParameter(item, _parameter);
        }
    }
}
