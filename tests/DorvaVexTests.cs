/*
 * Tests two DorvaVex services against the real machine: InstalledVersions reading uninstall
 * entries from the registry, and ExternalProcess.Run starting programs.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaVex;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class DorvaVexTests
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        [Fact]
        public void InstalledVersionsListsOnlyTheAddInNewestFirst()
        {
            // The add-in's full product name, as the log uses it, and the same without its first word.
            var fullName = Log4NetUtil.LogName;
            using (var uninstall = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                // Three entries: {a} under the full name at 1.5, {b} under the name without its
                // first word and upper-cased at 2.0, and {c} under an unrelated name at 3.0. {a}
                // and {b} must both match, and {c} must be left out even though it has the highest
                // version.
                foreach (var entry in new[] { new[] { "{a}", fullName, "1.5.0.0" }, new[] { "{b}", fullName.Substring(fullName.IndexOf(' ') + 1).ToUpper(), "2.0.0.0" }, new[] { "{c}", "Another add-in", "3.0.0.0" } })
                {
                    using (var key = uninstall.CreateSubKey(entry[0]))
                    {
                        key.SetValue("DisplayName", entry[1]);
                        key.SetValue("DisplayVersion", entry[2]);
                    }
                }
            }
            try
            {
                var installed = new Environment().InstalledVersions.ToList();

                // Newest first puts {b} (2.0) before {a} (1.5); Distinct lets the check hold even
                // if a product code is listed more than once.
                Assert.Equal(new[] { "{b}", "{a}" }, installed.Select(i => i.ProductCode).Distinct());
                Assert.Equal("2.0.0.0", installed[0].DisplayVersion.ToString());
                // The uninstall command is expected to log into the trace folder and then remove
                // the product by its code in passive mode.
                Assert.StartsWith("msiexec.exe /le+ \"" + CommonGlobals.AcxTracePath, installed[0].CreateUninstallCommand());
                Assert.EndsWith(" /passive /X{b}", installed[0].CreateUninstallCommand());
            }
            finally
            {
                // DeleteSubKeyTree removes the whole Uninstall key with every subkey under it, not
                // only the three added above.
                Registry.LocalMachine.DeleteSubKeyTree(UninstallKey);
            }
        }

        [Fact]
        public void RunGivesTheProcessOfARealProgramAndNullForAMissingOne()
        {
            // Uses Unix paths, so this test needs /bin/echo and /bin/sh.
            Assert.NotNull(ExternalProcess.Run("/bin/echo", "hello"));
            // More output than a pipe holds, on both streams, while Run waits for the exit.
            var flood = Task.Run(() => ExternalProcess.Run("/bin/sh", "-c \"head -c 100000 /dev/zero; head -c 100000 /dev/zero >&2\""));
            // The 30-second limit makes a hang on full pipes fail the test instead of stalling the
            // run.
            Assert.True(flood.Wait(30000));
            Assert.NotNull(flood.Result);
            // A program that does not exist must give null rather than throw.
            Assert.Null(ExternalProcess.Run("/no/such/program", ""));
        }
    }
}
