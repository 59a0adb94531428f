/*
 * Reads a text note type's sheet leader offset as a double, either as stored or doubled.
 */
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    public static class TextNoteTypeExt
    {
        public static double LeaderOffsetSheet(this TextNoteType txt)
        {
            return txt.GetParameterValueAsDoubleNotNullable(BuiltInParameter.LEADER_OFFSET_SHEET);
        }

        public static double LeaderOffsetSheet2x(this TextNoteType txt)
        {
            return txt.LeaderOffsetSheet() * 2;
        }
    }
}
