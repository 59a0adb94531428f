using System.Xml.Serialization;

namespace RalnoDor.Revit.Extentions.MSProject
{
    /// <summary>
    /// A link from a task to the task it follows, named by its UID.
    /// </summary>
    [XmlType(Namespace = Project.Namespace)]
    public class ProjectTaskPredecessorLink
    {
        public string PredecessorUID { get; set; }
    }
}
