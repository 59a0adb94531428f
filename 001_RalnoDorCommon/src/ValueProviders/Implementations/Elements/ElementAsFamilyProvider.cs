/*
 * Maps a family instance to the Family it was placed from, through its Symbol; any other element,
 * a null item or a missing symbol gives null.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Elements
{
    public class ElementAsFamilyProvider : IValueProvider<Element, Element>
    {
        #region Methods

        public Element Provide(Element item)
        {
            try
            {
                return (item as FamilyInstance)?.Symbol?.Family;
            }
            catch
            {
            }

            return null;
        }

        #endregion Methods
    }
}
