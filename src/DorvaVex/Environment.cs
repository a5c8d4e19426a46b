using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace DorvaVex
{
    /// <summary>
    /// Reads installation facts from the Windows registry. InstalledVersions scans the 64-bit and
    /// 32-bit views of the machine's uninstall keys for entries whose display name matches one of
    /// the product names. InstallationDirectory follows the COM class registration to the folder of
    /// the registered assembly. The instance members are virtual so that EnvironmentMock can
    /// replace them, and the instance is reached through EnvironmentBase's Current.
    /// </summary>
    public class Environment : EnvironmentBase<Environment>
    {
        public const string OurProgId = "{0A464147-8172-4332-A345-0BCDB647C7C1}";

        public virtual IEnumerable<Installation> InstalledVersions
        {
            get
            {
                // Both names are lowercased so that the match below ignores case.
                var possibleProductNames = new []{"Oracle Calvarix for Outlook".ToLower(), "Calvarix for Outlook".ToLower()};

                // Both registry views are read because 32-bit and 64-bit installers register in
                // different branches. A product registered in both views appears twice.
                var hives = new[] 
                {
                    RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64),
                    RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                };

                var result = new List<Installation>();

                foreach (var hive in hives)
                {
                    var key = hive.OpenSubKey(@"SOFTWARE")
                                  ?.OpenSubKey(@"Microsoft")
                                  ?.OpenSubKey(@"Windows")
                                  ?.OpenSubKey(@"CurrentVersion")
                                  ?.OpenSubKey(@"Uninstall");

                    // A view that has no uninstall key is skipped.
                    if (key == null) continue;

                    foreach (var child in key.GetSubKeyNames())
                    {
                        var c = new Installation(key.OpenSubKey(child));

                        if (!string.IsNullOrWhiteSpace(c.DisplayName) && possibleProductNames.Contains(c.DisplayName.ToLower()))
                            result.Add(c);
                    }
                }

                // Sorts newest first. Entries whose version failed to parse have a null
                // DisplayVersion and sort last.
                return result.OrderByDescending(e => e.DisplayVersion);
            }
        }

        public static DirectoryInfo InstallationDirectory
        {
            get
            {
                // A missing key or value at any step yields null rather than an exception.
                var clsidKey = Registry.ClassesRoot.OpenSubKey(@"CLSID");
                if (clsidKey == null) return null;

                var instanceKey = clsidKey.OpenSubKey(OurProgId);
                if (instanceKey == null) return null;

                instanceKey = instanceKey.OpenSubKey(@"InprocServer32");
                if (instanceKey == null) return null;

                // CodeBase holds a file URI, and LocalPath turns it into a normal path.
                var codeBase = instanceKey.GetValue("CodeBase");
                if (codeBase == null) return null;
                var uri = new Uri(Convert.ToString(codeBase));
                var fileInfo = new FileInfo(uri.LocalPath);
                if (fileInfo.Exists) return fileInfo.Directory;

                return null;
            }
        }

        public virtual DateTime CurrentTime
        {
            get { return System.DateTime.Now; }
        }
    }
}
