/*
 * Returns a document's elements as a list by passing the document and a type fixed at construction
 * to a collector utility.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;

namespace RalnoDor.Common.ValueProviders.Implementations.ElementValues
{
    public class ElementsProviderOfType : IValueProvider<Document, List<Element>>
    {
        /// <summary>
        /// Set only by the constructor, so every Provide call on one instance queries the same
        /// type.
        /// </summary>
        private Type _type;

        public ElementsProviderOfType(Type type)
        {
            _type = type;
        }

        public List<Element> Provide(Document doc)
        {
            return CollectorUtils.GetElementsOfCategoryClass(doc, _type);
        }
    }
}
