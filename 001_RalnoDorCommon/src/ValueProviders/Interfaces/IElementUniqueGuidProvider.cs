using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueProviders.Interfaces
{
    /// <summary>
    /// Gives a key that elements of the same kind share and elements of other kinds do not.
    /// </summary>
    public interface IElementUniqueGuidProvider : IValueProvider<Element, string>
    {
    }
}
