using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using static Downloader.Debug;

namespace Downloader
{
#pragma warning disable CA1060 // Move pinvokes to native methods class
    /// <summary>
    /// Runs the downloader: it reads the command line, checks for internet access, then runs the
    /// main form. An exception from these steps goes to DebugMessage at error level, and the
    /// application then exits.
    /// </summary>
    static class Program
#pragma warning restore CA1060 // Move pinvokes to native methods class
    {
        /// <summary>
        /// Only Main sets this, when "/silent" is passed.
        /// </summary>
        public static bool SilentMode { get; private set; }
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                if (args != null)
                {
                    foreach (var arg in args)
                    {
                        // "/silent" matches in any letter case. Any other argument throws, so the
                        // form never opens and the usage text ends up in the error report.
                        if ("/silent".Equals(arg, StringComparison.OrdinalIgnoreCase)) SilentMode = true;
                        else
                        {
                            var sb = new StringBuilder();
                            sb.Append("unknown parameter: ");
                            sb.AppendLine(arg);
                            sb.AppendLine("/silent without request if to check for newer versions");

                            throw new ArgumentOutOfRangeException(sb.ToString());
                        }
                    }
                }
                

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.DoEvents();

                // Without a connection the program ends quietly, with no message.
                if (CheckConnection())
                {
                    Application.Run(new frmMain());
                }
            }
            catch (Exception e)
            {
                DebugMessage(debug_error, e.Message);
            }
            finally
            {
                Application.Exit();
            }
        }

        private static bool CheckConnection()
        {
            // Opening a response from a fixed public web address counts as being online. A
            // WebException means offline, while any other exception reaches Main's catch.
            WebClient webClient = new WebClient();
            try
            {
                using (webClient.OpenRead("http://www.google.com")) { }
                return true;
            }
            catch (WebException)
            {
                return false;
            }
            finally
            {
                webClient.Dispose();
            }
        }
    }
}
