using System.Xml.Serialization;

namespace RalnoDor.Revit.Extentions.MSProject
{
    /// <summary>
    /// When a task's fixed cost accrues, as the file format numbers it: 1 at the start, 2 prorated, 3 at the end.
    /// </summary>
    [XmlType(Namespace = Project.Namespace)]
    public enum ProjectTaskFixedCostAccrual
    {
        [XmlEnum("1")]
        Item1,

        [XmlEnum("2")]
        Item2,

        [XmlEnum("3")]
        Item3
    }
}
