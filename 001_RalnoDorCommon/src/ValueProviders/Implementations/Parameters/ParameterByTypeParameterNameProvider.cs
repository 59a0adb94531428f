/*
 * Reads a parameter by name, fixed at construction, from the element's type as given by
 * ElementInfoUtils.GetElementType.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByTypeParameterNameProvider : IValueProvider<Element, Parameter>
    {
        #region Fields

        private string _parameterName;
        #endregion Fields

        #region Constructors

        public ParameterByTypeParameterNameProvider(string parameterName)
        {
            _parameterName = parameterName;
        }

        #endregion Constructors

        #region Methods

        public Parameter Provide(Element item)
        {
            // Unlike the shared-or-not variants this ignores IsShared, and with no try block any
            // exception reaches the caller.
            return ElementInfoUtils.GetElementType(item).GetParameter(_parameterName);
        }

        #endregion Methods
    }
}
