using System;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// Structural material type enum: each type's mark defaults to the first letter of its name.
    /// </summary>
    [Serializable]
    public class SMEnumStructuralMaterialType : SMEnumOfHostEnum<Autodesk.Revit.DB.Structure.StructuralMaterialType>
    {
    }
}
