using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace DorvaVex
{
    /// <summary>
    /// Provides static tracing shared by all subclasses. A subclass fills the log file, trace
    /// folder and title fields, then calls InitialiseTraceBase, which opens the file for appending,
    /// attaches it to Trace and the console to Debug, writes a first line and prunes old logs.
    /// DebugMessage then sends each message, by level, to a message box, the file listener or both,
    /// and the semaphore can serialise this. DisposeDebug detaches and disposes the listeners and
    /// the stream. All state is static, so every subclass shares one log.
    /// </summary>
    public abstract class DebugBase
    {
        protected static string myCurrentLogFile = string.Empty;
        protected static string myCurrentTracePath = string.Empty;
        protected static string msgBoxTitle = string.Empty;
        /// <summary>
        /// Like CommonGlobals.DebugMe, this makes info messages also pop up a box.
        /// </summary>
        protected static bool debugMeInstance;
        protected static FileStream myTraceLog;
        protected static TextWriterTraceListener myListener = null;
        protected static TextWriterTraceListener myConsoleListener = null;
        protected static BooleanSwitch myBoolSwitch = null;
        protected static TraceSwitch myTraceSwitch = null;
        /// <summary>
        /// When set, DebugMessage waits on it before writing and releases it afterwards, so
        /// concurrent callers write one at a time. Left null, no locking happens.
        /// </summary>
        protected static SemaphoreSlim sem = null;

        protected static void InitialiseTraceBase()
        {
            // Throws if myCurrentLogFile is empty or the file can't be opened, for example when
            // another process holds it.
            myTraceLog = new FileStream(myCurrentLogFile, FileMode.Append);
            myListener = new TextWriterTraceListener(myTraceLog);

            // AutoFlush sends each Trace write to the file at once, so a crash loses no buffered
            // lines.
            Trace.AutoFlush = true;
            Trace.Listeners.Add(myListener);

            myConsoleListener = new TextWriterTraceListener(Console.Out);
            System.Diagnostics.Debug.Listeners.Add(myConsoleListener);
            System.Diagnostics.Debug.AutoFlush = true;

            DebugMessage(Debug.debug_custom_trace, "Trace for Debugging initialized successfully.");

            // This runs after the listener is attached, so the file count and any pruning error
            // land in the new log.
            ClearOldDebugFiles();
        }

        protected static void ErrorBoxForInitialise(Exception ex)
        {
            MessageBox.Show("Error Initialising Trace for Debugging. " + System.Environment.NewLine + "The Calvarix folder or Trace file may be opened :- " + ex.Message, msgBoxTitle);
        }

        /// <summary>
        /// Deletes log files that are more than 30 days old.
        /// </summary>
        private static bool ClearOldDebugFiles()
        {
            try
            {
                String[] logFilePathArr = Directory.GetFiles(myCurrentTracePath);
                Array.Sort(logFilePathArr);

                DebugMessage(Debug.debug_warning, logFilePathArr.Length + " Log files found");

                foreach (var filepath in logFilePathArr)
                {
                    // Strips the folder so that only the file name is searched for brackets, for
                    // example "\Log (01-02-24).txt".
                    string filename = filepath.Replace(myCurrentTracePath, "");

                    // With no "(" start becomes 0. With no ")" as well, numChars goes negative,
                    // Substring throws, and the inner catch skips the file.
                    int start = filename.IndexOf("(") + 1,
                        numChars = filename.IndexOf(")") - start;

                    string dateString;

                    try
                    {
                        dateString = filename.Substring(start, numChars);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Bracketed text that is not a dd-MM-yy date throws here. The outer catch then
                    // ends the whole pass and returns false.
                    var logFileDate = DateTime.ParseExact(dateString, CommonGlobals.LogFileDateFormat, System.Globalization.CultureInfo.InvariantCulture);

                    // Compares whole days. A file dated 1 March survives on 31 March (30 days) and
                    // is deleted from 1 April (31 days).
                    if ((DateTime.Now - logFileDate).Days > 30)
                    {
                        File.Delete(filepath);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                DebugMessage(Debug.debug_info, "Error in ClearOldDebugFiles : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Provides a trace message in listener and shows a messagebox
        /// </summary>
        /// <param name="Level">The level of debug messagebox and below</param>
        /// <param name="dbMessage">The message to debug and write to log listener</param>
        public static void DebugMessage(short Level, string dbMessage)
        {
            try
            {
                if (sem != null) sem.Wait();

                switch (Level)
                {
                    // Errors always show a warning box, whatever the DebugLevel, and are not
                    // written to the log.
                    case Debug.debug_error:

                        MessageBox.Show(dbMessage, msgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        break;

                    case Debug.debug_info:

                        if (CommonGlobals.DebugMe || debugMeInstance)
                        {
                            MessageBox.Show(dbMessage, msgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        // Info lines are tagged "-2-", warnings "-3-" and custom traces "-4-".
                        // Each is written only when DebugLevel passes its threshold and
                        // InitialiseTraceBase has created the listener.
                        if (CommonGlobals.DebugLevel > Debug.debug_error && myListener != null)
                        {
                            myListener.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + " -2- " + dbMessage);
                        }

                        break;

                    case Debug.debug_warning:

                        if (CommonGlobals.DebugLevel > Debug.debug_info && myListener != null)
                        {
                            myListener.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + " -3- " + dbMessage);
                        }

                        break;

                    case Debug.debug_custom_trace:

                        if (CommonGlobals.DebugLevel > Debug.debug_warning && myListener != null)
                        {
                            myListener.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + " -4- " + dbMessage);
                        }

                        break;
                }
                if (myListener != null) myListener.Flush();
            }
            catch (Exception e)
            {
                // A failed write is reported in a box rather than thrown, so logging never breaks
                // the caller.
                MessageBox.Show("Error writing Trace : " + e.Message, msgBoxTitle);
            }
            finally
            {
                // The release runs even after a failure, so one bad write doesn't leave the
                // semaphore held.
                if (sem != null) sem.Release();
            }
        }

        public static void DisposeDebug()
        {
            // This line is logged first, while the file listener is still attached.
            DebugMessage(Debug.debug_custom_trace, "Debug Dispose");
            try
            {
                Trace.Listeners.Remove(myListener);
                System.Diagnostics.Debug.Listeners.Remove(myConsoleListener);
                myListener.Dispose();
                myTraceLog.Dispose();
                myConsoleListener.Dispose();
                sem.Dispose();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error DisposeDebug() : " + e.Message, msgBoxTitle);
            }
        }
    }
}
