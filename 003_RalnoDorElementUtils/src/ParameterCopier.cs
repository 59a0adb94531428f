/*
 * Fills parameters of an inserted detail element from the element it connects to. Each detail
 * parameter in one parameter group is matched to a host parameter by name, then by name with '#'
 * removed. For mapped MEP host categories, it is also matched through a fixed table from English
 * names to built-in parameters. A value is written only when data type and storage type match, and
 * type-level host parameters count only when allowed. The document is regenerated once after the
 * loop.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.ElementUtils
{
    public static class ParameterCopier
    {
        /// <summary>
        /// Although the parameters are enumerated on detail, CopyIfValid receives the host
        /// parameter as its source, so values flow from connectTo into detail.
        /// </summary>
        public static void CopyParametersFromConnectsToInsertedElement(
            Element connectTo, Element detail,
            ForgeTypeId pg, bool copyTypeParametersAlso = true, bool regenerate = true)
        {
            try
            {
                var paramsFrom = GetParametersInGroup(detail, pg);
                bool tp = false;

                // tp is shared across iterations and passed by ref to each lookup, which reports
                // whether the host match was a type parameter.
                foreach (var pFrom in paramsFrom)
                {
                    var pTo = ParameterUtilsAc.GetParameter_InstanceOrType(connectTo, pFrom.Definition.Name, ref tp);
                    CopyIfValid(copyTypeParametersAlso, pTo, pFrom, tp);
                    if (pFrom.Definition.Name.StartsWith("#"))
                    {
                        // Every '#' is removed, not only a leading one, so "#Width" becomes
                        // "Width" and "#A#B" becomes "AB".
                        string copyParameterFromHostName = pFrom.Definition.Name.Replace("#", "");
                        pTo = connectTo.GetParameter_InstanceOrType(copyParameterFromHostName, ref tp);
                        CopyIfValid(copyTypeParametersAlso, pTo, pFrom, tp);
                    }
                    CopyMepHostBuiltinParametersToEnglishDetail(connectTo, pFrom, copyTypeParametersAlso);

                }
                // Regeneration happens once after all copies, and it is skipped when the caller
                // batches several calls.
                if (regenerate)
                {
                    detail.Document.RegenerateDocument();
                }
            }
            catch { }

        }

        /// <summary>
        /// Maps a host category and an English detail parameter name to the built-in host
        /// parameter. Built-in lookup does not depend on the Revit UI language, so a detail named
        /// "Diameter" on a duct host reads RBS_CURVE_DIAMETER_PARAM in any language.
        /// </summary>
        public static Dictionary<BuiltInCategory, Dictionary<string, BuiltInParameter>> CategoryToEnParameterNameToBuiltInParameter = new()
        {
            {
                BuiltInCategory.OST_DuctCurves, new Dictionary<string, BuiltInParameter>()
                {
                    { "Insulation Thickness", BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS},
                    { "Diameter", BuiltInParameter.RBS_CURVE_DIAMETER_PARAM},
                    { "Width", BuiltInParameter.RBS_CURVE_WIDTH_PARAM},
                    { "Height", BuiltInParameter.RBS_CURVE_HEIGHT_PARAM}
                }
            },
            {
                BuiltInCategory.OST_CableTray, new Dictionary<string, BuiltInParameter>()
                {
                    { "Width", BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM},
                    { "Height", BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM}
                }
            },

            {
                BuiltInCategory.OST_Conduit, new Dictionary<string, BuiltInParameter>()
                {
                    { "Outside Diameter", BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM}
                }
            },
            {
                BuiltInCategory.OST_PipeCurves, new Dictionary<string, BuiltInParameter>()
                {
                    { "Outside Diameter", BuiltInParameter.RBS_PIPE_OUTER_DIAMETER},
                    { "Slope", BuiltInParameter.RBS_PIPE_SLOPE},
                    { "Insulation Thickness", BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS},
                }
            }
        };

        /// <summary>
        /// Returns the built-in parameter's label as LabelUtils gives it for the current language,
        /// or an empty string when the category or name is not in the table.
        /// </summary>
        public static string GetMepHostBuiltinParameterTranslationFromEnglishDetail(Element connectTo, string parameterInDetail)
        {
            if (CategoryToEnParameterNameToBuiltInParameter.ContainsKey(connectTo.Category.GetBuiltInCategory()))
            {
                BuiltInCategory bic = connectTo.Category.GetBuiltInCategory();
                if (CategoryToEnParameterNameToBuiltInParameter.ContainsKey(bic))
                {
                    if (CategoryToEnParameterNameToBuiltInParameter[bic].ContainsKey(parameterInDetail))
                    {
                        var hostParameterName = LabelUtils.GetLabelFor(CategoryToEnParameterNameToBuiltInParameter[bic][parameterInDetail]);

                        return hostParameterName;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// This tries the detail's exact name and, for '#' names, the stripped name, so "#Slope" on
        /// a pipe host copies RBS_PIPE_SLOPE.
        /// </summary>
        public static void CopyMepHostBuiltinParametersToEnglishDetail(Element connectTo, Parameter parameterInDetail, bool copyTypeParametersAlso)
        {
            if (CategoryToEnParameterNameToBuiltInParameter.ContainsKey(connectTo.Category.GetBuiltInCategory()))
            {
                BuiltInCategory bic = connectTo.Category.GetBuiltInCategory();
                if (CategoryToEnParameterNameToBuiltInParameter.ContainsKey(bic))
                {
                    CopyBuiltinParameterFromHostByEnglishNameInDetail(connectTo, copyTypeParametersAlso, bic, parameterInDetail, parameterInDetail.Definition.Name);
                    if (parameterInDetail.Definition.Name.StartsWith("#"))
                    {
                        string copyParameterFromHostName = parameterInDetail.Definition.Name.Replace("#", "");
                        CopyBuiltinParameterFromHostByEnglishNameInDetail(connectTo, copyTypeParametersAlso, bic, parameterInDetail, copyParameterFromHostName);
                    }
                }
            }
        }

        private static void CopyBuiltinParameterFromHostByEnglishNameInDetail(Element connectTo, bool copyTypeParametersAlso, BuiltInCategory bic, Parameter parameterInDetail, string copyParameterName)
        {
            // isType starts false and is reported by the host lookup, so the type-parameter
            // permission is checked against the host's parameter.
            bool isType = false;
            if (CategoryToEnParameterNameToBuiltInParameter[bic].ContainsKey(copyParameterName))
            {
                var parameterInHost = connectTo.GetParameter_InstanceOrType(
                                                CategoryToEnParameterNameToBuiltInParameter[bic][copyParameterName], ref isType);
                CopyIfValid(copyTypeParametersAlso, parameterInHost, parameterInDetail, isType);
            }
        }

        private static List<Parameter> GetParametersInGroup(Element insertedElement, ForgeTypeId pg)
        {
            var paramsFrom = new List<Parameter>();
            // Parameters without a Definition are skipped, because their group cannot be read.
            foreach (Parameter p in insertedElement.ParametersSet())
            {
                if (p?.Definition != null)
                {
                    if (p?.Definition.GetParameterGroupForgeId() == pg)
                    {
                        paramsFrom.Add(p);
                    }
                }
            }

            return paramsFrom;
        }

        /// <summary>
        /// Despite the names, paremeterFrom is the source whose value is written into parameterTo.
        /// isType refers to the source, so a type parameter is copied only when
        /// copyTypeParametersAlso is true.
        /// </summary>
        private static void CopyIfValid(bool copyTypeParametersAlso, Parameter paremeterFrom, Parameter parameterTo, bool isType)
        {
            if (paremeterFrom?.Definition != null)
            {
                if (paremeterFrom.Definition.GetDataType() == parameterTo.Definition.GetDataType()
                    && parameterTo.StorageType == paremeterFrom.StorageType
                    && (!isType || copyTypeParametersAlso))
                {
                    parameterTo.SetParameterValue(paremeterFrom);
                }
            }
        }
    }
}
