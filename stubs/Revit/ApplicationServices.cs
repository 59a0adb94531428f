// Stand-in of the Revit API (Autodesk.Revit.ApplicationServices): the host application's settings seen by an add-in.
using System.Collections.Generic;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The host application as a document sees it.
    /// </summary>
    public partial class Application
    {
        public Creation.Application Create { get; } = new Creation.Application();

        /// <summary>
        /// The shortest curve the host makes.
        /// </summary>
        public double ShortCurveTolerance => DB.Curve.ShortCurveTolerance;
    }

    /// <summary>
    /// The host application as an add-in sees it at startup; it keeps the library paths by name.
    /// </summary>
    public class ControlledApplication
    {
        private Dictionary<string, string> _libraryPaths = new Dictionary<string, string>();

        /// <summary>
        /// Returns a copy: changes take effect only through SetLibraryPaths.
        /// </summary>
        public IDictionary<string, string> GetLibraryPaths()
        {
            return new Dictionary<string, string>(_libraryPaths);
        }

        public void SetLibraryPaths(IDictionary<string, string> paths)
        {
            _libraryPaths = new Dictionary<string, string>(paths);
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        public DB.Options NewGeometryOptions() => new DB.Options();
    }
}
