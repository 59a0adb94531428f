/*
 * Resolves a parameter holding an element id into the Revit Category that id names. Provide asks
 * ParameterProvider for the parameter and reads its value as an ElementId. It then looks the
 * category up in the element's own document and returns null at every point where this can fail.
 * SetValue writes the raw value back through ParameterUtilsAc without converting it.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using System;
using Autodesk.Revit.DB;
using RalnoDor.Utilities;

namespace RalnoDor.Common.ValueProviders.Implementations.ParameterValues.Integer
{
    public class CategoryIdByParamValueProvider :
    IValueGeterAndSetter<Element, Parameter, object>
    {
        public IValueProvider<Element, Parameter> ParameterProvider { get; set; }

        public CategoryIdByParamValueProvider(IValueProvider<Element,
        Parameter> parameterProvider)
        {
            ParameterProvider = parameterProvider;
        }

        public CategoryIdByParamValueProvider()
        {

        }
        public object Provide(Element item)
        {
            Category value = null;
            // Any exception is swallowed here and yields null, including one from a null item or
            // an unassigned ParameterProvider.
            try
            {
                var parameter = ParameterProvider.Provide(item);
                // Casting to object makes this a plain reference comparison, bypassing any
                // overloaded equality on Parameter.
                if ((object)parameter != null)
                {
                    // A value that is not an ElementId falls back to InvalidElementId. The lookup
                    // below is then skipped, and null is returned.
                    var elementId = ParameterUtilsAc.GetParameterValue(parameter) as ElementId ?? ElementId.InvalidElementId;

                    if (elementId != ElementId.InvalidElementId)
                    {
                        value = Category.GetCategory(item.Document,
                    elementId);
                    }
                }
            }
            catch (Exception)
            {

            }


            return value;
        }

        public bool SetValue(Element item, object value)
        {
            return ParameterUtilsAc.SetParameterValue(ParameterProvider.
                Provide(item), value);
        }
    }
}
