/*
 * Finds a built-in parameter, fixed at construction, on the element's host as reported by
 * ElementInfoCS.GetHostData.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByHostBuiltInProvider : IValueProvider<Element, Parameter>
    {
        #region Fields

        private BuiltInParameter _parameter;

        #endregion Fields

        #region Constructors

        public ParameterByHostBuiltInProvider(BuiltInParameter parameter)
        {
            _parameter = parameter;
        }

        #endregion Constructors

        #region Methods

        public Parameter Provide(Element item)
        {
            // Stays null when GetHostData throws or reports no host.
            Element hostElement = null;
            try
            {
                ElementInfoCS hData = ElementInfoCS.GetHostData(item);
                if (hData?.HostElement != null)
                {
                    hostElement = hData?.HostElement;
                }
            }
            catch
            {
            }
            // This lookup sits outside the try block, so whatever it does with a null host,
            // throwing included, reaches the caller.
            return hostElement.GetParameter(_parameter);
        }

        #endregion Methods
    }
}
