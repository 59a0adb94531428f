/*
 * Wraps one element in a QuickProvider<Element>; the type parameter only limits the constructor to
 * a given Element subtype.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Implementations.Elements
{
    public class ElementProvider<T> : QuickProvider<Element> where T : Element
    {
        #region Constructors

        public ElementProvider(T item) : base(item)
        {
        }

        #endregion Constructors
    }
}
