using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;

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
            return Source(GetPartsMostParentPart(part));
        }

        /// <summary>
        /// The first part of the ones the part was divided from (the part itself where it was made of an element); null
        /// for null.
        /// </summary>
        public static Part GetPartsMostParentPart(Part part)
        {
            while (Source(part) is Part parent)
            {
                part = parent;
            }
            return part;
        }

        /// <summary>
        /// Of the faces, moved by the transform, the one whose normal is the direction (the furthest along it where
        /// several are); null where none is.
        /// </summary>
        public static Face GetPartFrontFace(List<Face> faces, Transform transform, XYZ normal)
        {
            return faces.Where(x => transform.OfVector(x.GetNormal()).AreEqual(normal))
                .OrderByDescending(x => FaceUtils.GetFaceCenter(x, transform).DotProduct(normal)).FirstOrDefault();
        }

        private static Element Source(Part part)
        {
            var id = part?.GetSourceElementIds().FirstOrDefault()?.HostElementId;
            return id == null ? null : part.Document.GetElement(id);
        }
    }
}
