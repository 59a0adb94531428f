// Stand-in of the Revit API's 3D and section views and the project's information (Autodesk.Revit.DB): views as the
// document holds them, templates marked.
namespace Autodesk.Revit.DB
{
    public partial class View
    {
        /// <summary>
        /// Host side: whether the view is a template for other views.
        /// </summary>
        public bool IsTemplate { get; set; }
    }

    public class View3D : View
    {
    }

    public class ViewSection : View
    {
    }

    public class ProjectInfo : Element
    {
    }

    public partial class Document
    {
        /// <summary>
        /// Host side: the view the user works in.
        /// </summary>
        public View ActiveView { get; set; }

        /// <summary>
        /// The project's information; its name is set host side.
        /// </summary>
        public ProjectInfo ProjectInformation { get; }
    }
}
