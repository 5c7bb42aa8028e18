/*
 * Applies a revised exchange model held in MsData to the open Revit document, reconciling its
 * levels, grids and structural members with that model and then writing analysis results onto the
 * members. UpdateModelWithRevisedMSMember drives the run. It reads the document's section symbols,
 * levels, floor types and wall types, opens the mapping database, checks the metric library path
 * and computes story and member differences. For an existing model it shows a review dialog, then
 * applies levels and grids in one transaction and members and results in a second. LevelMap, keyed
 * by level elevation times 1000, and ElementIdRevitIdMap are shared with the creator and modifier
 * objects, which each receive this instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace MelriLix
{
    /// <summary>
    /// Holds the state of one import run; the creators and modifiers built in the constructor read
    /// its public fields and call its public methods.
    /// </summary>
    internal class AnalyticalModelUpdate
    {
        /// <summary>
        /// Set to true only when the user agrees to continue after a warning that no usable levels
        /// exist.
        /// </summary>
        public bool CreateNewLevels;

        /// <summary>
        /// When true, the duplicate-levels prompt can appear, the review dialog and MS_Status reset
        /// are skipped, and every revised grid line is added without checking for existing grids.
        /// </summary>
        private bool _isNewModel;

        /// <summary>
        /// Supplies the progress form and the Revit application whose library paths are searched
        /// for the metric library.
        /// </summary>
        private MSToRevitModelLink m_MSToRevitModelLink;
        private UIDocument m_MSToRevitModelDoc;

        /// <summary>
        /// Filled from DiffOfOrigAndRevisedMS; each item is handled as an MsElement, and its count
        /// sets the progress bar maximum.
        /// </summary>
        private ArrayList _differentElements;

        /// <summary>
        /// Filled from DiffOfOrigAndRevisedLevelMS; each item is handled as a Story with a New,
        /// Edit or Delete flag.
        /// </summary>
        private ArrayList _differentStories;

        public MSToDataModel MsData;

        private const double PRECISION = 0.001;
        private IList<WallType> _wallTypes;
        private IList<FloorType> _floorTypes;
        /// <summary>
        /// Filled by SetDefaultSections before any member is created or edited; if it is already
        /// set, SetDefaultSections leaves it as it is.
        /// </summary>
        public Autodesk.Revit.DB.FamilySymbol DefaultColumn;
        public Autodesk.Revit.DB.FamilySymbol DefaultBeam;
        /// <summary>
        /// Created at the start of UpdateModelWithRevisedMSMember, so
        /// GetRevitSymbolFromRenleDorSection and anything else that uses it only works once that
        /// method has run.
        /// </summary>
        public SharedFunctionClass Functions;
        /// <summary>
        /// Never assigned in this class, so the caller must set it before an update; deletions and
        /// additions increment its counters, and BuildUpdateSummary reads them.
        /// </summary>
        public UpdateSummaryInfo SummaryInfo;

        /// <summary>
        /// Built once in the constructor and reused for every edited member; each receives this
        /// instance.
        /// </summary>
        private ColumnVerticalModifier _columnVerticalModifier;
        private ColumnSlantedModifier _columnSlantedModifier;
        private CurvedBeamModifier _curvedBeamModifier;
        private BeamModifier _beamModifier;

        /// <summary>
        /// Built once in the constructor; each receives this instance, and the AddNew methods
        /// choose among them by member type and geometry.
        /// </summary>
        private ColumnVerticalCreator _cvc;
        private ColumnSlantedCreator _csc;
        private CurvedBeamCreator _cbc;
        private FloorCreator _frc;
        private BraceCreator _brc;
        private BeamCreator _bmc;
        private WallCreator _wlc;

        public Autodesk.Revit.ApplicationServices.Application Application
        {
            get { return m_MSToRevitModelDoc.Application.Application; }
        }
        public Document Document
        {
            get { return m_MSToRevitModelDoc.Document; }
        }

        public bool UpdateGeometry = true;
        public bool UpdateSections = true;
        private bool _createNew = true;
        /// <summary>
        /// Gates deletion of levels and members flagged Delete; when false those flags are ignored.
        /// </summary>
        private bool _propagateDeletion = true;
        /// <summary>
        /// Gates the whole story pass and decides which of the no-level warnings can appear.
        /// </summary>
        private bool _importNewlevels = true;

        /// <summary>
        /// Every structural framing symbol in the document, keyed by its element id; the column
        /// dictionary below holds structural column symbols the same way.
        /// </summary>
        private Dictionary<ElementId, FamilySymbol> _modelBeamSections = new Dictionary<ElementId, FamilySymbol>();
        private Dictionary<ElementId, FamilySymbol> _modelColumnSections = new Dictionary<ElementId, FamilySymbol>();
        /// <summary>
        /// Key is a level's ProjectElevation times 1000, rounded to an int; for example 3.2 becomes
        /// 3200. Two levels closer than 0.0005 share a key, and only the first one read is kept.
        /// </summary>
        public Dictionary<int, Level> LevelMap = new Dictionary<int, Level>();

        public RvData RvData = new RvData();
        private String _revitYear = "";
        private String m_metricLibPath = "";

        /// <summary>
        /// Maps the revitID of a story or member, as recorded in the exchange file, to the Id of the
        /// level or element created for it in this run. WriteNewMSRComparefile and changedIDsArr
        /// read it back.
        /// </summary>
        public Dictionary<int, int> ElementIdRevitIdMap = new Dictionary<int, int>();

        public List<int> FramingSectionsNotAvailable = new List<int>();
        public List<int> ColumnSectionsNotAvailable = new List<int>();

        /// <summary>
        /// Only stores the options; the modifiers and creators are built here so they exist before
        /// any update method runs.
        /// </summary>
        public AnalyticalModelUpdate(MSToRevitModelLink objLink, UIDocument uiDocument, MSToDataModel objData, bool updateGeometry, bool updateSections, bool createNew, bool propagateDeletion, bool importLevels, bool newModel, string revitYear)
        {
            m_MSToRevitModelLink = objLink;
            m_MSToRevitModelDoc = uiDocument;
            MsData = objData;
            UpdateGeometry = updateGeometry;
            UpdateSections = updateSections;
            _createNew = createNew;
            _propagateDeletion = propagateDeletion;
            _importNewlevels = importLevels;
            _isNewModel = newModel;
            _revitYear = revitYear;
            InitializeElementModifiers();
            InitializeElementCreators();
        }

        /// <summary>
        /// Returns false when the database cannot be opened or the user declines any prompt, and
        /// true after both transactions commit.
        /// </summary>
        public bool UpdateModelWithRevisedMSMember()
        {
            // Must run first, because the level prompts below test LevelMap.Count and the section
            // dictionaries are needed for default sections.
            GetInitialDataFromRevit();

            Functions = new SharedFunctionClass();
            Functions.SetUpTableColNameMap();
            Functions.RevitYear = _revitYear;
            // 0.3048 is the number of metres in a foot.
            Functions.UnitConversionLength = 0.3048;

            #region Check database
            if (!Functions.OpenDatabase(null))
            {
                String msg = "Error connecting to the RenleDor Revit Family Mapping Database. Import aborted.";
                String caption = "RenleDor Revit Import";

                MessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            #endregion

            // Warns only when more than one Revit level exists, so a document with a single level
            // does not trigger this prompt.
            if (_isNewModel && (LevelMap.Count > 1 && MsData.DataStoryList.Revised.Count > 0) && _importNewlevels)
            {
                // display warning message of duplicate levels
                var sMsg = "Existing levels found. These will be used in addition to any RenleDor levels. Continue with import?";
                var caption = "RenleDor Revit Import";
                if (MessageBox.Show(sMsg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    // Each early return closes the database opened above.
                    Functions.CloseDatabase();
                    return false;
                }
            }

            MsData.func = Functions;

#region Check Library Paths

            // The first library path whose key matches "metric library", ignoring case, wins; the
            // path stays empty if no entry matches.
            IDictionary<String, String> revitAppPaths = m_MSToRevitModelLink.RevitApp.Application.GetLibraryPaths();

            foreach (KeyValuePair<String, String> entry in revitAppPaths)
            {
                if (entry.Key.EqualsIgnoreCase("metric library"))
                {
                    m_metricLibPath = entry.Value;
                    break;
                }
            }

            // An empty path does not stop the run; the user may continue without loading sections
            // from the database.
            if (m_metricLibPath == "")
            {
                // display message of warning that there are paths not set up for library
                var sMsg = "The path to the Metric Library is not set. No sections will be loaded from the RenleDor database. Continue with import?";
                var caption = "RenleDor Revit Import";
                if (MessageBox.Show(sMsg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    Functions.CloseDatabase();
                    return false;
                }
            }
            Functions.MetricLibraryPath = m_metricLibPath;
#endregion

            // LevelMap is handed to the story list before either difference is computed.
            MsData.DataStoryList.ModelLevelsList = LevelMap;
            _differentStories = MsData.DiffOfOrigAndRevisedLevelMS();
            MsData.DiffStoryList = _differentStories;
            _differentElements = MsData.DiffOfOrigAndRevisedMS();

            // Existing models go through review; declining it cancels the whole update before any
            // transaction starts.
            if (!_isNewModel)
            {
                //prompt user to review differences between the original and revised files
                ReviewUpdateDiffForm fm = new ReviewUpdateDiffForm();
                fm.elementDiff = _differentElements;
                fm.storyDiff = _differentStories;
                fm.doc = m_MSToRevitModelDoc;
                fm.BuildTreeView();
                if (fm.ShowDialog() != DialogResult.OK)
                {
                    Functions.CloseDatabase();
                    return false;
                }
                // Existing elements are reset to unchanged once the review is accepted, so the
                // status afterwards shows only this revision's changes.
                SetElementsMS_StatusToUnchanged();
            }

            #region Grids and Levels
            // Levels and grids are committed on their own, before any member is touched.
            using (var transaction = new Transaction(m_MSToRevitModelDoc.Document, "Update From RenleDor Revit Link Manager - Grids & Levels"))
            {
                transaction.Start();

                // Only member differences are counted, so the story pass does not advance the bar.
                int iTotal = _differentElements.Count;
                m_MSToRevitModelLink.ImportProgressForm.ProgressMaximum = iTotal;
                m_MSToRevitModelLink.ImportProgressForm.progressStep = 1;
                m_MSToRevitModelLink.ImportProgressForm.Show();

                //check if no levels are imported
                if (MsData.DataStoryList.Revised.Count == 0 && LevelMap.Count == 0)
                {
                    // Reached when the revised model has no stories and Revit has no levels.
                    var sMsg = "No existing levels were found in RenleDor or Revit. Continue the import?";
                    var caption = "RenleDor Revit Import";
                    if (MessageBox.Show(sMsg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        // Returning inside the using block disposes the started transaction
                        // without a commit, which rolls it back. The progress form shown above
                        // is closed, and the database too.
                        m_MSToRevitModelLink.ImportProgressForm.Close();
                        Functions.CloseDatabase();
                        return false;
                    }

                    CreateNewLevels = true;
                }
                else if (MsData.DataStoryList.Revised.Count > 0 && LevelMap.Count == 0 && !_importNewlevels)
                {
                    // Reached when the revised model has stories, Revit has none and story import
                    // is switched off.
                    var sMsg = "No existing levels in Revit, and RenleDor levels are not imported. Continue the import?";
                    var caption = "RenleDor Revit Import";
                    if (MessageBox.Show(sMsg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        m_MSToRevitModelLink.ImportProgressForm.Close();
                        Functions.CloseDatabase();
                        return false;
                    }

                    CreateNewLevels = true;
                }

                if (_importNewlevels)
                {
                    //Update Story information
                    UpdateModelWithRevisedMSStories();
                }

                // Regenerate the document before adding members
                m_MSToRevitModelDoc.Document.Regenerate();

                // Adding Grids - if it's a new model, we don't need to check to see if they exist.
                if (_isNewModel)
                    foreach (var gli in MsData.DataGridLineList.Revised)
                    {
                        // AddNewGridLine returns false for a line that cannot be built; that
                        // result is ignored, so one bad grid does not stop the rest.
                        AddNewGridLine(gli.Value);
                    }

                transaction.Commit();
            }
            #endregion

            #region Elements
            // Member changes and analysis results share this transaction, so they are committed
            // together.
            using (var transaction = new Transaction(m_MSToRevitModelDoc.Document, "Update From RenleDor Revit Link Manager - Members"))
            {
                transaction.Start();
                //Update member information
                UpdateModelWithRevisedMSElements();

                // Runs after the member pass, so results for members created in this run can be
                // found through ElementIdRevitIdMap.
                UpdateRevitElementAnalysisResults();

                //Close progressbar 
                m_MSToRevitModelLink.ImportProgressForm.Close();

                // The database is closed before the commit; nothing after this point reads it.
                Functions.CloseDatabase();
                transaction.Commit();
            }
            #endregion

            return true;
        }

        /// <summary>
        /// For each revised result, looks up the element mapped to its member number, then writes
        /// forces to beams and braces or to columns; results with no mapping or not on a family
        /// instance are skipped.
        /// </summary>
        public void UpdateRevitElementAnalysisResults()
        {
            foreach (var result in MsData.DataResultsList.Revised)
            {
                ElementId elementId;
                // The lookup returns false when no mapping entry of type "element" has this member
                // number.
                if (!TryGetRevisedRevitIdFromRenleDorId(result.Value.IMem, out elementId))
                {
                    continue;
                }

                // A member created in this run is found under its new id.
                var passableId = new ElementId(ElementIdRevitIdMap.TryGetValue(elementId.IntegerValue, out int newId) ? newId : elementId.IntegerValue);
                Element element = m_MSToRevitModelDoc.Document.GetElement(passableId);
                var instance = element as FamilyInstance;

                if (instance == null)
                {
                    continue;
                }

                // Beams and braces share one parameter set and columns use another, so other
                // structural types get no results.
                if (instance.StructuralType == StructuralType.Beam || instance.StructuralType == StructuralType.Brace)
                {
                    ModifyRevitBeamBraceResults(ref instance, result.Value, elementId);
                }
                if (instance.StructuralType == StructuralType.Column)
                {
                    ModifyRevitColumnResults(ref instance, result.Value, elementId);
                }
            }
        }

        /// <summary>
        /// Slot 0 describes deletions, slot 1 additions with any default or skipped section
        /// warnings, and slot 2 edits broken down by kind; slot 3 is never assigned and stays null.
        /// </summary>
        public string[] BuildUpdateSummary()
        {
            var strArr = new string[4];

            strArr[0] = string.Format(MelriLixText.SummaryDetele, SummaryInfo.NumMembersDeleted) + " " + MelriLixText.SummaryComplete;
            strArr[1] = string.Format(MelriLixText.SummaryNewMember, SummaryInfo.NumMembersAdded) + " " + MelriLixText.SummaryComplete + "\r\n\t";
            if (SummaryInfo.NumDefaultSections > 0)
            {
                strArr[1] += "Warning! " + SummaryInfo.NumDefaultSections + " " + MelriLixText.SummarySetDefault + "\r\n\t";
            }
            if (SummaryInfo.NumSkippedSections > 0)
            {
                strArr[1] += "Warning! " + SummaryInfo.NumSkippedSections + " " + MelriLixText.Skipped;
            }

            strArr[2] = string.Format(MelriLixText.SummaryEditMember, SummaryInfo.TotalEditMem()) + " " + MelriLixText.SummaryComplete + "\r\n\t";
            strArr[2] += SummaryInfo.Edit.NumEndPointEdits + " " + MelriLixText.SummaryEndPoints + "\r\n\t";
            strArr[2] += SummaryInfo.Edit.NumSectionIdEdits + " " + MelriLixText.SummarySectionID + "\r\n\t";
            if (SummaryInfo.Edit.NumDefaultSectionEdits > 0)
            {
                strArr[2] += "Warning! " + SummaryInfo.Edit.NumDefaultSectionEdits + " " + MelriLixText.SummaryDefaultSection + "\r\n\t";
            }

            strArr[2] += SummaryInfo.Edit.NumRotationEdits + " " + MelriLixText.SummaryRotationAngle + "\r\n";

            return strArr;
        }

        /// <summary>
        /// Uses the original mapping, since a deleted member's revised entry may be gone; it
        /// returns false only when no mapping exists.
        /// </summary>
        private bool DeleteRevitModelElement(MsElement msElement)
        {
            string name = MelriLixText.StartDeleteElement + msElement.Id.ToString();
            System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, name));

            ElementId elementId;
            if (!TryGetOriginalRevitIdFromRenleDorId(msElement.Id, out elementId))
            {
                return false;
            }

            // Id 0 and ids no longer in the document are not deleted, but the deletion is still
            // counted below.
            if (m_MSToRevitModelDoc.Document.GetElement(elementId) != null && elementId.IntegerValue != 0)
            {
                m_MSToRevitModelDoc.Document.Delete(elementId);

            }

            //Track the summary information       
            SummaryInfo.NumMembersDeleted += 1;
            name = MelriLixText.FinishDeleteElement + msElement.Id.ToString();
            System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, name));
            return true;
        }

        private bool TryGetOriginalRevitIdFromRenleDorId(int id, out ElementId revitId)
        {
            // Among entries of type "element" with this member number the first one wins;
            // FirstOrDefault gives null when none match, which makes the method return false.
            revitId = MsData.DataMelriLixMappingList.Original.Values
                .Where(x => x.m_sMSType == "element" && x.m_iMSNumber == id)
                .Select(x => x.m_idRevitElementID)
                .FirstOrDefault();

            return revitId != null;
        }

        private bool TryGetRevisedRevitIdFromRenleDorId(int id, out ElementId revitId)
        {
            // Same search as above but over the revised mapping, which is the one used for edits
            // and results.
            revitId = MsData.DataMelriLixMappingList.Revised.Values
                .Where(x => x.m_sMSType == "element" && x.m_iMSNumber == id)
                .Select(x => x.m_idRevitElementID)
                .FirstOrDefault();

            return revitId != null;
        }

        /// <summary>
        /// Returns false without creating anything when LevelMap already has a level at this
        /// elevation; for example a story at 3.2 is rejected if key 3200 exists. revitID is set
        /// only on success.
        /// </summary>
        private bool AddNewRevitStory(Story lvl, ref int revitID)
        {
            if (LevelMap.ContainsKey((int)Math.Round(lvl.level * 1000)))
            {
                return false;
            }
            Level element = AddNewLevel(lvl.level, lvl.sName);
            revitID = element.Id.IntegerValue;
            return true;
        }

        /// <summary>
        /// Creates the level first, then picks a name not used by any level in LevelMap, then
        /// records the new level under its own ProjectElevation key.
        /// </summary>
        private Level AddNewLevel(double elevation, string name)
        {
            Level newLevel = Level.Create(m_MSToRevitModelDoc.Document, elevation);

            // suffix is raised to 97 ('a') before its first use and the loop ends once suffix
            // reaches 123, so at most 26 letters are tried. Each pass appends one letter when any
            // mapped level already has the current name. With existing "L1" and "L1 - a", "L1"
            // becomes "L1 - a", then "L1 - a - b", which is unique.
            int suffix = 96;
            while (suffix < 123)
            {
                bool unique = true;
                suffix++;
                foreach (KeyValuePair<int, Level> entry in LevelMap)
                {
                    var level = entry.Value;
                    if (level.Name == name)
                    {
                        name = name + " - " + ((char)suffix).ToString();
                        unique = false;
                        break;
                    }
                }

                if (unique)
                {
                    suffix = 123;
                }
            }

            // Only levels in LevelMap were checked, so the name may still clash with another
            // level; if setting it throws, the first five characters of a new GUID are appended.
            try
            {
                newLevel.Name = name;
            }
            catch
            {
                newLevel.Name = name + " - " + System.Guid.NewGuid().ToString().Substring(0, 5);
            }

            // Add throws when the key exists; the exception is swallowed and the level already
            // mapped at that elevation keeps the key.
            try
            {
                LevelMap.Add((int)Math.Round(newLevel.ProjectElevation * 1000), newLevel);
            }
            catch (Exception)
            {
            }

            return newLevel;
        }

        /// <summary>
        /// Finds the level by the story's stored id, or failing that by its elevation in the
        /// original mapping, and deletes it. It returns false if any step throws.
        /// </summary>
        private bool DeleteRevitModelStory(Story level)
        {
            var flag = true; //for trace

            int revitID;

            // A positive revitID is used directly; otherwise MapOrgMSStoryIDToRevitID searches by
            // elevation and gives 0 when nothing matches.
            if (level.revitID > 0)
            {
                revitID = level.revitID;
            }
            else
            {
                revitID = MapOrgMSStoryIDToRevitID(level.level, "level");
            }

            ElementId elementId = new ElementId(revitID);
            try
            {
                Element element = m_MSToRevitModelDoc.Document.GetElement(elementId);
                if ((element != null))
                {
                    // If the element is not a Level, level2 is null and the exception raised on
                    // the next line leads to a false result.
                    Level level2 = element as Level;
                    // The key is read before the level is deleted, as a deleted element can't be
                    // read. An exception here is caught below and makes the method return false.
                    LevelMap.Remove((int)Math.Round(level2.ProjectElevation * 1000));
                    m_MSToRevitModelDoc.Document.Delete(elementId);
                }
            }
            catch (Exception err)
            {
                var message = err.ToString();
                // Catching, prevents crash when level is deleted along with story.
                Console.WriteLine(message);
                System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, message));

                flag = false;
            }
            var finishedMessage = "Finished deleting Level " + level.sName + " " + level.level.ToString();
            System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, finishedMessage));

            return flag;  //For trace
        }

        /// <summary>
        /// Moves the mapped level to the story's elevation and renames it to the story's name; any
        /// exception, such as a name clash, gives false.
        /// </summary>
        private bool ModifyRevitModelStory(Story lvl)
        {
            var flag = true; //for trace

            int revitID;

            if (lvl.revitID > 0)
            {
                revitID = lvl.revitID;
            }
            else
            {
                revitID = MapOrgMSStoryIDToRevitID(lvl.level, "level");
            }

            ElementId elementId = new ElementId(revitID);
            try
            {
                Element element = m_MSToRevitModelDoc.Document.GetElement(elementId);
                if ((element != null))
                {
                    Level level = element as Level;
                    // Elevation is measured from the level's base and ProjectElevation from the
                    // project base, so the difference is added rather than assigned. With
                    // ProjectElevation 3.0, Elevation 2.5 and a target of 4.0, the difference is
                    // 1.0 and Elevation becomes 3.5.
                    var tempElevation = lvl.level - level.ProjectElevation;
                    level.Elevation = level.Elevation + tempElevation;
                    level.Name = lvl.sName;
                }
            }
            catch (Exception err)
            {
                var message = err.ToString();
                // Catching, prevents crash when level is deleted along with story.
                Console.WriteLine(message);
                System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, message));

                return flag = false;
            }
            var finishedMessage = "Finished Modifiying Revit Level " + lvl.sName + " " + lvl.level.ToString();
            System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, finishedMessage));

            return flag;  //For trace
        }

        /// <summary>
        /// Builds a grid at z = 0 from the grid line's ends and names it. Any exception, such as a
        /// zero-length line from coincident points or a duplicate name, gives false.
        /// </summary>
        private bool AddNewGridLine(GridLine gl)
        {
            try //check the added line is a good line - not infinite
            {
                // Dividing by LengthRatio converts the exchange file's lengths into the document's
                // internal units.
                XYZ startPoint = new XYZ(gl.X1 / MSDataUnitSystem.Unit.LengthRatio, gl.Y1 / MSDataUnitSystem.Unit.LengthRatio, 0);
                XYZ endPoint = new XYZ(gl.X2 / MSDataUnitSystem.Unit.LengthRatio, gl.Y2 / MSDataUnitSystem.Unit.LengthRatio, 0);
                Line line = Line.CreateBound(startPoint, endPoint);

                // The grid is created before naming, so a naming failure leaves the grid in the
                // transaction under its default name.
                Grid grid = Grid.Create(m_MSToRevitModelDoc.Document, line);

                //Rename the grid
                grid.Name = gl.glName;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For stories the mapping stores the elevation times 1000 as the member number, so 6.5 is
        /// searched as 6500; 0 is returned when no entry of the given type matches.
        /// </summary>
        private int MapOrgMSStoryIDToRevitID(double elevation, string type)
        {
            int elev = (int)Math.Round(elevation * 1000);

            foreach (KeyValuePair<int, MelriLixElementMap> entry in MsData.DataMelriLixMappingList.Original)
            {
                MelriLixElementMap data = entry.Value;
                if (data.m_sMSType == type && data.m_iMSNumber == elev)
                    return data.m_idRevitElementID.IntegerValue;
            }

            return 0;
        }

        /// <summary>
        /// Null or blank names are returned unchanged.
        /// </summary>
        private string FormatSymbolName(string symbolName)
        {
            if (String.IsNullOrWhiteSpace(symbolName))
            {
                return symbolName;
            }

            // Adapt new design format to old one
            symbolName = symbolName.Replace("[]", "TT");
            symbolName = symbolName.Replace("][", "BB");

            // After "[]" becomes "TT" and "][" becomes "BB", a remaining "[" cuts the name at that
            // point. For example "W12X26[S355]" becomes "W12X26", and an unmatched "[" also cuts
            // because its index differs from -1. With no "[", stray "]" characters are removed.
            int pos1 = symbolName.IndexOf("[");
            int pos2 = symbolName.IndexOf("]");
            if (pos1 >= 0 && Math.Abs(pos1 - pos2) > 0)
                symbolName = symbolName.Substring(0, pos1);
            else
            {
                symbolName = symbolName.Replace("]", "");
                symbolName = symbolName.Replace("]", "");
            }

            return symbolName;

        }

        /// <summary>
        /// Looks up the element through the revised mapping and edits beams, braces and columns. It
        /// returns false when there is no mapping, the element is gone or it is not a family
        /// instance, which includes walls and floors. It returns true otherwise, even for other
        /// structural types.
        /// </summary>
        private bool ModifyRevitModelElement(MsElement ele)
        {
            var flag = true; //for trace

            string infoMessage = MelriLixText.StartModifyElement + MelriLixText.OneSpace + ele.Id.ToString();
            System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, infoMessage));

            ElementId elementId;
            if (!TryGetRevisedRevitIdFromRenleDorId(ele.Id, out elementId))
            {
                return false;
            }

            Element element = m_MSToRevitModelDoc.Document.GetElement(elementId);
            if (element == null)
            {
                return false;
            }

            FamilyInstance instance = element as FamilyInstance;
            if (instance == null)
            {
                return false;
            }

            if (instance.StructuralType == StructuralType.Beam || instance.StructuralType == StructuralType.Brace)
            {
                ModifyBeam(instance, ele);
            }

            if (instance.StructuralType == StructuralType.Column)
            {
                ModifyColumn(instance, ele);
            }
            infoMessage = MelriLixText.FinishModifyElement + ele.Id.ToString();
            System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, infoMessage));
            return flag;
        }

        private void InitializeElementModifiers()
        {
            _columnVerticalModifier = new ColumnVerticalModifier(this);
            _columnSlantedModifier = new ColumnSlantedModifier(this);
            _curvedBeamModifier = new CurvedBeamModifier(this);
            _beamModifier = new BeamModifier(this);
        }

        /// <summary>
        /// Curved beams also receive the mid point so the arc can be rebuilt; straight beams and
        /// braces get only the two ends.
        /// </summary>
        private void ModifyBeam(FamilyInstance instance, MsElement element)
        {
            var pointHelper = new PointHelper(element);

            if (element.Type == ElementType.CURVEDBEAM)
            {
                _curvedBeamModifier.Modify(ref instance, element, new[] { pointHelper.TopPoint, pointHelper.BtmPoint, pointHelper.MidPoint });
            }
            else
            {
                _beamModifier.Modify(ref instance, element, new[] { pointHelper.TopPoint, pointHelper.BtmPoint });
            }
        }

        private void ModifyColumn(FamilyInstance instance, MsElement element)
        {
            var pointhelper = new PointHelper(element);

            // A column is treated as slanted when the exchange points say so or when the existing
            // instance is placed by a curve, so a vertical column drawn as a slanted family keeps
            // the slanted modifier.
            if (pointhelper.IsSlantedColumn || IsVerticalSlantedColumn(instance))
            {
                _columnSlantedModifier.Modify(ref instance, element, new[] { pointhelper.TopPoint, pointhelper.BtmPoint });
            }
            else
            {
                _columnVerticalModifier.Modify(ref instance, element, new[] { pointhelper.TopPoint, pointhelper.BtmPoint });
            }
        }

        /// <summary>
        /// LocationCurve and LocationPoint are distinct classes, so this is true exactly when the
        /// instance is placed by a curve.
        /// </summary>
        private bool IsVerticalSlantedColumn(FamilyInstance instance)
        {
            LocationCurve locCurve = instance.Location as LocationCurve;
            bool lcCurve = locCurve != null;

            LocationPoint locPoint = instance.Location as LocationPoint;
            bool lcPoint = locPoint != null;

            return lcCurve && !lcPoint;
        }


        /// <summary>
        /// Forces are scaled by LoadUnitConvert and moments and torsions by MomUnitConvert before
        /// being written to the named parameters; the method always returns true.
        /// </summary>
        private bool ModifyRevitColumnResults(ref FamilyInstance instance, AnalysisResults ele, ElementId eleID)
        {
            double MomUnitConvert = 10763.9104167097;
            double LoadUnitConvert = 3280.83989501312;

            instance.SetParameter(ele.AxialComp * LoadUnitConvert, "MS_ColAxailCompression");
            instance.SetParameter(ele.AxialTen * LoadUnitConvert, "MS_ColAxailTension");
            instance.SetParameter(ele.Fvx1 * LoadUnitConvert, "MS_ColMajorShearEnd1");
            instance.SetParameter(ele.Fvx2 * LoadUnitConvert, "MS_ColMajorShearEnd2");
            instance.SetParameter(ele.Fvy1 * LoadUnitConvert, "MS_ColMinorShearEnd1");
            instance.SetParameter(ele.Fvy2 * LoadUnitConvert, "MS_ColMinorShearEnd2");
            instance.SetParameter(ele.MxMaxInt * MomUnitConvert, "MS_ColMajorMomMaxInt");
            instance.SetParameter(ele.MxMax1 * MomUnitConvert, "MS_ColMajorMomMaxEnd1");
            instance.SetParameter(ele.MxMax2 * MomUnitConvert, "MS_ColMajorMomMaxEnd2");
            instance.SetParameter(ele.MxMin1 * MomUnitConvert, "MS_ColMajorMomMinEnd1");
            instance.SetParameter(ele.MxMin2 * MomUnitConvert, "MS_ColMajorMomMinEnd2");
            instance.SetParameter(ele.MyMaxInt * MomUnitConvert, "MS_ColMinorMomMaxInt");
            instance.SetParameter(ele.MyMax1 * MomUnitConvert, "MS_ColMinorMomMaxEnd1");
            instance.SetParameter(ele.MyMax2 * MomUnitConvert, "MS_ColMinorMomMaxEnd2");
            instance.SetParameter(ele.MyMin1 * MomUnitConvert, "MS_ColMinorMomMinEnd1");
            instance.SetParameter(ele.MyMin2 * MomUnitConvert, "MS_ColMinorMomMinEnd2");
            instance.SetParameter(ele.TorqMax1 * MomUnitConvert, "MS_ColTorqMaxEnd1");
            instance.SetParameter(ele.TorqMax2 * MomUnitConvert, "MS_ColTorqMaxEnd2");

            return true;
        }

        /// <summary>
        /// Uses the same factors as the column version; the last three values, transverse
        /// reinforcement, stud count and stud type, are written without scaling.
        /// </summary>
        private bool ModifyRevitBeamBraceResults(ref FamilyInstance instance, AnalysisResults ele, ElementId eleID)
        {
            double MomUnitConvert = 10763.9104167097;
            double LoadUnitConvert = 3280.83989501312;

            instance.SetParameter(ele.AxialComp * LoadUnitConvert, "MS_AxailCompression");
            instance.SetParameter(ele.AxialTen * LoadUnitConvert, "MS_AxailTension");
            instance.SetParameter(ele.Fvx1 * LoadUnitConvert, "MS_MajorShearEnd1");
            instance.SetParameter(ele.Fvx2 * LoadUnitConvert, "MS_MajorShearEnd2");
            instance.SetParameter(ele.Fvy1 * LoadUnitConvert, "MS_MinorShearEnd1");
            instance.SetParameter(ele.Fvy2 * LoadUnitConvert, "MS_MinorShearEnd2");
            instance.SetParameter(ele.MxMaxInt * MomUnitConvert, "MS_MajorMomMaxInt");
            instance.SetParameter(ele.MxMax1 * MomUnitConvert, "MS_MajorMomMaxEnd1");
            instance.SetParameter(ele.MxMax2 * MomUnitConvert, "MS_MajorMomMaxEnd2");
            instance.SetParameter(ele.MxMin1 * MomUnitConvert, "MS_MajorMomMinEnd1");
            instance.SetParameter(ele.MxMin2 * MomUnitConvert, "MS_MajorMomMinEnd2");
            instance.SetParameter(ele.MyMaxInt * MomUnitConvert, "MS_MinorMomMaxInt");
            instance.SetParameter(ele.MyMax1 * MomUnitConvert, "MS_MinorMomMaxEnd1");
            instance.SetParameter(ele.MyMax2 * MomUnitConvert, "MS_MinorMomMaxEnd2");
            instance.SetParameter(ele.MyMin1 * MomUnitConvert, "MS_MinorMomMinEnd1");
            instance.SetParameter(ele.MyMin2 * MomUnitConvert, "MS_MinorMomMinEnd2");
            instance.SetParameter(ele.TorqMax1 * MomUnitConvert, "MS_TorqMaxEnd1");
            instance.SetParameter(ele.TorqMax2 * MomUnitConvert, "MS_TorqMaxEnd2");
            instance.SetParameter(ele.CompTransvReinf, "MS_TransverseReinf.");
            instance.SetParameter(ele.CompNoOfStuds, "MS_ShearStudsNo.");
            instance.SetParameter(ele.CompStudType, "MS_ShearStudType");

            return true;
        }

        /// <summary>
        /// With no member differences it returns before SetDefaultSections, so no missing-family
        /// message appears. Otherwise every member is handled by its flag and steps the progress
        /// bar once, whether or not anything was done.
        /// </summary>
        private bool UpdateModelWithRevisedMSElements()
        {
            bool flag = true;

            // Check if there is any changes
            if (_differentElements.Count == 0)
                return flag;

            // Defaults must be chosen before the loop, because new or edited members may fall back
            // to them.
            SetDefaultSections();

            foreach (MsElement element in _differentElements)
            {
                m_MSToRevitModelLink.ImportProgressForm.ProgressBarLabelAction = "";
                m_MSToRevitModelLink.ImportProgressForm.ProgressBarLabelID = "";

                // Deletions are skipped entirely when propagation is off, but such members still
                // step the progress bar.
                if (element.Flag == MemberStatus.Delete && _propagateDeletion)
                {
                    DeleteRevitModelElement(element);
                }

                if (element.Flag == MemberStatus.Edit)
                {
                    ModifyRevitModelElement(element);
                }

                // Floors, walls, braces and curved beams have their own paths; every other type,
                // columns included, goes to AddNewBeam, which decides from the geometry. The added
                // count rises whether or not the creator succeeds.
                if (element.Flag == MemberStatus.New && _createNew)
                {
                    // Create new element in the document.
                    if (element.Type == ElementType.FLOOR)
                    {
                        AddNewFloor(element);
                    }

                    else if (element.Type == ElementType.WALL)
                    {
                        AddNewWall(element);
                    }

                    else if (element.Type == ElementType.BRACE)
                    {
                        AddNewBrace(element);
                    }

                    else if (element.Type == ElementType.CURVEDBEAM)
                    {
                        AddNewCurvedBeam(element);
                    }

                    else
                    {
                        AddNewBeam(element);
                    }

                    //Track the summary information
                    
                    SummaryInfo.NumMembersAdded += 1;
                    
                }

                //Stepper
                m_MSToRevitModelLink.ImportProgressForm.performStep();

                //Check if the form's Update is affected - if multiple copies of the View Log are present
                m_MSToRevitModelLink.ImportProgressForm.Update();

                //Refresh form
                m_MSToRevitModelLink.ImportProgressForm.Refresh();
            }

            return flag;
        }

        public void InitializeElementCreators()
        {
            _cvc = new ColumnVerticalCreator(this);
            _csc = new ColumnSlantedCreator(this);
            _cbc = new CurvedBeamCreator(this);
            _frc = new FloorCreator(this);
            _brc = new BraceCreator(this);
            _bmc = new BeamCreator(this);
            _wlc = new WallCreator(this);
        }

        /// <summary>
        /// The order matters: slanted columns are tested before vertical ones, and anything that is
        /// neither is created as a beam.
        /// </summary>
        public void AddNewBeam(MsElement element)
        {
            var pointHelper = new PointHelper(element);

            if (pointHelper.IsSlantedColumn)
            {
                _csc.Create(element, pointHelper.TopPoint, pointHelper.BtmPoint);
            }
            else if (pointHelper.IsVerticalColumn)
            {
                _cvc.Create(element, pointHelper.TopPoint, pointHelper.BtmPoint);
            }
            else
            {
                _bmc.Create(element, pointHelper.TopPoint, pointHelper.BtmPoint);
            }
        }

        public void AddNewCurvedBeam(MsElement element)
        {
            var pointHelper = new PointHelper(element);

            _cbc.Create(element, pointHelper.TopPoint, pointHelper.BtmPoint);
        }

        public void AddNewBrace(MsElement element)
        {
            var pointHelper = new PointHelper(element);

            _brc.Create(element, pointHelper.TopPoint, pointHelper.BtmPoint);
        }

        public void AddNewFloor(MsElement element)
        {
            var pointHelper = new PointHelper(element);

            _frc.Create(element, pointHelper.TopPoint, pointHelper.BtmPoint);
        }

        /// <summary>
        /// Walls are created from the element alone, without the end points PointHelper gives the
        /// other creators.
        /// </summary>
        public void AddNewWall(MsElement element)
        {
            _wlc.Create(element);
        }

        /// <summary>
        /// Applies each story difference by flag and records the ids of new levels in
        /// ElementIdRevitIdMap; it always returns true.
        /// </summary>
        private bool UpdateModelWithRevisedMSStories()
        {
            bool flag = true;
            // Check if there is any changes
            if (_differentStories.Count == 0)
                return flag;

            foreach (Story story in _differentStories)
            {
                if (story.Flag == MemberStatus.Delete && _propagateDeletion)
                {
                    DeleteRevitModelStory(story);
                }

                if (story.Flag == MemberStatus.Edit)
                {
                    ModifyRevitModelStory(story);
                }

                if (story.Flag == MemberStatus.New && _createNew)
                {
                    // Create new level in the document
                    int revitID = 0;
                    // When a level already exists at the story's elevation, nothing is created,
                    // revitID stays 0 and no mapping is added.
                    AddNewRevitStory(story, ref revitID);

                    // The exchange file's story id maps to the new level id; a repeated story id
                    // makes Add throw, which is swallowed so the first mapping stays.
                    if (revitID != 0 && story.revitID != 0)         //trace
                    {
                        try
                        {
                            ElementIdRevitIdMap.Add(story.revitID, revitID);
                        }
                        catch
                        {

                        }
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// Prefers sections that were mapped in the original file but are no longer used by any
        /// member, taking the first framing one and the first column one found. Failing that it
        /// takes the first symbol each dictionary enumerates, and shows a message when a category
        /// has no symbols.
        /// </summary>
        private void SetDefaultSections()
        {
            foreach (KeyValuePair<int, MelriLixElementMap> entry in MsData.DataMelriLixMappingList.Original)
            {
                MelriLixElementMap data = entry.Value;
                if (data.m_sMSType != "section")
                    continue;

                bool flagRe = MsData.DataElementList.UsedSectionList.ContainsKey(data.m_iMSNumber);
                if (flagRe)
                    continue;

                // TryGetValue succeeds only when the mapped symbol is a framing symbol; a column
                // symbol is picked up by the next lookup instead.
                if (DefaultBeam == null)
                {
                    _modelBeamSections.TryGetValue(data.m_idRevitElementID, out DefaultBeam);
                }


                // Set column default
                if (DefaultColumn == null)
                {
                    _modelColumnSections.TryGetValue(data.m_idRevitElementID, out DefaultColumn);
                }

                if (DefaultBeam != null && DefaultColumn != null)
                    break;

            }

            // DefaultBeam stays null when the document has no framing symbols; the column default
            // is still attempted after the message.
            if (DefaultBeam == null)
            {
                // Set beam default
                if (_modelBeamSections.Count == 0)
                {
                    string sMess1 = "Failed to find a default section for beams. Please load a structural framing family into your template before attempting to update the model.";
                    string captions1 = "No Framing Families Loaded";
                    System.Windows.Forms.MessageBox.Show(sMess1, captions1, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    DefaultBeam = _modelBeamSections.Values.FirstOrDefault<FamilySymbol>();
                }
            }

            if (DefaultColumn == null)
            {
                // Set column default
                if (_modelColumnSections.Count == 0)
                {
                    string sMess = "Failed to find a default section for columns. Please load a structural column family into your template before attempting to update the model.";
                    string captions = "No Column Families Loaded";
                    System.Windows.Forms.MessageBox.Show(sMess, captions, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                DefaultColumn = _modelColumnSections.Values.FirstOrDefault<FamilySymbol>();
            }

        }

        /// <summary>
        /// Fills the section dictionaries, LevelMap and type lists from the current document; the
        /// section dictionaries use Add, so a second call on the same instance would throw on
        /// duplicate ids.
        /// </summary>
        private void GetInitialDataFromRevit()
        {
            GetInitialSectionDataFromRevit();
            GetInitialLevelDataFromRevit();
            GetInitialFloorDataFromRevit();
            GetInitialWallDataFromRevit();
        }

        private void GetInitialLevelDataFromRevit()
        {
            using (var collector = new FilteredElementCollector(m_MSToRevitModelDoc.Document))
            {
                IList<Element> lvls = collector
                                .OfClass(typeof(Autodesk.Revit.DB.Level))
                                .ToElements();

                foreach (Autodesk.Revit.DB.Level lvl in lvls)
                {
                    // The first level read at a key is kept and later levels at the same rounded
                    // elevation are ignored, matching the key rule of LevelMap.
                    int mapElevationKey = (int)Math.Round((lvl.ProjectElevation * 1000));
                    if (LevelMap.ContainsKey(mapElevationKey))
                    {
                        continue;
                    }
                    else
                    {
                        LevelMap.Add(mapElevationKey, lvl);
                    }
                }
            }
        }

        private void GetInitialSectionDataFromRevit()
        {
            using (var collector = new FilteredElementCollector(m_MSToRevitModelDoc.Document))
            {
                const int framingCategoryId = (int)BuiltInCategory.OST_StructuralFraming;
                const int columnCategoryId = (int)BuiltInCategory.OST_StructuralColumns;

                IList<Element> fams = collector
                    .OfClass(typeof(Family))
                    .ToElements();

                // Every symbol of every family is checked, and categories are compared by integer
                // id; symbols without a category are skipped.
                foreach (Family fam in fams)
                {
                    foreach (ElementId symbolId in fam.GetFamilySymbolIds())
                    {
                        FamilySymbol symbol = m_MSToRevitModelDoc.Document.GetElement(symbolId) as FamilySymbol;
                        if (symbol == null || symbol.Category == null)
                        {
                            continue;
                        }

                        int categoryId = symbol.Category.Id.IntegerValue;
                        if (categoryId == framingCategoryId)
                        {
                            _modelBeamSections.Add(symbol.Id, symbol);
                        }
                        if (categoryId == columnCategoryId)
                        {
                            _modelColumnSections.Add(symbol.Id, symbol);
                        }
                    }
                }
            }
        }

        private void GetInitialWallDataFromRevit()
        {
            using (var collector = new FilteredElementCollector(m_MSToRevitModelDoc.Document))
            {
                collector.OfClass(typeof(WallType));
                _wallTypes = collector.Cast<WallType>().ToList();
            }
        }

        private void GetInitialFloorDataFromRevit()
        {
            using (var collector = new FilteredElementCollector(m_MSToRevitModelDoc.Document))
            {
                collector.OfClass(typeof(FloorType));
                _floorTypes = collector.Cast<FloorType>().ToList();
            }
        }

        /// <summary>
        /// User sections are tried first, from a family file named in the database. If that fails,
        /// the section name is normalised in place, so the caller's Section keeps the formatted
        /// name. Candidate families are then gathered and the framing or column dictionary is
        /// searched.
        /// </summary>
        public FamilySymbol GetRevitSymbolFromRenleDorSection(ref Section section, string type, FamilySymbol curMatchFs, StructuralMaterialType curmat)
        {
            if (section.shape.EqualsIgnoreCase("usersec"))
            {
                var userSection = Functions.GetUserSection(section);
                FamilySymbol symbol;
                if (userSection != null && TryGetUserSectionFamilySymbol(userSection, out symbol))
                {
                    return symbol;
                }
            }

            section.name = FormatSymbolName(section.name);
            // The type is matched case-insensitively; "beambrace" selects the framing dictionary,
            // and anything else selects columns.
            bool framing = type.EqualsIgnoreCase("beambrace");

            List<MSFamilyMappingInfo> possibleMatches = GetListOfMatchingFamilyNames(section, framing);
            int iNewFamMap = getNewFamMapInfoIndex(possibleMatches);
            if (framing)
            {
                return GetRevitSymbolFromSection(section, ref _modelBeamSections, type, possibleMatches, iNewFamMap, curMatchFs, curmat);
            }
            return GetRevitSymbolFromSection(section, ref _modelColumnSections, type, possibleMatches, iNewFamMap, curMatchFs, curmat);
        }

        /// <summary>
        /// The family is loaded only when a .txt file sits beside the .rfa with the same base name;
        /// a folder F and name N need both F\N.rfa and F\N.txt.
        /// </summary>
        private bool TryGetUserSectionFamilySymbol(SharedFunctionClass.UserSection us, out FamilySymbol symbol)
        {
            symbol = null;

            string path = Path.Combine(us.RevitFamilyPath, us.RevitFamilyName) + ".rfa";
            string textPath = Path.ChangeExtension(path, ".txt");
            if (!File.Exists(textPath))
            {
                return false;
            }
            return TryLoadFamilySymbol(path, us.RevitSymbolName, out symbol);
        }

        /// <summary>
        /// A blank shape gives an empty list. Database families are preferred; otherwise a single
        /// family is used if its file exists in the family directory, and the list is empty when
        /// neither is found.
        /// </summary>
        private List<MSFamilyMappingInfo> GetListOfMatchingFamilyNames(Section section, bool framing)
        {
            var possibleMatches = new List<MSFamilyMappingInfo>();

            if (String.IsNullOrWhiteSpace(section.shape))
            {
                return possibleMatches;
            }

            if (TryGetMatchingDatabaseFamily(section, framing, out possibleMatches))
            {
                return possibleMatches;
            }

            MSFamilyMappingInfo msFamilyInfo;
            if (TryGetMatchingRenleDorFamily(section, framing, out msFamilyInfo))
            {
                possibleMatches.Add(msFamilyInfo);
                return possibleMatches;
            }

            return possibleMatches;
        }

        /// <summary>
        /// The shape is compared with every SectionShape name, ignoring case; an unknown shape
        /// leaves the list empty and returns false.
        /// </summary>
        private bool TryGetMatchingDatabaseFamily(Section section, bool framing, out List<MSFamilyMappingInfo> info)
        {
            info = new List<MSFamilyMappingInfo>();
            foreach (SectionShape value in Enum.GetValues(typeof(SectionShape)))
            {
                if (section.shape.ToLower() == value.ToString().ToLower())
                {
                    info = Functions.GetFamilyList(value, framing, section);
                }
            }
            return info.Count > 0;
        }

        /// <summary>
        /// FamilyPath is set only when the .rfa file exists in the directory for framing or
        /// columns, so a false result leaves it unset.
        /// </summary>
        private bool TryGetMatchingRenleDorFamily(Section section, bool framing, out MSFamilyMappingInfo info)
        {
            info = new MSFamilyMappingInfo();
            info.FamilyName = RenleDorFamily.GetFamilyName(framing, section);

            string directory = Functions.GetRenleDorFamilyDirectory(framing);
            var path = System.IO.Path.Combine(directory, info.FamilyName + ".rfa");
            if (!File.Exists(path))
            {
                return false;
            }
            info.FamilyPath = directory;
            return true;
        }

        /// <summary>
        /// The instance's own dictionary is handed to the helper, together with the current match
        /// and material used in choosing the symbol.
        /// </summary>
        private FamilySymbol GetRevitSymbolFromSection(Section section, ref Dictionary<ElementId, FamilySymbol> existingSections, string type, List<MSFamilyMappingInfo> infoMatches, int iNewFamMap, FamilySymbol existingSymbol, StructuralMaterialType material)
        {
            bool framing = type == "beambrace";
            var helper = new FamilySymbolHelper(this, section, infoMatches, Functions, framing, material);
            return helper.GetSymbolFromSection(ref existingSections, existingSymbol);
        }

        /// <summary>
        /// A loaded symbol is activated if needed, since Revit requires an active symbol before
        /// instances of it can be placed.
        /// </summary>
        private bool TryLoadFamilySymbol(String rfaPath, String symbolName, out FamilySymbol symbol)
        {
            FamilyOption opts = new FamilyOption();
            if (m_MSToRevitModelDoc.Document.LoadFamilySymbol(rfaPath, symbolName, opts, out symbol))
            {
                if (!symbol.IsActive)
                {
                    symbol.Activate();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only entries with a FamilyPath count. The first one flagged IsDefaultSection wins;
        /// otherwise index 0 is used if it has a path, and -1 is returned when neither applies. For
        /// [A with path, B with path and default] the result is 1; for [A without path, B with
        /// path] it is -1.
        /// </summary>
        private int getNewFamMapInfoIndex(List<MSFamilyMappingInfo> matches)
        {
            if (matches == null)
            {
                return -1;
            }

            int iNewFamMap = -1;

            if (matches.Count > 0)
            {
                try
                {
                    for (int i = 0; i < matches.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(matches[i].FamilyPath))
                        {
                            if (matches[i].IsDefaultSection)
                            {
                                iNewFamMap = i;
                                break;
                            }

                            if (i == 0)
                            {
                                iNewFamMap = i;
                            }
                        }
                    }
                }
                catch
                {

                }
            }

            return iNewFamMap;
        }

        /// <summary>
        /// Flattens the map into old and new id pairs, so {101: 205, 102: 206} becomes [101, 205,
        /// 102, 206]; an empty map or any exception gives null.
        /// </summary>
        public int[] changedIDsArr()
        {
            try
            {
                int iCnt = ElementIdRevitIdMap.Count;
                if (iCnt != 0)
                {
                    int[] iArr = new int[iCnt * 2];
                    int j = 0;
                    foreach (KeyValuePair<int, int> kvp in ElementIdRevitIdMap)
                    {
                        int rid = kvp.Value;
                        int ori_rid = kvp.Key;
                        iArr[j] = ori_rid;
                        j = j + 1;
                        iArr[j] = rid;
                        j = j + 1;
                    }
                    return iArr;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Rewrites the exchange file with level ids updated in its first *STORY section and with a
        /// rebuilt *REVITMGTMAP section of member ids. Any exception is traced and gives false.
        /// </summary>
        public bool WriteNewMSRComparefile(String renleDorModelFile)
        {
            try
            {
                StreamReader re = new StreamReader(renleDorModelFile);
                string input = re.ReadToEnd(); //Read you entire file
                // Splitting on '\r' and '\n' separately leaves an empty entry between the parts of
                // every CRLF pair; those empty entries are dropped when the file is written back.
                string[] linesArr = input.Split("\r\n".ToCharArray());
                re.Close();

                File.Delete(renleDorModelFile);

                //fetch latest element ids list
                var eleMapList = new Hashtable();
                // Each revised member mapping is translated through ElementIdRevitIdMap to the id
                // it has now; when two mappings give the same id, only the first is kept.
                foreach (KeyValuePair<int, MelriLixElementMap> entry in MsData.DataMelriLixMappingList.Revised)
                {
                    if (entry.Value.m_sMSType == "element")
                    {
                        int iMGTID = entry.Value.m_iMSNumber;
                        int iRevitID = entry.Value.m_idRevitElementID.IntegerValue;
                        int iRevitID2 = 0;
                        if (ElementIdRevitIdMap.Keys.Contains(iRevitID))
                        {
                            iRevitID2 = ElementIdRevitIdMap[iRevitID];
                        }
                        else
                        {
                            iRevitID2 = iRevitID;
                        }

                        if (!eleMapList.Contains(iRevitID2))
                        {
                            eleMapList.Add(iRevitID2, iMGTID);
                        }
                    }
                }

                //update Ht and Base story
                for (int i = 0; i < linesArr.Length; i++)
                {
                    // Only the first *STORY section is processed, because the outer loop breaks
                    // after it.
                    if (linesArr[i].Trim().StartsWith("*STORY"))
                    {
                        // With CRLF line ends, i + 2 is the first text line after the header; the
                        // scan stops at the next line that starts with "*", and ";" lines are
                        // skipped.
                        for (int j = i + 2; j < linesArr.Length && !linesArr[j].StartsWith("*"); j++)
                        {
                            if (string.IsNullOrEmpty(linesArr[j]) == false)
                            {
                                if (!linesArr[j].StartsWith(";"))
                                {
                                    string[] linStr = linesArr[j].Split(new char[] { ',' });
                                    if (linStr.Length > 3)
                                    {
                                        // int.Parse throws on a non-numeric fourth field, which
                                        // ends the method with false through the outer catch.
                                        int level_id = int.Parse(linStr[3]);
                                        int level_id2 = 0;
                                        if (ElementIdRevitIdMap.Keys.Contains(level_id))
                                        {
                                            level_id2 = ElementIdRevitIdMap[level_id];
                                        }
                                        else
                                        {
                                            level_id2 = level_id;
                                        }

                                        // Only lines whose id changed are rebuilt, keeping the
                                        // first four fields and resetting the rest; for example
                                        // "L1,3.0,3.5,101" with 101 mapped to 205 becomes "L1,
                                        // 3.0, 3.5, 205, 0, 0, 0, 0".
                                        if (level_id2 != level_id)
                                        {
                                            linStr[3] = level_id2.ToString();
                                            linesArr[j] = linStr[0] + ", " + linStr[1] + ", " + linStr[2] + ", " + linStr[3] + ", " + "0, 0, 0, 0";
                                        }
                                    }
                                }
                            }
                        }

                        break;
                    }
                }


                //Write all lines back to the original file expect for the revitmgtmap part
                using (StreamWriter wr = new StreamWriter(renleDorModelFile))
                {
                    // Non-empty lines are copied until the *REVITMGTMAP header; that section, and
                    // anything after it, is replaced by the map built above.
                    int i = 0;
                    for (i = 0; i < linesArr.Length; i++)
                    {
                        if (linesArr[i].Trim() == "*REVITMGTMAP")
                        {
                            break;
                        }
                        else if (string.IsNullOrEmpty(linesArr[i]) == false)
                        {
                            wr.WriteLine(linesArr[i]);
                        }
                    }
                    wr.WriteLine("");
                    wr.WriteLine("*REVITMGTMAP");
                    wr.WriteLine(";RevitID, MGTID,   MGTType");
                    foreach (DictionaryEntry entry in eleMapList)
                    {
                        int iRevitID = (int)entry.Key;
                        int iMGTID = (int)entry.Value;
                        wr.WriteLine("  {0}, {1}, {2}", iRevitID, iMGTID, "element");
                    }

                    wr.Close();
                }
            }
            catch (Exception myException)
            {
                var message = myException.ToString();
                System.Diagnostics.Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, message));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs its own transaction before the import transactions. It sets MS_Status to
        /// "Unchanged" on every beam, brace and column whose status is some other non-empty value,
        /// and leaves empty or missing statuses as they are.
        /// </summary>
        public void SetElementsMS_StatusToUnchanged()
        {
            var transaction = new Transaction(m_MSToRevitModelDoc.Document, "Update From RenleDor Revit Link Manager - Initialize MS_Status");
            transaction.Start();

            // create a FilteredElementCollector to search for all object of class
            // (eg. View, FamilyInstance, Wall, Floor, Room)
            var myRulesBeamBrace = new ElementStructuralTypeFilter(Autodesk.Revit.DB.Structure.StructuralType.Beam);
            var myRulesColumn = new ElementStructuralTypeFilter(Autodesk.Revit.DB.Structure.StructuralType.Column);
            var myRulesBrace = new ElementStructuralTypeFilter(Autodesk.Revit.DB.Structure.StructuralType.Brace);

            // The three structural-type filters are joined with OR, so an element passes if it
            // matches any one of them.
            var myEffectiveRulesBeamColumn = new LogicalOrFilter(myRulesBeamBrace, myRulesColumn);
            var myEffectiveRules = new LogicalOrFilter(myEffectiveRulesBeamColumn, myRulesBrace);

            FilteredElementCollector viewCollector = new FilteredElementCollector(m_MSToRevitModelDoc.Document);
            viewCollector.WherePasses(myEffectiveRules);

            var adElementCollector = viewCollector.ToElements();
            foreach (Element adElem in adElementCollector)
            {
                var famInst = adElem as FamilyInstance;
                if (famInst == null || famInst.StructuralType == StructuralType.NonStructural)
                {
                    continue;
                }

                if (famInst.StructuralType == StructuralType.Beam ||
                    famInst.StructuralType == StructuralType.Brace ||
                    famInst.StructuralType == StructuralType.Column)
                {
                    Parameter strPara = adElem.LookupParameter("MS_Status");
                    if (strPara != null)
                    {
                        string strValue = strPara.AsString();
                        // Only non-empty values other than "Unchanged" are written, so elements
                        // already unchanged or without a status are not modified.
                        if (strValue != null && strValue != string.Empty && strValue != "Unchanged")
                            strPara.Set("Unchanged");
                    }
                }

            }
            transaction.Commit();
        }
    }
}
