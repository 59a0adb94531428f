using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// Section sizes of framing instances, read from their type.
    /// </summary>
    public static class BeamUtils
    {
        /// <summary>
        /// The section width and height of the instance's type; 0 where the type has none.
        /// </summary>
        public static void GetWidthAndHeight(FamilyInstance instance, ref double width, ref double height)
        {
            width = GetB(instance);
            height = GetBeamD(instance);
        }

        /// <summary>
        /// The section width (b) of the instance's type, or 0.
        /// </summary>
        public static double GetB(Element element) => GetTypeSize(element, BuiltInParameter.STRUCTURAL_SECTION_COMMON_WIDTH);

        /// <summary>
        /// The section height (depth) of the instance's type, or 0.
        /// </summary>
        public static double GetBeamD(Element element) => GetTypeSize(element, BuiltInParameter.STRUCTURAL_SECTION_COMMON_HEIGHT);

        /// <summary>
        /// Whether the instance's type has an I-shaped structural section; false where it has none.
        /// </summary>
        public static bool IsIBeamByProfile(FamilyInstance instance)
        {
            var shape = instance?.Symbol?.GetStructuralSection()?.StructuralSectionShape;
            return shape != null && new[] { StructuralSectionShape.IWideFlange, StructuralSectionShape.IParallelFlange, StructuralSectionShape.ISlopedFlange,
                StructuralSectionShape.ISplitParallelFlange, StructuralSectionShape.ISplitSlopedFlange, StructuralSectionShape.IWelded }.Contains(shape.Value);
        }

        private static double GetTypeSize(Element element, BuiltInParameter parameterId)
        {
            Element type = element?.Document.GetElement(element.GetTypeId());
            Parameter parameter = type?.get_Parameter(parameterId);
            return parameter != null && parameter.HasValue ? parameter.AsDouble() : 0;
        }
    }
}
