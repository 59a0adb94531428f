using System.Drawing;

namespace RalnoDor.Revit.NetworkLicense.Properties
{
    /// <summary>
    /// The add-in's resources: the names of its application data folders and its menu icons (blank placeholders).
    /// </summary>
    public static class Resources
    {
        public static string ApplicationData_ProductD81 => RalnoDor.Utilities.Properties.Resources.ApplicationData_ProductD81;

        public static string ApplicationData_SubProductD81 => RalnoDor.Utilities.Properties.Resources.ApplicationData_SubProductD81;

        public static Bitmap icon_16x16_help => new Bitmap(16, 16);

        public static Bitmap icon_16x16_about1 => new Bitmap(16, 16);
    }
}
