/*
 * Classifies inserts as windows, doors, openings and other kinds, with Undifiend as the last
 * value.
 */
namespace RalnoDor.GeometryAnalyzer.DataClasses
{
    public enum InsertCategory
    {
        Window,
        Door,

        Generic,
        Opening,
        Mixed,
        System,
        Other,
        Undifiend
    }

    
}
