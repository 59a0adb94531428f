/*
 * Returns a parameter's raw stored value as an object, with no conversion; ParameterProvider picks
 * the parameter. ParameterValueProviderFactory chooses this class for BuiltInParameter.ID_PARAM.
 * SetValue writes back through the same parameter.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Integer
{
    public class ElementIdByParamValueProvider :
    IValueGeterAndSetter<Element, Parameter, object>
    {
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; }

        public ElementIdByParamValueProvider(IValueProvider<Element,
        Parameter> parameterProvider)
        {
            ParameterProvider = parameterProvider;
        }

        /// <summary>
        /// ParameterProvider stays null here and must be assigned before the first call.
        /// </summary>
        public ElementIdByParamValueProvider()
        {

        }
        public object Provide(Element item)
        {
            return ParameterUtilsAc.GetParameterValue(ParameterProvider.Provide(item));
        }

        public bool SetValue(Element item, object value)
        {
            return ParameterUtilsAc.SetParameterValue(ParameterProvider.
                Provide(item), value);
        }
    }
}
