/*
 * Appends an exception report to a fixed text file under ProgramData, creating the file if needed.
 * The report gives the time, message, stack trace, source and target method between separator
 * lines.
 */
using System;
using System.IO;

namespace MelriLix
{
    class Log
    {
        public static void Error(Exception ex)
        {
            // The time uses day before month and a 12-hour clock with an AM/PM marker.
            string message = string.Format("Time: {0}", DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss tt"));
            message += Environment.NewLine;
            message += "-----------------------------------------------------------";
            message += Environment.NewLine;
            message += string.Format("Message: {0}", ex.Message);
            message += Environment.NewLine;
            message += string.Format("StackTrace: {0}", ex.StackTrace);
            message += Environment.NewLine;
            message += string.Format("Source: {0}", ex.Source);
            message += Environment.NewLine;
            message += string.Format("TargetSite: {0}", ex.TargetSite.ToString());
            message += Environment.NewLine;
            message += "-----------------------------------------------------------";
            message += Environment.NewLine;

            // StreamWriter creates the file but not its folder, so the directory must already
            // exist; an I/O failure here propagates to the caller.
            string path = @"C:\ProgramData\RenleDor\Revit Error Log.txt";

            // Passing true opens the file in append mode, so reports accumulate across runs.
            using (StreamWriter writer = new StreamWriter(path, true))
            {
                writer.WriteLine(message);
                writer.Close();
            }
        }
    }
}
