using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// Reading and writing the parameters of elements, by name or built-in id, on the instance or its type.
    /// </summary>
    public static class ParameterUtilsAc
    {
        #region Get

        public static Parameter GetParameter(this Element element, BuiltInParameter builtInParameter)
        {
            return element?.get_Parameter(builtInParameter);
        }

        public static Parameter GetParameter(this Element element, string parameterName)
        {
            return element?.LookupParameter(parameterName);
        }

        /// <summary>
        /// The instance's parameter, else its type's; isType tells which was found.
        /// </summary>
        public static Parameter GetParameter_InstanceOrType(this Element element, string parameterName, ref bool isType)
        {
            return GetParameter_InstanceOrType(element, x => x.GetParameter(parameterName), ref isType);
        }

        /// <summary>
        /// The instance's parameter, else its type's; isType tells which was found.
        /// </summary>
        public static Parameter GetParameter_InstanceOrType(this Element element, BuiltInParameter builtInParameter, ref bool isType)
        {
            return GetParameter_InstanceOrType(element, x => x.GetParameter(builtInParameter), ref isType);
        }

        public static Parameter GetParameter_InstanceOrType(this Element element, string parameterName)
        {
            bool isType = false;
            return GetParameter_InstanceOrType(element, parameterName, ref isType);
        }

        private static Parameter GetParameter_InstanceOrType(Element element, Func<Element, Parameter> getParameter, ref bool isType)
        {
            isType = false;
            var parameter = getParameter(element);
            if (parameter == null && element != null)
            {
                parameter = getParameter(element.Document?.GetElement(element.GetTypeId()));
                isType = parameter != null;
            }
            return parameter;
        }

        /// <summary>
        /// The parameter of the name that is shared, or (isShared false) one that is not; null where there is none.
        /// </summary>
        public static Parameter GetParameterProjectOrShared(Element element, string parameterName, bool isShared)
        {
            return element?.GetParameters(parameterName).FirstOrDefault(x => x.IsShared == isShared);
        }

        /// <summary>
        /// The element's level as ElementInfoCS finds it (GetLevel); null where there is none.
        /// </summary>
        public static Level GetLevelByElementInfoCS(this Element element)
        {
            return element.GetLevel(element is AssemblyInstance);
        }

        public static bool HasParameter(this Element element, BuiltInParameter builtInParameter)
        {
            return element.GetParameter(builtInParameter) != null;
        }

        public static bool HasParameter(this Element element, string parameterName)
        {
            return element.GetParameter(parameterName) != null;
        }

        /// <summary>
        /// The parameters of the element.
        /// </summary>
        public static ParameterSet ParametersSet(this Element element)
        {
            return element.Parameters;
        }

        /// <summary>
        /// The group the parameter is shown in.
        /// </summary>
        public static ForgeTypeId GetParameterGroupForgeId(this Definition definition)
        {
            return definition.GetGroupTypeId();
        }

        #endregion

        #region Values

        /// <summary>
        /// The value of an integer or element id parameter; the default where there is none.
        /// </summary>
        public static int GetParameterValueAsInteger(this Element element, BuiltInParameter builtInParameter, int defaultValue)
        {
            return GetParameterValueAsInteger(element.GetParameter(builtInParameter), defaultValue);
        }

        /// <summary>
        /// The value of an integer or element id parameter; the default where there is none.
        /// </summary>
        public static int GetParameterValueAsInteger(Parameter parameter, int defaultValue = 0)
        {
            if (parameter?.StorageType == StorageType.Integer)
                return parameter.AsInteger();
            if (parameter?.StorageType == StorageType.ElementId)
                return parameter.AsElementId().IntegerValue;
            return defaultValue;
        }

        /// <summary>
        /// Whether a yes/no parameter is set; false where there is none.
        /// </summary>
        public static bool GetParameterValueAsBooleanNotNullable(Element element, BuiltInParameter builtInParameter)
        {
            return GetParameterValueAsInteger(element, builtInParameter, 0) != 0;
        }

        /// <summary>
        /// The value of an element id parameter; the invalid id where there is none.
        /// </summary>
        public static ElementId GetParameterValueAsElementId(this Element element, BuiltInParameter builtInParameter)
        {
            return element.GetParameter(builtInParameter)?.AsElementId() ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// The value as stored: a double, int, string or ElementId; null where there is no parameter.
        /// </summary>
        public static object GetParameterValue(Parameter parameter)
        {
            switch (parameter?.StorageType)
            {
                case StorageType.Double: return parameter.AsDouble();
                case StorageType.Integer: return parameter.AsInteger();
                case StorageType.String: return parameter.AsString();
                case StorageType.ElementId: return parameter.AsElementId();
                default: return null;
            }
        }

        /// <summary>
        /// The value of the element's parameter as text (see GetParameterValue), or null where it has none.
        /// </summary>
        public static string GetParameterValueString(this Element element, string parameterName)
        {
            return GetParameterValue(element.GetParameter(parameterName))?.ToString();
        }

        /// <summary>
        /// The value of the element's parameter as text (see GetParameterValue), or null where it has none.
        /// </summary>
        public static string GetParameterValueString(this Element element, BuiltInParameter builtInParameter)
        {
            return GetParameterValue(element.GetParameter(builtInParameter))?.ToString();
        }

        /// <summary>
        /// The parameter's value as text: with asStored the stored value (see GetParameterValue), else as the host
        /// shows it (a length in the document's units); null where there is none.
        /// </summary>
        public static string GetParameterValueString(this Parameter parameter, bool asStored)
        {
            return asStored ? GetParameterValue(parameter)?.ToString() : parameter?.AsValueString();
        }

        /// <summary>
        /// Whether the Yes/No parameter of the instance, else of its type, is set; false where neither has it.
        /// </summary>
        public static bool GetParameterValueInstaceOrTypeBooleanNotNulable(Element element, string parameterName)
        {
            return GetParameterValueAsInteger(element.GetParameter_InstanceOrType(parameterName)) != 0;
        }

        /// <summary>
        /// The value as text (an element id as its number); the default where there is none.
        /// </summary>
        public static string GetParameterValueAsStringNotNullable(this Parameter parameter, string defaultValue = "")
        {
            return GetParameterValue(parameter)?.ToString() ?? defaultValue;
        }

        /// <summary>
        /// The value as the host shows it (a length in the document's units, an element by its name); the default
        /// where there is none.
        /// </summary>
        public static string GetParameterValueAsValueStringNotNullable(Parameter parameter, string defaultValue = "")
        {
            return parameter?.AsValueString() ?? defaultValue;
        }

        /// <summary>
        /// The value of a double parameter, 0 where there is none.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(this Parameter parameter)
        {
            return parameter?.AsDouble() ?? 0;
        }

        /// <summary>
        /// The element an element id parameter points to; null where it points to none.
        /// </summary>
        public static Element GetParameterValueAsElement(Document document, Parameter parameter)
        {
            return parameter?.StorageType == StorageType.ElementId ? document.GetElement(parameter.AsElementId()) : null;
        }

        /// <summary>
        /// The built-in id of the parameter (the host gives built-in parameters negative ids); INVALID for a project
        /// or shared parameter.
        /// </summary>
        public static BuiltInParameter GetBuiltInParameterEnum(Parameter parameter)
        {
            return parameter.Id.IntegerValue < 0 ? (BuiltInParameter)parameter.Id.IntegerValue : BuiltInParameter.INVALID;
        }

        /// <summary>
        /// The value of the parameter, 0 where there is none.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(this Element element, BuiltInParameter builtInParameter)
        {
            return element.GetParameter(builtInParameter)?.AsDouble() ?? 0;
        }

        public static bool SetParameterValue(this Element element, BuiltInParameter builtInParameter, object value)
        {
            return element.GetParameter(builtInParameter).SetParameterValue(value);
        }

        /// <summary>
        /// Writes the value to the parameter, converted to its storage type; a parameter as the value gives its own
        /// value. False where the parameter is missing or refuses the value.
        /// </summary>
        public static bool SetParameterValue(this Parameter parameter, object value)
        {
            try
            {
                if (parameter == null || parameter.IsReadOnly)
                    return false;
                if (value is Parameter source)
                    value = GetParameterValue(source);

                switch (parameter.StorageType)
                {
                    case StorageType.Double:
                        return parameter.Set(Convert.ToDouble(value));
                    case StorageType.Integer:
                        return parameter.Set(Convert.ToInt32(value));
                    case StorageType.String:
                        return parameter.Set(value?.ToString());
                    case StorageType.ElementId:
                        return parameter.Set(value as ElementId ?? (value as Element)?.Id ?? ElementId.InvalidElementId);
                }
            }
            catch
            {
            }
            return false;
        }

        #endregion
    }
}
