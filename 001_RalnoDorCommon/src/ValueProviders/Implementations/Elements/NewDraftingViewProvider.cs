/*
 * Creates a new drafting view at scale 1 in the given document, using the document's drafting view
 * family type.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Elements
{
    public class NewDraftingViewProvider : IValueProvider<Document, View>
    {
        #region Methods

        public View Provide(Document doc)
        {
            // Stays null when there is no drafting type or Create throws, such as outside an open
            // transaction; if only the Scale assignment fails, the new view is still returned.
            ViewDrafting result = null;
            try
            {
                var dft = doc.GetViewFamilyType(ViewFamily.Drafting);
                if (dft != null)
                {
                    result = ViewDrafting.Create(doc, dft.Id);
                    result.Scale = 1;
                }
            }
            catch
            {
            }
            return result;
        }

        #endregion Methods
    }
}
