using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// How far a floor's concrete reaches past one of its boundary lines, the line seen in plan at Z = 0.
    /// </summary>
    public class ConcreteCantilever
    {
        public ConcreteCantilever(Curve line, double offset)
        {
            Line = line;
            Offset = offset;
        }

        public Curve Line { get; }

        public double Offset { get; }
    }
}
