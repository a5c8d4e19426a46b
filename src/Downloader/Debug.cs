using System;
using System.IO;
using System.Threading;
using DorvaVex;

namespace Downloader
{
    /// <summary>
    /// The Downloader's trace. The levels and DebugMessage are declared here again, because
    /// "using static Downloader.Debug" imports only members declared in this class.
    /// </summary>
    public class Debug : DebugBase
    {
        public const short debug_error = DorvaVex.Debug.debug_error;
        public const short debug_info = DorvaVex.Debug.debug_info;
        public const short debug_warning = DorvaVex.Debug.debug_warning;
        public const short debug_custom_trace = DorvaVex.Debug.debug_custom_trace;

        public static new void DebugMessage(short Level, string dbMessage)
        {
            DebugBase.DebugMessage(Level, dbMessage);
        }

        /// <summary>
        /// Opens the dated trace file in Globals.TracePath. DisposeDebug closes it again.
        /// </summary>
        public static void InitialiseTrace()
        {
            try
            {
                myCurrentTracePath = Globals.TracePath;
                if (!Directory.Exists(myCurrentTracePath))
                {
                    Directory.CreateDirectory(myCurrentTracePath);
                }
                myCurrentLogFile = string.Concat(myCurrentTracePath, @"\DownloaderTrace", CommonGlobals.LogFileDateSuffix);
                msgBoxTitle = CommonGlobals.ProductName;
                sem = new SemaphoreSlim(1);

                InitialiseTraceBase();
            }
            catch (Exception ex)
            {
                ErrorBoxForInitialise(ex);
            }
        }
    }
}
