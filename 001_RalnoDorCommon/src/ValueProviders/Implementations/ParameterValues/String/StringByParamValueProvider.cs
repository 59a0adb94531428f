/*
 * Gets and sets a string-stored parameter of an element. The parameter is looked up through
 * ParameterProvider on every call, so swapping that property changes which parameter later calls
 * touch. ParameterValueProviderFactory chooses this class for StorageType.String.
 */
using System;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues.String
{
    public class StringByParamValueProvider :
        IValueGeterAndSetter<Element, Parameter, object>
    {
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; }

        public StringByParamValueProvider(IValueProvider<Element,
            Parameter> parameterProvider)
        {
            ParameterProvider = parameterProvider;
        }

        /// <summary>
        /// The factory uses this constructor; ParameterProvider must be assigned before the first
        /// call.
        /// </summary>
        public StringByParamValueProvider()
        {
        }


        public object Provide(Element item)
        {
            return ParameterUtilsAc.
                GetParameterValueAsStringNotNullable(ParameterProvider.Provide(item));
        }

        public bool SetValue(Element item, object value)
        {
            return ParameterUtilsAc.SetParameterValue(ParameterProvider.
                Provide(item), value);
        }
    }
}
