using System.Drawing;

namespace RalnoDor.Revit.MenuBuilder
{
    /// <summary>
    /// A menu button that runs an external command: the class named by ClassName in the assembly at AssemblyLocation.
    /// </summary>
    public class Command
    {
        public Command(string name, string text, string assemblyLocation, string className, Bitmap smallImage)
        {
            Name = name;
            Text = text;
            AssemblyLocation = assemblyLocation;
            ClassName = className;
            SmallImage = smallImage;
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public string AssemblyLocation { get; set; }

        public string ClassName { get; set; }

        public Bitmap SmallImage { get; set; }

        public Bitmap LargeImage { get; set; }

        public Bitmap ToolTipImage { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }
    }
}
