using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DorvaVex;
using Downloader;
using Xunit;

namespace Tests
{
    public class frmMainTests
    {
        [Theory]
        [InlineData("1.0.0.0", true)]
        [InlineData("2.1.0.0", false)]
        public void SilentRunInstallsTheNewestVersionOnlyWhenItIsNewer(string installedVersion, bool installs)
        {
            // A msiexec.exe first on PATH that writes down its arguments.
            var msiexecFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var msiexec = Path.Combine(msiexecFolder, "msiexec.exe");
            // The script writes its arguments to a file named after itself plus ".args"; $0 is the
            // script's own path.
            File.WriteAllText(msiexec, "#!/bin/sh\nprintf '%s' \"$*\" > \"$0.args\"\n");
            Process.Start("chmod", "+x " + msiexec).WaitForExit();
            var path = System.Environment.GetEnvironmentVariable("PATH");
            // ':' is the Unix PATH separator, so this test, like the script and chmod above, needs
            // a Unix-like system.
            System.Environment.SetEnvironmentVariable("PATH", msiexecFolder + ":" + path);

            var installer = Encoding.ASCII.GetBytes("installer of 2.1.0.0");
            // Download names the file after the address path, so the server's /2.1.0.0.msi must
            // land here.
            var download = Globals.DownloadLocation + @"\2.1.0.0.msi";
            using (var server = new TestServer())
            {
                server.Answers["/versions.json"] = Encoding.UTF8.GetBytes("[{\"name\":\"2.1.0.0\",\"url\":\"" + server.Url + "/2.1.0.0.msi\"},{\"name\":\"1.0.0.0\",\"url\":\"" + server.Url + "/1.0.0.0.msi\"}]");
                server.Answers["/2.1.0.0.msi"] = installer;
                new Settings { ServerUrl = server.Url }.Save();
                DorvaVex.Environment.Current = new EnvironmentMock { InstalledVersions_ = new[] { new Installation(new Version(installedVersion)) } };
                // Silent mode skips both message boxes, so Application.Run returns once the form
                // closes itself.
                typeof(Program).GetProperty("SilentMode").SetValue(null, true);
                try
                {
                    Application.Run(new frmMain());

                    Assert.Equal(installs, File.Exists(download));
                    Assert.Equal(installs, File.Exists(msiexec + ".args"));
                    if (installs)
                    {
                        Assert.Equal(installer, File.ReadAllBytes(download));
                        // The quotes passed to Run only keep the path one argument, and $* joins
                        // the arguments with a space, so the file holds no quotes.
                        Assert.Equal("/i " + download, File.ReadAllText(msiexec + ".args"));
                    }
                }
                finally
                {
                    System.Environment.SetEnvironmentVariable("PATH", path);
                    File.Delete(download);
                    Settings.ConfigFile().Delete();
                    DorvaVex.Environment.Reset();
                }
            }
        }
    }
}
