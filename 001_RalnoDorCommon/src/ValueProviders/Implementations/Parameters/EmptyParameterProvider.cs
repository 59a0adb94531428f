/*
 * Parameter provider that finds nothing: it returns null for every element, so callers must handle
 * a missing parameter.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class EmptyParameterProvider : IValueProvider<Element, Parameter>
    {
        public Parameter Provide(Element item)
        {
            return null;
        }
    }
}
