/*
 * Builds three lookup tables for Revit's WallFunction enum, each keyed by the enum value's
 * integer. Marks (bearing) and MarksNonBearing both start with the first letter of the value's
 * name. Names holds the full name. The reader picks one of the two mark tables from a boolean wall
 * parameter.
 */
using RalnoDor.Utilities.SerializationUtils;
using System;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    [Serializable]
    public class SMEnumWallFunction : SMEnum
    {

        public SMEnumWallFunction()
        {

            _marksBearing = new SerializableDictionary<int, string>();

            foreach (var num in Enum.GetValues(typeof(Autodesk.Revit.DB.WallFunction)))
            {
                // Example: the value named Exterior maps to "E". Two names with the same first
                // letter get the same mark.
                Marks[(int)num] = Enum.GetName(typeof(Autodesk.Revit.DB.WallFunction), num)?.Substring(0, 1);
            }
            _marksNonBearing = new SerializableDictionary<int, string>();

            foreach (var num in Enum.GetValues(typeof(Autodesk.Revit.DB.WallFunction)))
            {
                MarksNonBearing[(int)num] = Enum.GetName(typeof(Autodesk.Revit.DB.WallFunction), num)?.Substring(0, 1);
            }

            _names = new SerializableDictionary<int, string>();

            foreach (var num in Enum.GetValues(typeof(Autodesk.Revit.DB.WallFunction)))
            {
                Names[(int)num] = Enum.GetName(typeof(Autodesk.Revit.DB.WallFunction), num);
            }
        }
        private SerializableDictionary<int, string> _marksBearing;
        private SerializableDictionary<int, string> _marksNonBearing;
        private SerializableDictionary<int, string> _names;

        public override SerializableDictionary<int, string> Marks
        {
            get { return _marksBearing; }
            set { _marksBearing = value; }

        }
        public SerializableDictionary<int, string> MarksNonBearing
        {
            get { return _marksNonBearing; }
            set { _marksNonBearing = value; }

        }
        /// <summary>
        /// Names has only a getter, so unlike the two mark tables it cannot be replaced after
        /// construction.
        /// </summary>
        public override SerializableDictionary<int, string> Names { get { return _names; } }

    }
}
