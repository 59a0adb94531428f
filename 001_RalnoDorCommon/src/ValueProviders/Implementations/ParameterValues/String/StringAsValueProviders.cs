/*
 * Reads a parameter through ParameterUtilsAc's value-string accessor and writes values back
 * through the generic setter. Unlike its sibling providers, its only constructor requires the
 * parameter provider.
 */
using System;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues.String
{
    public class StringAsValueProviders :
  IValueGeterAndSetter<Element, Parameter, object>
    {
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; }

        public StringAsValueProviders(IValueProvider<Element,
        Parameter> parameterProvider)
        {
            ParameterProvider = parameterProvider;
        }

        public object Provide(Element item)
        {
            // The parameter is looked up anew on every read, so reassigning ParameterProvider
            // changes which parameter later calls use.
            return ParameterUtilsAc.GetParameterValueAsValueStringNotNullable(ParameterProvider.Provide(item));
        }

        public bool SetValue(Element item, object value)
        {
            return ParameterUtilsAc.SetParameterValue(ParameterProvider.
                Provide(item), value);
        }
    }
}
