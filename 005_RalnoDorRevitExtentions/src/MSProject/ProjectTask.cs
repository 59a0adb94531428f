using System.Xml.Serialization;

namespace RalnoDor.Revit.Extentions.MSProject
{
    /// <summary>
    /// A task of the project file, with the members the exporter sets, in the schema's order. IsNull is the schema's
    /// boolean written as 0 or 1; durations are written as the schema's durations ("PT2H45M0S"); a member whose
    /// Specified flag is not set is left out.
    /// </summary>
    [XmlType(Namespace = Project.Namespace)]
    public class ProjectTask
    {
        [XmlElement(Order = 1)]
        public string UID { get; set; }

        [XmlElement(Order = 2)]
        public string ID { get; set; }

        [XmlElement(Order = 3)]
        public string Name { get; set; }

        [XmlElement(Order = 4)]
        public int IsNull { get; set; }

        [XmlIgnore]
        public bool IsNullSpecified { get; set; }

        [XmlElement(Order = 5, DataType = "integer")]
        public string OutlineLevel { get; set; }

        [XmlElement(Order = 6)]
        public float FixedCost { get; set; }

        [XmlIgnore]
        public bool FixedCostSpecified { get; set; }

        [XmlElement(Order = 7)]
        public ProjectTaskFixedCostAccrual FixedCostAccrual { get; set; }

        [XmlIgnore]
        public bool FixedCostAccrualSpecified { get; set; }

        [XmlElement(Order = 8)]
        public decimal Cost { get; set; }

        [XmlIgnore]
        public bool CostSpecified { get; set; }

        [XmlElement(Order = 9, DataType = "duration")]
        public string RemainingDuration { get; set; }

        [XmlElement(Order = 10)]
        public decimal RemainingCost { get; set; }

        [XmlIgnore]
        public bool RemainingCostSpecified { get; set; }

        [XmlElement("PredecessorLink", Order = 11)]
        public ProjectTaskPredecessorLink[] PredecessorLink { get; set; }
    }
}
