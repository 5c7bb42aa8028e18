/*
 * Runs a Revit command that exchanges structural data between the open model and an external link
 * or standalone exchange file. Execute requires a saved document and sets up a program data
 * folder. It fills a reused link manager window with the existing framing and column sections, the
 * Revit year and a family library path. It then binds the shared parameters inside a transaction
 * and reads the stored link path from project information. The window is shown in a loop, and the
 * chosen action goes to RevitToMS or MSToRevitModelLink. Revision counters, changed ids and the
 * selection are written back through SaveLinkFromApp. The window can also call back into
 * SaveLinkFileName to store the link path in the model.
 */
using System.IO;
using System.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Exceptions = Autodesk.Revit.Exceptions;
using BelveVo;
using System.Windows.Forms;
namespace MelriLix
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so each model
    /// edit here (parameter binding, saving the link path) starts and commits its own Transaction.
    /// </summary>
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class LinkManager : IExternalCommand
    {
        public static string LinkFile = "";
        public static string Logfilepath = "";
        /// <summary>
        /// Set in Execute and read by every helper, including SaveLinkFileName when the window
        /// invokes it later through the delegate, so it must be assigned before the window is
        /// shown.
        /// </summary>
        private UIDocument m_doc;
        /// <summary>
        /// Kept alongside m_doc because SaveLinkFileName and the export and import helpers need the
        /// application objects, not only the document.
        /// </summary>
        private ExternalCommandData m_revit;
        #region IExternalCommand Members
        /// <summary>
        /// Returns Cancelled when there is no document, the save dialog is declined, the window is
        /// closed without OK, or the last exchange reports failure. Otherwise it returns Succeeded.
        /// </summary>
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // Initialise the RenleDor data files
            string programDataDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The combined folder under the machine-wide application data directory becomes the
            // shared data directory used by MsData and by the shared parameter file created in
            // initSharedParameters.
            programDataDir = Path.Combine(programDataDir, "RenleDor\\RevitAddin");
            MsData<string, string>.ProgramDataDirectory = programDataDir;

            // Setting DataDirectory on the AppDomain lets connection strings that use the
            // |DataDirectory| token resolve to the same folder.
            System.AppDomain.CurrentDomain.SetData("DataDirectory", MsData<string, string>.ProgramDataDirectory);

            LocalizationUtilities.setUICulturePerRegistrySetting();
            LocalizationUtilities.setMSFamilyMapInfo();
            m_doc = revit.Application.ActiveUIDocument;
            // Both the UI document and its Document must exist, because every later step reads or
            // edits the model.
            if ((m_doc == null) || (m_doc.Document == null))
            {
                MessageBox.Show("Please create a new document before using the RenleDor Revit Link Mananger");
                return Result.Cancelled;
            }
            m_revit = revit;
            // Evaluated once, before any save or exchange, so the flag reflects the structural
            // content at command start and is passed unchanged to both import paths.
            bool newModel = isNewModel();
            MSRvtLinkManager linkWindow = new MSRvtLinkManager();

            // An empty PathName means the document has never been saved. The link needs a real
            // file path, so the user must save first.
            if (m_doc.Document.PathName == "")
            {
                MessageBox.Show("Please save the Revit Project before continuing to the RenleDor Revit Link Manager");
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Revit files(*.rvt)|*.rvt";
                dlg.DefaultExt = "rvt";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string filename = dlg.FileName;
                    m_doc.Document.SaveAs(filename);
                }
                else
                    return Result.Cancelled;
            }
            // Checked again after the dialog so the window is never given an empty RevitFileName.
            if (m_doc.Document.PathName == "")
            {
                System.Windows.Forms.MessageBox.Show("No file name given. Revit model file needs to be saved before continuing with the RenleDor link.");
                return Result.Cancelled;
            }
            linkWindow.RevitFileName = m_doc.Document.PathName;
            linkWindow.FromRevit = true;
            linkWindow.NewFile = newModel;
            SharedFunctionClass sharedFuncs = new SharedFunctionClass();
            // Existing section lists let the window compare incoming sections against the ones
            // already loaded for framing and for columns.
            linkWindow.BeamsBraceList = sharedFuncs.ExistingSectionList(BuiltInCategory.OST_StructuralFraming, m_doc);
            linkWindow.ColumnsList = sharedFuncs.ExistingSectionList(BuiltInCategory.OST_StructuralColumns, m_doc);
            // Keeps the first four characters of the version string, for example "2024" stays
            // "2024". A string shorter than four characters would throw here.
            linkWindow.RevitYear = m_revit.Application.Application.VersionNumber.Substring(0, 4);
            //Get the library paths
            //Try to find the Metric Library path
            string LibPath = "";
            bool LibPathFound = false;
            // The dictionary maps the library names shown in Revit's Places settings to folder
            // paths.
            IDictionary<string, string> dic = revit.Application.Application.GetLibraryPaths();
            IEnumerator<KeyValuePair<string, string>> enumerator = dic.GetEnumerator();
            ApplicationData.Initialize(m_revit.Application);
            while (enumerator.MoveNext())
            {
                // An exact key match on the metric library is preferred. The loop stops at the
                // first hit.
                if (enumerator.Current.Key == "Metric Library")
                {
                    LibPath = enumerator.Current.Value.ToString();
                    LibPathFound = true;
                    break;
                }
            }
            if (!LibPathFound)
            {
                // The fallback compares trimmed keys, so an entry named " Library " still matches,
                // while the first pass needs the exact text.
                MessageBox.Show("RenleDor was unable to find a Metric Library path. It will now attempt to use any available library path. Please check your path settings under File > Options > File Locations > Places");
                enumerator = dic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.Key.Trim() == "Library")
                    {
                        LibPath = enumerator.Current.Value.ToString();
                        LibPathFound = true;
                        break;
                    }
                }
            }
            // When neither pass finds a path, LibPath stays empty and is still handed to the
            // window after this warning.
            if (!LibPathFound)
            {
                MessageBox.Show("RenleDor been unable to find any Library path. Please check your path settings under File > Options > File Locations > Places");
            }

            linkWindow.Metric_Lib_Path = LibPath;
            // The window calls this delegate when it needs the link path stored in the model.
            // SaveLinkFileName opens its own transaction for that write.
            linkWindow.SaveLinkInModelFile = new MSRvtLinkManager.SaveLinkDg(SaveLinkFileName);
            //Initialise MS Revit Link shared parameters
            Transaction trans = new Transaction(m_doc.Document);
            trans.Start("Initialise RenleDor Revit Link Shared Parameters");
            initSharedParameters(revit);
            trans.Commit();

            //Check Revit file has MSR link and init it on the MSR window

            string linkFilePath = "";
            // Read mode (set is false). If no project parameter holds a value, linkFilePath stays
            // empty and the window starts without a link file.
            getsetMSRLinkName(m_doc, revit, false, ref linkFilePath); //Read the link shared parameter if exists
            linkWindow.LinkFileName = linkFilePath;
            bool linkWindowComplete = false;
            bool exchngComplete = true;
            // Only ChangeSelection sets linkWindowComplete back to false, so the same window
            // reopens with the new selection. Every other action ends the loop after one pass.
            while (!linkWindowComplete)
            {
                //Get link exchange file name (returning from Revit 3D view) set in linkWindow object
                linkWindow.StartPosition = FormStartPosition.CenterScreen;
                // The same window instance is reused on each pass, so its Link state (ids,
                // revision counters) carries over between iterations.
                DialogResult dlgResult = linkWindow.ShowDialog(); //Show link Field
                linkWindowComplete = true;
                if (dlgResult != DialogResult.OK)
                    return Result.Cancelled;
                if (linkWindow.action == MSRvtLinkManager.Actions.ExportToLink)
                {
                    exchngComplete = SendChangesToLink(linkWindow.LinkFileName, linkWindow.Link.SelectedElems, linkWindow.Link.SelectedIds, linkWindow.Link.RvtRevNoImportedtoMS, linkWindow.Link.RvtRevNoExported);
                    // The Revit revision number is advanced only when the other side has imported
                    // the latest Revit revision. For example, imported 3 and exported 3 gives
                    // exported 4 and a saved link. Imported 3 and exported 4 leaves the counter
                    // and the link file untouched.
                    if (exchngComplete && linkWindow.Link.RvtRevNoImportedtoMS >= linkWindow.Link.RvtRevNoExported)
                    {
                        linkWindow.Link.RvtRevNoExported++;
                        linkWindow.SaveLinkFromApp();
                    }
                }
                else if (linkWindow.action == MSRvtLinkManager.Actions.ImportFromLink)
                {
                    // ChangedIds is a flat array of (old id, new id) pairs. Its length before the
                    // import marks where any newly appended pairs will begin.
                    int[] oldLinkChangedIds = linkWindow.Link.ChangedIds;
                    int oldChangedIdsCount = oldLinkChangedIds.Length;
                    exchngComplete = GetChangesFromLink(linkWindow.LinkFileName, linkWindow.Link.SelectedElems, linkWindow.Link.SelectedIds, linkWindow.Link.RvtRevNoImportedtoMS, linkWindow.Link.MSRevNoExported, newModel, ref oldLinkChangedIds);
                    if (exchngComplete)
                    {
                        // Only the pairs added by this import are walked, two entries at a time.
                        // For example, if the length grows from 4 to 8, the pairs at 4–5 and 6–7
                        // are applied. A pair (101, 205) turns a selected id 101 into 205.
                        for (int IdsToChangeIdx = oldChangedIdsCount; IdsToChangeIdx < oldLinkChangedIds.Length; IdsToChangeIdx += 2)
                        {
                            //find index of Old id from list of selIds
                            int SelIdsIdx = Array.IndexOf(linkWindow.Link.SelectedIds, oldLinkChangedIds[IdsToChangeIdx]);
                            // Replaced ids that are not in the current selection are skipped, and
                            // only selected entries are remapped.
                            if (SelIdsIdx > -1)
                                linkWindow.Link.SelectedIds[SelIdsIdx] = oldLinkChangedIds[IdsToChangeIdx + 1];
                        }
                        linkWindow.Link.ChangedIds = oldLinkChangedIds;
                        // Records that the other side's latest exported revision is now in Revit,
                        // so the next import can start after it.
                        linkWindow.Link.MSRevNoImportedtoRvt = linkWindow.Link.MSRevNoExported;
                        linkWindow.SaveLinkFromApp();
                    }

                }
                else if (linkWindow.action == MSRvtLinkManager.Actions.ExportToMSR)
                    exchngComplete = ExportRMSFile();
                else if (linkWindow.action == MSRvtLinkManager.Actions.ImportFromMSR)
                    exchngComplete = ImportMSRFile(linkWindow.StandaloneExchFile, newModel);
                else if (linkWindow.action == MSRvtLinkManager.Actions.ChangeSelection)
                {
                    // A clone is passed so that a cancelled pick hands back an array the picking
                    // code never touched.
                    int[] oldSelIds = linkWindow.Link.SelectedIds == null ? null : (int[])linkWindow.Link.SelectedIds.Clone();
                    linkWindow.Link.SelectedIds = GetCurSelIDs(oldSelIds);
                    //Save changed selection
                    linkWindow.SaveLinkFromApp();
                    linkWindowComplete = false;
                }

            }
            // Only the last action sets this flag. A selection change leaves it at its earlier
            // value.
            if (!exchngComplete)
                return Result.Cancelled;


            return Result.Succeeded;
        }
        #endregion


        #region set shared parameters

        /// <summary>
        /// Ensures a shared parameter file exists and is registered, finds or creates the parameter
        /// group, and binds each parameter to its categories. Returns false if the file cannot be
        /// opened or any step throws. Parameters bound before the failure remain bound.
        /// </summary>
        private bool initSharedParameters(ExternalCommandData commandData)
        {
            string spFilename = commandData.Application.Application.SharedParametersFilename;
            // With no shared parameter file configured in Revit, one is created in the program
            // data folder and registered as the application's file.
            if (string.IsNullOrWhiteSpace(spFilename))
            {
                // create the shared parameter file to store RenleDor shared parameters
                spFilename = Path.Combine(MsData<string, string>.ProgramDataDirectory, "RevitParameters.txt");
                if (File.Exists(spFilename) == false)
                {
                    FileStream temp = File.Open(spFilename, FileMode.CreateNew);
                    temp.Close();
                }
                commandData.Application.Application.SharedParametersFilename = spFilename;
            }

            // A configured path may point at a missing file. An empty file is created there, and
            // the Exists check keeps CreateNew from throwing on an existing file.
            if (File.Exists(spFilename) == false)
            {
                FileStream temp = File.Open(spFilename, FileMode.CreateNew);
                temp.Close();
                commandData.Application.Application.SharedParametersFilename = spFilename;
            }

            // open the shared parameter file
            DefinitionFile sharedParameterFile = null;
            try
            {
                sharedParameterFile = commandData.Application.Application.OpenSharedParameterFile();
            }
            catch
            {
                return false;
            }

            // create the group for shared parameters
            try
            {
                // get_Item yields null when the group is absent, and the group is created only in
                // that case, so repeated runs reuse it.
                DefinitionGroup services = sharedParameterFile.Groups.get_Item("RenleDor");
                if (services == null)
                {
                    services = sharedParameterFile.Groups.Create("RenleDor");
                }

                // One category set is reused for every group of parameters. It is cleared before
                // each new category combination, so bindings do not pick up categories from
                // earlier calls.
                CategorySet cats = commandData.Application.Application.Create.NewCategorySet();
                Category projectInfo = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation);
                Category floor = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Floors);
                Category wall = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls);
                Category beam = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_StructuralFraming);
                Category column = commandData.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_StructuralColumns);
                // the project information parameter MSRLnkFile (for file link) will go in
                cats.Insert(projectInfo);
                // Passing INVALID makes RawAttachSharedParameter insert the binding without a
                // parameter group.
                RawAttachSharedParameter(services, commandData.Application, "MSRLnkFile", cats, SpecTypeId.String.Text, BuiltInParameterGroup.INVALID);

                cats.Clear();

                // The id and status parameters go on both framing and columns, so any linked
                // member can carry its external id.
                cats.Insert(beam);
                cats.Insert(column);

                // Element ID parameter
                RawAttachSharedParameter(services, commandData.Application, "MS_Id", cats, SpecTypeId.Number, BuiltInParameterGroup.INVALID);

                // Status
                RawAttachSharedParameter(services, commandData.Application, "MS_Status", cats, SpecTypeId.String.Text, BuiltInParameterGroup.INVALID);

                cats.Clear();


                // Framing-only analysis results. Each is grouped under analysis results and typed
                // as force, moment, number or text.
                cats.Insert(beam);

                RawAttachSharedParameter(services, commandData.Application, "MS_MajorShearEnd1", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MajorShearEnd2", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MinorShearEnd1", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MinorShearEnd2", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MajorMomMaxEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MajorMomMaxEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MajorMomMaxInt", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MajorMomMinEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MajorMomMinEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MinorMomMaxEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MinorMomMaxEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MinorMomMaxInt", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MinorMomMinEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_MinorMomMinEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_AxailCompression", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_AxailTension", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_TorqMaxEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_TorqMaxEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_TransverseReinf.", cats, SpecTypeId.Number, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ShearStudsNo.", cats, SpecTypeId.Number, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ShearStudType", cats, SpecTypeId.String.Text, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                cats.Clear();

                // Columns get their own result set, with names distinct from the framing set, so
                // each definition is bound to one category only.
                cats.Insert(column);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMajorShearEnd1", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMajorShearEnd2", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMinorShearEnd1", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMinorShearEnd2", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMajorMomMaxEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMajorMomMaxEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMajorMomMaxInt", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMajorMomMinEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMajorMomMinEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMinorMomMaxEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMinorMomMaxEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMinorMomMaxInt", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMinorMomMinEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColMinorMomMinEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColAxailCompression", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColAxailTension", cats, SpecTypeId.Force, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColTorqMaxEnd1", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                RawAttachSharedParameter(services, commandData.Application, "MS_ColTorqMaxEnd2", cats, SpecTypeId.Moment, BuiltInParameterGroup.PG_ANALYSIS_RESULTS);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the named definition in the group or creates it with the given type, builds an
        /// instance binding for the categories and inserts it. A definition already bound keeps its
        /// existing binding, so later calls with other categories do not extend it. Any exception
        /// is swallowed, so failures go unreported.
        /// </summary>
        public static void RawAttachSharedParameter(DefinitionGroup sharedGroup, UIApplication app, string name, CategorySet cats, ForgeTypeId type, BuiltInParameterGroup group)
        {
            try
            {
                Definition definition = sharedGroup.Definitions.get_Item(name);
                if (definition == null)
                {
                    // Visible is set on newly created definitions only. Existing definitions keep
                    // whatever settings they were created with.
                    ExternalDefinitionCreationOptions options = new ExternalDefinitionCreationOptions(name, type);
                    options.Visible = true;
                    definition = sharedGroup.Definitions.Create(options);
                }
                Autodesk.Revit.DB.Binding binding = app.Application.Create.NewInstanceBinding(cats);

                // A new UIApplication wrapper is built from the underlying application to reach
                // the active document's binding map.
                BindingMap bindingMap = new UIApplication(app.Application).ActiveUIDocument.Document.ParameterBindings;
                // INVALID selects the Insert overload without a group, and any other value is
                // passed as the group.
                if (group == BuiltInParameterGroup.INVALID)
                {
                    if (!bindingMap.Contains(definition))
                        bindingMap.Insert(definition, binding);
                }
                else
                {
                    if (!bindingMap.Contains(definition))
                        bindingMap.Insert(definition, binding, group);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region MSR functions

        /// <summary>
        /// With set true, writes linkFilePath into each project information parameter named like
        /// the link definition. With set false, reads the first non-blank value into it. If the
        /// shared parameter file or group cannot be read, the outer catch leaves linkFilePath as it
        /// was.
        /// </summary>
        private void getsetMSRLinkName(UIDocument m_doc, ExternalCommandData commandData, bool set, ref string linkFilePath)
        {
            try
            {
                Autodesk.Revit.DB.DefinitionFile sharedParameterFile = commandData.Application.Application.OpenSharedParameterFile();
                Autodesk.Revit.DB.DefinitionGroup services = sharedParameterFile.Groups.get_Item("RenleDor");
                Autodesk.Revit.DB.Definition structureDef = services.Definitions.get_Item("MSRLnkFile");
                ParameterSet paramSet = m_doc.Document.ProjectInformation.Parameters;
                string targetName = "";
                // If the definition is missing from the file, targetName stays empty and only a
                // parameter with an empty name would match.
                if (structureDef != null)
                    targetName = structureDef.Name;

                foreach (Parameter p in paramSet)
                {
                    if (p.Definition.Name == targetName)
                    {
                        try
                        {
                            if (set)
                            {
                                // Write mode does not break, so every parameter with the matching
                                // name receives the same path.
                                p.Set(linkFilePath);

                            }
                            else
                            {
                                linkFilePath = p.AsString();
                                // A blank value does not stop the read, and the search continues.
                                // If nothing non-blank is found, the last value read remains.
                                if (!string.IsNullOrWhiteSpace(linkFilePath))
                                    break;
                            }
                        }
                        catch
                        {
                            // Not success: idle
                        }
                    }
                }

                // AsString can yield null for an unset value. It is normalised to an empty string
                // so callers always get text.
                if (linkFilePath == null)
                    linkFilePath = "";
            }
            catch { }
        }

        /// <summary>
        /// Invoked by the window through the SaveLinkDg delegate. Setting a parameter edits the
        /// model, so the write is wrapped in its own transaction.
        /// </summary>
        private void SaveLinkFileName(string MSRLnkFile)
        {
            // save file name to file property
            Transaction trans = new Transaction(m_doc.Document);
            trans.Start("Save RenleDor Revit Link Shared Parameters");
            getsetMSRLinkName(m_doc, m_revit, true, ref MSRLnkFile);
            trans.Commit();
        }

        /// <summary>
        /// Standalone export: asks for the output and log file names, optionally limits the export
        /// to the current selection, and calls ExportToRMS without revision numbers. Returns false
        /// on a cancelled dialog or a missing file name.
        /// </summary>
        private bool ExportRMSFile()
        {

            RevitToMS msExport = new RevitToMS();
            msExport.m_doc = m_doc;
            StartExportMSForm startForm = new StartExportMSForm();
            // The start form suggests kilonewtons and metres, and the same units are passed to
            // ExportToRMS below.
            string[] defaultUnits = { "kN", "m" };
            startForm.setDefaultUnits(defaultUnits);
            startForm.setInitialPath(m_doc.Document.PathName, m_doc.Document.Title);
            DialogResult dlgResult = startForm.ShowDialog(); //Show Start Export Form
            if (dlgResult != DialogResult.OK)
                return false;
            if (startForm.getMSFileName() == "" || startForm.getLogFileName() == "")
            {
                MessageBox.Show(MelriLixText.EnterNecessaryFileName);
                return false;
            }
            // The output and log paths are static on RevitToMS, so they are set before ExportToRMS
            // runs.
            RevitToMS.MSFile = startForm.getMSFileName();
            RevitToMS.Logfilepath = startForm.getLogFileName();
            List<ElementId> itemIds = new List<ElementId>();
            // When the selected-elements option is off, itemIds stays empty and the flag passed
            // below tells the exporter not to filter.
            if (startForm.getExpSelElm())
            {
                foreach (ElementId id in m_doc.Selection.GetElementIds())
                {
                    itemIds.Add(id);
                }
            }

            // process the information into a .MS file
            return msExport.ExportToRMS(m_revit, "m", "kN", startForm.getExpSelElm(), itemIds, 0, 0, false);
        }

        /// <summary>
        /// Link export: converts the stored integer ids to ElementIds only when selElems is set. It
        /// passes both revision counters and true as the last argument, where ExportRMSFile passes
        /// zeros and false.
        /// </summary>
        private bool SendChangesToLink(string exchngFile, bool selElems, int[] selIds, int revitRevNoImportedtoMS, int revitRevNo)
        {

            RevitToMS msExport = new RevitToMS();
            msExport.m_doc = m_doc;
            msExport.LinkFile = exchngFile;
            List<ElementId> itemIds = new List<ElementId>();
            if (selElems)
            {
                for (int i = 0; i < selIds.Length; i++)
                {
                    // Stored link ids are plain integers, so each is rebuilt as an ElementId. An
                    // id whose element was deleted is still passed on.
                    ElementId itemid = new ElementId(selIds[i]);
                    itemIds.Add(itemid);
                }
            }
            return msExport.ExportToRMS(m_revit, "m", "kN", selElems, itemIds, revitRevNoImportedtoMS, revitRevNo, true);
        }

        /// <summary>
        /// Link import: changedIDs is passed by ref, and the importer can replace it with a longer
        /// array. Execute relies on new pairs being appended after the old count.
        /// </summary>
        private bool GetChangesFromLink(string exchngFile, bool selElems, int[] selIds, int rvtRevNoImportedtoMS, int MSRevNo, bool NewModel, ref int[] changedIDs)
        {
            MSToRevitModelLink msImport = new MSToRevitModelLink();
            msImport.RevitApp = m_revit.Application;
            msImport.LinkName = exchngFile;
            return msImport.ImportFromMSR(m_doc, true, "", NewModel, rvtRevNoImportedtoMS, MSRevNo, selElems, selIds, ref changedIDs);
        }

        /// <summary>
        /// Builds a new model from a standalone exchange file. It runs only when the model held no
        /// structural family instances at command start, and it passes link mode off, zero
        /// revisions and no selection.
        /// </summary>
        private bool ImportMSRFile(string MSRFile, bool NewModel)
        {

            MSToRevitModelLink msImport = new MSToRevitModelLink();
            // Importing into a model that already holds structural elements is refused with a
            // message, and false is returned without touching the model.
            if (NewModel == false)
            {
                MessageBox.Show("There are existing elements in the Revit model.  Must be a blank\nnew file to create a new Revit model from an MSR file.", "RenleDor Revit Import");
                return false;
            }
            msImport.RevitApp = m_revit.Application;
            int[] changedIDs = null;
            return msImport.ImportFromMSR(m_doc, false, MSRFile, true, 0, 0, false, null, ref changedIDs);

        }

        #endregion
        #region common functions



        /// <summary>
        /// Returns the picked structural ids, the previous ids if the pick is cancelled, and null
        /// on any other failure or an empty pick. The previous ids are preselected.
        /// </summary>
        private int[] GetCurSelIDs(int[] existSelIds)
        {

            ArrayList itemIds = new ArrayList();
            IList<Reference> initialSelection = new List<Reference>();

            // Previously selected ids whose elements no longer exist are dropped, so the
            // preselection only contains live elements.
            if (existSelIds != null)
            {
                if (existSelIds.Length > 0)
                {

                    for (int idIdx = 0; idIdx < existSelIds.Length; idIdx++)
                    {
                        int itemId = existSelIds[idIdx];
                        ElementId id = new ElementId(itemId);
                        Element element = m_doc.Document.GetElement(id);
                        if (element != null)
                        {
                            Reference rf = new Reference(element);
                            initialSelection.Add(rf);
                        }
                    }
                }
            }
            
            try
            {
                // The filter limits picking by category, and the initial references preselect the
                // previous link selection in the view.
                IList<Reference> sel = m_doc.Selection.PickObjects(ObjectType.Element, new StructuralSelectionFilter(),"Please select elements to be included in the Link", initialSelection);
                foreach (Reference r in sel)
                {
                    Element elem = m_doc.Document.GetElement(r.ElementId);
                    // A second check keeps only structural family instances, since the filter
                    // tests category alone.
                    if (elem is FamilyInstance inst && inst.StructuralType != StructuralType.NonStructural)
                        itemIds.Add(elem.Id.IntegerValue);
                }
            }
            catch (Exceptions.OperationCanceledException)
            {
                // Pressing Escape returns the array passed in, which Execute supplies as a clone,
                // so the stored selection is unchanged.
                return existSelIds;
            }
            catch 
            {
                return null;
            }
            // An empty pick yields null rather than an empty array, which clears the link
            // selection in Execute.
            if (itemIds.Count > 0)
            {
                // ToArray with typeof(int) produces a boxed Array that the as-cast turns into
                // int[].
                return itemIds.ToArray(typeof(int)) as int[];
            }
            return null;
        }

        /// <summary>
        /// A model counts as new when it has no structural family instance. For example, a model
        /// with only non-structural instances returns true, and one structural column makes it
        /// false.
        /// </summary>
        public bool isNewModel()
        {
            // structural frame member
            ElementClassFilter beamFilter = new ElementClassFilter(typeof(FamilyInstance));

            FilteredElementCollector collector = new FilteredElementCollector(m_doc.Document);
            collector.WherePasses(beamFilter);

            // The loop returns at the first structural instance found, so only a fully
            // non-structural model reaches the final true.
            IList<Element> instances = collector.OfClass(typeof(FamilyInstance)).ToElements();
            foreach (Element element in instances)
            {
                FamilyInstance inst = element as FamilyInstance;
                if (inst != null && inst.StructuralType != StructuralType.NonStructural)
                    return false;
            }
            return true;

        }
        #endregion
    }
    /// <summary>
    /// Selection filter used by GetCurSelIDs. It admits elements whose category id is in the fixed
    /// list and accepts every reference on those elements.
    /// </summary>
    class StructuralSelectionFilter : ISelectionFilter
    {
        // structural columns, structural foundations (-2001300) and structural framing
        static int[] _categories = { (int)BuiltInCategory.OST_StructuralColumns, -2001300, (int)BuiltInCategory.OST_StructuralFraming };
        /// <summary>
        /// Built once from the static array and shared by every filter instance for category
        /// lookups.
        /// </summary>
        static List<int> _list = new List<int>(_categories);
        public bool AllowElement(Element e)
        {
            // Elements without a category are rejected before the id lookup, so the lookup never
            // touches a null Category.
            return e.Category != null && _list.Contains(e.Category.Id.IntegerValue);
        }

        /// <summary>
        /// Always true, so any reference on an allowed element can be picked, and filtering happens
        /// only in AllowElement.
        /// </summary>
        public bool AllowReference(Reference r, XYZ p)
        {
            return true;
        }
    }
}
