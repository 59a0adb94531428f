using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.MepUtils
{
    /// <summary>
    /// The MEP connectors of elements: where they are, which way the flow goes, and joining them.
    /// </summary>
    public static class ConnectorUtils
    {
        /// <summary>
        /// The connector's point, or null where it has none.
        /// </summary>
        public static XYZ GetConnectorOrigin(Connector connector)
        {
            try
            {
                return connector?.Origin;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// The connectors of a family instance's MEP model; an element without one has none.
        /// </summary>
        public static List<Connector> GetConnectors(Element element)
        {
            var connectors = new List<Connector>();
            var manager = (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            if (manager != null)
            {
                connectors.AddRange(manager.Connectors.Cast<Connector>());
            }
            return connectors;
        }

        public static List<Connector> GetElementsMepConnectors(Element element)
        {
            return GetConnectors(element);
        }

        /// <summary>
        /// The first connector of each flow direction, by the direction's number.
        /// </summary>
        public static Dictionary<int, Connector> GetInOutConnector(FamilyInstance instance, List<Connector> connectors)
        {
            return connectors.GroupBy(x => (int)x.Direction).ToDictionary(x => x.Key, x => x.First());
        }

        /// <summary>
        /// Joins the connector to the fitting connector nearest the point, unless they are joined already.
        /// </summary>
        public static void ConnectConnectorToNearestFittingConnector(Connector connector, XYZ point, List<Connector> fittingConnectors)
        {
            var nearest = fittingConnectors.OrderBy(x => x.Origin.DistanceTo(point)).FirstOrDefault();
            if (nearest != null && !connector.IsConnectedTo(nearest))
            {
                connector.ConnectTo(nearest);
            }
        }
    }
}
