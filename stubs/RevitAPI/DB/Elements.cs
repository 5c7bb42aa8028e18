// Stand-in for the Revit API (Autodesk.Revit.DB elements): Revit can't run here; only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Stands in for Revit elements held in a document: categories, families and their types loaded
    /// from a family path and the text catalogue beside it, placed instances with a fixed set of
    /// parameters, levels, grids, walls, floors, openings and materials, with new elements added
    /// through AddTo. A family's category and structural material type come from words in its file
    /// path, where Revit reads both from the family file itself.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_Walls = -2100010,
        OST_Floors = -2100020,
        OST_Materials = -2100030,
        OST_ProjectInformation = -2100040,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        FAMILY_BASE_LEVEL_PARAM = 1,
        FAMILY_TOP_LEVEL_PARAM,
        FAMILY_BASE_LEVEL_OFFSET_PARAM,
        FAMILY_TOP_LEVEL_OFFSET_PARAM,
        SLANTED_COLUMN_TYPE_PARAM,
        INSTANCE_REFERENCE_LEVEL_PARAM,
        STRUCTURAL_BEAM_END0_ELEVATION,
        STRUCTURAL_BEAM_END1_ELEVATION,
        WALL_BASE_CONSTRAINT,
        WALL_HEIGHT_TYPE,
        WALL_BASE_OFFSET,
        WALL_TOP_OFFSET,
    }

    public partial interface IFamilyLoadOptions
    {
        /// <summary>Asked when the family being loaded is already in the document: true loads it again.</summary>
        bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues);
    }

    /// <summary>
    /// A family loaded from a file: named after the file, a structural column family when its path
    /// mentions "column" (framing otherwise), of concrete, precast, wood/timber or else steel by its path.
    /// </summary>
    public partial class Family : Element
    {
        internal string FilePath;
        internal StructuralMaterialType MaterialType;
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
    }

    public partial class FamilySymbol : ElementType
    {
        public Family Family { get; internal set; }
        public string FamilyName => Family.Name;
        public bool IsActive { get; private set; }
        /// <summary>
        /// Sets the flag without checking for an open transaction, which Revit requires before a
        /// type can be activated.
        /// </summary>
        public void Activate() => IsActive = true;
        internal override bool SameNameScope(Element other) => ((FamilySymbol)other).Family == Family;
    }

    public partial class FamilyInstance : Element
    {
        private FamilySymbol symbol;
        public StructuralType StructuralType { get; internal set; }
        public StructuralMaterialType StructuralMaterialType => symbol.Family.MaterialType;
        public override string Name { get { return symbol.Name; } set { base.Name = value; } }

        /// <summary>The instance's type; a type of another category throws.</summary>
        public FamilySymbol Symbol
        {
            get { return symbol; }
            set
            {
                if (value.category != category) throw new ArgumentException("The type \"" + value.Name + "\" is of another category.");
                symbol = value;
            }
        }

        internal FamilyInstance(FamilySymbol type, Level level, StructuralType structuralType, Location placed)
        {
            symbol = type;
            category = type.category;
            StructuralType = structuralType;
            location = placed;
            // An instance gets only the parameters added in this constructor, whereas a Revit
            // family instance carries many more.
            parameters.Add(new Parameter("Structural Material", StorageType.ElementId, ElementId.InvalidElementId));
            if (category == BuiltInCategory.OST_StructuralColumns)
            {
                parameters.Add(new Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, StorageType.ElementId, level.Id));
                parameters.Add(new Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, StorageType.ElementId, level.Id));
                parameters.Add(new Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, StorageType.Double, 0.0));
                parameters.Add(new Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, StorageType.Double, 0.0));
                parameters.Add(new Parameter(BuiltInParameter.SLANTED_COLUMN_TYPE_PARAM, StorageType.Integer, (int)(placed is LocationCurve ? SlantedOrVerticalColumnType.CT_EndPoint : SlantedOrVerticalColumnType.CT_Vertical)));
                parameters.Add(new Parameter("Top Vertical Projection", StorageType.ElementId, ElementId.InvalidElementId));
                parameters.Add(new Parameter("Bottom Vertical Projection", StorageType.ElementId, ElementId.InvalidElementId));
            }
            else
            {
                parameters.Add(new Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM, StorageType.ElementId, level.Id));
                parameters.Add(new Parameter(BuiltInParameter.STRUCTURAL_BEAM_END0_ELEVATION, StorageType.Double, 0.0));
                parameters.Add(new Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_ELEVATION, StorageType.Double, 0.0));
                parameters.Add(new Parameter("Cross-Section Rotation", StorageType.Double, 0.0));
                foreach (string name in new[] { "z Justification", "Start z Justification", "End z Justification" })
                    parameters.Add(new Parameter(name, StorageType.Integer, 0));
            }
        }
    }

    public partial class Document
    {
        /// <summary>Loads the family file with every type of its catalogue; false if the file is missing or the family is loaded already.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            if (!File.Exists(filename) || FindFamily(filename) != null) return false;
            family = NewFamily(filename);
            var catalogue = ReadCatalogue(filename);
            if (catalogue == null)
                NewSymbol(family, family.Name, new List<Parameter>());
            else
                foreach (var row in catalogue) NewSymbol(family, row.Key, row.Value);
            return true;
        }

        /// <summary>
        /// Loads one type of the family file: a row of its catalogue (or, without a catalogue, the type
        /// named as the family). A type already loaded is kept, its values reset from the catalogue if
        /// the options say so.
        /// </summary>
        public bool LoadFamilySymbol(string filename, string symbolName, IFamilyLoadOptions familyLoadOptions, out FamilySymbol symbol)
        {
            symbol = null;
            if (!File.Exists(filename)) return false;
            var catalogue = ReadCatalogue(filename);
            List<Parameter> values = null;
            if (catalogue != null) catalogue.TryGetValue(symbolName, out values);
            else if (symbolName == Path.GetFileNameWithoutExtension(filename)) values = new List<Parameter>();
            Family family = FindFamily(filename);
            if (family != null && (symbol = FindSymbol(family, symbolName)) != null)
            {
                bool inUse = Elements.OfType<FamilyInstance>().Any(i => i.Symbol.Family == family);
                if (!familyLoadOptions.OnFamilyFound(inUse, out bool overwrite)) return false;
                if (overwrite && values != null) symbol.parameters = values;
                return true;
            }
            if (values == null) return false;
            symbol = NewSymbol(family ?? NewFamily(filename), symbolName, values);
            return true;
        }

        private Family FindFamily(string filename) => Elements.OfType<Family>().FirstOrDefault(f => f.Name == Path.GetFileNameWithoutExtension(filename));

        internal Family NewFamily(string filename)
        {
            string path = filename.ToLowerInvariant();
            var family = new Family
            {
                FilePath = filename,
                category = path.Contains("column") ? BuiltInCategory.OST_StructuralColumns : BuiltInCategory.OST_StructuralFraming,
                MaterialType = path.Contains("precast") ? StructuralMaterialType.PrecastConcrete : path.Contains("concrete") ? StructuralMaterialType.Concrete
                    : path.Contains("wood") || path.Contains("timber") ? StructuralMaterialType.Wood : StructuralMaterialType.Steel,
            };
            return family.AddTo<Family>(this, Path.GetFileNameWithoutExtension(filename));
        }

        internal FamilySymbol NewSymbol(Family family, string name, List<Parameter> values) =>
            new FamilySymbol { Family = family, category = family.category, parameters = values }.AddTo<FamilySymbol>(this, name);

        /// <summary>
        /// The type catalogue beside the family file (same name, .txt), by type name, or null without one.
        /// Header: the type name column, then "name##spec##unit" columns; length values are turned into feet,
        /// whole numbers of an "other" column (Yes/No as 1 or 0) give integer parameters.
        /// </summary>
        private static Dictionary<string, List<Parameter>> ReadCatalogue(string familyPath)
        {
            string path = Path.ChangeExtension(familyPath, ".txt");
            if (!File.Exists(path)) return null;
            string[] lines = File.ReadAllLines(path);
            var result = new Dictionary<string, List<Parameter>>();
            if (lines.Length == 0) return result;
            string[][] header = lines[0].Split(',').Select(h => h.Split(new[] { "##" }, StringSplitOptions.None)).ToArray();
            foreach (string line in lines.Skip(1).Where(l => l.Trim() != ""))
            {
                string[] cells = line.Split(',').Select(c => c.Trim().Trim('"')).ToArray();
                var values = new List<Parameter>();
                for (int i = 1; i < Math.Min(cells.Length, header.Length); i++)
                {
                    string[] h = header[i];
                    if (h.Length > 1 && h[1].Equals("other", StringComparison.OrdinalIgnoreCase) && int.TryParse(cells[i], out int n))
                        values.Add(new Parameter(h[0], StorageType.Integer, n));
                    else if (double.TryParse(cells[i], NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
                        values.Add(new Parameter(h[0], StorageType.Double, h.Length > 2 && h[1].Equals("length", StringComparison.OrdinalIgnoreCase) ? v / FeetPer(h[2]) : v));
                    else
                        values.Add(new Parameter(h[0], StorageType.String, cells[i]));
                }
                result[cells[0]] = values;
            }
            return result;
        }

        private static double FeetPer(string unit)
        {
            switch (unit.Trim().ToLowerInvariant())
            {
                case "millimeters": return 304.8;
                case "centimeters": return 30.48;
                case "meters": return 0.3048;
                case "inches": return 12;
                default: return 1;
            }
        }
    }

    public partial class Level : Element
    {
        public double Elevation { get; set; }
        public double ProjectElevation => Elevation;

        /// <summary>A level at the elevation (feet), named "Level n" with the first n not in use.</summary>
        public static Level Create(Document document, double elevation)
        {
            int n = 1;
            while (document.Elements.OfType<Level>().Any(l => l.Name == "Level " + n)) n++;
            return new Level { Elevation = elevation }.AddTo<Level>(document, "Level " + n);
        }
    }

    public partial class Grid : Element
    {
        public Curve Curve { get; internal set; }

        /// <summary>A grid along the line, named with the first number not in use.</summary>
        public static Grid Create(Document document, Line line)
        {
            int n = 1;
            while (document.Elements.OfType<Grid>().Any(g => g.Name == n.ToString())) n++;
            return new Grid { Curve = line }.AddTo<Grid>(document, n.ToString());
        }
    }

    public enum MaterialFunctionAssignment { Structure = 1 }

    public partial class CompoundStructureLayer
    {
        internal double Width;
        internal MaterialFunctionAssignment Function;
        internal ElementId MaterialId;
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }
    }

    public partial class CompoundStructure
    {
        private List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();
        public int StructuralMaterialIndex { get; set; }
        public void SetLayers(IList<CompoundStructureLayer> layers) { this.layers = layers.ToList(); }
        internal CompoundStructure Clone() => new CompoundStructure { layers = layers.ToList(), StructuralMaterialIndex = StructuralMaterialIndex };
    }

    /// <summary>Wall and floor types hand out a copy of their layer structure; Set stores a copy.</summary>
    public partial class WallType : ElementType
    {
        internal CompoundStructure Structure;
        public CompoundStructure GetCompoundStructure() => Structure?.Clone();
        public void SetCompoundStructure(CompoundStructure structure) => Structure = structure.Clone();
    }

    public partial class FloorType : ElementType
    {
        internal CompoundStructure Structure;
        public CompoundStructure GetCompoundStructure() => Structure?.Clone();
        public void SetCompoundStructure(CompoundStructure structure) => Structure = structure.Clone();
    }

    public partial class Wall : Element
    {
        internal List<Curve> Profile;
        public WallType WallType { get; private set; }

        /// <summary>A wall from its elevation profile; its location is the profile's lowest edge.</summary>
        public static Wall Create(Document document, IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural)
        {
            var level = (Level)document.GetElement(levelId);
            var points = profile.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            double bottom = points.Min(p => p.Z);
            var low = points.Where(p => Math.Abs(p.Z - bottom) < 1e-9).ToList();
            XYZ start = low.First(), end = low.OrderByDescending(p => p.DistanceTo(start)).First();
            // The structural argument is ignored here, unlike Revit, where passing true makes the
            // new wall a structural one.
            var wall = new Wall { WallType = (WallType)document.GetElement(wallTypeId), Profile = profile.ToList(), category = BuiltInCategory.OST_Walls, location = new LocationCurve(Line.CreateBound(start, end)) };
            wall.parameters.Add(new Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT, StorageType.ElementId, levelId));
            wall.parameters.Add(new Parameter(BuiltInParameter.WALL_HEIGHT_TYPE, StorageType.ElementId, ElementId.InvalidElementId));
            wall.parameters.Add(new Parameter(BuiltInParameter.WALL_BASE_OFFSET, StorageType.Double, bottom - level.Elevation));
            wall.parameters.Add(new Parameter(BuiltInParameter.WALL_TOP_OFFSET, StorageType.Double, 0.0));
            return wall.AddTo<Wall>(document, "");
        }
    }

    public partial class Floor : Element
    {
        internal IList<CurveLoop> Profile;
        public ElementId LevelId { get; internal set; }
        internal Line SlopeArrow;
        internal double Slope;
        public FloorType FloorType { get; set; }

        public static Floor Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId) =>
            Create(document, profile, floorTypeId, levelId, true, null, 0);

        public static Floor Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId, bool isStructural, Line slopeArrow, double slope)
        {
            // isStructural is not stored here, unlike Revit, where it decides whether the new
            // floor is structural.
            var floor = new Floor { Profile = profile.ToList(), FloorType = (FloorType)document.GetElement(floorTypeId), LevelId = levelId, SlopeArrow = slopeArrow, Slope = slope, category = BuiltInCategory.OST_Floors };
            return floor.AddTo<Floor>(document, "");
        }
    }

    public partial class Opening : Element
    {
        internal Element Host;
        internal List<XYZ> Boundary;
    }

    public enum MaterialAspect { Structural = 1 }

    public partial class Material : Element
    {
        internal ElementId StructuralAssetId = ElementId.InvalidElementId;

        public Material Duplicate(string name)
        {
            var copy = (Material)Snapshot();
            copy.CheckNameFree(name);
            return copy.AddTo<Material>(Document, name);
        }

        /// <summary>
        /// The aspect argument is ignored, so the id is always kept as the structural asset; Revit
        /// also accepts the thermal aspect and then sets that one instead.
        /// </summary>
        public void SetMaterialAspectByPropertySet(MaterialAspect aspect, ElementId propertySet) => StructuralAssetId = propertySet;
    }

    public partial class PropertySetElement : Element
    {
        internal StructuralAsset Asset;

        /// <summary>Holds the asset; an asset name already in use throws.</summary>
        public static PropertySetElement Create(Document document, StructuralAsset asset)
        {
            if (document.Elements.OfType<PropertySetElement>().Any(p => p.Name == asset.Name))
                throw new ArgumentException("An asset named \"" + asset.Name + "\" already exists.");
            return new PropertySetElement { Asset = asset }.AddTo<PropertySetElement>(document, asset.Name);
        }
    }
}
