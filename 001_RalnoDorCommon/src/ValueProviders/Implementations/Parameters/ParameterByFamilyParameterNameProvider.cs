/*
 * Finds a parameter by name on the Family behind a family instance. Among parameters sharing that
 * name, it chooses by whether they are shared.
 */
using System.Linq;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;



namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByFamilyParameterNameProvider :
IValueProvider<Element, Parameter>
    {
        private bool _isShared;
        private string _parameterName;

        public ParameterByFamilyParameterNameProvider(string parameterName, bool isShared)
        {
            _parameterName = parameterName;
            _isShared = isShared;
        }

        public Parameter Provide(Element item)
        {
            if (item is FamilyInstance)
            {
                Element element = (item as FamilyInstance)?.Symbol?.Family;
                if (element != null)
                {
                    var parameters = element.
                    GetParameters(_parameterName);

                    // Several parameters can share one name. The first whose IsShared matches the
                    // flag wins, and null is returned if none matches.
                    return parameters?.
                    FirstOrDefault(x => x.IsShared == _isShared);
                }
            }

            // Non-instances, and instances without a symbol or family, get null.
            return null;
        }
    }
}
