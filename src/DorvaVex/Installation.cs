using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace DorvaVex
{
    /// <summary>
    /// Describes one uninstall registry entry, or just a version used for comparison, and builds
    /// the msiexec command that removes it.
    /// </summary>
    public class Installation
    {
        public Installation(RegistryKey key)
        {
            string[] separator = new[] { @"\" };
            // The product code is the last segment of the key path, so "...\Uninstall\{X}" gives
            // "{X}".
            ProductCode = key.Name.Split(separator, StringSplitOptions.RemoveEmptyEntries).Last();
            DisplayName = Convert.ToString(key.GetValue("DisplayName"));
            var version = key.GetValue("DisplayVersion");
            if (version != null)
            {
                try
                {
                    // A DisplayVersion that Version can't parse is ignored, which leaves the
                    // property null.
                    DisplayVersion = new Version(version.ToString());
                }
                catch
                {
                }
            }
            
            UninstallString = Convert.ToString(key.GetValue("UninstallString")); 
        }

        public Installation(Version v)
        {
            this.DisplayVersion = v;
        }

        public string ProductCode { get; }
        public string DisplayName { get; }
        public Version DisplayVersion { get; }
        public string UninstallString { get; }

        public string CreateUninstallCommand()
        {
            // Logs error messages, appending, to a dated msiexec file in the trace folder, runs
            // with only a progress bar, and removes the product by its code. Reading AcxTracePath
            // creates that folder if it is missing.
            var cmd = "msiexec.exe" + " /le+ " + 
                            "\"" + Path.Combine(CommonGlobals.AcxTracePath, "msiexec"+ CommonGlobals.LogFileDateSuffix) + "\"" +
                           " /passive /X" + ProductCode;

            return cmd;
        }
    }
}
