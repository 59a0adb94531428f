using RalnoDor.Utilities.SerializationUtils;
using System;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// An enum of the host's: the names are its values' names, each mark defaults to the first letter of its name.
    /// </summary>
    [Serializable]
    public abstract class SMEnumOfHostEnum<TEnum> : SMEnum where TEnum : struct, Enum
    {
        private SerializableDictionary<int, string> _marks = new SerializableDictionary<int, string>();
        private SerializableDictionary<int, string> _names = new SerializableDictionary<int, string>();

        protected SMEnumOfHostEnum()
        {
            foreach (var num in Enum.GetValues(typeof(TEnum)))
            {
                _names[(int)num] = Enum.GetName(typeof(TEnum), num);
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
