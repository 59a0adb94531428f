/*
 * Reads a parameter that stores an element id and resolves it to the element it refers to,
 * searching the source element's document. SetValue writes the given value back to that same
 * parameter without conversion.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Integer
{
    public class ElementIdAsElementByParamValueProvider :
IValueGeterAndSetter<Element, Parameter, object>
    {
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; }

        public ElementIdAsElementByParamValueProvider(IValueProvider<Element,
        Parameter> parameterProvider)
        {
            ParameterProvider = parameterProvider;
        }

        /// <summary>
        /// With this constructor, ParameterProvider stays null until it is assigned.
        /// </summary>
        public ElementIdAsElementByParamValueProvider()
        {

        }
        public object Provide(Element item)
        {
            // item must not be null, because its Document is evaluated before the parameter is
            // fetched.
            return ParameterUtilsAc.GetParameterValueAsElement(item.Document, ParameterProvider.Provide(item));
        }

        public bool SetValue(Element item, object value)
        {
            return ParameterUtilsAc.SetParameterValue(ParameterProvider.
                Provide(item), value);
        }
    }
}
