/*
 * Returns the given document's structural framing elements by asking the GetElementsOfCategory
 * extension for OST_StructuralFraming on every call.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.Common.ValueProviders.Implementations.ElementValues
{
    public class StructuralFramingBeamsProvider : IValueProvider<Document, List<Element>>
    {
        #region Methods

        public List<Element> Provide(Document doc)
        {
            return doc.GetElementsOfCategory(BuiltInCategory.OST_StructuralFraming);
        }

        #endregion Methods
    }
}
