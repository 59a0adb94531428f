using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// A thin wrapper that returns null instead of throwing when tag creation fails.
    /// </summary>
    public class IndependentTagUtils
    {
        /// <summary>
        /// Create IndependentTag.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="currentView"></param>
        /// <param name="element"></param>
        /// <param name="useLeader"></param>
        /// <param name="tagMode"></param>
        /// <param name="tagOrientation"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static IndependentTag CreateTag(Document doc, View currentView, Element element, bool useLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ point)
        {
            try
            {
                // The tag references the whole element rather than one of its faces or edges.
                return IndependentTag.Create(doc, currentView.Id, new Reference(element), useLeader, tagMode, tagOrientation, point);
            }
            catch { }
            return null;
        }
    }
}
