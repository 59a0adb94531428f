using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Utilities.AppDomainUtils;

namespace RalnoDor.Revit.Extentions.Utilities
{
    /// <summary>
    /// Shared parameters: definitions created in a group of a shared-parameter file and bound to categories of a
    /// document.
    /// </summary>
    public class SharedParameters
    {
        /// <summary>
        /// A parameter to create: its name, data type, the categories it is bound to, the group it is shown in, and
        /// whether the user sees it.
        /// </summary>
        public class Definition
        {
            /// <summary>
            /// A parameter shown in no group (the host's "Other").
            /// </summary>
            public Definition(string name, ForgeTypeId parameterType, CategorySet categories, bool visible)
                : this(name, parameterType, categories, new ForgeTypeId(), visible)
            {
            }

            /// <param name="flag">Taken and not acted on: nothing shows what it means.</param>
            public Definition(string name, ForgeTypeId parameterType, CategorySet categories, ForgeTypeId parameterGroup, bool visible, bool flag = false)
            {
                Name = name;
                ParameterType = parameterType;
                Categories = categories;
                ParameterGroup = parameterGroup;
                Visible = visible;
            }

            public string Name { get; }

            public ForgeTypeId ParameterType { get; }

            public CategorySet Categories { get; }

            public ForgeTypeId ParameterGroup { get; }

            public bool Visible { get; }
        }

        /// <summary>
        /// Creates the definitions in the group of the shared-parameter file (the file and the group made where missing)
        /// and binds each to its categories as an instance parameter; a definition the document has bound already stays
        /// as it is. A bare file name is the add-in's own file in its application data folder; with fileIsFullPath the
        /// name given is the whole path (the file set in the host). The binding is done in the caller's transaction, or
        /// in one of its own where the caller holds none. The host's shared-parameter file is set back afterwards.
        /// </summary>
        /// <param name="flag1">Taken and not acted on, as flag2, flag4, flag5 and flag6: nothing shows what they mean.</param>
        public static void CreateSharedParametersNew(Document doc, string sharedParametersFile, string groupName, Dictionary<string, Definition> definitions,
            bool flag1 = false, bool flag2 = false, bool fileIsFullPath = false, bool flag4 = false, bool flag5 = false, bool flag6 = false)
        {
            string fileName = fileIsFullPath ? sharedParametersFile : ApplicationData.GetFileName(sharedParametersFile, false);
            if (!File.Exists(fileName))
            {
                File.WriteAllText(fileName, string.Empty);
            }
            var application = doc.Application;
            string hostFile = application.SharedParametersFilename;
            using (Transaction transaction = doc.IsModifiable ? null : new Transaction(doc, "Create shared parameters"))
            {
                try
                {
                    application.SharedParametersFilename = fileName;
                    DefinitionGroups groups = application.OpenSharedParameterFile().Groups;
                    DefinitionGroup group = groups.get_Item(groupName) ?? groups.Create(groupName);
                    transaction?.Start();
                    foreach (Definition definition in definitions.Values)
                    {
                        var sharedDefinition = group.Definitions.get_Item(definition.Name)
                            ?? group.Definitions.Create(new ExternalDefinitionCreationOptions(definition.Name, definition.ParameterType) { Visible = definition.Visible });
                        doc.ParameterBindings.Insert(sharedDefinition, new InstanceBinding(definition.Categories), definition.ParameterGroup);
                    }
                    transaction?.Commit();
                }
                finally
                {
                    application.SharedParametersFilename = hostFile;
                }
            }
        }

        /// <summary>
        /// CreateSharedParametersNew on the active document.
        /// </summary>
        /// <param name="argument">Taken and not acted on, as flag: nothing shows what they mean.</param>
        public static void CreateSharedParameters(UIApplication application, string sharedParametersFile, string groupName, Dictionary<string, Definition> definitions, object argument, bool flag)
        {
            CreateSharedParametersNew(application.ActiveUIDocument.Document, sharedParametersFile, groupName, definitions);
        }
    }
}
