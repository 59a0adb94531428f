/*
 * Tells whether a beam end is free or connected.
 */
namespace RalnoDor.GeometryAnalyzer.Enums
{
    public enum BeamEndType
    {
        FreeEnd,
        ConnectedEnd
    }
}
