using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.MepUtils
{
    /// <summary>
    /// Fittings placed at connectors.
    /// </summary>
    public static class FittingUtils
    {
        /// <summary>
        /// Moves the fitting so that its connector nearest the point lands on it: a fitting whose origin is not at its
        /// connector then meets the element's connector.
        /// </summary>
        public static void MoveInsertedFittingByOriginDistanceToConnector(Document document, Connector connector, XYZ point, FamilyInstance fittingInstance, List<Connector> fittingConnectors)
        {
            var nearest = fittingConnectors.OrderBy(x => x.Origin.DistanceTo(point)).FirstOrDefault();
            if (nearest != null && !nearest.Origin.IsAlmostEqualTo(point))
            {
                ElementTransformUtils.MoveElement(document, fittingInstance.Id, point - nearest.Origin);
            }
        }
    }
}
