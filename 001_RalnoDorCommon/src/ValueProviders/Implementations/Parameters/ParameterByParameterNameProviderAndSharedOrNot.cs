/*
 * Looks up a parameter on the element itself by name and keeps the first match whose shared flag
 * equals the constructor's isShared. This lets a shared parameter and a non-shared one with the
 * same name be told apart.
 */
using System.Linq;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByParameterNameProviderAndSharedOrNot :
    IValueProvider<Element, Parameter>
    {
        private string _parameterName;
        private bool _isShared;

        public ParameterByParameterNameProviderAndSharedOrNot(string parameterName, bool isShared)
        {
            _parameterName = parameterName;
            _isShared = isShared;
        }

        public Parameter Provide(Element item)
        {
            // A null item, no match or any exception all end in null.
            try
            {
                return item?.GetParameters(_parameterName)?.
                FirstOrDefault(x => x.IsShared == _isShared);
            }
            catch
            {

            }

            return null;
        }
    }
}
