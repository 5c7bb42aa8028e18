using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Diagnostics;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace MelriLix
{
    /// <summary>
    /// Drives one export: opens a Revit transaction, picks the output and log file names, finds a
    /// family library path, runs the exporter, then logs and shows its summary.
    /// </summary>
    public class RevitToMS
    {
        public string LinkFile = "";

        /// <summary>
        /// Static so the output and log paths persist between exports; getLogFilePath returns the
        /// log path set by the last run.
        /// </summary>
        static public string MSFile = "";
        static public string Logfilepath="";	
        static public string DisplayUnitType = "";
        
		public UIDocument m_doc = null;
		public static UnitConversionFactors unitConversion = null;

        // Take these from the last export
        public static string getLogFilePath()
        {
            return Logfilepath;
        }

        /// <summary>
        /// m_doc must be set before calling. Returns false if the user declines to overwrite or if
        /// gathering or writing data fails, and true only after the summary dialog closes.
        /// </summary>
        public bool ExportToRMS(ExternalCommandData revit, String lengthUnit, String forceUnit, bool SelElems, List<ElementId> selIdList, int revitRevNoImportedtoMS, int RevitrevNo, bool MSRLink)
        {
	        Transaction trans = new Transaction(m_doc.Document);
	        trans.Start("Export to RenleDor");
			RevitToMS.unitConversion = new UnitConversionFactors(lengthUnit, forceUnit);

	        string sFilename = "";

            if (MSRLink)
            {
                // Name file with Revit revision number
                // Export this model so the "current" revision is 1 greater then the "last" revit revision we imported from so we don't overwrite
                    if (revitRevNoImportedtoMS >= RevitrevNo)
                    {
                        // Bumps the revision when the last imported revision is not below it. For
                        // example, imported 4 and current 4 give revision 5, so the file of an
                        // imported revision is not overwritten.
                        RevitrevNo = RevitrevNo + 1;

                    }

                    string MSFileName = LinkFile.Substring(0, LinkFile.Length - 6); //Get rid of .rmslink on the end of LinkFile          
                    // Both names are built from the same stem plus the revision, e.g. stem +
                    // "5.RMS" and stem + "5Revit Export.log".
                    MSFile = MSFileName + RevitrevNo.ToString() + ".RMS";
                    Logfilepath = MSFileName + RevitrevNo.ToString() + "Revit Export.log";
            }
            else
            {
                // Outside link mode, MSFile keeps whatever value it already holds. Answering No
                // rolls back the transaction and nothing is written.
                if (File.Exists(MSFile))
                {
                    DialogResult dr = MessageBox.Show(String.Format(MelriLixText.OverWriteFile, MSFile), MelriLixText.ExistingFile, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                    if (dr == System.Windows.Forms.DialogResult.No)
                    {
                        trans.RollBack();
                        return false;
                    }
                }

            }
          
            sFilename = MSFile;

            String structLocation = "";

            // Retrieve information about the Revit application
            IDictionary<String, String> oDic = revit.Application.Application.GetLibraryPaths();

            // Search the dictionary for the 'metric library'
            var enumerator = oDic.GetEnumerator();
            bool bFound = false;
            //try to find Metric Library
            while (enumerator.MoveNext())
            {
                // The key must match exactly, including case, and the first match wins.
                if (enumerator.Current.Key == "Metric Library")
                {
                    structLocation = enumerator.Current.Value.ToString();
                    bFound = true;
                    break;
                }
            }

            // If you haven't found proper library then take another one if exists and notify the user.
            if (!bFound)
            {

                MessageBox.Show("RenleDor was unable to find a Metric Library path. It will now attempt to use any available library path. Please check your path settings under File > Options > File Locations > Places");
                //verify it is regular library
                enumerator = oDic.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Unlike the first search, this key is trimmed before it is compared.
                    if (enumerator.Current.Key.Trim() == "Library") //Revit 2020 uses "Library" instead of "Imperial Library"
                    {
                        structLocation = enumerator.Current.Value.ToString();
                        bFound = true;
                        break;
                    }
                }
            }

            // Notify if neither library path can be found
            if (!bFound)
            {

                // The export still goes on, with an empty library path.
                MessageBox.Show("RenleDor been unable to find any Library path. Please check your path settings under File > Options > File Locations > Places");

            }
            // Fill version number
            // First 4 characters of version should be the model version (the result is a string)
            String sRevVersion = revit.Application.Application.VersionNumber.Substring(0, 4);

			// Set up the logging
			Trace.Listeners.Clear();
			// Existing listeners are cleared first so the trace goes only to this export's log
			// file.
			MSTraceListener listener = new MSTraceListener(Logfilepath);					
			Trace.Listeners.Add(listener);
			
			Trace.WriteLine(MelriLixText.StartExportToMS);
		
			// Create ExportToMS and call the Export routine (UIDocument, FilePATH, Export Version, RevitFileName)
			ExportToMS etms = new ExportToMS(revit.Application.ActiveUIDocument, sFilename, "15.02.01", "", forceUnit, lengthUnit, SelElems, selIdList, 0, 0, structLocation, sRevVersion);

            // Get information about the revit elements (in OMU)
            bool bGetElementDataSuccess = etms.getElementData();

            bool bReturnResult = false;

            if (bGetElementDataSuccess)
            {
                 bReturnResult = etms.writeRevitModelToMS();
             }

			if (!bReturnResult)
			{
                trans.Commit();
				return false;
			}

			string[] toSummary = etms.getSummaryInfo();

			ExportSummaryForm esf = new ExportSummaryForm();
			
			// The summary form's title doubles as the log heading, so the form is created before
			// the log is written.
			Trace.Write(string.Format("{0}{1}{2}", "\r\n", esf.Text + ":", "\r\n"));
			foreach(string summary in toSummary)
			{
				Trace.Write(string.Format("{0}{1}{2}", "    ", summary, "\r\n"));
			}
			Trace.Write(string.Format("{0}{1}{2}", "    ", "", "\r\n"));
			
			
			Trace.WriteLineIf(bReturnResult, MelriLixText.ExportedToMSComplete + "\n");
			Trace.WriteLineIf(!bReturnResult, MelriLixText.ExportedToMSFailed + "\n");
			Trace.Flush();
			// The log is closed before the modal dialog blocks.
			Trace.Close();
			
			esf.updateSummaryInfo(toSummary);
			esf.ShowDialog();

            trans.Commit();

            return true;
         }
    }
}
