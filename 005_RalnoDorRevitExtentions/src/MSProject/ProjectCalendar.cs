using System.Xml.Serialization;

namespace RalnoDor.Revit.Extentions.MSProject
{
    /// <summary>
    /// A calendar of the project file; IsBaseCalendar is the schema's boolean written as 0 or 1.
    /// </summary>
    [XmlType(Namespace = Project.Namespace)]
    public class ProjectCalendar
    {
        [XmlElement(Order = 1)]
        public string UID { get; set; }

        [XmlElement(Order = 2)]
        public string Name { get; set; }

        [XmlElement(Order = 3)]
        public int IsBaseCalendar { get; set; }

        [XmlIgnore]
        public bool IsBaseCalendarSpecified { get; set; }
    }
}
