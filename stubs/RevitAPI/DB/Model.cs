// Stand-in for the Revit API (Autodesk.Revit.DB): Revit can't run here; only the members this project calls.
// The document keeps its elements in memory; transactions snapshot the model at Start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public partial class ElementId : IComparable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);
        public int IntegerValue { get; }
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public override bool Equals(object obj) => obj is ElementId o && o.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, b) || (!(a is null) && a.Equals(b));
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public override string ToString() => IntegerValue.ToString();
    }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public partial class Definition
    {
        public string Name { get; internal set; }
        internal StorageType Storage;
    }

    /// <summary>A parameter keeps one value of its storage type; Set of another type fails.</summary>
    public partial class Parameter
    {
        internal BuiltInParameter BuiltIn = BuiltInParameter.INVALID;
        private object value;
        public Definition Definition { get; internal set; }
        public StorageType StorageType => Definition.Storage;
        public bool IsReadOnly { get; internal set; }

        internal Parameter(string name, StorageType storage, object initial = null)
        {
            Definition = new Definition { Name = name, Storage = storage };
            value = initial;
        }
        internal Parameter(BuiltInParameter id, StorageType storage, object initial = null) : this(id.ToString(), storage, initial) { BuiltIn = id; }
        internal Parameter Clone() => (Parameter)MemberwiseClone();

        public double AsDouble() => value is double d ? d : 0;
        public int AsInteger() => value is int i ? i : 0;
        public string AsString() => value as string;
        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;

        private bool Store(StorageType type, object v)
        {
            if (StorageType != type || IsReadOnly) return false;
            value = v;
            return true;
        }
        public bool Set(double v) => Store(StorageType.Double, v);
        public bool Set(int v) => Store(StorageType.Integer, v);
        public bool Set(string v) => Store(StorageType.String, v);
        public bool Set(ElementId v) => Store(StorageType.ElementId, v);
    }

    public partial class ParameterSet : IEnumerable
    {
        private readonly List<Parameter> items;
        internal ParameterSet(IEnumerable<Parameter> parameters) { items = parameters.ToList(); }
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class Category
    {
        public ElementId Id { get; }
        public string Name { get; }
        /// <summary>
        /// Category names here are the enum names with only the "OST_" prefix cut, so
        /// OST_StructuralColumns gives "StructuralColumns", unlike Revit, whose category names are
        /// display names with spaces, such as "Structural Columns".
        /// </summary>
        internal Category(BuiltInCategory id) { Id = new ElementId(id); Name = id.ToString().Replace("OST_", ""); }
    }

    public partial class Categories
    {
        private readonly Dictionary<BuiltInCategory, Category> items = new Dictionary<BuiltInCategory, Category>();
        public Category get_Item(BuiltInCategory id)
        {
            if (!items.TryGetValue(id, out Category c)) items[id] = c = new Category(id);
            return c;
        }
    }

    public partial class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public partial class Element
    {
        internal List<Parameter> parameters = new List<Parameter>();
        private string name = "";
        internal BuiltInCategory category = BuiltInCategory.INVALID;
        internal Location location;

        public Document Document { get; private set; }
        public ElementId Id { get; private set; }
        public Category Category => category == BuiltInCategory.INVALID ? null : Document.Settings.Categories.get_Item(category);
        public Location Location => location;

        /// <summary>Levels, materials and types keep unique names within their class (family symbols within their family).</summary>
        public virtual string Name
        {
            get { return name; }
            set
            {
                if (value != name) CheckNameFree(value);
                name = value;
            }
        }
        internal void CheckNameFree(string value)
        {
            if ((this is Level || this is Grid || this is Material || this is ElementType) && Document.Elements.Any(e => e != this && e.GetType() == GetType() && e.Name == value && SameNameScope(e)))
                throw new ArgumentException("The name \"" + value + "\" is already in use.");
        }
        internal virtual bool SameNameScope(Element other) => true;

        /// <summary>Registers the element in the document and gives it the next id.</summary>
        internal T AddTo<T>(Document doc, string elementName) where T : Element
        {
            Document = doc;
            Id = new ElementId(doc.NextId());
            name = elementName;
            doc.Store[Id.IntegerValue] = this;
            return (T)this;
        }

        /// <summary>Own parameters plus the instance parameters bound to the element's category.</summary>
        public ParameterSet Parameters
        {
            get
            {
                if (Category != null && !(this is ElementType))
                    foreach (var b in Document.ParameterBindings.Entries)
                        if (b.Value.Categories.Contains(Category) && !parameters.Any(p => p.Definition.Name == b.Key.Name))
                            parameters.Add(new Parameter(b.Key.Name, b.Key.Storage));
                return new ParameterSet(parameters);
            }
        }

        public Parameter LookupParameter(string name) => Parameters.Cast<Parameter>().FirstOrDefault(p => p.Definition.Name == name);
        public Parameter get_Parameter(BuiltInParameter id) => parameters.FirstOrDefault(p => p.BuiltIn == id);

        /// <summary>Copies the element's state (parameters, location and lists deep) into another object of its class.</summary>
        internal static void CopyState(Element from, Element to)
        {
            for (Type t = from.GetType(); t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, DeepCopy(f.GetValue(from)));
        }

        private static object DeepCopy(object v)
        {
            switch (v)
            {
                case null: return null;
                case List<Parameter> ps: return ps.Select(p => p.Clone()).ToList();
                case Location l: return l.Clone();
                case CompoundStructure cs: return cs.Clone();
                case ICollection c when v.GetType().IsGenericType: return Activator.CreateInstance(v.GetType(), v);
                default: return v;
            }
        }

        internal Element Snapshot()
        {
            var copy = (Element)MemberwiseClone();
            CopyState(this, copy);
            return copy;
        }
    }

    public partial class ElementType : Element
    {
        /// <summary>A new type of the same class with this one's values; a name already used throws.</summary>
        public virtual ElementType Duplicate(string name)
        {
            var copy = (ElementType)Snapshot();
            copy.CheckNameFree(name);
            return copy.AddTo<ElementType>(Document, name);
        }
    }

    public partial class ProjectInfo : Element
    {
    }

    public partial class Document
    {
        internal readonly SortedDictionary<int, Element> Store = new SortedDictionary<int, Element>();
        private readonly Stack<Dictionary<int, Tuple<Element, Element>>> undo = new Stack<Dictionary<int, Tuple<Element, Element>>>();
        private int lastId;
        internal readonly HashSet<ElementId> selection = new HashSet<ElementId>();

        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; } = new BindingMap();
        public Creation.Document Create { get; }
        public ApplicationServices.Application Application { get; }
        public ProjectInfo ProjectInformation { get; }
        public string PathName { get; private set; } = "";
        public string Title => PathName == "" ? "Project1" : Path.GetFileNameWithoutExtension(PathName);

        internal Document(ApplicationServices.Application app)
        {
            Application = app;
            Create = new Creation.Document(this);
            ProjectInformation = new ProjectInfo { category = BuiltInCategory.OST_ProjectInformation }.AddTo<ProjectInfo>(this, "Project Information");
        }

        internal int NextId() => ++lastId;
        internal IEnumerable<Element> Elements => Store.Values;

        public Element GetElement(ElementId id) => id != null && Store.TryGetValue(id.IntegerValue, out Element e) ? e : null;

        /// <summary>Deletes the element and what depends on it: a family's types, a type's instances, a host's openings.</summary>
        public ICollection<ElementId> Delete(ElementId id)
        {
            var deleted = new List<ElementId>();
            Element e = GetElement(id);
            if (e == null) throw new ArgumentException("The element " + id + " is not in the document.");
            var dependents = Elements.Where(x => (x is FamilySymbol s && s.Family == e) || (x is FamilyInstance i && i.Symbol == e) || (x is Opening o && o.Host == e)).ToList();
            foreach (var d in dependents)
                if (Store.ContainsKey(d.Id.IntegerValue)) deleted.AddRange(Delete(d.Id));
            Store.Remove(id.IntegerValue);
            selection.Remove(id);
            deleted.Add(id);
            return deleted;
        }

        public void Regenerate()
        {
            // Nothing is derived lazily in the stand-in: every change is already in the model.
        }

        /// <summary>Gives the document its path and writes a text listing of the model there.</summary>
        public void SaveAs(string filepath)
        {
            // StreamWriter overwrites a file that already exists, unlike Revit's SaveAs(string),
            // which throws then unless SaveAsOptions allow overwriting; what is written here is a
            // tab-separated listing, not a Revit project file.
            using (var w = new StreamWriter(filepath))
                foreach (Element e in Elements)
                {
                    w.WriteLine("{0}\t{1}\t{2}", e.Id, e.GetType().Name, e.Name);
                    foreach (Parameter p in e.Parameters)
                        w.WriteLine("\t{0}\t{1}", p.Definition.Name, p.StorageType == StorageType.Double ? p.AsDouble().ToString("R") : p.StorageType == StorageType.Integer ? p.AsInteger().ToString() : p.StorageType == StorageType.String ? p.AsString() : p.AsElementId().ToString());
                }
            PathName = Path.GetFullPath(filepath);
        }

        internal void BeginUndo()
        {
            undo.Push(Store.ToDictionary(kv => kv.Key, kv => Tuple.Create(kv.Value, kv.Value.Snapshot())));
            ParameterBindings.Push();
        }

        internal void EndUndo(bool rollBack)
        {
            var saved = undo.Pop();
            ParameterBindings.Pop(rollBack);
            if (!rollBack) return;
            Store.Clear();
            foreach (var kv in saved)
            {
                Element.CopyState(kv.Value.Item2, kv.Value.Item1);
                Store[kv.Key] = kv.Value.Item1;
            }
            selection.RemoveWhere(id => !Store.ContainsKey(id.IntegerValue));
        }

        internal FamilySymbol FindSymbol(Family family, string name) => Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.Family == family && s.Name == name);
    }

    /// <summary>Start snapshots the model; RollBack (or Dispose before Commit) puts it back as it was at Start.</summary>
    public partial class Transaction : IDisposable
    {
        private readonly Document doc;
        private string name;
        private bool started;
        public Transaction(Document document) { doc = document; }
        public Transaction(Document document, string name) : this(document) { this.name = name; }
        /// <summary>
        /// Start returns nothing here and needs no name, unlike Revit, whose Start returns a
        /// TransactionStatus and throws when the transaction has not been given a name.
        /// </summary>
        public void Start() { if (started) throw new InvalidOperationException("The transaction has already started."); doc.BeginUndo(); started = true; }
        public void Start(string transactionName) { name = transactionName; Start(); }
        /// <summary>
        /// Commit and RollBack return nothing here, unlike Revit, where both return a
        /// TransactionStatus.
        /// </summary>
        public void Commit() { End(false); }
        public void RollBack() { End(true); }
        private void End(bool rollBack)
        {
            if (!started) throw new InvalidOperationException("The transaction has not been started.");
            started = false;
            doc.EndUndo(rollBack);
        }
        public void Dispose() { if (started) RollBack(); }
    }

    public partial class SubTransaction : IDisposable
    {
        private readonly Transaction inner;
        /// <summary>
        /// The sub-transaction runs a full transaction of its own and needs no enclosing one,
        /// unlike Revit, which throws when a SubTransaction is started while no transaction is
        /// open.
        /// </summary>
        public SubTransaction(Document document) { inner = new Transaction(document); }
        public void Start() => inner.Start();
        public void Commit() => inner.Commit();
        public void RollBack() => inner.RollBack();
        public void Dispose() => inner.Dispose();
    }

    public abstract partial class ElementFilter
    {
        internal abstract bool Passes(Element e);
    }

    public partial class ElementClassFilter : ElementFilter
    {
        private readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        internal override bool Passes(Element e) => type.IsInstanceOfType(e);
    }

    public partial class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;
        public ElementCategoryFilter(BuiltInCategory category) { this.category = category; }
        internal override bool Passes(Element e) => e.category == category;
    }

    public partial class LogicalOrFilter : ElementFilter
    {
        private readonly ElementFilter a, b;
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) { a = filter1; b = filter2; }
        internal override bool Passes(Element e) => a.Passes(e) || b.Passes(e);
    }

    /// <summary>Enumerates the document's elements, in id order, that pass every filter applied.</summary>
    public partial class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document doc;
        private readonly List<ElementFilter> filters = new List<ElementFilter>();
        public FilteredElementCollector(Document document) { doc = document; }
        public FilteredElementCollector WherePasses(ElementFilter filter) { filters.Add(filter); return this; }
        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public IList<Element> ToElements() => this.ToList();
        /// <summary>
        /// A collector with no filter applied yields every element of the document here, unlike
        /// Revit, which throws when a collector without any filter is iterated.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => doc.Elements.Where(e => filters.All(f => f.Passes(e))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }
}
