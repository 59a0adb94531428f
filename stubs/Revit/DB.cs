// Stand-in of the Revit API (Autodesk.Revit.DB): the element and category sets handed to commands.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The elements a command is given and may hand back to the host.
    /// </summary>
    public class ElementSet
    {
    }

    /// <summary>
    /// The categories of the current selection, given to a command's availability check.
    /// </summary>
    public class CategorySet
    {
    }
}
