using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// The elements that cut an element.
    /// </summary>
    public static class CuttingElementsUtils
    {
        /// <summary>
        /// The elements whose solids cut the element.
        /// </summary>
        public static List<Element> GetSolidCuttingElements(this Element element)
        {
            return SolidSolidCutUtils.GetCuttingSolids(element).Select(x => element.Document.GetElement(x)).Where(x => x != null).ToList();
        }

        /// <summary>
        /// The void family instances that cut the element.
        /// </summary>
        public static List<Element> GetInstanceVoidCuttingElements(this Element element)
        {
            return InstanceVoidCutUtils.GetCuttingVoidInstances(element).Select(x => element.Document.GetElement(x)).Where(x => x != null).ToList();
        }
    }
}
