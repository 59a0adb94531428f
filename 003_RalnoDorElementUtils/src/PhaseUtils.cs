using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    public static class PhaseUtils
    {
        /// <summary>
        /// The phase the element was created in; null where it has none.
        /// </summary>
        public static Phase GetPhase(Element element)
        {
            return element.Document.GetElement(element.CreatedPhaseId) as Phase;
        }
    }
}
