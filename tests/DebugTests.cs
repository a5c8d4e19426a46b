/*
 * Checks the Downloader trace end to end. It plants two dated logs, opens the trace, writes one
 * message per level at the starting DebugLevel and at a lowered one, then closes the trace and
 * reads the single new DownloaderTrace file.
 */
using System;
using System.IO;
using System.Linq;
using DorvaVex;
using Downloader;
using Xunit;
using Debug = Downloader.Debug;

namespace Tests
{
    public class DebugTests
    {
        [Fact]
        public void TraceWritesTheLevelsThatDebugLevelAllowsAndDeletesOldLogs()
        {
            Directory.CreateDirectory(Globals.TracePath);
            // A log 40 days old is expected to be deleted when the trace opens, one 5 days old to
            // stay.
            var oldLog = Globals.TracePath + @"\old (" + DateTime.Now.AddDays(-40).ToString(CommonGlobals.LogFileDateFormat) + ").txt";
            var recentLog = Globals.TracePath + @"\recent (" + DateTime.Now.AddDays(-5).ToString(CommonGlobals.LogFileDateFormat) + ").txt";
            File.WriteAllText(oldLog, "");
            File.WriteAllText(recentLog, "");

            Debug.InitialiseTrace();
            try
            {
                Debug.DebugMessage(Debug.debug_info, "info message");
                Debug.DebugMessage(Debug.debug_warning, "warning message");
                Debug.DebugMessage(Debug.debug_custom_trace, "trace message");
                // With DebugLevel 2 a level-3 message needs a level above 2, so the warning
                // written next must not appear.
                CommonGlobals.DebugLevel = Debug.debug_info;
                Debug.DebugMessage(Debug.debug_warning, "hidden message");
            }
            finally
            {
                // Level 4 lets every level through, including the custom trace.
                CommonGlobals.DebugLevel = Debug.debug_custom_trace;
                Debug.DisposeDebug();
            }

            // Single fails if opening the trace left more than one file matching the pattern.
            var trace = File.ReadAllText(Directory.GetFiles(Globals.TracePath, "DownloaderTrace (*").Single());
            Assert.Contains("-2- info message", trace);
            Assert.Contains("-3- warning message", trace);
            Assert.Contains("-4- trace message", trace);
            Assert.DoesNotContain("hidden message", trace);
            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(recentLog));
        }
    }
}
