/*
 * Finds a parameter by name on an element, falling back to the element's type. In both places it
 * takes the first match whose IsShared flag equals the one given at construction.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;
using System.Linq;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterInstanceOrTypeByParameterNameProviderAndSharedOrNot : IValueProvider<Element, Parameter>
    {
        #region Fields

        private string _parameterName;
        private bool _isShared;
        #endregion Fields

        #region Constructors

        public ParameterInstanceOrTypeByParameterNameProviderAndSharedOrNot(string parameterName, bool isShared)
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
                Parameter par = item?.GetParameters(_parameterName)?.FirstOrDefault(x => x.IsShared == _isShared);
                // The instance is searched first, so it wins when both have a match. If the
                // instance has no non-shared parameter of that name but its type does, the type's
                // is returned.
                if (par == null)
                {
                    par = ElementInfoUtils.GetElementType(item)?.GetParameters(_parameterName)?.FirstOrDefault(x => x.IsShared == _isShared);
                }
                // Null when neither has a match, when the item is null, or when an exception
                // occurs.
                return par;
            }
            catch
            {
            }
            return null;
        }

        #endregion Methods
    }
}
