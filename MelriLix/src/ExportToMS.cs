/*
 * Reads a Revit model into in-memory lists and record builders, then writes them as one text
 * exchange file. getElementData must run before writeRevitModelToMS and getSummaryInfo, because
 * both only read what it gathered. While reading, nodes, materials, sections, thicknesses and
 * elements are numbered from 1 the first time each is met, and points are merged into shared nodes
 * through m_nodes. Supports and loads are read after the members because they look up their hosts
 * in m_elementOfRevitId and their points among the nodes already found. The counters filled while
 * reading feed the summary lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace MelriLix
{
    /// <summary>
    /// Reads the structural model of a Revit document and writes it as an .RMS exchange file.
    /// Lengths are kept in Revit units while reading and converted by RevitToMS.unitConversion
    /// when written; the record layouts are the ones the Data*List readers read back.
    /// </summary>
    public class ExportToMS
    {
        private UIDocument m_uiDoc;
        private Document m_doc;
        private string m_file;
        private string m_version;
        private string m_revitFileName;
        private string m_force;
        private string m_length;
        private bool m_selectedOnly;
        /// <summary>
        /// Integer ids of the chosen elements; Take consults them only when m_selectedOnly is set.
        /// </summary>
        private HashSet<int> m_ids = new HashSet<int>();
        private int m_revImported;
        private int m_revNo;
        private string m_libraryPath;
        private string m_revitYear;

        /// <summary>
        /// Each record builder keeps its own rows and writes its whole block, with this command
        /// name, title and column line, when writeCmd is called.
        /// </summary>
        private MSCmdStory m_story = new MSCmdStory("STORY", "Stories", "; NAME, LEVEL, bFLDIAP, REVITID, ...");
        private MSCmdGridLine m_grid = new MSCmdGridLine("GRIDLINE", "Grid Lines", "; NAME, X1, X2, Y1, Y2");
        private MSCmdThickness m_thickness = new MSCmdThickness("THICKNESS", "Thicknesses", "; iTHK, TYPE, bSAME, THIK-IN, THIK-OUT, MATERIAL, SPANDIR");
        private MSCmdConstraint m_constraint = new MSCmdConstraint("CONSTRAINT", "Supports", "; NODE, X, Y, Z, CONST(Dx,Dy,Dz,Rx,Ry,Rz), GROUP");
        private MSCmdSpring m_spring = new MSCmdSpring("SPRING", "Point Springs", "; NODE, SDx, SDy, SDz, SRx, SRy, SRz, GROUP");
        private MSCmdFrameRls m_release = new MSCmdFrameRls("FRAME-RLS", "Frame Releases", "; ELEM, FLAG-i(Fx,Fy,Fz,Mx,My,Mz), FLAG-j");
        private MSCmdRigidLink m_rigid = new MSCmdRigidLink("RIGIDLINK", "Rigid Links", "; M-NODE, DOF, S-NODE LIST, GROUP");
        private MSCmdConLoad m_conLoad = new MSCmdConLoad("CONLOAD", "Nodal Loads", "; NODE, FX, FY, FZ, MX, MY, MZ");
        private MSCmdPressure m_pressure = new MSCmdPressure("PRESSURE", "Pressure Loads", "; ELEM, CMD, ETYPE, LTYPE, iEDGE, DIR, VX, VY, VZ, PU, P1, P2, GROUP");

        /// <summary>Node number for each point, compared within Node's tolerance.</summary>
        private SortedList m_nodes = new SortedList();
        /// <summary>
        /// Each element is numbered Count + 1 just before AddElement appends it, so an element's
        /// number is always its list position plus one.
        /// </summary>
        private List<MsElement> m_elements = new List<MsElement>();
        private List<MsMaterial> m_materials = new List<MsMaterial>();
        private List<Section> m_sections = new List<Section>();
        /// <summary>
        /// Family type id to section number, so each type yields one section however many instances
        /// use it.
        /// </summary>
        private Dictionary<int, int> m_sectionOfSymbol = new Dictionary<int, int>();
        private List<STLDCase> m_loadCases = new List<STLDCase>();
        /// <summary>
        /// Revit load case id to case name; combinations and loads refer to cases only through it.
        /// </summary>
        private Dictionary<int, string> m_loadCaseNames = new Dictionary<int, string>();
        private List<LoadComb> m_loadCombs = new List<LoadComb>();
        private List<BeamLoad> m_beamLoads = new List<BeamLoad>();
        private List<MelriLixElementMap> m_map = new List<MelriLixElementMap>();
        /// <summary>
        /// Revit element id to exported element number. Supports use it in selected-only mode, and
        /// line and area loads use it to find their host.
        /// </summary>
        private Dictionary<int, int> m_elementOfRevitId = new Dictionary<int, int>();
        /// <summary>
        /// Both end nodes of every column, possibly repeated; GetRigidLinks removes the repeats.
        /// </summary>
        private List<int> m_columnNodes = new List<int>();
        /// <summary>
        /// Left null when the section database can't be opened; GetSectionNumber then gives types
        /// no dimensions.
        /// </summary>
        private SharedFunctionClass m_functions;

        /// <summary>
        /// Counts for the summary; supports count points and line loads count loads, not written
        /// rows.
        /// </summary>
        private int m_levels, m_grids, m_frames, m_columns, m_walls, m_floors;
        private int m_supports, m_releases, m_rigidLinks, m_pointLoads, m_lineLoads, m_areaLoads, m_skipped;

        /// <summary>
        /// A null ids list leaves the selection empty, so with selectedOnly every member is
        /// skipped.
        /// </summary>
        public ExportToMS(UIDocument uiDoc, string file, string version, string revitFileName, string force, string length,
            bool selectedOnly, List<ElementId> ids, int revImported, int revNo, string libraryPath, string revitYear)
        {
            m_uiDoc = uiDoc;
            m_doc = uiDoc.Document;
            m_file = file;
            m_version = version;
            m_revitFileName = revitFileName;
            m_force = force;
            m_length = length;
            m_selectedOnly = selectedOnly;
            if (ids != null)
            {
                foreach (ElementId id in ids) m_ids.Add(id.IntegerValue);
            }
            m_revImported = revImported;
            m_revNo = revNo;
            m_libraryPath = libraryPath;
            m_revitYear = revitYear;
        }

        #region Reading the model
        /// <summary>
        /// Gathers levels, grids, members, supports and loads. Returns false only when reading
        /// throws; what can't be exported is logged and skipped.
        /// </summary>
        public bool getElementData()
        {
            try
            {
                // The database must be open before GetFrames asks it for section mappings.
                OpenSectionDatabase();
                GetLevels();
                GetGrids();
                GetFrames();
                GetWalls();
                GetFloors();
                // Boundary conditions and loads come after frames, walls and floors, because they
                // need those members' numbers and nodes.
                GetBoundaryConditions();
                GetLoadCases();
                GetLoads();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                return false;
            }
            finally
            {
                // Runs on success and on failure; it is skipped when the database never opened.
                if (m_functions != null) m_functions.CloseDatabase();
            }
            return true;
        }

        private IEnumerable<T> Collect<T>() where T : Element
        {
            // Every element of the given class in the whole document; the selection is applied
            // later by Take.
            return new FilteredElementCollector(m_doc).OfClass(typeof(T)).Cast<T>();
        }

        /// <summary>Levels and grids are always exported; members only when selected, if asked.</summary>
        private bool Take(Element e)
        {
            // A member that fails the selection test is counted so the summary can report it.
            if (!m_selectedOnly || m_ids.Contains(e.Id.IntegerValue)) return true;
            m_skipped++;
            return false;
        }

        private void GetLevels()
        {
            // Sorting by elevation writes the stories bottom-up. A level is counted only when
            // addStory reports that it added it.
            foreach (Level level in Collect<Level>().OrderBy(x => x.ProjectElevation))
            {
                if (m_story.addStory(level.Name, level.ProjectElevation, false, level.Id.IntegerValue)) m_levels++;
            }
        }

        private void GetGrids()
        {
            foreach (Grid grid in Collect<Grid>())
            {
                // Only straight grids are exported; any other curve is logged and skipped.
                Line line = grid.Curve as Line;
                if (line == null)
                {
                    Trace.WriteLine(string.Format(MelriLixText.GridLineIsCurved, grid.Name));
                    continue;
                }
                XYZ p1 = line.GetEndPoint(0), p2 = line.GetEndPoint(1);
                // The argument order, X1, X2, Y1, Y2, follows the record's column line, not point
                // by point.
                m_grid.addGridLine(grid.Name, p1.X, p2.X, p1.Y, p2.Y);
                m_grids++;
            }
        }

        private void GetFrames()
        {
            foreach (FamilyInstance fi in Collect<FamilyInstance>())
            {
                // An element with no category gets 0, which matches neither structural category
                // and is skipped.
                int cat = fi.Category == null ? 0 : fi.Category.Id.IntegerValue;
                bool isColumn = cat == (int)BuiltInCategory.OST_StructuralColumns;
                if (!isColumn && cat != (int)BuiltInCategory.OST_StructuralFraming) continue;
                if (!Take(fi)) continue;

                XYZ p1, p2;
                double angle = 0;
                // Anything that is not a brace, columns included, gets the BEAM type; columns are
                // told apart only by their count and their nodes.
                ElementType type = fi.StructuralType == StructuralType.Brace ? ElementType.BRACE : ElementType.BEAM;
                Curve curve = fi.Location is LocationCurve ? ((LocationCurve)fi.Location).Curve : null;
                if (isColumn)
                {
                    if (!GetColumnEnds(fi, curve, out p1, out p2))
                    {
                        Trace.WriteLine(string.Format(MelriLixText.UpdateColumnNotVertical, fi.Id.IntegerValue));
                        continue;
                    }
                    // Only point-placed columns take an angle from their rotation; a rotation of
                    // π/2 gives 90 − 90 = 0°, and a rotation of 0 gives 90°.
                    LocationPoint lp = fi.Location as LocationPoint;
                    // The reverse of ColumnVerticalPlacementHelper.SetElementAlignment.
                    if (lp != null) angle = 90 - lp.Rotation * 180 / Math.PI;
                }
                else
                {
                    // Framing without a location curve is skipped without a log entry or a count.
                    if (curve == null) continue;
                    p1 = curve.GetEndPoint(0);
                    p2 = curve.GetEndPoint(1);
                    double rotation;
                    // "Cross-Section Rotation" is tried first and "Angle" second. Either is in
                    // radians: π/4 becomes 45°.
                    if (fi.Parameters.TryGetValue("Cross-Section Rotation", out rotation) || fi.Parameters.TryGetValue("Angle", out rotation))
                    {
                        angle = rotation * 180 / Math.PI;
                    }
                }

                int iMat = GetMaterialNumber(fi);
                int iSec = GetSectionNumber(fi.Symbol, !isColumn, fi.StructuralMaterialType);
                // GetNode merges these ends with any node already at the same point, so connected
                // members share node numbers.
                int n1 = GetNode(p1), n2 = GetNode(p2);
                MsElement e;
                // An arc becomes a curved beam stored as start, end, then the point at half its
                // normalized length; WriteElements reorders these to start, mid, end.
                if (curve is Arc && !isColumn)
                {
                    XYZ mid = curve.Evaluate(0.5, true);
                    e = new MsElement(m_elements.Count + 1, ElementType.CURVEDBEAM, iMat, iSec, angle,
                        new[] { p1.X, p1.Y, p1.Z }, new[] { p2.X, p2.Y, p2.Z }, new[] { mid.X, mid.Y, mid.Z });
                    e.Nodes.N1 = n1;
                    e.Nodes.N2 = n2;
                }
                else
                {
                    // The number is taken before AddElement appends the element, which keeps
                    // numbers equal to list position plus one.
                    e = new MsElement(m_elements.Count + 1, type, iMat, iSec, n1, n2, angle, new[] { p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z });
                }
                Parameter zJust = fi.LookupParameter("z Justification");
                // Without a "z Justification" parameter the element keeps its default
                // justification.
                if (zJust != null) e.ZJust = zJust.AsInteger();
                AddElement(e, fi);
                if (isColumn)
                {
                    m_columns++;
                    // Column ends are recorded so that beams can be rigidly linked to them
                    // afterwards.
                    m_columnNodes.Add(n1);
                    m_columnNodes.Add(n2);
                }
                else
                {
                    m_frames++;
                }
                GetRelease(fi, e.Id);
            }
            // Runs after the whole loop, so every column node is known whatever order the
            // collector returned.
            GetRigidLinks();
        }

        /// <summary>
        /// A point-placed column runs from its base level plus offset to its top level plus
        /// offset; a curve-placed one must still be vertical.
        /// </summary>
        private bool GetColumnEnds(FamilyInstance fi, Curve curve, out XYZ btm, out XYZ top)
        {
            if (curve != null)
            {
                // A curve-placed column is accepted only if its ends differ by less than 0.001 in
                // both X and Y; its end order is kept as given.
                btm = curve.GetEndPoint(0);
                top = curve.GetEndPoint(1);
                return Math.Abs(btm.X - top.X) < 0.001 && Math.Abs(btm.Y - top.Y) < 0.001;
            }
            XYZ p = ((LocationPoint)fi.Location).Point;
            // The bottom is the base level's elevation, or the point's own Z when there is no base
            // level, plus the base offset. With a base level at 10 and an offset of 0.5, zBtm is
            // 10.5.
            double zBtm = LevelElevation(fi.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM), p.Z) + ParameterDouble(fi.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM));
            // With no top level the top falls back to zBtm, so a column with no top level and a
            // zero top offset has zTop equal to zBtm and is rejected.
            double zTop = LevelElevation(fi.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM), zBtm) + ParameterDouble(fi.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM));
            btm = new XYZ(p.X, p.Y, zBtm);
            top = new XYZ(p.X, p.Y, zTop);
            // Only a top strictly above the bottom counts as vertical.
            return zTop > zBtm;
        }

        private double LevelElevation(Parameter levelParameter, double otherwise)
        {
            // A missing parameter, or an id that isn't a Level, gives the fallback value.
            Level level = levelParameter == null ? null : m_doc.GetElement(levelParameter.AsElementId()) as Level;
            return level == null ? otherwise : level.ProjectElevation;
        }

        private static double ParameterDouble(Parameter p)
        {
            return p == null ? 0 : p.AsDouble();
        }

        private void GetWalls()
        {
            foreach (Wall wall in Collect<Wall>())
            {
                if (!Take(wall)) continue;
                IList<Curve> profile = wall.GetProfile();
                // A wall needs a straight location line and a profile made only of lines; anything
                // else is logged and skipped.
                if (!(wall.Location is LocationCurve) || !(((LocationCurve)wall.Location).Curve is Line) || profile.Any(c => !(c is Line)))
                {
                    Trace.WriteLine(string.Format("{0} {1}", wall.Id.IntegerValue, MelriLixText.NotRegularWall));
                    continue;
                }
                Autodesk.Revit.DB.Material material;
                double width;
                if (!GetLayerMaterial(wall.WallType.GetCompoundStructure(), out material, out width))
                {
                    Trace.WriteLine(string.Format(MelriLixText.NotGotMaterialElement, wall.Id.IntegerValue));
                    continue;
                }
                MaterialType type;
                if (!SteelOrConcrete(material.Name, out type))
                {
                    Trace.WriteLine(string.Format(MelriLixText.NotExportingNonSteelConcrete, wall.Id.IntegerValue));
                    continue;
                }
                // Takes each profile curve's start point, so the profile curves must run end to
                // start in order for the points to trace the outline.
                List<XYZ> outline = profile.Select(c => c.GetEndPoint(0)).ToList();
                AddSurface(wall, ElementType.WALL, outline, GetMaterialNumber(type, material.Name), GetThicknessNumber(width, material.Name));
                m_walls++;
            }
        }

        private void GetFloors()
        {
            foreach (Floor floor in Collect<Floor>())
            {
                // Floors go through the same selection, material and thickness steps as walls but
                // are not checked for straight edges.
                if (!Take(floor)) continue;
                Autodesk.Revit.DB.Material material;
                double width;
                if (!GetLayerMaterial(floor.FloorType.GetCompoundStructure(), out material, out width))
                {
                    Trace.WriteLine(string.Format(MelriLixText.NotGotMaterialElement, floor.Id.IntegerValue));
                    continue;
                }
                MaterialType type;
                if (!SteelOrConcrete(material.Name, out type))
                {
                    Trace.WriteLine(string.Format("{0} {1}", floor.Id.IntegerValue, MelriLixText.NotSteelOrConcreteMaterial));
                    continue;
                }
                List<XYZ> outline = floor.GetBoundary().Select(c => c.GetEndPoint(0)).ToList();
                // A boundary with fewer than three corners can't form a surface and is dropped
                // without a log entry.
                if (outline.Count < 3) continue;
                AddSurface(floor, ElementType.FLOOR, outline, GetMaterialNumber(type, material.Name), GetThicknessNumber(width, material.Name));
                m_floors++;
            }
        }

        /// <summary>
        /// The surface is written as one closed loop: the first point is repeated at the end, as
        /// WallCreator and FloorCreator read it.
        /// </summary>
        private void AddSurface(Element element, ElementType type, List<XYZ> outline, int iMat, int iThk)
        {
            // Changes the caller's list. A four-corner outline becomes five points, or 15
            // coordinates.
            outline.Add(outline[0]);
            double[] cord = outline.SelectMany(p => new[] { p.X, p.Y, p.Z }).ToArray();
            // Every corner becomes a node, so point loads and supports at corners find it; the
            // repeated closing point returns the first corner's number.
            foreach (XYZ p in outline) GetNode(p);
            AddElement(new MsElement(m_elements.Count + 1, type, iMat, 0, 0, iThk, cord), element);
        }

        private bool GetLayerMaterial(CompoundStructure structure, out Autodesk.Revit.DB.Material material, out double width)
        {
            material = null;
            width = 0;
            if (structure == null) return false;
            for (int i = 0; i < structure.LayerCount; i++)
            {
                // The width sums every layer, not just the structural ones.
                width += structure.GetLayerWidth(i);
                // The first layer with a material is taken, and any later Structure layer with a
                // material replaces it. For finish A, structure B, finish C, B is taken, and
                // widths 0.05, 0.2 and 0.05 give 0.3.
                if (material == null || structure.GetLayerFunction(i) == MaterialFunctionAssignment.Structure)
                {
                    material = m_doc.GetElement(structure.GetMaterialId(i)) as Autodesk.Revit.DB.Material ?? material;
                }
            }
            return material != null;
        }

        private static bool SteelOrConcrete(string name, out MaterialType type)
        {
            string upper = (name ?? "").ToUpper();
            // A name holding CONCRETE gives CONC even if it also holds STEEL. "Timber" gives STEEL
            // but returns false, so the caller drops the element.
            type = upper.Contains("CONCRETE") ? MaterialType.CONC : MaterialType.STEEL;
            return upper.Contains("CONCRETE") || upper.Contains("STEEL");
        }

        private void AddElement(MsElement e, Element revitElement)
        {
            e.RevitId = revitElement.Id.IntegerValue;
            m_elements.Add(e);
            // A repeated Revit id would overwrite the earlier entry here, while m_elements and
            // m_map keep both.
            m_elementOfRevitId[e.RevitId] = e.Id;
            m_map.Add(new MelriLixElementMap(revitElement.Id, e.Id, "element"));
        }

        private int GetNode(XYZ p)
        {
            // The new node is numbered Count + 1, and the SortedList lookup matches any stored
            // node that Node's comparison treats as the same point. Numbers stay consecutive
            // because a node is added only when no match exists.
            Node node = new Node(m_nodes.Count + 1, p.X, p.Y, p.Z);
            object number = m_nodes[node];
            if (number != null) return (int)number;
            m_nodes.Add(node, node.iNo);
            return node.iNo;
        }

        /// <summary>Returns 0 when no node lies at the point.</summary>
        private int FindNode(XYZ p)
        {
            // Unlike GetNode, this only looks up and never adds a node.
            object number = m_nodes[new Node(0, p.X, p.Y, p.Z)];
            return number == null ? 0 : (int)number;
        }
        #endregion

        #region Materials, sections and thicknesses
        private int GetMaterialNumber(FamilyInstance fi)
        {
            Parameter p = fi.LookupParameter("Structural Material");
            Autodesk.Revit.DB.Material material = p == null ? null : m_doc.GetElement(p.AsElementId()) as Autodesk.Revit.DB.Material;
            // Concrete and precast give CONC, steel gives STEEL, and anything else gives USER.
            // Without a "Structural Material" element, the type's own name is used as the material
            // name.
            MaterialType type = fi.StructuralMaterialType == StructuralMaterialType.Concrete || fi.StructuralMaterialType == StructuralMaterialType.PrecastConcrete
                ? MaterialType.CONC : fi.StructuralMaterialType == StructuralMaterialType.Steel ? MaterialType.STEEL : MaterialType.USER;
            return GetMaterialNumber(type, material == null ? type.ToString() : material.Name);
        }

        private int GetMaterialNumber(MaterialType type, string name)
        {
            // A material is reused when both its type and its name match, so the same name under
            // two types gives two materials.
            foreach (MsMaterial m in m_materials)
            {
                if (m.type == type && m.mName == name) return m.iMAT;
            }
            // New materials are numbered from 1 in the order first met, with no strength values
            // filled in.
            MsMaterial mat = new MsMaterial(m_materials.Count + 1, type, name, false, 0, 0, 0, 0, 0, 0, 0);
            m_materials.Add(mat);
            return mat.iMAT;
        }

        private int GetThicknessNumber(double width, string material)
        {
            // Uses the same width for the inner and outer values. A positive result is the number
            // of a newly added thickness; otherwise the existing thickness with these values is
            // looked up.
            int number = m_thickness.addThickness("VALUE", true, width, width, material, 0);
            return number > 0 ? number : m_thickness.getThicknessNumber(width, width, material, 0);
        }

        private void OpenSectionDatabase()
        {
            m_functions = new SharedFunctionClass();
            m_functions.SetUpTableColNameMap();
            m_functions.RevitYear = m_revitYear;
            m_functions.UnitConversionLength = 0.3048;
            m_functions.MetricLibraryPath = m_libraryPath;
            // When opening fails the helper is dropped, and section lookups then skip the family
            // mapping.
            if (!m_functions.OpenDatabase(null)) m_functions = null;
        }

        /// <summary>
        /// One section per family type. Its shape and dimensions come from the family mapping:
        /// each mapped D-value is the type parameter of that name; a type the mapping doesn't know
        /// keeps its name with no dimensions.
        /// </summary>
        private int GetSectionNumber(FamilySymbol symbol, bool isFraming, StructuralMaterialType material)
        {
            int iSec;
            // A type already seen returns its section at once, so the mapping runs once per family
            // type.
            if (m_sectionOfSymbol.TryGetValue(symbol.Id.IntegerValue, out iSec)) return iSec;

            string shape = "Undefined";
            double[] d = new double[12];
            MSFamilyMappingInfo info = new MSFamilyMappingInfo();
            try
            {
                if (m_functions != null) info = m_functions.GetFamilyMappingInfo(symbol, isFraming, material, false, "");
            }
            catch (Exception ex)
            {
                // A mapping failure is only logged; the default mapping info is used instead.
                Trace.WriteLine(ex.Message);
            }
            if (info.ParameterMap != null)
            {
                shape = info.Shape.ToString();
                // i counts only valid keys, so D1..D12 follow the order of the valid entries;
                // entries past the twelfth are ignored.
                int i = -1;
                foreach (var pair in info.ParameterMap)
                {
                    if (!FamilyUtils.IsValid(pair.Key)) continue;
                    i++;
                    // Only the text before the first comma, semicolon or equals sign is the
                    // parameter name: "b, width" looks up "b".
                    string name = pair.Value.Split(',', ';', '=')[0].Trim();
                    double value;
                    if (i < d.Length && FamilyUtils.IsNotNull(name) && symbol.Parameters.TryGetValue(name, out value))
                    {
                        // Dimensions are scaled here when read, while node and element coordinates
                        // are scaled only when written.
                        d[i] = value * RevitToMS.unitConversion.LengthRatio;
                    }
                }
            }
            else
            {
                Trace.WriteLine(string.Format(MelriLixText.WrongTypeSection, symbol.Family.Name, symbol.Name));
            }
            // Sections are numbered from 1 in the order their types are first met.
            iSec = m_sections.Count + 1;
            m_sections.Add(new Section(iSec, shape, symbol.Name, material.ToString(), symbol.Family.Name, "", "CC",
                d[0], d[1], d[2], d[3], d[4], d[5], d[6], d[7], d[8], d[9], d[10], d[11], 0));
            m_sectionOfSymbol.Add(symbol.Id.IntegerValue, iSec);
            return iSec;
        }
        #endregion

        #region Supports, releases and rigid links
        /// <summary>
        /// The order, translations X, Y, Z then rotations, fixes which columns of the CONSTRAINT
        /// and SPRING rows each value fills.
        /// </summary>
        private static readonly string[] DofNames = { "X Translation", "Y Translation", "Z Translation", "X Rotation", "Y Rotation", "Z Rotation" };

        /// <summary>
        /// The condition's parameters give its kind and state; a user state gives each degree of
        /// freedom as fixed, released or spring (spring values go to *SPRING). Line and area
        /// conditions hold every point they have and need two or more.
        /// </summary>
        private void GetBoundaryConditions()
        {
            foreach (BoundaryConditions bc in Collect<BoundaryConditions>())
            {
                // In selected-only mode a condition is kept only when its host element was
                // exported.
                if (m_selectedOnly && !m_elementOfRevitId.ContainsKey(bc.HostElementId.IntegerValue)) continue;
                IList<XYZ> points = bc.GetPoints();
                // A missing parameter reads as 0 and is cast to the enum as it stands.
                BCType kind = (BCType)IntParameter(bc, "Boundary Condition");
                // Line and area conditions with fewer than two points are logged and skipped.
                if (kind != BCType.Point && points.Count < 2)
                {
                    Trace.WriteLine(MelriLixText.LineAreaBCsInfo);
                    continue;
                }
                BCState state = (BCState)IntParameter(bc, "State");
                BCTranslationRotation[] dof = new BCTranslationRotation[6];
                double[] spring = new double[6];
                for (int i = 0; i < 6; i++)
                {
                    // Fixed fixes all six; Pinned fixes the three translations; Roller fixes only
                    // Z translation (i == 2). Pinned gives 1, 1, 1, 0, 0, 0.
                    bool fixedDof = state == BCState.Fixed || (state == BCState.Pinned && i < 3) || (state == BCState.Roller && i == 2);
                    dof[i] = fixedDof ? BCTranslationRotation.Fixed : BCTranslationRotation.Released;
                    // A user state replaces the preset with each freedom's own parameter.
                    if (state == BCState.User) dof[i] = (BCTranslationRotation)IntParameter(bc, DofNames[i]);
                    // A spring freedom without a modulus parameter keeps a stiffness of 0.
                    if (dof[i] == BCTranslationRotation.Spring) bc.Parameters.TryGetValue(DofNames[i] + " Spring Modulus", out spring[i]);
                }
                // Only Fixed writes 1, so spring and released freedoms both write 0.
                int[] f = dof.Select(x => x == BCTranslationRotation.Fixed ? 1 : 0).ToArray();
                foreach (XYZ p in points)
                {
                    // GetNode, not FindNode: a support point with no member there still gets a new
                    // node.
                    int node = GetNode(p);
                    m_constraint.addConstraint(node, p.X, p.Y, p.Z, f[0], f[1], f[2], f[3], f[4], f[5], "");
                    if (dof.Contains(BCTranslationRotation.Spring))
                    {
                        // Any spring freedom writes a full six-value spring row for every point of
                        // the condition.
                        m_spring.addSpring(node, spring[0], spring[1], spring[2], spring[3], spring[4], spring[5], "");
                    }
                    // Counts points, so one line support with five points adds five.
                    m_supports++;
                }
            }
        }

        private static int IntParameter(Element e, string name)
        {
            Parameter p = e.LookupParameter(name);
            return p == null ? 0 : p.AsInteger();
        }

        private static readonly string[] ReleaseNames = { "Fx", "Fy", "Fz", "Mx", "My", "Mz" };

        /// <summary>The "Start Fx".."End Mz" flags (1 = released) give each end's release string.</summary>
        private void GetRelease(FamilyInstance fi, int iEl)
        {
            string flagI = "", flagJ = "";
            foreach (string name in ReleaseNames)
            {
                // A nonzero flag is a release. Releasing only Start Mz gives flagI "000001" and
                // flagJ "000000", which is still written.
                flagI += IntParameter(fi, "Start " + name) != 0 ? "1" : "0";
                flagJ += IntParameter(fi, "End " + name) != 0 ? "1" : "0";
            }
            // A member released at neither end writes no row and isn't counted.
            if (flagI == "000000" && flagJ == "000000") return;
            m_release.addFrameRls(iEl, true, flagI, 0, 0, 0, 0, 0, 0, flagJ, 0, 0, 0, 0, 0, 0, "");
            m_releases++;
        }

        /// <summary>
        /// A beam with "Rigid Links" on ties each end that is not a column node to the nearest
        /// column node at its height, within a foot.
        /// </summary>
        private void GetRigidLinks()
        {
            // Columns are BEAM-typed too, but both their nodes are column nodes, so they link
            // nothing.
            foreach (MsElement e in m_elements.Where(x => x.Type == ElementType.BEAM || x.Type == ElementType.CURVEDBEAM).ToList())
            {
                FamilyInstance fi = m_doc.GetElement(new ElementId(e.RevitId)) as FamilyInstance;
                if (fi == null || IntParameter(fi, "Rigid Links") == 0) continue;
                foreach (int slave in new[] { e.Nodes.N1, e.Nodes.N2 })
                {
                    // An end already on a column needs no link.
                    if (m_columnNodes.Contains(slave)) continue;
                    Node s = NodeOf(slave);
                    // The master is the nearest distinct column node at the same height (within
                    // 0.001) and less than 1.0 away; FirstOrDefault gives 0 when there is none.
                    int master = m_columnNodes.Distinct().Select(NodeOf)
                        .Where(m => Math.Abs(m.cz - s.cz) < 0.001 && Distance(m, s) < 1.0)
                        .OrderBy(m => Distance(m, s)).Select(m => m.iNo).FirstOrDefault();
                    if (master == 0) continue;
                    m_rigid.addRigidLink(master, slave);
                    m_rigidLinks++;
                }
            }
        }

        private Node NodeOf(int number)
        {
            // A reverse search through the values; the number must exist, as every node number
            // came from GetNode.
            return (Node)m_nodes.GetKey(m_nodes.IndexOfValue(number));
        }

        private static double Distance(Node a, Node b)
        {
            return Math.Sqrt((a.cx - b.cx) * (a.cx - b.cx) + (a.cy - b.cy) * (a.cy - b.cy) + (a.cz - b.cz) * (a.cz - b.cz));
        }
        #endregion

        #region Loads
        private void GetLoadCases()
        {
            foreach (LoadCase lc in Collect<LoadCase>())
            {
                LoadCaseType type = LoadCaseType.USER;
                // Natures not listed here stay USER.
                switch (lc.NatureCategory)
                {
                    case LoadNatureCategory.Dead: type = LoadCaseType.D; break;
                    case LoadNatureCategory.Live: type = LoadCaseType.L; break;
                    case LoadNatureCategory.RoofLive: type = LoadCaseType.LR; break;
                    case LoadNatureCategory.Wind: type = LoadCaseType.W; break;
                    case LoadNatureCategory.Seismic: type = LoadCaseType.E; break;
                    case LoadNatureCategory.Snow: type = LoadCaseType.S; break;
                    case LoadNatureCategory.Temperature: type = LoadCaseType.T; break;
                }
                // The case name is also used as its description.
                m_loadCases.Add(new STLDCase(lc.Name, type, lc.Name));
                m_loadCaseNames[lc.Id.IntegerValue] = lc.Name;
            }
            foreach (LoadCombination comb in Collect<LoadCombination>())
            {
                LoadComb lc = new LoadComb();
                lc.sName = comb.Name;
                lc.lcType = LoadCombType.GEN;
                lc.bActive = true;
                lc.sDesc = comb.Name;
                List<string> names = new List<string>();
                List<double> factors = new List<double>();
                foreach (LoadComponent part in comb.GetComponents())
                {
                    string name;
                    // Components whose id isn't a load case, such as nested combinations, are
                    // dropped from the combination.
                    if (!m_loadCaseNames.TryGetValue(part.LoadCaseOrCombinationId.IntegerValue, out name)) continue;
                    names.Add(name);
                    factors.Add(part.Factor);
                }
                lc.arsLCNames = names.ToArray();
                // Every kept component is paired with the analysis "ST".
                lc.arsAnals = names.Select(x => "ST").ToArray();
                lc.ardFactors = factors.ToArray();
                m_loadCombs.Add(lc);
            }
        }

        /// <summary>
        /// Point loads go on the node at their point, line loads on their host member (uniform
        /// or trapezoidal in global directions), area loads as pressure on their host surface.
        /// </summary>
        private void GetLoads()
        {
            foreach (PointLoad load in Collect<PointLoad>())
            {
                // A point load must sit on a node that already exists; it never creates one.
                // Misses are logged only when the whole model is exported.
                int node = FindNode(load.Point);
                if (node == 0)
                {
                    if (!m_selectedOnly) Trace.WriteLine(string.Format(MelriLixText.NotFoundSupportForPointload, load.Id.IntegerValue));
                    continue;
                }
                XYZ f = load.ForceVector, m = load.MomentVector;
                m_conLoad.addConLoad(node, f.X, f.Y, f.Z, m.X, m.Y, m.Z, LoadCaseName(load));
                m_pointLoads++;
            }
            foreach (LineLoad load in Collect<LineLoad>())
            {
                int iEl;
                if (!HostElement(load, out iEl))
                {
                    if (!m_selectedOnly) Trace.WriteLine(string.Format(MelriLixText.NotFoundBeamOrWallForLineload, load.Id.IntegerValue));
                    continue;
                }
                XYZ f1 = load.ForceVector1, f2 = load.ForceVector2;
                string[] dirs = { "GX", "GY", "GZ" };
                double[] v1 = { f1.X, f1.Y, f1.Z }, v2 = { f2.X, f2.Y, f2.Z };
                for (int i = 0; i < 3; i++)
                {
                    // Each global direction with a nonzero value at either end becomes one row,
                    // running from distance 0 with the start value to 1 with the end value. Start
                    // (0, 0, −5) and end (0, 0, −3) give one GZ row with −5 and −3.
                    if (v1[i] == 0 && v2[i] == 0) continue;
                    m_beamLoads.Add(new BeamLoad(iEl, "BEAM", LoadType.UNILOAD, dirs[i], false, 0, v1[i], 1, v2[i], 0, 0, 0, 0, LoadCaseName(load), ""));
                }
                // Counted once per load, however many direction rows it produced.
                m_lineLoads++;
            }
            foreach (AreaLoad load in Collect<AreaLoad>())
            {
                int iEl;
                if (!HostElement(load, out iEl))
                {
                    if (!m_selectedOnly) Trace.WriteLine(string.Format(MelriLixText.NotFoundSupportBeamForAreaload, load.Id.IntegerValue));
                    continue;
                }
                // Only the Z part of the first force is written, as a uniform pressure.
                XYZ f = load.ForceVector1;
                Pressure pre = new Pressure();
                pre.iEl = iEl;
                pre.cmd = "PRES";
                pre.eType = "PLATE";
                pre.lType = "FACE";
                pre.dir = "GZ";
                pre.iEdge = 0;
                pre.PU = f.Z;
                pre.P1 = f.Z;
                pre.P2 = f.Z;
                pre.lcName = LoadCaseName(load);
                pre.group = "";
                m_pressure.addPressure(pre);
                m_areaLoads++;
            }
        }

        private bool HostElement(LoadBase load, out int iEl)
        {
            iEl = 0;
            return m_elementOfRevitId.TryGetValue(load.HostElementId.IntegerValue, out iEl);
        }

        private string LoadCaseName(LoadBase load)
        {
            string name;
            // An unknown case gives an empty name.
            return m_loadCaseNames.TryGetValue(load.LoadCaseId.IntegerValue, out name) ? name : "";
        }
        #endregion

        #region Writing the file
        /// <summary>Writes every record; false when the file can't be written.</summary>
        public bool writeRevitModelToMS()
        {
            // Numbers are written with a decimal point whatever the user's culture: commas separate the fields.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The culture is saved before the try block so the finally block can always restore
            // it.
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // Creates the file or overwrites it.
                using (StreamWriter sw = new StreamWriter(m_file))
                {
                    // Node and element coordinates are scaled by this ratio here; section
                    // dimensions were already scaled when read.
                    double ratio = RevitToMS.unitConversion.LengthRatio;
                    sw.WriteLine("*VERSION");
                    sw.WriteLine("   {0}", m_version);
                    sw.WriteLine(" ");
                    sw.WriteLine("*UNIT  ; Unit System");
                    sw.WriteLine("; FORCE, LENGTH");
                    sw.WriteLine("   {0}, {1}", m_force, m_length);
                    sw.WriteLine(" ");
                    m_story.writeCmd(sw);
                    m_grid.writeCmd(sw);

                    WriteHeader(sw, "NODE", "Nodes", "; iNO, X, Y, Z", m_nodes.Count);
                    // Nodes are written in number order, since the list itself is sorted by
                    // position.
                    foreach (Node n in m_nodes.Keys.Cast<Node>().OrderBy(x => x.iNo))
                    {
                        sw.WriteLine("   {0},  {1},  {2},  {3}", n.iNo, n.cx * ratio, n.cy * ratio, n.cz * ratio);
                    }
                    WriteEnd(sw, m_nodes.Count);

                    WriteHeader(sw, "MATERIAL-MS", "Materials", "; iMAT, TYPE, MNAME, FY, FC", m_materials.Count);
                    foreach (MsMaterial m in m_materials)
                    {
                        sw.WriteLine("   {0},  {1},  {2},  {3},  {4}", m.iMAT, m.type, m.mName, m.fy, m.fc);
                    }
                    WriteEnd(sw, m_materials.Count);

                    WriteHeader(sw, "SECTION", "Sections", "; iSEC, SHAPE, NAME, MATERIAL, FAMILY, D1, ..., D12, STEELTYPE", m_sections.Count);
                    foreach (Section s in m_sections)
                    {
                        // Only the first twelve section parameters are written, comma-joined into
                        // the D1..D12 columns.
                        sw.WriteLine("   {0},  {1},  {2},  {3},  {4},  {5},  {6}", s.Id, s.shape, s.name, s.material, s.familyName,
                            string.Join(",  ", s.Parameters.Take(12)), s.MsSteelType);
                    }
                    WriteEnd(sw, m_sections.Count);

                    // The record order below is fixed: thicknesses, elements, supports, springs,
                    // releases, rigid links, then loads.
                    m_thickness.writeCmd(sw);
                    WriteElements(sw, ratio);
                    m_constraint.writeCmd(sw);
                    m_spring.writeCmd(sw);
                    m_release.writeCmd(sw);
                    m_rigid.writeCmd(sw);
                    WriteLoads(sw);

                    // The element map is written even when it is empty, with no header check.
                    sw.WriteLine("*REVITMGTMAP");
                    sw.WriteLine("; RevitID, MGTID, MGTType");
                    foreach (MelriLixElementMap map in m_map)
                    {
                        sw.WriteLine("  {0}, {1}, {2}", map.m_idRevitElementID.IntegerValue, map.m_iMSNumber, map.m_sMSType);
                    }
                    sw.WriteLine(" ");
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(MelriLixText.WriteMSException + " " + ex.Message);
                return false;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            return true;
        }

        private static void WriteHeader(StreamWriter sw, string name, string comment, string desc, int count)
        {
            // An empty record writes nothing; WriteEnd skips its blank line in the same case.
            if (count == 0) return;
            sw.WriteLine("*{0}  ; {1}", name, comment);
            sw.WriteLine(desc);
        }

        private static void WriteEnd(StreamWriter sw, int count)
        {
            if (count != 0) sw.WriteLine(" ");
        }

        /// <summary>
        /// Frames: number, type, material, section, nodes, angle, both ends, z justification;
        /// curved beams give start, mid and end as x:y:z; walls and floors give their point
        /// count and thickness, then one point a line.
        /// </summary>
        private void WriteElements(StreamWriter sw, double ratio)
        {
            WriteHeader(sw, "ELEMENT", "Elements", "; iEL, TYPE, iMAT, iPRO, iN1, iN2, ANGLE, X1, Y1, Z1, X2, Y2, Z2, ZJUST", m_elements.Count);
            foreach (MsElement e in m_elements)
            {
                // Each coordinate is scaled, keeping x, y, z triples in stored order.
                double[] c = e.Coordinates.Select(x => x * ratio).ToArray();
                if (e.Type == ElementType.CURVEDBEAM)
                {
                    // The stored order is start, end, mid, and c[6..8] is the mid point, so the
                    // line reads start, mid, end.
                    sw.WriteLine("   {0},  CURVEDBEAM,  {1},  {2},  {3},  {4},  {5},  {6}:{7}:{8},  {9}:{10}:{11},  {12}:{13}:{14},  {15}",
                        e.Id, e.MaterialId, e.SectionId, e.Nodes.N1, e.Nodes.N2, e.Angle, c[0], c[1], c[2], c[6], c[7], c[8], c[3], c[4], c[5], e.ZJust);
                }
                else if (e.Type == ElementType.WALL || e.Type == ElementType.FLOOR)
                {
                    // After this line comes one point per line, the repeated closing point
                    // included.
                    sw.WriteLine("   {0},  {1},  {2},  {3},  {4},  {5},  {6}", e.Id, e.Type, e.MaterialId, e.SectionId, e.Nodes.N1, e.SubTypeId, e.SurfaceId);
                    for (int i = 0; i < c.Length; i += 3)
                    {
                        sw.WriteLine("      {0},  {1},  {2}", c[i], c[i + 1], c[i + 2]);
                    }
                }
                else
                {
                    sw.WriteLine("   {0},  {1},  {2},  {3},  {4},  {5},  {6},  {7},  {8},  {9},  {10},  {11},  {12},  {13}",
                        e.Id, e.Type, e.MaterialId, e.SectionId, e.Nodes.N1, e.Nodes.N2, e.Angle, c[0], c[1], c[2], c[3], c[4], c[5], e.ZJust);
                }
            }
            WriteEnd(sw, m_elements.Count);
        }

        private void WriteLoads(StreamWriter sw)
        {
            WriteHeader(sw, "STLDCASE", "Static Load Cases", "; LCNAME, LCTYPE, DESC", m_loadCases.Count);
            foreach (STLDCase lc in m_loadCases)
            {
                sw.WriteLine("   {0},  {1},  {2}", lc.lcName, lc.lcType, lc.desc);
            }
            WriteEnd(sw, m_loadCases.Count);

            m_conLoad.writeCmd(sw);

            // Beam loads take the layout of the other per-case load records.
            string preLC = null;
            // A new *USE-STLD header starts whenever the case name differs from the previous
            // row's, so a case's rows share one header only if the sort puts them together.
            m_beamLoads.Sort();
            foreach (BeamLoad bl in m_beamLoads)
            {
                if (bl.lcName != preLC)
                {
                    sw.WriteLine("");
                    sw.WriteLine("*USE-STLD,  {0}", bl.lcName);
                    sw.WriteLine("");
                    sw.WriteLine("*BEAMLOAD  ; Element Beam Loads");
                    sw.WriteLine("; ELEM, CMD, TYPE, DIR, bPROJ, D1, P1, D2, P2, D3, P3, D4, P4, GROUP");
                    preLC = bl.lcName;
                }
                // Only the loads are scaled; the distances 0 and 1 are relative and stay as they
                // are.
                double r = RevitToMS.unitConversion.LineLoadForceRatio;
                sw.WriteLine("   {0},  {1},  {2},  {3},  {4},  {5},  {6},  {7},  {8},  {9},  {10},  {11},  {12},  {13}", bl.iEl, bl.cmd, bl.type, bl.dir,
                    bl.bProj ? "YES" : "NO", bl.D1, bl.P1 * r, bl.D2, bl.P2 * r, bl.D3, bl.P3 * r, bl.D4, bl.P4 * r, bl.group);
            }
            if (m_beamLoads.Count != 0) sw.WriteLine(" ");

            m_pressure.writeCmd(sw);

            // The \n splits the column description over two comment lines.
            WriteHeader(sw, "LOADCOMB", "Combinations", "; NAME=NAME, KIND, ACTIVE, bES, iTYPE, DESC\n; ANAL1, LCNAME1, FACT1, ...", m_loadCombs.Count);
            foreach (LoadComb lc in m_loadCombs)
            {
                sw.WriteLine("   NAME={0}, {1}, {2}, {3}, {4}, {5}", lc.sName, lc.lcType, lc.bActive ? "ACTIVE" : "INACTIVE", lc.bES ? 1 : 0, lc.iType, lc.sDesc);
                // Writes ANAL, case, factor triples; cases D at 1.2 and L at 1.6 give "ST, D, 1.2,
                // ST, L, 1.6".
                sw.WriteLine("        {0}", string.Join(", ", lc.arsLCNames.Select((name, i) => lc.arsAnals[i] + ", " + name + ", " + lc.ardFactors[i])));
            }
            WriteEnd(sw, m_loadCombs.Count);
        }
        #endregion

        /// <summary>One line per kind of record the summary names, with its count.</summary>
        public string[] getSummaryInfo()
        {
            // Thicknesses are counted as distinct positive SurfaceId values among the elements.
            // With no supports the boundary label is shown as it is; otherwise the part before ':'
            // is shown with the count.
            List<string> info = new List<string>
            {
                Line(MelriLixText.Levels, m_levels),
                Line(MelriLixText.GridLines, m_grids),
                Line(MelriLixText.Frames, m_frames),
                Line(MelriLixText.Columns, m_columns),
                Line(MelriLixText.Walls, m_walls),
                Line(MelriLixText.Floors, m_floors),
                Line(MelriLixText.Materials, m_materials.Count),
                Line(MelriLixText.Sections, m_sections.Count),
                Line(MelriLixText.Thicknesses, m_elements.Where(x => x.SurfaceId > 0).Select(x => x.SurfaceId).Distinct().Count()),
                m_supports == 0 ? MelriLixText.Boundaryconditions : Line(MelriLixText.Boundaryconditions.Split(':')[0], m_supports),
                Line(MelriLixText.FrameReleases, m_releases),
                Line(MelriLixText.RigidLinks, m_rigidLinks),
                Line(MelriLixText.Loadcases, m_loadCases.Count),
                Line(MelriLixText.LoadCombinations, m_loadCombs.Count),
                Line(MelriLixText.PointLoads, m_pointLoads),
                Line(MelriLixText.LineLoads, m_lineLoads),
                Line(MelriLixText.AreaLoads, m_areaLoads),
            };
            // The skipped line appears only when the selection left out at least one member.
            if (m_skipped > 0) info.Add(string.Format(MelriLixText.Skipped, m_skipped, "element"));
            info.Add(MelriLixText.CheckLogFile);
            return info.ToArray();
        }

        private static string Line(string label, int count)
        {
            // Trailing colons and spaces are trimmed first, so "Levels:" with 3 gives "Levels: 3".
            return string.Format("{0}: {1}", label.TrimEnd(':', ' '), count);
        }
    }
}
