// Stand-in of the Revit API (Autodesk.Revit.DB.Structure.StructuralSections): a framing type's structural section and
// the shape it has.
namespace Autodesk.Revit.DB.Structure.StructuralSections
{
    /// <summary>
    /// The shapes of structural sections (the I-shapes the add-in tells apart, and a box for others).
    /// </summary>
    public enum StructuralSectionShape
    {
        NotDefined = -1,
        IWideFlange,
        IParallelFlange,
        ISlopedFlange,
        ISplitParallelFlange,
        ISplitSlopedFlange,
        IWelded,
        RectangleHSS
    }

    /// <summary>
    /// A type's structural section: here only its shape.
    /// </summary>
    public class StructuralSection
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public StructuralSection(StructuralSectionShape shape)
        {
            StructuralSectionShape = shape;
        }

        public StructuralSectionShape StructuralSectionShape { get; }
    }
}
