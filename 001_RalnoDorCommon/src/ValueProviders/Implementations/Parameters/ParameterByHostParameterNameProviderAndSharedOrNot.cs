/*
 * Finds a parameter by name on an element's host, as reported by ElementInfoCS.GetHostData. It
 * takes the first match whose shared flag equals the one given at construction.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;
using System.Linq;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByHostParameterNameProviderAndSharedOrNot : IValueProvider<Element, Parameter>
    {
        #region Fields

        private string _parameterName;
        private bool _isShared;
        #endregion Fields

        #region Constructors

        public ParameterByHostParameterNameProviderAndSharedOrNot(string parameterName, bool isShared)
        {
            _parameterName = parameterName;
            _isShared = isShared;
        }

        #endregion Constructors

        #region Methods

        public Parameter Provide(Element item)
        {
            try
            {
                ElementInfoCS hData = ElementInfoCS.GetHostData(item);
                if (hData?.HostElement != null)
                {
                    // Filtering on IsShared separates a shared parameter from a non-shared one
                    // with the same name; with isShared false and only a shared match, the result
                    // is null. No host, no match and an exception also give null.
                    return hData?.HostElement?.GetParameters(_parameterName)?.FirstOrDefault(x => x.IsShared == _isShared);
                }
            }
            catch
            {
            }
            return null;
        }

        #endregion Methods
    }
}
