using RalnoDor.Utilities.SerializationUtils;
using System;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// Structural usage enum: each usage's mark defaults to the first letter of its name.
    /// </summary>
    [Serializable]
    public class SMEnumStructuralUsage : SMEnum
    {
        private SerializableDictionary<int, string> _marks = new SerializableDictionary<int, string>();
        private SerializableDictionary<int, string> _names = new SerializableDictionary<int, string>();

        public SMEnumStructuralUsage()
        {
            foreach (var num in Enum.GetValues(typeof(Autodesk.Revit.DB.Structure.StructuralInstanceUsage)))
            {
                _names[(int)num] = Enum.GetName(typeof(Autodesk.Revit.DB.Structure.StructuralInstanceUsage), num);
                _marks[(int)num] = _names[(int)num].Substring(0, 1);
            }
        }

        public override SerializableDictionary<int, string> Marks
        {
            get { return _marks; }
            set { _marks = value; }
        }

        public override SerializableDictionary<int, string> Names { get { return _names; } }
    }
}
