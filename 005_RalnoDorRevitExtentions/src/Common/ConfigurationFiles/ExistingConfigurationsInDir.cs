using System.Collections.Generic;
using System.IO;
using RalnoDor.Utilities.SerializationUtils;

namespace RalnoDor.Revit.Extentions.Common.ConfigurationFiles
{
    /// <summary>
    /// The GUIDs of the configurations once copied to a folder, kept in the folder's "_Existing_Configurations.xml".
    /// </summary>
    public class ExistingConfigurationsInDir
    {
        public const string FileName = "_Existing_Configurations.xml";

        public List<string> ConfigurationsGUIDS { get; set; } = new List<string>();

        /// <summary>
        /// The GUIDs kept in the folder; none where it keeps no list.
        /// </summary>
        public static ExistingConfigurationsInDir GetFromDirectory(string path)
        {
            return Serializer.DeserializeXml(typeof(ExistingConfigurationsInDir), Path.Combine(path, FileName), true, true) as ExistingConfigurationsInDir
                ?? new ExistingConfigurationsInDir();
        }

        public void Pesist(string path)
        {
            Serializer.SerializeXml(this, Path.Combine(path, FileName));
        }
    }
}
