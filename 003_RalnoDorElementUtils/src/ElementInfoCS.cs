using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using RalnoDor.Geometry;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// What an element stands in and points to.
    /// </summary>
    public class ElementInfoCS
    {
        public ElementInfoCS()
        {
        }

        /// <summary>
        /// The element, with (calculate) the space it stands in and its level's name.
        /// </summary>
        public ElementInfoCS(Element element, bool calculate)
        {
            Element = element;
            if (calculate)
            {
                Space = GetSpace(element);
                Level = LevelUtils.GetLevelName(element, element is AssemblyInstance);
            }
        }

        public Element Element { get; private set; }

        public Space Space { get; private set; }

        /// <summary>
        /// The name of the element's level.
        /// </summary>
        public string Level { get; private set; }

        /// <summary>
        /// The element the element is hosted by.
        /// </summary>
        public Element HostElement { get; private set; }

        /// <summary>
        /// The host of the element (CalculatedParams.GetHost); its HostElement is null where it has none.
        /// </summary>
        public static ElementInfoCS GetHostData(Element element)
        {
            return new ElementInfoCS() { HostElement = element.GetHost() };
        }

        public static Element GetHostElement(Element element)
        {
            return element.GetHost();
        }

        /// <summary>
        /// A space itself, else the space the element stands in (CalculatedParams.GetSpace).
        /// </summary>
        public static Space GetSpace(Element element)
        {
            return element as Space ?? element.GetSpace();
        }

        /// <summary>
        /// The room the element stands in (CalculatedParams.GetRoom), else the room at its point in a linked document;
        /// with linkedDocumentsFirst, the linked documents are asked first.
        /// </summary>
        public static Room GetRoom(Element element, List<Document> linkedDocuments, bool linkedDocumentsFirst)
        {
            var point = element.GetSpacialPoint() ?? element.GelLocationMiddlePoint();
            var linkedRoom = point == null ? null : linkedDocuments?.Select(x => x.GetRoomAtPoint(point)).FirstOrDefault(x => x != null);
            return linkedDocumentsFirst ? linkedRoom ?? element.GetRoom() : element.GetRoom() ?? linkedRoom;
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
