/*
 * Holds shared static settings, an integer list and two strings; none are readonly, so any caller
 * can change them for all users.
 */
using System.Collections.Generic;

namespace RalnoDor.ElementExtentions
{
    public static class GlobalSettings
    {
        public static List<int> DontCopySuchParameters = new List<int>()
        { -1002051, -1002052, -1002002, -1002050, -1002000, -1002001 };

        public static string CUT_ANGLE_END = "Cut Angle End";
        public static string CUT_ANGLE_START = "Cut Angle Start";
    }
}
