/*
 * Finds a built-in parameter on the type of an element's host. GetHostData gives the host,
 * GetObjectTypeAsElement gives the host's type, and the parameter is read from that type.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Parameters
{
    public class ParameterByHostTypeBuiltInProvider : IValueProvider<Element, Parameter>
    {
        #region Fields

        private BuiltInParameter _parameter;

        #endregion Fields

        #region Constructors

        public ParameterByHostTypeBuiltInProvider(BuiltInParameter parameter)
        {
            _parameter = parameter;
        }

        #endregion Constructors

        #region Methods

        public Parameter Provide(Element item)
        {
            // Stays null if either lookup throws or there is no host.
            Element hostElement = null;
            try
            {
                ElementInfoCS hData = ElementInfoCS.GetHostData(item);
                if (hData?.HostElement != null)
                {
                    hostElement = ElementInfoUtils.GetObjectTypeAsElement(hData.HostElement);
                }
            }
            catch
            {
            }
            // Outside the try block, so anything thrown here reaches the caller.
            return hostElement.GetParameter(_parameter);
        }

        #endregion Methods
    }
}
