using System;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// Structural usage enum: each usage's mark defaults to the first letter of its name.
    /// </summary>
    [Serializable]
    public class SMEnumStructuralUsage : SMEnumOfHostEnum<Autodesk.Revit.DB.Structure.StructuralInstanceUsage>
    {
    }
}
