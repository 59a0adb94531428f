using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils.PartUtilities
{
    public static class PartUtilities
    {
        /// <summary>
        /// Whether the part has been divided into parts of its own.
        /// </summary>
        public static bool IsPartSplitted(Part part)
        {
            return PartUtils.HasAssociatedParts(part.Document, part.Id);
        }

        /// <summary>
        /// The element the part was made of, through the parts it was divided from; null where it is gone.
        /// </summary>
        public static Element GetPartsHost(Part part)
        {
            Element source = part;
            while (source is Part sourcePart)
            {
                var id = sourcePart.GetSourceElementIds().FirstOrDefault()?.HostElementId;
                source = id == null ? null : part.Document.GetElement(id);
            }
            return source;
        }
    }
}
