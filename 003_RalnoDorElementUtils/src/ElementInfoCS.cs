using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// What an element stands in and points to.
    /// </summary>
    public class ElementInfoCS
    {
        /// <summary>
        /// The element the element is hosted by.
        /// </summary>
        public Element HostElement { get; private set; }

        /// <summary>
        /// The host of the element (CalculatedParams.GetHost); null where it has none.
        /// </summary>
        public static ElementInfoCS GetHostData(Element element)
        {
            var host = element.GetHost();
            return host == null ? null : new ElementInfoCS() { HostElement = host };
        }

        /// <summary>
        /// The unit vector from the instance to the point of the space it stands in (with useRoom, its room); null
        /// where there is none or they share the point.
        /// </summary>
        public static XYZ GetVector2SpaceElement(FamilyInstance instance, bool useRoom)
        {
            SpatialElement spaceElement = useRoom ? (SpatialElement)instance.GetRoom() : instance.GetSpace();
            var from = instance.GelLocationMiddlePoint();
            var to = spaceElement?.GelLocationMiddlePoint();
            if (from == null || to == null || from.IsAlmostEqualTo(to))
                return null;
            return (to - from).Normalize();
        }
    }
}
