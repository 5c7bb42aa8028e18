// Stand-in for the Revit API (Autodesk.Revit.DB shared parameters and bindings): Revit can't run here;
// only the members this project calls. The shared parameter file is a plain text file of its own
// layout: "GROUP<tab>id<tab>name" and "PARAM<tab>guid<tab>name<tab>spec<tab>group id<tab>visible" lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInParameterGroup { INVALID = -1, PG_ANALYSIS_RESULTS = 1 }

    public partial class ForgeTypeId
    {
        public string TypeId { get; }
        internal StorageType Storage { get; }
        internal ForgeTypeId(string typeId, StorageType storage) { TypeId = typeId; Storage = storage; }
        /// <summary>
        /// Every type id but text comes back with double storage here, so an integer or yes/no spec
        /// read from the file would be treated as a double, unlike Revit, where each spec keeps its
        /// own storage type.
        /// </summary>
        internal static ForgeTypeId Parse(string typeId) =>
            typeId == SpecTypeId.String.Text.TypeId ? SpecTypeId.String.Text : new ForgeTypeId(typeId, StorageType.Double);
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Number { get; } = new ForgeTypeId("spec:number", StorageType.Double);
        public static ForgeTypeId Force { get; } = new ForgeTypeId("spec:force", StorageType.Double);
        public static ForgeTypeId Moment { get; } = new ForgeTypeId("spec:moment", StorageType.Double);
        public static partial class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("spec:text", StorageType.String);
        }
    }

    public partial class ExternalDefinition : Definition
    {
        internal Guid Guid;
        internal ForgeTypeId Spec;
        internal bool Visible;
        internal DefinitionGroup Group;
    }

    public partial class ExternalDefinitionCreationOptions
    {
        internal string Name;
        internal ForgeTypeId Type;
        public bool Visible { get; set; } = true;
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId type) { Name = name; Type = type; }
    }

    public partial class Definitions : IEnumerable<Definition>
    {
        private readonly DefinitionGroup group;
        internal readonly List<ExternalDefinition> Items = new List<ExternalDefinition>();
        internal Definitions(DefinitionGroup group) { this.group = group; }
        public Definition get_Item(string name) => Items.FirstOrDefault(d => d.Name == name);

        /// <summary>Adds the definition to the group and writes the file; a name used in the file already throws.</summary>
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (group.File.Groups.SelectMany(g => g.Definitions).Any(d => d.Name == options.Name))
                throw new ArgumentException("The parameter \"" + options.Name + "\" already exists in the shared parameter file.");
            var d = new ExternalDefinition { Name = options.Name, Storage = options.Type.Storage, Spec = options.Type, Visible = options.Visible, Guid = Guid.NewGuid(), Group = group };
            Items.Add(d);
            group.File.Save();
            return d;
        }
        public IEnumerator<Definition> GetEnumerator() => Items.Cast<Definition>().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class DefinitionGroup
    {
        internal readonly DefinitionFile File;
        internal int Number;
        public string Name { get; }
        public Definitions Definitions { get; }
        internal DefinitionGroup(DefinitionFile file, int number, string name) { File = file; Number = number; Name = name; Definitions = new Definitions(this); }
    }

    public partial class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly DefinitionFile file;
        internal readonly List<DefinitionGroup> Items = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile file) { this.file = file; }
        public DefinitionGroup get_Item(string name) => Items.FirstOrDefault(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            if (get_Item(name) != null) throw new ArgumentException("The group \"" + name + "\" already exists.");
            var g = new DefinitionGroup(file, Items.Count == 0 ? 1 : Items.Max(x => x.Number) + 1, name);
            Items.Add(g);
            file.Save();
            return g;
        }
        public IEnumerator<DefinitionGroup> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The shared parameter file, read when opened and rewritten on every change.</summary>
    public partial class DefinitionFile
    {
        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
            // Only lines starting with GROUP or PARAM are read and all others are skipped; Revit's
            // own shared parameter file, with its META and column-header lines, has a layout other
            // than the one Save writes.
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length >= 3)
                    Groups.Items.Add(new DefinitionGroup(this, int.Parse(f[1]), f[2]));
                else if (f[0] == "PARAM" && f.Length >= 6)
                {
                    DefinitionGroup g = Groups.Items.First(x => x.Number == int.Parse(f[4]));
                    ForgeTypeId spec = ForgeTypeId.Parse(f[3]);
                    g.Definitions.Items.Add(new ExternalDefinition { Guid = Guid.Parse(f[1]), Name = f[2], Spec = spec, Storage = spec.Storage, Group = g, Visible = f[5] == "1" });
                }
            }
        }

        internal void Save()
        {
            var lines = new List<string> { "# Shared parameters" };
            lines.AddRange(Groups.Select(g => "GROUP\t" + g.Number + "\t" + g.Name));
            lines.AddRange(Groups.SelectMany(g => g.Definitions.Items).Select(d => string.Join("\t", "PARAM", d.Guid, d.Name, d.Spec.TypeId, d.Group.Number, d.Visible ? "1" : "0")));
            File.WriteAllLines(Filename, lines);
        }
    }

    public partial class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> items = new List<Category>();
        public bool Insert(Category category)
        {
            if (Contains(category)) return false;
            items.Add(category);
            return true;
        }
        public void Clear() => items.Clear();
        public bool Contains(Category category) => items.Any(c => c.Id == category.Id);
        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract partial class Binding
    {
    }

    public partial class InstanceBinding : Binding
    {
        public CategorySet Categories { get; }
        internal InstanceBinding(CategorySet categories) { Categories = categories; }
    }

    /// <summary>Definitions bound to categories; an instance binding puts the parameter on every element of those categories.</summary>
    public partial class BindingMap
    {
        internal Dictionary<Definition, InstanceBinding> Entries = new Dictionary<Definition, InstanceBinding>();
        private readonly Stack<Dictionary<Definition, InstanceBinding>> saved = new Stack<Dictionary<Definition, InstanceBinding>>();

        public bool Contains(Definition definition) => Entries.Keys.Any(d => d.Name == definition.Name);

        public bool Insert(Definition definition, Binding binding) => Insert(definition, binding, BuiltInParameterGroup.INVALID);

        /// <summary>
        /// The group argument is ignored here, and any binding but an instance binding gives false,
        /// unlike Revit, which places the parameter in the given group and also accepts type
        /// bindings.
        /// </summary>
        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup group)
        {
            if (Contains(definition) || !(binding is InstanceBinding ib)) return false;
            var categories = new CategorySet();
            foreach (Category c in ib.Categories) categories.Insert(c);
            Entries.Add(definition, new InstanceBinding(categories));
            return true;
        }

        internal void Push() => saved.Push(new Dictionary<Definition, InstanceBinding>(Entries));
        internal void Pop(bool rollBack)
        {
            var before = saved.Pop();
            if (rollBack) Entries = before;
        }
    }
}
