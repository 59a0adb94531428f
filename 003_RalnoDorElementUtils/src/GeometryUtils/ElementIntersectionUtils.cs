/*
 * Tests Revit elements for intersection with ElementIntersectsElementFilter, either filtering a
 * list of beams against one beam or checking a pair in both directions.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace RalnoDor.ElementUtils.GeometryUtils
{
    public class ElementIntersectionUtils
    {
        /// <summary>
        /// Returns the members of allBeams that pass a filter built from beam; a null beam or any
        /// exception gives an empty list.
        /// </summary>
        public static List<FamilyInstance> GetBeamsIntersectingBem(Document doc, FamilyInstance beam, List<FamilyInstance> allBeams)
        {
            List<FamilyInstance> res = new List<FamilyInstance>();

            try
            {
                if (beam != null)
                {
                    ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(beam);
                    res = allBeams.FindAll(x => filter.PassesFilter(x));
                }
            }
            catch
            {
            }

            return res;
        }

        /// <summary>
        /// Tries the filter built from each element against the other and reports true if either
        /// passes; any exception yields false.
        /// </summary>
        public static bool CheckIfElementIntersectsElementByElementIntersectionFilter(Element element1, Element element2)
        {
            bool intersects = false;

            try
            {
                if (!new ElementIntersectsElementFilter(element1).PassesFilter(element2))
                {
                    if (new ElementIntersectsElementFilter(element2).PassesFilter(element1))
                    {
                        intersects = true;
                    }
                }
                else
                {
                    intersects = true;
                }
            }
            catch
            {
                intersects = false;
            }

            return intersects;
        }
    }
}
