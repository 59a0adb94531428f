/*
 * Runs a filtered element provider against a document and returns its result as a list of T.
 */
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.Common.ValueProviders.Implementations.Elements
{
    public class ElementProviderWithCast<T> : IValueProvider<Document, List<T>>
    {
        #region Properties

        public ElementsProviderWithFiler Provider { get; set; }

        #endregion Properties

        #region Constructors

        public ElementProviderWithCast(ElementsProviderWithFiler elementProvider)
        {
            Provider = elementProvider;
        }

        #endregion Constructors

        #region Methods

        public List<T> Provide(Document doc)
        {
            List<Element> elements = Provider.Provide(doc);
            if (!elements.IsNullOrEmptyIList())
            {
                // Cast checks each element as ToList runs, so one element that is not a T throws
                // InvalidCastException to the caller. A null or empty source instead gives a new
                // empty list.
                return elements.Cast<T>().ToList();
            }
            return new List<T>();
        }

        #endregion Methods
    }
}
