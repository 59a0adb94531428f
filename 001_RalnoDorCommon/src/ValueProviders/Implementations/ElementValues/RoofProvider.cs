/*
 * Returns the given document's roof elements by asking the GetElementsOfCategory extension for
 * OST_Roofs on every call.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.Common.ValueProviders.Implementations.ElementValues
{
    public class RoofProvider : IValueProvider<Document, List<Element>>
    {
        #region Methods

        public List<Element> Provide(Document doc)
        {
            return doc.GetElementsOfCategory(BuiltInCategory.OST_Roofs);
        }

        #endregion Methods
    }
}
