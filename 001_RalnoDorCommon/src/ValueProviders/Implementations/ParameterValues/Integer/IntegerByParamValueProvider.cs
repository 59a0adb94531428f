/*
 * Gets and sets an integer-stored parameter. The parameter is resolved on every call through
 * ParameterProvider, then read with ParameterUtilsAc's integer accessor or written with its
 * generic setter. ParameterValueProviderFactory chooses this class for StorageType.Integer.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Integer
{
    public class IntegerByParamValueProvider :
        IValueGeterAndSetter<Element, Parameter, object>
    {
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; }

        public IntegerByParamValueProvider(IValueProvider<Element,
            Parameter> parameterProvider)
        {
            ParameterProvider = parameterProvider;
        }

        /// <summary>
        /// Parameterless form used by the factory; ParameterProvider remains null until assigned.
        /// </summary>
        public IntegerByParamValueProvider()
        {

        }

        public object Provide(Element item)
        {
            return ParameterUtilsAc.GetParameterValueAsInteger(ParameterProvider.Provide(item));
        }

        public bool SetValue(Element item, object value)
        {
            return ParameterUtilsAc.SetParameterValue(ParameterProvider.
                Provide(item), value);
        }
    }
}
