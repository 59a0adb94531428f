/*
 * Describes one configurable parameter column for sort/mark settings and carries its
 * XML-serializable settings, while members marked XmlIgnore (ValueProvider, BIP,
 * DefinitionParameterType) must be set again after deserialization. Identity comes from ID(), a
 * string built from Source, Type, StorageType, DisplayType and InternalName, and Equals,
 * GetHashCode and the == operator all rely on it. DisplayName stores a base name and appends
 * DisplayNamePostfix on read. DisplaySystemType and StorageSystemType map the storage enums to
 * .NET types for the values shown and stored.
 */
using System;
using System.Xml.Serialization;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.HellperClasses;
using Autodesk.Revit.DB;
using RalnoDor.Utilities;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    [Serializable]
    public class SMParameter
    {
        public enum ParameterType
        {
            NotDefined = 0,
            Parameter,
            BuildInParameter,
            Calculated
        }
        public enum ParameterSource
        {
            NotDefined,

            /// <summary>
            /// инстанс параметер
            /// </summary>
            Instance,
            /// <summary>
            /// тайп параметр
            /// </summary>
            Type,
            /// <summary>
            /// параметер который относится к семействам одной категории
            /// </summary>
            Family,
            /// <summary>
            /// параметер хоста для ассоциированных элиментов 
            /// (к примеру для воздуховодов гибкая вставка артикул алюм крепления которое в файле текущего хоста - воздуховода другого семейства)
            /// </summary>
            Host,
            /// <summary>
            /// параметре хоста в тайпе, нужен для случая когда в хосте ключевой параметр не заполнен
            /// </summary>
            HostType,
            Space,
            InstanceShared,
            TypeShared,
        }
        public enum ParameterStorageType
        {
            /// <summary>
            /// System return Null
            /// </summary>
            Undefined,
            /// <summary>
            /// System.int
            /// </summary>
            Integer,
            /// <summary>
            /// System.Double
            /// </summary>
            Double,
            /// <summary>
            /// System.String
            /// </summary>
            String,
            ElementId
        }

        public ParameterType Type;
        public ParameterStorageType StorageType;
        public ParameterStorageType DisplayType;
        public ParameterSource Source;
        public string DisplayNamePostfix;

        [XmlIgnore]
        public bool UseDefaultName = true;

        [XmlIgnore]
        public string FullGuid
        {
            // Uses a different order from ID() and leaves out both storage types, so two
            // parameters that differ only in StorageType share a FullGuid; for example,
            // InternalName "Width", Source Instance and Type Parameter give
            // "Width-Instance-Parameter".
            get { return InternalName + "-" + Source.ToString() + "-" + Type.ToString();} 
        }

        public bool Exists;

        private ForgeTypeId _definitionParameterType = new ForgeTypeId();

        [XmlIgnore]
        public ForgeTypeId DefinitionParameterType
        {
            get => _definitionParameterType;
            set { _definitionParameterType = value; }
        }

        public ForgeTypeId ParameterUnitType = new ForgeTypeId();
        public string InternalName = "Internal name";
        private string _displayName = "Display name";

        public string DisplayName
        {
            get { return _displayName + DisplayNamePostfix; }
            set
            {
                // Strips a trailing postfix so that reading DisplayName and writing it back does
                // not double the postfix: with base "Length" and postfix " (mm)", the getter
                // returns "Length (mm)" and setting that value stores "Length" again.
                _displayName = !string.IsNullOrEmpty(DisplayNamePostfix) && value != null && value.EndsWith(DisplayNamePostfix, StringComparison.Ordinal)
                    ? value.Substring(0, value.Length - DisplayNamePostfix.Length)
                    : value;
            }
        }

        [XmlIgnore]
        public BuiltInParameter BIP { get; set; }=(BuiltInParameter)(-1);

        public SMParameter() { }

        public SMParameter(ForgeTypeId unitType, ParameterType type, ParameterSource source, ParameterStorageType storageType, ParameterStorageType displayType, string internalName, string displayName, bool exists)
        {
            ParameterUnitType = unitType;
            Type = type;
            Source = source;
            StorageType = storageType;
            DisplayType = displayType;
            InternalName = internalName;
            DisplayName = displayName;
            Exists = exists;

            // DisplayNamePostfix is still null at this point, so the setter keeps the value
            // unchanged and the "*" lands on the stored base name, for example "Area" becomes
            // "Area*". Only the four room number and name entries are left without the star.
            if (!(InternalName == "BID_FromRoom:Number"
                || InternalName == "BID_FromRoom:Name"
                || InternalName == "BID_ToRoom:Number"
                || InternalName == "BID_ToRoom:Name"))
            {
                DisplayName += "*";
            }
        }

        public SMParameterId ID()
        {
            // Instance, Parameter, Double, Double and "Width" give
            // "Instance-Parameter-Double-Double-Width". ParameterUnitType, Exists and the display
            // name do not affect identity.
            return new SMParameterId(Source.ToString() + "-" + Type.ToString() + "-" + StorageType.ToString() + "-" + DisplayType.ToString() + "-" + InternalName);
        }

        public Type DisplaySystemType()
        {
            switch (DisplayType)
            {
                
                case ParameterStorageType.Double:
                    return typeof(double);
                case ParameterStorageType.Integer:
                    // An integer value of this built-in parameter is shown as text, even though it
                    // is stored as int.
                    if (BIP == BuiltInParameter.STRING_ANNOTATION_SYMBOL_SHOW_PARAM)
                        return typeof(string);
                    return typeof(int);
                case ParameterStorageType.String:
                    return typeof(string);
                default:
                    // Undefined and ElementId have no mapping here and end up in this branch.
                    throw new Exception(" type not defined");
            }
        }

        public Type StorageSystemType()
        {
            switch (StorageType)
            {
                
                case ParameterStorageType.Double:
                    return typeof(double);
                case ParameterStorageType.Integer:
                    return typeof(int);
                case ParameterStorageType.String:
                    return typeof(string);
                default:
                    throw new Exception(" type not defined");
            }
        }

        public override bool Equals(object obj)
        {
            // Two parameters with different ParameterUnitType or display names still count as
            // equal when their ID strings match.
            return obj is SMParameter && ((SMParameter)obj).ID().Value == ID().Value;
        }

        public static bool operator ==(SMParameter a, SMParameter b)
        {
            // Any exception thrown inside the comparison is swallowed, and the operator then
            // returns false.
            try
            {
                if (ReferenceEquals(a, b)) return true;

                if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                    return false;
                return  a.Equals(b);
            }
            catch
            {
                
            }
            return false;
        }
        public static bool operator !=(SMParameter a, SMParameter b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Stricter than Equals, because it also compares ParameterUnitType. The null check uses
        /// the overloaded != operator.
        /// </summary>
        public bool IsEqual(SMParameter other)
        {
            if (other != null)
                if (this.Type == other.Type &&
                    this.StorageType == other.StorageType &&
                    this.DisplayType== other.DisplayType &&
                    this.Source == other.Source &&
                    this.ParameterUnitType == other.ParameterUnitType &&
                    this.InternalName == other.InternalName)
                {
                    return true;
                }

            return false;
        }

        [XmlIgnore]
        public IValueGeterAndSetter<Element, Parameter, object> ValueProvider { get; set; }



        public MyListBoxItem ToListBoxItem()
        {
            return new MyListBoxItem(this, DisplayName);
        }

        public SMParameter Clone()
        {
            // Shallow copy, so the clone shares ParameterUnitType, DefinitionParameterType and
            // ValueProvider with the original.
            return (SMParameter)this.MemberwiseClone();
        }

        public override int GetHashCode()
        {
            // Hashes the ID string, so the hash stays consistent with Equals, and objects with
            // equal IDs land in the same dictionary bucket.
            return ID().GetHashCode();
        }
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
