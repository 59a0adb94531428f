/*
 * Finds a parameter by name on an element's type, taking the first whose IsShared flag equals the
 * one given at construction.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;
using System.Linq;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByTypeParameterNameProviderAndSharedOrNot : IValueProvider<Element, Parameter>
    {
        #region Fields

        private string _parameterName;
        private bool _isShared;
        #endregion Fields

        #region Constructors

        public ParameterByTypeParameterNameProviderAndSharedOrNot(string parameterName, bool isShared)
        {
            _parameterName = parameterName;
            _isShared = isShared;
        }

        #endregion Constructors

        #region Methods

        public Parameter Provide(Element item)
        {
            // Fetched outside the try, so an exception from GetElementType reaches the caller; a
            // null type gives null through the ?. chain.
            Element eT = ElementInfoUtils.GetElementType(item);
            try
            {
                // Any exception from the lookup is swallowed and null is returned, as for a
                // missing name or a flag mismatch.
                return eT?.GetParameters(_parameterName)?.FirstOrDefault(x => x.IsShared == _isShared);
            }
            catch 
            {
            }
            return null;
        }

        #endregion Methods
    }
}
