using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace RalnoDor.MepUtils
{
    /// <summary>
    /// Creating elements.
    /// </summary>
    public static class CreateElementUtils
    {
        public static class CreateFamilyInstanceUtils
        {
            /// <summary>
            /// An instance of the type at the point; the type is activated first where it is not.
            /// </summary>
            public static FamilyInstance NewFamilyInstance(Document document, XYZ point, FamilySymbol symbol, StructuralType structuralType)
            {
                if (!symbol.IsActive)
                {
                    symbol.Activate();
                }
                return document.Create.NewFamilyInstance(point, symbol, structuralType);
            }
        }
    }
}
