// Stand-in for the Revit API (Autodesk.Revit.ApplicationServices): Revit can't run here; only the members
// this project calls, plus NewProjectDocument for the host that starts the add-in.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        internal Document ActiveDocument;
        public string VersionNumber { get; set; } = "2023";
        public string SharedParametersFilename { get; set; } = "";
        public Creation.Application Create { get; } = new Creation.Application();

        /// <summary>Library name to folder; the host may change it.</summary>
        public Dictionary<string, string> LibraryPaths { get; } = new Dictionary<string, string>
        {
            { "Metric Library", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RevitStandIn", "Libraries", "Metric") },
        };

        public IDictionary<string, string> GetLibraryPaths() => new Dictionary<string, string>(LibraryPaths);

        /// <summary>The shared parameter file named by SharedParametersFilename, or null when none is set or it is missing.</summary>
        public DefinitionFile OpenSharedParameterFile() =>
            string.IsNullOrWhiteSpace(SharedParametersFilename) || !File.Exists(SharedParametersFilename) ? null : new DefinitionFile(SharedParametersFilename);

        /// <summary>
        /// A new structural project, made the active document: levels "Level 1" (0) and "Level 2" (4 m),
        /// materials, "Generic 300mm" wall and floor types of concrete, and one framing and one column
        /// family with a type each.
        /// </summary>
        public Document NewProjectDocument()
        {
            var doc = new Document(this);
            Level.Create(doc, 0);
            Level.Create(doc, 4000 / 304.8);
            Material concrete = null;
            foreach (string name in new[] { "Concrete - Cast-in-Place", "Metal - Steel S275", "Wood - Timber" })
            {
                var m = new Material { category = BuiltInCategory.OST_Materials }.AddTo<Material>(doc, name);
                concrete = concrete ?? m;
            }
            var layers = new CompoundStructure();
            layers.SetLayers(new[] { new CompoundStructureLayer(300 / 304.8, MaterialFunctionAssignment.Structure, concrete.Id) });
            new WallType { category = BuiltInCategory.OST_Walls, Structure = layers.Clone() }.AddTo<WallType>(doc, "Generic 300mm");
            new FloorType { category = BuiltInCategory.OST_Floors, Structure = layers.Clone() }.AddTo<FloorType>(doc, "Generic 300mm");
            foreach (string family in new[] { "Steel Framing", "Steel Column" })
                doc.NewSymbol(doc.NewFamily(family + ".rfa"), family, new List<Parameter>());
            ActiveDocument = doc;
            return doc;
        }
    }
}
