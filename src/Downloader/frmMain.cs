/*
 * Runs the whole update in a small progress window. When the form is first shown, frmMain_Shown
 * opens the trace and loads the proxy settings. It asks the user unless Program.SilentMode is set,
 * and stops early when Globals.AreWeUpToDate says so. Otherwise it takes the newest entry of the
 * server's version list, Download streams that installer into Globals.DownloadLocation while
 * moving the progress bar, and msiexec is started on the saved file. SetStatus shows each step in
 * the label and the trace, and the closing form disposes the trace that frmMain_Shown opened.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using static Downloader.Debug;

namespace Downloader
{
    public partial class frmMain : Form
    {
        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The whole update job: ask, compare the versions, download the newest installer and hand
        /// it to Windows Installer. The window closes when it is done or has failed.
        /// </summary>
        private void frmMain_Shown(object sender, EventArgs e)
        {
            // Opened before the try so the catch below can write to the trace; frmMain_FormClosed
            // disposes it again.
            Debug.InitialiseTrace();
            try
            {
                Globals.LoadProxyObj();

                // In silent mode the question is skipped and the update goes ahead; any answer but
                // Yes leaves at once, and the finally block still closes the window.
                if (!Program.SilentMode && MessageBox.Show("Check for a newer version now?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                SetStatus("Checking for a newer version...");
                if (Globals.AreWeUpToDate())
                {
                    SetStatus("The newest version is already installed.");
                    if (!Program.SilentMode) MessageBox.Show(lblStatus.Text, Text);
                    return;
                }

                var newestVersion = Environment.Current.NewestOnlineVersion;
                var installer = Download(newestVersion.url);

                SetStatus("Installing version " + newestVersion.name + "...");
                DorvaVex.ExternalProcess.Run("msiexec.exe", "/i \"" + installer + "\"");
            }
            catch (Exception ex)
            {
                // Errors are only written to the trace, so a failed check, download or install
                // ends with the window closing and nothing shown.
                DebugMessage(debug_error, ex.Message);
            }
            finally
            {
                // Runs on every way out of the try, after the catch has traced its message;
                // closing raises FormClosed, which disposes the trace.
                Close();
            }
        }

        /// <summary>
        /// Downloads the file at url into Globals.DownloadLocation under its own name, through the
        /// proxy of the proxy file, and returns its path.
        /// </summary>
        private string Download(string url)
        {
            var uri = new Uri(url);
            // Only the path part of the address names the file, so a query string is not part of
            // it: an address ending in /2.1.0.0.msi is saved as 2.1.0.0.msi.
            var fileName = Path.GetFileName(uri.LocalPath);
            var file = string.Concat(Globals.DownloadLocation, @"\", fileName);
            DebugMessage(debug_warning, "Downloading " + url + " to " + file);
            SetStatus("Downloading " + fileName + "...");

            var request = WebRequest.Create(uri);
            Globals.UseProxy(request);

            using (var response = request.GetResponse())
            using (var input = response.GetResponseStream())
            using (var output = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                var buffer = new byte[81920];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    // A length of -1 (not sent) or 0 leaves the bar as it is and avoids dividing
                    // by zero. Example: 40,960 of 81,920 bytes gives 40960 * 100 / 81920 = 50.
                    if (response.ContentLength > 0)
                    {
                        progressBar.Value = (int)(output.Length * 100 / response.ContentLength);
                    }
                    // The download runs on the UI thread, so DoEvents is what lets the bar repaint
                    // between reads.
                    Application.DoEvents();
                }
            }
            return file;
        }

        private void SetStatus(string text)
        {
            lblStatus.Text = text;
            DebugMessage(debug_warning, text);
            // Lets the label repaint before the next blocking step starts.
            Application.DoEvents();
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            Debug.DisposeDebug();
        }
    }
}
