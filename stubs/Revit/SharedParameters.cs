// Stand-in of the Revit API (Autodesk.Revit.DB shared parameters): the shared-parameter file, a text file the stand-in
// reads and writes, with its groups and definitions; the document's categories; bindings of a definition to categories,
// which give the elements of those categories the parameter; the host's labels of the parameter groups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class CategorySet : IEnumerable
    {
        private readonly List<Category> _categories = new List<Category>();

        /// <summary>
        /// False where the set holds the category already.
        /// </summary>
        public bool Insert(Category category)
        {
            if (_categories.Any(x => x.Id == category.Id))
                return false;
            _categories.Add(category);
            return true;
        }

        public IEnumerator GetEnumerator() => _categories.GetEnumerator();
    }

    public partial class Category
    {
        /// <summary>
        /// Host side.
        /// </summary>
        public bool AllowsBoundParameters { get; set; } = true;
    }

    /// <summary>
    /// The categories of the document: those its elements are of.
    /// </summary>
    public class Categories
    {
        private readonly Document _document;

        internal Categories(Document document)
        {
            _document = document;
        }

        [System.Runtime.CompilerServices.IndexerName("ItemByCategory")]
        public Category this[BuiltInCategory category] => get_Item(category);

        /// <summary>
        /// Null where no element of the document is of the category.
        /// </summary>
        public Category get_Item(BuiltInCategory category) => Category.GetCategory(_document, new ElementId(category));
    }

    public class Settings
    {
        internal Settings(Document document)
        {
            Categories = new Categories(document);
        }

        public Categories Categories { get; }
    }

    public partial class Document
    {
        private BindingMap _parameterBindings;

        public Settings Settings => new Settings(this);

        public BindingMap ParameterBindings => _parameterBindings ?? (_parameterBindings = new BindingMap(this));
    }

    public partial class Element
    {
        internal void RemoveParameter(Parameter parameter) => _parameters.Remove(parameter);
    }

    public partial class Parameter
    {
        /// <summary>
        /// A shared parameter of a binding, with no value yet; its storage type follows its data type.
        /// </summary>
        internal Parameter(Definition definition)
        {
            Id = new ElementId(_nextId++);
            Definition = definition;
            var dataType = definition.GetDataType();
            StorageType = dataType == SpecTypeId.String.Text ? StorageType.String : dataType == SpecTypeId.Length || dataType == SpecTypeId.Number ? StorageType.Double
                : dataType == SpecTypeId.Reference ? StorageType.ElementId : StorageType.Integer;
            IsShared = true;
        }
    }

    public static partial class LabelUtils
    {
        private static readonly Dictionary<string, string> GroupLabels = new Dictionary<string, string>()
        {
            { GroupTypeId.Data.TypeId, "Data" },
            { GroupTypeId.General.TypeId, "General" },
            { GroupTypeId.IdentityData.TypeId, "Identity Data" },
            { GroupTypeId.Geometry.TypeId, "Dimensions" },
            { string.Empty, "Other" }
        };

        public static string GetLabelForGroup(ForgeTypeId groupTypeId)
        {
            return GroupLabels.TryGetValue(groupTypeId.TypeId, out var label) ? label : throw new Exceptions.ArgumentException($"'{groupTypeId}' is not a parameter group.");
        }
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            Type = dataType;
        }

        public string Name { get; set; }

        public ForgeTypeId Type { get; set; }

        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// A definition of the shared-parameter file.
    /// </summary>
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ForgeTypeId dataType, Guid guid, bool visible) : base(name, dataType, null)
        {
            GUID = guid;
            Visible = visible;
        }

        public Guid GUID { get; }

        public bool Visible { get; }
    }

    /// <summary>
    /// Named items of the shared-parameter file: a new one is written to the file, a name held already throws.
    /// </summary>
    public abstract class DefinitionFileItems<T> where T : class
    {
        private readonly Func<T, string> _name;

        internal DefinitionFileItems(DefinitionFile file, Func<T, string> name)
        {
            File = file;
            _name = name;
        }

        protected DefinitionFile File { get; }

        internal List<T> Items { get; } = new List<T>();

        protected T Find(string name) => Items.FirstOrDefault(x => _name(x) == name);

        protected T Add(string name, Func<T> create)
        {
            if (Find(name) != null)
                throw new Exceptions.ArgumentException($"'{name}' is in the shared-parameter file already.");
            var item = create();
            Items.Add(item);
            File.Write();
            return item;
        }
    }

    public class Definitions : DefinitionFileItems<ExternalDefinition>
    {
        internal Definitions(DefinitionFile file) : base(file, x => x.Name)
        {
        }

        public Definition get_Item(string name) => Find(name);

        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            return Add(options.Name, () => new ExternalDefinition(options.Name, options.Type, Guid.NewGuid(), options.Visible));
        }
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name)
        {
            Name = name;
            Definitions = new Definitions(file);
        }

        public string Name { get; }

        public Definitions Definitions { get; }
    }

    public class DefinitionGroups : DefinitionFileItems<DefinitionGroup>
    {
        internal DefinitionGroups(DefinitionFile file) : base(file, x => x.Name)
        {
        }

        public DefinitionGroup get_Item(string name) => Find(name);

        public DefinitionGroup Create(string name) => Add(name, () => new DefinitionGroup(File, name));
    }

    /// <summary>
    /// The shared-parameter file: tab-separated lines, "GROUP id name" and "PARAM guid name datatype group visible".
    /// </summary>
    public class DefinitionFile
    {
        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var fields in File.ReadAllLines(filename).Select(x => x.Split('\t')))
            {
                if (fields[0] == "GROUP")
                    Groups.Items.Add(groups[fields[1]] = new DefinitionGroup(this, fields[2]));
                else if (fields[0] == "PARAM")
                    groups[fields[4]].Definitions.Items.Add(new ExternalDefinition(fields[2], new ForgeTypeId(fields[3]), new Guid(fields[1]), fields[5] == "1"));
            }
        }

        public string Filename { get; }

        public DefinitionGroups Groups { get; }

        internal void Write()
        {
            var lines = new List<string>() { "# Shared parameters", "*GROUP\tID\tNAME" };
            lines.AddRange(Groups.Items.Select((x, i) => $"GROUP\t{i + 1}\t{x.Name}"));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tGROUP\tVISIBLE");
            lines.AddRange(Groups.Items.SelectMany((x, i) => x.Definitions.Items.Select(d => $"PARAM\t{d.GUID}\t{d.Name}\t{d.GetDataType()}\t{i + 1}\t{(d.Visible ? 1 : 0)}")));
            File.WriteAllLines(Filename, lines);
        }
    }

    public abstract class Binding
    {
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories)
        {
            Categories = categories;
        }

        public CategorySet Categories { get; }
    }

    /// <summary>
    /// A parameter of the instances of the categories.
    /// </summary>
    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories)
        {
        }
    }

    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<Definition, Binding>> _items;
        private int _index = -1;

        internal DefinitionBindingMapIterator(IEnumerable<KeyValuePair<Definition, Binding>> items)
        {
            _items = items.ToList();
        }

        public Definition Key => _items[_index].Key;

        public Binding Current => _items[_index].Value;

        public bool MoveNext() => ++_index < _items.Count;
    }

    /// <summary>
    /// The definitions bound in the document, by name.
    /// </summary>
    public class BindingMap
    {
        private readonly Document _document;
        private readonly List<KeyValuePair<Definition, Binding>> _items = new List<KeyValuePair<Definition, Binding>>();

        internal BindingMap(Document document)
        {
            _document = document;
        }

        public bool Contains(Definition key) => _items.Any(x => x.Key.Name == key.Name);

        /// <summary>
        /// Binds the definition, in a transaction: each instance of the binding's categories gets the parameter, shown in
        /// the group. False where the definition is bound already.
        /// </summary>
        public bool Insert(Definition key, Binding item, ForgeTypeId parameterGroup)
        {
            if (!_document.IsModifiable)
                throw new Exceptions.ModificationOutsideTransactionException("A parameter is bound in a transaction only.");
            if (Contains(key))
                return false;
            var entry = new KeyValuePair<Definition, Binding>(new InternalDefinition(key.Name, key.GetDataType(), parameterGroup, BuiltInParameter.INVALID) { Visible = (key as ExternalDefinition)?.Visible ?? true }, item);
            _items.Add(entry);
            _document.OnUndo(() => _items.Remove(entry));
            var categories = ((ElementBinding)item).Categories.Cast<Category>().Select(x => x.Id).ToList();
            foreach (var element in _document.Elements.Where(x => !(x is ElementType) && x.Category != null && categories.Contains(x.Category.Id)))
            {
                var parameter = element.AddParameter(new Parameter(entry.Key));
                _document.OnUndo(() => element.RemoveParameter(parameter));
            }
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(_items);
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        public string SharedParametersFilename { get; set; } = string.Empty;

        /// <summary>
        /// The file named by SharedParametersFilename; null where none is named or it is missing.
        /// </summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            return File.Exists(SharedParametersFilename) ? new DefinitionFile(SharedParametersFilename) : null;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        public DB.CategorySet NewCategorySet() => new DB.CategorySet();
    }
}
