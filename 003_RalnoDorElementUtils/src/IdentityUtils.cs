using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// An element's parameters and their groups, called by name (ParameterUtilsAc has them as extensions).
    /// </summary>
    public static class IdentityUtils
    {
        public static ParameterSet ParametersSet(Element element)
        {
            return element.ParametersSet();
        }

        /// <summary>
        /// The group the parameter is shown in.
        /// </summary>
        public static ForgeTypeId GetParameterGroupForgeId(Definition definition)
        {
            return definition.GetParameterGroupForgeId();
        }
    }
}
