using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    public static class SubComponentsUtils
    {
        /// <summary>
        /// The instances nested directly in the instance.
        /// </summary>
        public static List<Element> GetSubComponents(this FamilyInstance instance)
        {
            return instance.GetSubComponentIds().Select(x => instance.Document.GetElement(x)).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Whether the element is nested directly in the instance.
        /// </summary>
        public static bool IsSubcomponent(this FamilyInstance instance, Element element)
        {
            return instance.GetSubComponentIds().Contains(element.Id);
        }

        /// <summary>
        /// Adds the innermost instances nested in the element, each once; with addSelfIfNone, an element with none
        /// nested is added itself.
        /// </summary>
        public static void GetAllLowestLevelSubcomonents(Element element, ref List<Element> subcomponents, bool addSelfIfNone)
        {
            var nested = (element as FamilyInstance)?.GetSubComponents() ?? new List<Element>();
            if (nested.Count == 0)
            {
                if (addSelfIfNone && !subcomponents.Any(x => x.Id == element.Id))
                    subcomponents.Add(element);
                return;
            }
            foreach (var subcomponent in nested)
            {
                GetAllLowestLevelSubcomonents(subcomponent, ref subcomponents, true);
            }
        }
    }
}
