/*
 * Narrows an inner provider's element list to the elements an IFilter accepts. Both collaborators
 * are required at construction. Provide gets the inner list and then removes the rejected elements
 * from it.
 */
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace RalnoDor.Common.ValueProviders.Implementations.Elements
{
    public class ElementsProviderWithFiler : IValueProvider<Document, List<Element>>
    {
        #region Properties

        public IValueProvider<Document, List<Element>> ElementsProvider { get; set; }
        public IFilter<Element> MultiElementsFilter { get; set; }

        #endregion Properties

        #region Constructors

        public ElementsProviderWithFiler(IValueProvider<Document, List<Element>> elementsProvider, IFilter<Element> multiElementsFilter)
        {
            // Both are checked together, so the exception does not name the null argument; the
            // properties stay settable afterwards without this check.
            if (elementsProvider == null || multiElementsFilter == null)
            {
                throw new ArgumentNullException();
            }
            ElementsProvider = elementsProvider;
            MultiElementsFilter = multiElementsFilter;
        }

        #endregion Constructors

        #region Methods

        public List<Element> Provide(Document doc)
        {
            List<Element> elements = ElementsProvider.Provide(doc);
            if (!elements.IsNullOrEmptyIList())
            {
                // Edits the inner provider's list in place, and that same list is returned: five
                // elements with two failing Belongs come back as three.
                elements.RemoveAll(x => !MultiElementsFilter.Belongs(x));
            }
            return elements;
        }

        #endregion Methods
    }
}
