/*
 * Reads and writes an element's parameter as a double. The pluggable ParameterProvider decides
 * which parameter of the element is used. Both the getter and the setter resolve that parameter
 * afresh on each call and then delegate to ParameterUtilsAc, so reassigning the property redirects
 * later calls.
 */
using System;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Double
{
    public class DoubleByParamValueProvider :
        IValueGeterAndSetter<Element, Parameter, object>
    {
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; }

        public DoubleByParamValueProvider(IValueProvider<Element,
            Parameter> parameterProvider)
        {
            ParameterProvider = parameterProvider;
        }

        /// <summary>
        /// ParameterValueProviderFactory uses this constructor. It leaves ParameterProvider null,
        /// so that property must be assigned before Provide or SetValue is called.
        /// </summary>
        public DoubleByParamValueProvider()
        {
        }

        public object Provide(Element item)
        {
            return ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterProvider.
                Provide(item));

        }

        public bool SetValue(Element item, object value)
        {
            return ParameterUtilsAc.SetParameterValue(ParameterProvider.
                Provide(item), value);
        }
    }
}
