using RalnoDor.Utilities.SerializationUtils;
using System;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// The parameters whose integer values are marked through an enum (wall function, structural material type and
    /// usage), by parameter id.
    /// </summary>
    [Serializable]
    public class SMEnums : SerializableDictionary<SMParameterId, SMEnum>
    {
        public SMEnums() { }

        /// <summary>
        /// The enums of the configuration's predefined parameters, each with its default marks.
        /// </summary>
        public SMEnums(SMConfig config)
        {
            this[config.PredefinedParameters.ParameterFunction.ID()] = new SMEnumWallFunction();
            this[config.PredefinedParameters.ParameterStructuralMaterialType.ID()] = new SMEnumStructuralMaterialType();
            this[config.PredefinedParameters.ParameterStructuralUsage.ID()] = new SMEnumStructuralUsage();
        }
    }
}
