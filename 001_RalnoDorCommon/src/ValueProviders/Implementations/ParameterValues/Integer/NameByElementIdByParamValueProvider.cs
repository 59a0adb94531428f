/*
 * Turns an element-id parameter into the Name of the element it points to, looked up in the item's
 * document. SetValue, however, writes the given value to the parameter itself, not to any name.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Integer
{
    public class NameByElementIdByParamValueProvider :
IValueGeterAndSetter<Element, Parameter, object>
    {
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; }

        public NameByElementIdByParamValueProvider(IValueProvider<Element,
        Parameter> parameterProvider)
        {
            ParameterProvider = parameterProvider;
        }

        public object Provide(Element item)
        {
            // The null-conditional returns null instead of throwing when no element is resolved.
            return ParameterUtilsAc.GetParameterValueAsElement(item.Document, ParameterProvider.Provide(item))?.Name;
        }

        public bool SetValue(Element item, object value)
        {
            return ParameterUtilsAc.SetParameterValue(ParameterProvider.
                Provide(item), value);
        }
    }
}
