/*
 * Imports a RenleDor MSR file into the open Revit document. ImportFromMSR derives the revised
 * file, comparison base and log paths, rejects files whose *VERSION differs, and sends Trace
 * output to the log held in the shared RevitToMS.Logfilepath. It loads base and revised mapping
 * and model data into an MSToDataModel and lets AnalyticalModelUpdate change the model. In link
 * mode it also appends changed ids to the caller's array and writes a new comparison file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;

namespace MelriLix
{
    /// <summary>
    /// Revit Model Link to an imported RenleDor design model
    /// </summary>
    public class MSToRevitModelLink
    {
        /// <summary>
        /// Must be set through RevitApp before ImportFromMSR runs, because the import reads the
        /// Revit version from it.
        /// </summary>
        private Autodesk.Revit.UI.UIApplication m_revit;
        /// <summary>
        /// Used only in link mode, where its last six characters are dropped, so it must then be at
        /// least that long.
        /// </summary>
        public string LinkName;

        /// <summary>
        /// Revit application
        /// </summary>
        public Autodesk.Revit.UI.UIApplication RevitApp
        {
            get { return m_revit; }
            set { m_revit = value; }
        }
        ExportMSProgressForm m_progressBarForm = new ExportMSProgressForm();
        /// <summary>
        /// processing window Form
        /// </summary>
        public ExportMSProgressForm ImportProgressForm
        {
            get { return m_progressBarForm; }
        }
        /// <summary>
        /// Create/update a Revit building model from a RenleDor *.MSR file
        /// </summary>
        /// <param name="msrFile">The MSR file to import</param>
        ///  <param name="NewModel">Does a new Revit model need to be created</param>
        /// <returns>True is successful and false otherwise</returns>
        public bool ImportFromMSR(UIDocument uiDoc, bool MSRLink, string msrFile,
             bool NewModel, int revitRevNoImportedtoMS, int MSRevNo, bool selElems, int[] selIds, ref int[] changedIDs)
        {
            bool converted = false;
            string compareToFile = "";

            if (MSRLink)
            {
                // For example, a trimmed "Model" with MSRevNo 3 gives "Model3.MSR" and the log
                // "Model3Revit Update.log".
                string link = LinkName.Substring(0, LinkName.Length - 6);
                msrFile = link + MSRevNo.ToString() + ".MSR";
                RevitToMS.Logfilepath = link + MSRevNo.ToString() + "Revit Update.log";
                
                if (!NewModel)
                {
                    // A zero Revit revision uses the previous MSR revision as the base, e.g.
                    // "Model2.MSR"; otherwise the base is the RMS file of that Revit revision.
                    if (revitRevNoImportedtoMS == 0)
                    {
                        compareToFile = link + (MSRevNo - 1).ToString() + ".MSR";
                    }
                    else
                    {
                        compareToFile = link + revitRevNoImportedtoMS.ToString() + ".RMS";
                    }

                    // A missing base stops the import before the log is opened or any data is
                    // read.
                    if (!File.Exists(compareToFile))
                    {
                        MessageBox.Show("The base comparison file " + compareToFile +
                            "\ndoes not exist. No update will be performed.","RenleDor Revit Exchange");
                        return false;
                    }
                }
            }
            else
            {
                // Here compareToFile stays empty, and "Model.MSR" gives the log "ModelRevit
                // Update.log".
                RevitToMS.Logfilepath = msrFile.Substring(0, msrFile.Length - 4) + "Revit Update.log";
            }

            int mscap = 150201;
            string mscname = "15.02.01";
            // This check runs before the log opens, so a rejected file leaves no log.
            if (!CheckMSRFileVerNo(msrFile, mscap))
            {
                MessageBox.Show("The file " + msrFile + "\n version is not compatible with version " +
                    mscname + " of the RenleDor Revit Link Manager. No update/import will be performed.", "RenleDor Revit Exchange");
                return false;
            }

            // Clearing every listener sends the rest of the import's Trace output only to the log
            // file; timestamps are written by hand because this listener adds none.
            Trace.Listeners.Clear();
            TextWriterTraceListener logFileListener = new TextWriterTraceListener(RevitToMS.Logfilepath);
            Trace.Listeners.Add(logFileListener);
            Trace.WriteLine(String.Format("{0:G} {1}", DateTime.Now, MelriLixText.StartUpdateRevit));

            m_progressBarForm.Text = MelriLixText.ImportMSAndUpdateRevit;
            m_progressBarForm.ProgressBarLabelTitle = MelriLixText.UpdateRevitModel;

            MSToDataModel converter = new MSToDataModel();
            converter.SelEms = selElems;
            converter.SelEmIDs = selIds;
            converter.Doc = uiDoc;
            // Each read overwrites converted, so only the last one decides whether the finish or
            // fail line is logged.
            converted = converter.ReadOrigMelriLixMappingData(compareToFile);
            converted = converter.ReadRevisedMelriLixMappingData(msrFile);
            converted = converter.ReadOriginalMsData(compareToFile);
            converted = converter.ReadRevisedMSData(msrFile);
            string revitVersion = m_revit.Application.VersionNumber.Substring(0, 4);
            AnalyticalModelUpdate updater = new AnalyticalModelUpdate(
                this, uiDoc, converter, true, true, true, true, true, NewModel, revitVersion);
            
            // On failure the log is closed and no summary is shown.
            if (!updater.UpdateModelWithRevisedMSMember())
            {
                Trace.Close();
                return false;
            }

            if (MSRLink)
            {
                // record changed IDs
                int[] changed = updater.changedIDsArr();

                // New IDs are appended to the caller's array, even an empty one. A null changedIDs
                // is left as it is.
                if (changed != null && changed.Length != 0 && changedIDs != null)
                {
                    // append the changed list IDs
                    int oldLength = changedIDs.Length;
                    // Resize hands a longer array back through the ref parameter; two old ids plus
                    // three changed ones give length five, filled at indices 2 to 4.
                    Array.Resize(ref changedIDs, changedIDs.Length + changed.Length);

                    for(int i=0; i<changed.Length; i++)
                    {
                        changedIDs[i + oldLength] = changed[i];
                    }
                }

                // This happens only in link mode and only after a successful update.
                updater.WriteNewMSRComparefile(msrFile);
            }

            ExportSummaryForm summaryForm = new ExportSummaryForm();
            summaryForm.Text = MelriLixText.UpdateSummary;
            string[] info = updater.BuildUpdateSummary();
            // BuildUpdateSummary must return at least four entries, since the fourth is replaced.
            info[3] = "Check the Log file for more details\r\n\t" + RevitToMS.Logfilepath;

            Trace.WriteLine(String.Format("\r\n{0}", MelriLixText.UpdateSummary + ":"));
            foreach (string parm in info)
                Trace.WriteLine(String.Format("    {0}", parm));
            Trace.WriteLineIf(converted, String.Format("{0:G} {1}\n", DateTime.Now, MelriLixText.FinishUpdateRevit));
            Trace.WriteLineIf(!converted, String.Format("{0:G} {1}\n", DateTime.Now, MelriLixText.FailUpdateRevit));
            Trace.Flush();
            Trace.Close();

            // The log is already closed when the modal summary appears.
            summaryForm.updateSummaryInfo(info);
            summaryForm.ShowDialog();

            return true;
        }
        /// <summary>
        /// Check the MSR file version number conforms to current Revit Link Version
        /// </summary> 
        /// <param name="MSRFileName">A MasterSereis *.MSR file </param>
        /// <param name="CurFileVerNo">The current file version number </param>
        /// <returns>True if file version is compatible </returns>
        private bool CheckMSRFileVerNo(string MSRFileName, int CurFileVerNo)
        {
            // Splitting on CR and LF separately leaves an empty entry after each CRLF line break.
            StreamReader reader = new StreamReader(MSRFileName);
            string FileContent = reader.ReadToEnd();
            reader.Close();
            string[] strContent = FileContent.Split("\r\n".ToCharArray());

            // Stays zero when there is no *VERSION line, so the check then fails.
            int MSRFileVerNo = 0;
            for (int i = 0; i < strContent.Length; i++)
            {
                //for RenleDor to Revit, check version no
                if (strContent[i].Trim() == "*VERSION")
                {
                    //get version no. for this revit link
                    if(!strContent[i + 1].Contains("."))
                    {
                        i++;
                    }
                    // For example, "15.02.01" loses its dots and parses to 150201, the value
                    // ImportFromMSR expects.
                    string mscapnoWithDecimal = strContent[i + 1].Replace(".", "");
                    MSRFileVerNo = int.Parse(mscapnoWithDecimal);
                    break;
                }
            }
            if (MSRFileVerNo != CurFileVerNo)
            {
                return false;
            }
            return true;
        }

    }
}
