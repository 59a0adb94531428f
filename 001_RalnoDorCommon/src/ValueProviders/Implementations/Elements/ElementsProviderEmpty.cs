/*
 * Returns a new empty list on each call and ignores the document.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.Common.ValueProviders.Implementations.Elements
{
    public class ElementsProviderEmpty : IValueProvider<Document, List<Element>>
    {
        #region Methods

        public List<Element> Provide(Document doc)
        {
            return new List<Element>();
        }

        #endregion Methods
    }
}
