/*
 * Reads a built-in parameter, fixed at construction, from the element's type as given by
 * ElementInfoUtils.GetElementType.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByTypeBuiltInProvider : IValueProvider<Element, Parameter>
    {
        #region Fields

        private BuiltInParameter _parameter;

        #endregion Fields

        #region Constructors

        public ParameterByTypeBuiltInProvider(BuiltInParameter parameter)
        {
            _parameter = parameter;
        }

        #endregion Constructors

        #region Methods

        public Parameter Provide(Element item)
        {
            // There is no try block here, so an exception from either call reaches the caller.
            return ElementInfoUtils.GetElementType(item).GetParameter(_parameter);
        }

        #endregion Methods
    }
}
