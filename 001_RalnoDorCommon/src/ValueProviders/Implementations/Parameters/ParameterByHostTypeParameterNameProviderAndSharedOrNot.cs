/*
 * Finds a parameter by name on the type of an element's host, taking the first match whose
 * IsShared flag equals the one given at construction. The host comes from
 * ElementInfoCS.GetHostData and its type from GetObjectTypeAsElement. No host, no type, no match
 * and an exception all return null.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;
using System.Linq;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByHostTypeParameterNameProviderAndSharedOrNot : IValueProvider<Element, Parameter>
    {
        #region Fields

        private string _parameterName;
        private bool _isShared;
        #endregion Fields

        #region Constructors

        public ParameterByHostTypeParameterNameProviderAndSharedOrNot(string parameterName, bool isShared)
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
                    Element hostElement = ElementInfoUtils.GetObjectTypeAsElement(hData.HostElement);
                    if (hostElement != null)
                    {
                        // When several same-named parameters share the flag, the first in
                        // GetParameters' order wins.
                        return hostElement?.GetParameters(_parameterName)?.FirstOrDefault(x => x.IsShared == _isShared);
                    }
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
