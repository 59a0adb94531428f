using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Parts of solids.
    /// </summary>
    public static class SolidUtilities
    {
        public static List<Face> GetSolidFaces(Solid solid)
        {
            return solid.Faces.Cast<Face>().ToList();
        }
    }
}
