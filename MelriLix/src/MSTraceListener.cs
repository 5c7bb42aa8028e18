using System;
using System.Diagnostics;

namespace MelriLix
{
    /// <summary>
    /// Trace listener class writes log messages to file with date and time
    /// </summary>
    class MSTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// Create a listener writing to the given log file
        /// </summary>
        /// <param name="traceFileName">Log file name</param>
        public MSTraceListener(string traceFileName):base(traceFileName) 
        { 
        }
        /// <summary>
        /// Write log message with date and time
        /// </summary>
        /// <param name="message">trace message</param>
        /// <seealso cref="System.Diagnostics.TextWriterTraceListener.WriteLine(string)"/>
        public override void WriteLine(string message)
        {
            // Each line gets a timestamp, e.g. "3/7/2021 02:05:09 PM: message".
            base.WriteLine(String.Format("{0}: {1}",
               DateTime.Now.ToString("M/d/yyyy hh:mm:ss tt"), message));
        }
    }
}
