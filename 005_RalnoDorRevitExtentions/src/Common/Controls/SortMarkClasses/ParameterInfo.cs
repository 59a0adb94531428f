using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses
{
    /// <summary>
    /// A parameter offered by the pickers: its name, and whether it is an instance's (or a type's).
    /// </summary>
    public class ParameterInfo
    {
        public ParameterInfo(Parameter parameter, bool isInstance) : this(parameter.Definition.Name, isInstance)
        {
        }

        private ParameterInfo(string name, bool isInstance)
        {
            Name = name;
            IsInstance = isInstance;
        }

        public string Name { get; }

        public bool IsInstance { get; }

        /// <summary>
        /// The shared parameters the document binds to the category, of the data type.
        /// </summary>
        /// <param name="flag">Taken and not acted on: nothing shows what it means.</param>
        public static List<ParameterInfo> GetSharedParametersAsParameterInfo(Document doc, int categoryId, ForgeTypeId parameterType, bool flag)
        {
            List<ParameterInfo> parameters = new List<ParameterInfo>();
            DefinitionBindingMapIterator iterator = doc.ParameterBindings.ForwardIterator();
            while (iterator.MoveNext())
            {
                if (iterator.Current is ElementBinding binding && iterator.Key.GetDataType() == parameterType && (iterator.Key as InternalDefinition)?.Visible != false)
                {
                    foreach (Category category in binding.Categories)
                    {
                        if (category.Id.IntegerValue == categoryId)
                        {
                            parameters.Add(new ParameterInfo(iterator.Key.Name, binding is InstanceBinding));
                        }
                    }
                }
            }
            return parameters;
        }
    }
}
