using Autodesk.Revit.DB;

namespace RalnoDor.ElementExtentions
{
    /// <summary>
    /// Holds the document that the classes given it work in.
    /// </summary>
    public class DocumentContainer
    {
        public DocumentContainer(Document doc)
        {
            Doc = doc;
        }

        public Document Doc { get; }
    }
}
