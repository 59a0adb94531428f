using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace RalnoDor.ElementUtils
{
    public static class RebarUtils
    {
        /// <summary>
        /// The element the bars are in, or null.
        /// </summary>
        public static Element GetHost(Rebar rebar)
        {
            return rebar.Document.GetElement(rebar.GetHostId());
        }

        /// <summary>
        /// The shape the bars are bent to, or null.
        /// </summary>
        public static RebarShape GetRebarShape(Rebar rebar)
        {
            return rebar.Document.GetElement(rebar.GetShapeId()) as RebarShape;
        }
    }
}
