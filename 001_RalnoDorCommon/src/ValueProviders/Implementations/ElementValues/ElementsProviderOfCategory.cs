/*
 * Returns the elements of one built-in category, chosen at construction, from whatever document
 * Provide is given.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.Common.ValueProviders.Implementations.ElementValues
{
    public class ElementsProviderOfCategory : IValueProvider<Document, List<Element>>
    {
        #region Fields

        /// <summary>
        /// The INVALID initializer is always replaced by the constructor argument.
        /// </summary>
        private BuiltInCategory _bic = BuiltInCategory.INVALID;

        #endregion Fields

        #region Constructors

        public ElementsProviderOfCategory(BuiltInCategory bic)
        {
            _bic = bic;
        }

        #endregion Constructors

        #region Methods

        public List<Element> Provide(Document doc)
        {
            // Queries on each call through the GetElementsOfCategory extension, so the result
            // reflects the document at call time.
            return doc.GetElementsOfCategory(_bic);
        }

        #endregion Methods
    }
}
