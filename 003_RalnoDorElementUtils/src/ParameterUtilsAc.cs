using System;
using System.Collections.Generic;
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
        public static List<Parameter> ParametersSet(this Element element)
        {
            return element.Parameters.Cast<Parameter>().ToList();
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
        public static int GetParameterValueAsInteger(Element element, BuiltInParameter builtInParameter, int defaultValue)
        {
            var parameter = element.GetParameter(builtInParameter);
            if (parameter?.StorageType == StorageType.Integer)
                return parameter.AsInteger();
            if (parameter?.StorageType == StorageType.ElementId)
                return parameter.AsElementId().IntegerValue;
            return defaultValue;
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
                    value = source.StorageType == StorageType.Double ? source.AsDouble()
                        : source.StorageType == StorageType.Integer ? source.AsInteger()
                        : source.StorageType == StorageType.String ? source.AsString()
                        : (object)source.AsElementId();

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
