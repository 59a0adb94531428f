using System.Xml.Serialization;

namespace RalnoDor.Revit.Extentions.MSProject
{
    /// <summary>
    /// A project in the scheduling tool's XML file format (the MS Project XML schema): its calendars and its tasks,
    /// written in the schema's order. The tasks are the exporter's task nodes, each written as a plain Task.
    /// </summary>
    [XmlRoot("Project", Namespace = Namespace)]
    [XmlType(Namespace = Namespace)]
    public class Project
    {
        /// <summary>
        /// The namespace of the file format.
        /// </summary>
        public const string Namespace = "http://schemas.microsoft.com/project";

        [XmlArray(Order = 1)]
        [XmlArrayItem("Calendar", IsNullable = false)]
        public ProjectCalendar[] Calendars { get; set; }

        [XmlArray(Order = 2)]
        [XmlArrayItem("Task", typeof(ProjectTaskNode), IsNullable = false, Namespace = Namespace)]
        public ProjectTask[] Tasks { get; set; }
    }
}
